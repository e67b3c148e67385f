using System.Windows;
using System.Windows.Media;

namespace SovomaLib.Utilities
{
    public static class VisualEx
    {
        /// <summary>
        /// Returns the nearest ancestor of type T in the visual tree, or null when there is none.
        /// </summary>
        public static T GetVisualAncestor<T>(this DependencyObject d) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(d);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
