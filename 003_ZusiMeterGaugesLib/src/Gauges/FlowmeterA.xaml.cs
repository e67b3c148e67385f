/*
 * Selects a gauge reading by number: the number indexes the device's additional IDs and, shifted
 * right by one, picks the label, all in one BeginUpdate/EndUpdate batch closed in finally.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FahrpultLib;
using ZusiMeterGaugesLib;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Interaction logic for FlowmeterA.xaml
    /// </summary>
    public partial class FlowmeterA : GaugeControlBase
    {
        public FlowmeterA()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(uint value)
        {
            ZFtdID id = ZFtdID.Unknown;
            device.ClearOverflow();
            device.BeginUpdate();

            try
            {
                device.FtdID = id = device.GetAdditionalIDs().ElementAt((int)value);

                // Values 0–1, 2–3 and 4–5 map to the three labels; from 6 up no case matches and
                // the previous label stays.
                switch (value >> 1)
                {
                    case 0:
                        device.GaugeName = "Motorlast";
                        break;
                    case 1:
                        device.GaugeName = "Zug/Brems- kraftsoll";
                        break;
                    case 2:
                        device.GaugeName = "Zug/Brems- kraftsoll abs.";
                        break;
                }

                if (id != ZFtdID.Unknown)
                {
                    device.UpdateValue(id);
                }
            }
            finally { device.EndUpdate(); }
        }
    }
}
