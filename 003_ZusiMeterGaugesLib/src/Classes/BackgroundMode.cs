namespace ZusiMeterGaugesLib.Classes
{
    /// <summary>
    /// How a layout's background is drawn. The lower-case names are saved in the layout file.
    /// Burlwood is 0, so a new LayoutBackground starts with the texture.
    /// </summary>
    public enum BackgroundMode
    {
        Burlwood,
        UserImage,
        Color,
        Text,
    }
}
