/*
 * Converts ints between ticks and milliseconds at 10,000 ticks per millisecond; the division
 * truncates, so 19,999 ticks gives 1.
 */
namespace ZusiMeterGaugesLib.Extensions
{
    public static class IntEx
    {
        public static int TicksToMilliseconds(this int ticks)
        {
            return ticks / 10000;
        }

        public static int MillisecondsToTicks(this int milliseconds)
        {
            return milliseconds * 10000;
        }
    }
}
