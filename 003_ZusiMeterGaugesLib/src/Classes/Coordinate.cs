namespace ZusiMeterGaugesLib.Classes
{
    /// <summary>
    /// A grid cell, row first.
    /// </summary>
    public struct Coordinate
    {
        public int R { get; }

        public int C { get; }

        public Coordinate(int r, int c)
        {
            R = r;
            C = c;
        }
    }
}
