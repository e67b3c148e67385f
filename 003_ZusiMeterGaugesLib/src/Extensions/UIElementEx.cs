/*
 * Wraps an empty delegate invoked synchronously at Render priority, and the Obsolete attribute
 * with true turns any call into a compile error.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace ZusiMeterGaugesLib.Extensions
{
    public static class UIElementEx
    {
        [Obsolete("This approach doesn't work, at all! Please inherit the control from RerenderableControl and call Render() to refresh the control.", true)]
        public static void Refresh(this UIElement e)
        {
            e.Dispatcher.Invoke(DispatcherPriority.Render, _emptyDelegate);
        }

        private static Action _emptyDelegate = delegate { };
    }
}
