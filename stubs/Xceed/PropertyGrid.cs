// Stands in for the property grid of the Extended WPF Toolkit (Xceed.Wpf.Toolkit, package
// Extended.Wpf.Toolkit), which is not served here. It holds only what BrushEditor uses: the
// ITypeEditor interface a custom property editor implements, and the PropertyItem it is given,
// with the object whose property is edited. There is no grid that calls ResolveEditor.
using System.Windows;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
	/// <summary>
	/// One row of the property grid.
	/// </summary>
	public class PropertyItem
	{
		/// <summary>
		/// The object that owns the edited property.
		/// </summary>
		public object Instance { get; set; }
	}
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
	/// <summary>
	/// A custom editor, named by [Editor(typeof(X), typeof(X))] on a property.
	/// </summary>
	public interface ITypeEditor
	{
		/// <summary>
		/// Returns the element that edits the property of the given item.
		/// </summary>
		FrameworkElement ResolveEditor(PropertyItem propertyItem);
	}
}
