using System;

namespace ZusiMeterGaugesLib.Classes
{
    /// <summary>
    /// Which default backgrounds BackgroundSettings.SetSettings replaces.
    /// </summary>
    [Flags]
    public enum DefaultSettingTypeOptions
    {
        None = 0,
        Dial = 1,
        Text = 2,
    }
}
