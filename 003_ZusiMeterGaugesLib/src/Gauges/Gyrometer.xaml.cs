using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FahrpultLib;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Interaktionslogik für Gyrometer.xaml
    /// </summary>
    public partial class Gyrometer: GaugeControlBase
    {
        public Gyrometer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Updatehandler, der abhängig vom Wertebereich auf den Gyrometer-Gauge den passenden Meßwert gibt.
        /// </summary>
        /// <param name="value">Der Wert, der in diesem Gauge angezeigt werden soll.</param>
        protected override void UpdateDevice(uint value)
        {
            ZFtdID newFtdId = ZFtdID.Unknown;
            device.ClearOverflow();
            device.BeginUpdate();
            try
            {
                // Bit 0 picks the first or second additional ID; for example, value 3 takes the
                // second ID and the fine range.
                device.FtdID = newFtdId = device.GetAdditionalIDs().ElementAt((int)value & 1);
                // Values of 4 or more match no case and keep the previous scale settings.
                switch (value >> 1)
                {
                    case 0:
                        device.DialScale = 100.0;
                        device.Maximum = 2000.0;
                        device.TickFrequency = 200.0;
                        device.SmallTickFrequency = 100.0;
                        device.Unit = MeasuringUnit.Drehzahlx100;
                        break;
                    case 1:
                        device.DialScale = 1.0;
                        device.Maximum = 50.0;
                        device.TickFrequency = 10.0;
                        device.SmallTickFrequency = 1.0;
                        device.Unit = MeasuringUnit.Drehzahl;
                        break;
                }
                // An Unknown ID gets no value update.
                if (newFtdId != ZFtdID.Unknown)
                {
                    device.UpdateValue(newFtdId);
                }
            }
            finally
            {
                // Ending in finally keeps BeginUpdate paired even when ElementAt throws.
                device.EndUpdate();
            }
        }
    }
}
