using System.Windows;
using System.Windows.Media;

namespace SolnetroLib.Utilities
{
    public static class DependencyObjectEx
    {
        /// <summary>
        /// Searches the visual tree below parent, depth first, for an element with the given Name.
        /// Returns null when there is none.
        /// </summary>
        public static DependencyObject FindNamedChild(this DependencyObject parent, string name)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement fe && fe.Name == name)
                {
                    return child;
                }
                var found = child.FindNamedChild(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
