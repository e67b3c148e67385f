/*
 * Dialog that builds a background brush from either a texture or a solid color and exposes it
 * through a read-only Brush property. Changing UseTexture, UseDefaultTexture, UseDefaultColor,
 * Color or Filename re-runs UpdateBrush. Depending on those flags, UpdateBrush picks the default
 * wood texture, a user image for Filename, the default text color, or the chosen Color. The accept
 * command is enabled only while Brush is non-null and closes the dialog with a true result.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZusiMeterGaugesLib.Classes;

#nullable enable

namespace ZusiMeterGaugesLib.Editors
{
    /// <summary>
    /// Interaktionslogik für BrushEditorDialog.xaml
    /// </summary>
    public partial class BrushEditorDialog : Window
    {
        private Brush? _initialBrush;

        #region Public Properties
        /// <summary>
        /// Manage the Background
        /// </summary>
        public Brush? Brush
        {
            get => (Brush)GetValue(BrushProperty);
            // Writable only through the private key, so callers can read the computed brush but
            // must drive it through the option properties.
            private set => SetValue(_brushKey, value);
        }

        /// <summary>
        /// Wird gesetzt, falls Background=solidColor
        /// </summary>
        public Color? Color
        {
            get => (Color?)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// Gibt an, ob die Optionen zur Defaulteinstellung sichtbar sein sollen. Bei Textdegnerungen ignoriert
        /// </summary>
        public bool DefaultSettingOptions
        {
            get => (bool)GetValue(DefaultSettingOptionsProperty);
            set => SetValue(DefaultSettingOptionsProperty, value);
        }

        /// <summary>
        /// Gibt an, ob die Optionen zur Defaulteinstellung Dial sichtbar sein sollen
        /// </summary>
        public bool DefaultSettingOptionsDial
        {
            get => (bool)GetValue(DefaultSettingOptionsDialProperty);
            set => SetValue(DefaultSettingOptionsDialProperty, value);
        }

        /// <summary>
        /// Gibt an, ob die Optionen zur Defaulteinstellung Text sichtbar sein sollen
        /// </summary>
        public bool DefaultSettingOptionsText
        {
            get => (bool)GetValue(DefaultSettingOptionsTextProperty);
            set => SetValue(DefaultSettingOptionsTextProperty, value);
        }

        /// <summary>
        /// Der Name der zu verwendenden Datei
        /// </summary>
        public string? Filename
        {
            get => (string?)GetValue(FilenameProperty);
            set => SetValue(FilenameProperty, value);
        }

        /// <summary>
        /// Gibt an, ob es sich um einen Designer für Textausgaben handelt
        /// </summary>
        public bool IsTextMode
        {
            get => (bool)GetValue(IsTextModeProperty);
            set => SetValue(IsTextModeProperty, value);
        }

        /// <summary>
        /// Gibt an, ob die Default-Settings verwendet werden sollen...
        /// </summary>
        public bool UseDefaultColor
        {
            get => (bool)GetValue(UseDefaultColorProperty);
            set => SetValue(UseDefaultColorProperty, value);
        }

        /// <summary>
        /// ...bzw. Texturen
        /// </summary>
        public bool UseDefaultTexture
        {
            get => (bool)GetValue(UseDefaultTextureProperty);
            set => SetValue(UseDefaultTextureProperty, value);
        }

        /// <summary>
        /// Gibt an, ob eine Textur verwendet werden soll
        /// </summary>
        public bool UseTexture
        {
            get => (bool)GetValue(UseTextureProperty);
            set => SetValue(UseTextureProperty, value);
        }
        #endregion

        #region Constructor
        public BrushEditorDialog()
        {
            InitializeComponent();

            // Executing the command sets DialogResult to true, which closes a dialog opened with
            // ShowDialog; OnCanAccept decides whether the command may run.
            _ = CommandBindings.Add(new CommandBinding(CommandAccept, (s, e) => DialogResult = true, OnCanAccept));
        }
        #endregion

        #region Commands
        /// <summary>
        /// A null Brush, for example after Color is set to null in solid-color mode, disables the
        /// accept command.
        /// </summary>
        private void OnCanAccept(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Brush != null;

        /// <summary>
        /// Show buttons for accepting and canceling edited Backgroundsetting
        /// </summary>
        public static readonly RoutedUICommand CommandAccept = new RoutedUICommand("Ü_bernehmen", nameof(CommandAccept), typeof(BrushEditorDialog));
        #endregion

        //DependencyProperties
        #region Dependency Properties
        private static void OnBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as BrushEditorDialog)?.OnBrushChanged((Brush?)e.NewValue);

        private void OnBrushChanged(Brush? value)
        {
            // WPF does not call the change callback for the default Transparent value, so this
            // records the first non-null brush that UpdateBrush assigns; ??= leaves all later
            // values out.
            _initialBrush ??= value;
        }

        /// <summary>
        /// Defaults to Transparent; the constructor does not call UpdateBrush, so Brush keeps this
        /// default until an option with a callback changes.
        /// </summary>
        private static readonly DependencyPropertyKey _brushKey = DependencyProperty.RegisterReadOnly(nameof(Brush), typeof(Brush), typeof(BrushEditorDialog), new PropertyMetadata(Brushes.Transparent, OnBrushChanged));
        public static readonly DependencyProperty BrushProperty = _brushKey.DependencyProperty;

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Color?), typeof(BrushEditorDialog), new PropertyMetadata(Colors.Transparent, (d, e) => (d as BrushEditorDialog)?.UpdateBrush()));


        /// <summary>
        /// This flag, the two DefaultSettingOptions variants below and IsTextMode have no change
        /// callback, so changing them never recomputes Brush.
        /// </summary>
        public static readonly DependencyProperty DefaultSettingOptionsProperty = DependencyProperty.Register(nameof(DefaultSettingOptions), typeof(bool), typeof(BrushEditorDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty DefaultSettingOptionsDialProperty = DependencyProperty.Register(nameof(DefaultSettingOptionsDial), typeof(bool), typeof(BrushEditorDialog), new PropertyMetadata(true));

        public static readonly DependencyProperty DefaultSettingOptionsTextProperty = DependencyProperty.Register(nameof(DefaultSettingOptionsText), typeof(bool), typeof(BrushEditorDialog), new PropertyMetadata(default(bool)));

        /// <summary>
        /// A new file name recomputes the brush, but it only matters when UseTexture is true and
        /// UseDefaultTexture is false.
        /// </summary>
        public static readonly DependencyProperty FilenameProperty = DependencyProperty.Register(nameof(Filename), typeof(string), typeof(BrushEditorDialog), new PropertyMetadata(null, (d, e) => (d as BrushEditorDialog)?.UpdateBrush()));

        public static readonly DependencyProperty IsTextModeProperty = DependencyProperty.Register(nameof(IsTextMode), typeof(bool), typeof(BrushEditorDialog), new PropertyMetadata(false));

        /// <summary>
        /// These three flags default to true; UpdateBrush checks UseTexture first, so
        /// UseDefaultColor matters only once UseTexture is false.
        /// </summary>
        public static readonly DependencyProperty UseDefaultColorProperty = DependencyProperty.Register(nameof(UseDefaultColor), typeof(bool), typeof(BrushEditorDialog), new PropertyMetadata(true, (d, e) => (d as BrushEditorDialog)?.UpdateBrush()));

        public static readonly DependencyProperty UseDefaultTextureProperty = DependencyProperty.Register(nameof(UseDefaultTexture), typeof(bool), typeof(BrushEditorDialog), new PropertyMetadata(true, (d, e) => (d as BrushEditorDialog)?.UpdateBrush()));

        public static readonly DependencyProperty UseTextureProperty = DependencyProperty.Register(nameof(UseTexture), typeof(bool), typeof(BrushEditorDialog), new PropertyMetadata(true, (d, e) => (d as BrushEditorDialog)?.UpdateBrush()));
        #endregion

        #region Private Helpers
        private void UpdateBrush()
        {
            if (UseTexture)
            {
                // With UseDefaultTexture true, Filename is ignored; otherwise the brush is
                // whatever LayoutBackground.GetUserImage returns for Filename.
                Brush = UseDefaultTexture ? BackgroundSetting.BurlwoodBackground : LayoutBackground.GetUserImage(Filename);
            }
            else
            {
                if (UseDefaultColor)
                {
                    // Overwrites Color with the color of the default text background, which the
                    // cast requires to be a SolidColorBrush. This assignment raises Color's
                    // callback and re-enters UpdateBrush once; the nested call writes the same
                    // color, which is not a change, so the recursion stops there.
                    Color = ((SolidColorBrush)BackgroundSetting.DefaultTextBackground).Color;
                }
                // A null Color yields a null Brush, which disables accepting; otherwise a new
                // SolidColorBrush is built on each call.
                Brush = Color == null ? null : new SolidColorBrush((Color)Color);
            }

        }
        #endregion
    }
}
