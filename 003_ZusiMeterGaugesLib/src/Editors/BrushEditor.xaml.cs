/*
 * Edits the background of a LayoutBackground in a property grid. ResolveEditor binds Value one-way
 * to the instance's Background so the editor can show the current brush. Setting IsDialogOpen to
 * true opens a modal BrushEditorDialog filled in from the instance's BackgroundMode. When the user
 * accepts, the choice is written back to the instance, may be stored as default dial or text
 * settings, and a bubbling routed event is raised for each default that changed. The callback then
 * resets IsDialogOpen to false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using ZusiMeterGaugesLib.Classes;
using SovomaLib.Utilities;

namespace ZusiMeterGaugesLib.Editors
{
    /// <summary>
    /// Interaction logic for BrushEditor.xaml
    /// </summary>
    public partial class BrushEditor : UserControl, ITypeEditor
    {
        /// <summary>
        /// Acts as a trigger: only a change to true opens the dialog. The callback sets it back to
        /// false when done, so the next true is again a change and opens it again.
        /// </summary>
        public static readonly DependencyProperty IsDialogOpenProperty =
            DependencyProperty.Register("IsDialogOpen",
                                        typeof(bool),
                                        typeof(BrushEditor),
                                        new PropertyMetadata(false, OnIsDialogOpenChanged));

        /// <summary>
        /// Bubbles up the element tree so ancestors can react. It is raised only when SetSettings
        /// reports that the dial default really changed.
        /// </summary>
        public static readonly RoutedEvent DefaultDialBackgroundSettingsChangedEvent =
            EventManager.RegisterRoutedEvent("DefaultDialBackgroundSettingsChanged",
                                             RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler),
                                             typeof(BrushEditor));

        public static readonly RoutedEvent DefaultTextBackgroundSettingsChangedEvent =
            EventManager.RegisterRoutedEvent("DefaultTextBackgroundSettingsChanged",
                                             RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler),
                                             typeof(BrushEditor));

        /// <summary>
        /// Holds the edited instance's Background through a one-way binding. Setting Value here
        /// never writes back; edits reach the instance through _instance in the dialog callback.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                                        typeof(Brush),
                                        typeof(BrushEditor),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Set by ResolveEditor, and null when the grid item's instance is not a LayoutBackground.
        /// The dialog callback reads and writes the background mode, filename and color directly on
        /// it.
        /// </summary>
        private LayoutBackground _instance;

        public bool IsDialogOpen
        {
            get { return (bool)GetValue(IsDialogOpenProperty); }
            set { SetValue(IsDialogOpenProperty, value); }
        }

        public Brush Value
        {
            get { return (Brush)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public BrushEditor()
        {
            InitializeComponent();
        }

        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {

            // The as-cast gives null for any other instance type; then no binding is made, but the
            // control is still returned as the editor.
            _instance = propertyItem.Instance as LayoutBackground;

            if (_instance != null)
            {
                Binding b = new Binding("Background")
                {
                    Source = _instance,
                    Mode = BindingMode.OneWay,
                };

                BindingOperations.SetBinding(this, BrushEditor.ValueProperty, b);
            }

            return this;
        }

        private static void OnIsDialogOpenChanged(DependencyObject d,
                                                  DependencyPropertyChangedEventArgs e)
        {
            (d as BrushEditor)?.OnIsDialogOpenChanged((bool)e.NewValue);
        }

        /// <summary>
        /// A value of false does nothing, so the reset at the end of this method re-enters it
        /// harmlessly.
        /// </summary>
        private void OnIsDialogOpenChanged(bool value)
        {
            if (value)
            {
                // The owner is the enclosing Window found by GetVisualAncestor, which ties the
                // modal dialog to that window.
                var dlg = new BrushEditorDialog
                {
                    Owner = this.GetVisualAncestor<Window>(),
                };

                // Fills the dialog from the current mode: Burlwood selects the built-in texture,
                // UserImage a texture from Filename, and Color either the stored color or the
                // default when Color is null. Text switches the dialog into text mode. Any other
                // mode leaves the dialog's own defaults.
                switch (_instance.BackgroundMode)
                {
                    case BackgroundMode.Burlwood:
                        dlg.UseDefaultTexture = true;
                        dlg.UseTexture = true;
                        dlg.UseDefaultColor = false;
                        break;

                    case BackgroundMode.UserImage:
                        dlg.UseDefaultTexture = false;
                        dlg.UseTexture = true;
                        dlg.Filename = _instance.Filename;
                        dlg.UseDefaultColor = false;
                        break;

                    case BackgroundMode.Color:
                        dlg.UseDefaultTexture = false;
                        dlg.UseTexture = false;
                        dlg.UseDefaultColor = !_instance.Color.HasValue;
                        dlg.Color = _instance.Color;
                        break;

                    case BackgroundMode.Text:
                        dlg.IsTextMode = true;
                        dlg.UseDefaultTexture = false;
                        dlg.UseDefaultColor = true;
                        dlg.UseTexture = false;
                        break;
                }

                // ShowDialog returns true only when the dialog is accepted; on cancel nothing is
                // written back, but the dialog is still closed and the flag reset.
                if (dlg.ShowDialog() == true)
                {
                    // In text mode only the color is taken, and BackgroundMode stays Text.
                    if (dlg.IsTextMode)
                    {
                        _instance.Color = dlg.Color.Value;
                    }
                    else if (dlg.UseTexture)
                    {
                        if (dlg.UseDefaultTexture)
                        {
                            _instance.BackgroundMode = BackgroundMode.Burlwood;
                        }
                        else
                        {
                            _instance.Filename = dlg.Filename;
                            _instance.BackgroundMode = BackgroundMode.UserImage;
                        }
                    }
                    else
                    {
                        // Choosing the default color stores the concrete color of
                        // BackgroundSetting.DefaultTextBackground, read through a cast to
                        // SolidColorBrush, instead of leaving Color null.
                        if (dlg.UseDefaultColor)
                            _instance.Color = ((SolidColorBrush)BackgroundSetting.DefaultTextBackground).Color;
                        else
                            _instance.Color = dlg.Color.Value;

                        _instance.BackgroundMode = BackgroundMode.Color;
                    }

                     // Builds a flag set from the dial and text checkboxes, so both can be updated
                     // in one call. A texture choice passes a null color and a color choice passes
                     // a null filename.
                     if (dlg.DefaultSettingOptions)
                    {
                        var options = DefaultSettingTypeOptions.None;

                        if (dlg.DefaultSettingOptionsDial)
                            options |= DefaultSettingTypeOptions.Dial;

                        if (dlg.DefaultSettingOptionsText)
                            options |= DefaultSettingTypeOptions.Text;

                        // SetSettings returns an int bit mask of the defaults it actually changed,
                        // tested below against the same DefaultSettingTypeOptions bits.
                        var changedDefaults = BackgroundSettings.SetSettings(options,
                                                                             _instance.BackgroundMode,
                                                                             dlg.UseTexture ? dlg.Filename : null,
                                                                             dlg.UseTexture ? default(Color?) : dlg.Color);

                        // Each default that changed raises its own event.
                        if ((changedDefaults & (int)DefaultSettingTypeOptions.Dial) != 0)
                            RaiseEvent(new RoutedEventArgs(DefaultDialBackgroundSettingsChangedEvent));

                        if ((changedDefaults & (int)DefaultSettingTypeOptions.Text) != 0)
                            RaiseEvent(new RoutedEventArgs(DefaultTextBackgroundSettingsChangedEvent));
                    }
                }

                dlg.Close();
                // Resetting to false re-arms the trigger, so the next true opens the dialog again.
                this.IsDialogOpen = false;
            }
        }
    }
}
