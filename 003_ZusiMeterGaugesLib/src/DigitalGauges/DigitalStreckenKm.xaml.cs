using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalStreckenKm.xaml
    /// </summary>
    [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Referenzierte XAML-Komponenten")]
    public partial class DigitalStreckenKm
    {
        /// <summary>
        /// Show UTM coordinates?
        /// </summary>
        public static readonly DependencyProperty ShowUTMProperty = DependencyProperty.Register("ShowUTM", typeof(bool), typeof(DigitalStreckenKm), new PropertyMetadata(true));


        /// <summary>
        /// Show UTM coordinates?
        /// </summary>
        [Category("Instrument")]
        public bool ShowUTM
        {
            get => (bool)GetValue(ShowUTMProperty);
            set => SetValue(ShowUTMProperty, value);
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalStreckenKm()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Update the device.
        /// </summary>
        /// <param name="value">new value</param>
        protected override void UpdateDevice(uint value)
        {
            // The value is ignored, and each call flips between coordinates and track kilometre.
            // ShowUTM defaults to true, so the display starts with coordinates and the first call,
            // which GaugeControlBase.DidLoad makes on load, switches away from them.
            ShowUTM = !ShowUTM;
        }
    }
}
