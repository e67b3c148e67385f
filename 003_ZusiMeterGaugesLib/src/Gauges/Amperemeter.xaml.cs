/*
 * Configures the shared gauge device as either a line current meter or a motor current meter,
 * setting name, dial range, tick spacing and unit. The ID index uses the raw selector, while the
 * layout uses the selector halved. All changes happen between BeginUpdate and EndUpdate so that
 * they take effect together.
 */
using FahrpultLib;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Interaktionslogik für Amperemeter.xaml
    /// </summary>
    public partial class Amperemeter : GaugeControlBase
    {
        public Amperemeter()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(uint value)
        {
            ZFtdID ftdId = ZFtdID.Unknown;
            device.ClearOverflow();
            device.BeginUpdate();
            try
            {
                // Example: selector 3 takes the fourth additional ID, and because 3 >> 1 is 1, it
                // gets the motor current layout.
                device.FtdID = ftdId = device.GetAdditionalIDs().ElementAt((int)value);
                switch (value >> 1)
                {
                    case 0:
                        device.GaugeName = "Oberstrom";
                        device.DialScale = 1;
                        device.Minimum = -10;
                        device.Maximum = 600;
                        device.TickFrequency = 100;
                        device.SmallTickFrequency = 10;
                        device.Unit = MeasuringUnit.Current;
                        break;
                    case 1:
                        device.GaugeName = "Motorstrom";
                        // Pairs a dial scale of 1000 with the Currentx1000 unit for the 0 to 14000
                        // range, with a major tick every 1000.
                        device.DialScale = 1000;
                        device.Minimum = 0;
                        device.Maximum = 14000;
                        device.TickFrequency = 1000;
                        device.SmallTickFrequency = 500;
                        device.Unit = MeasuringUnit.Currentx1000;
                        break;
                }
                // An Unknown ID skips the value update but keeps the new name and scale.
                if (ftdId != ZFtdID.Unknown)
                {
                    device.UpdateValue(ftdId);
                }
            }
            finally
            {
                device.EndUpdate();
            }
        }
    }
}
