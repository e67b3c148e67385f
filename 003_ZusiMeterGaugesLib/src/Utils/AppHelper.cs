using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZusiMeterGaugesLib.Utils
{
    public static class AppHelper
    {
        /// <summary>
        /// Process name of the simulator, as the method names it.
        /// </summary>
        private static readonly string[] _zusiProcessNames = { "Zusi" };

        /// <summary>
        /// Gives the focus back to the simulator after a click on a gauge, so its keyboard input
        /// keeps working. Does nothing off Windows or when the simulator is not running.
        /// </summary>
        public static void BringZusiToFront()
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            foreach (var name in _zusiProcessNames)
            {
                foreach (var process in Process.GetProcessesByName(name))
                {
                    using (process)
                    {
                        if (process.MainWindowHandle != IntPtr.Zero)
                        {
                            SetForegroundWindow(process.MainWindowHandle);
                            return;
                        }
                    }
                }
            }
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
