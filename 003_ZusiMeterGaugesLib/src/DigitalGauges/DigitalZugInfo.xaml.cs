namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalZugInfo.xaml
    /// </summary>
    public partial class DigitalZugInfo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalZugInfo()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Update the device.
        /// </summary>
        /// <param name="value">new value</param>
        protected override void UpdateDevice(uint value)
        {
            // Two consecutive values map to the same display argument, so 6 and 7 both pass 3.
            device.UpdateDisplay(value >> 1);
        }
    }
}
