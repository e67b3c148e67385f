/*
 * Gauge control that only loads its XAML layout and overrides nothing, so all device updating
 * comes from GaugeControlBase.
 */
using FahrpultLib;
using System.Windows;
using System.Windows.Controls;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Interaktionslogik für BrakeManometer.xaml
    /// </summary>
    public partial class BrakeManometer : GaugeControlBase
    {
        public BrakeManometer()
        {
            InitializeComponent();
        }
    }
}
