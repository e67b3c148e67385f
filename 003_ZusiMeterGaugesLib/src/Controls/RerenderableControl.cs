using System.Windows.Controls;
using System.Windows.Media;

namespace ZusiMeterGaugesLib.Controls
{
    /// <summary>
    /// Control that draws itself in Render(DrawingContext) and can be redrawn on demand with
    /// Render().
    /// </summary>
    public class RerenderableControl : Control
    {
        /// <summary>
        /// Whether OnRender also runs the base class's OnRender before Render(dc).
        /// </summary>
        protected bool CallOnRenderBase { get; set; }

        /// <summary>
        /// Requests a redraw; WPF then calls OnRender.
        /// </summary>
        public void Render()
        {
            InvalidateVisual();
        }

        protected virtual void Render(DrawingContext dc)
        {
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (CallOnRenderBase)
            {
                base.OnRender(dc);
            }
            Render(dc);
        }
    }
}
