using System.Windows;
using System.Windows.Controls;
using FahrpultLib;
using ZusiMeterGaugesLib;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Interaction logic for FlowmeterB.xaml
    /// </summary>
    public partial class FlowmeterB : GaugeControlBase
    {
        public FlowmeterB()
        {
            InitializeComponent();
        }

        /// <summary>
        /// IDs are fixed per mode rather than looked up: modes 0–1 read ZugsammelschieneMitBremse,
        /// 2–3 ZugsammelschieneOhneBremse. From 4 up, id keeps its starting value and FtdID and
        /// the label stay as they were.
        /// </summary>
        protected override void UpdateDevice(uint value)
        {
            ZFtdID id = ZFtdID.Unknown;
            device.ClearOverflow();
            device.BeginUpdate();

            try
            {
                switch (value >>1)
                {
                    case 0:
                        device.FtdID = id = ZFtdID.ZugsammelschieneMitBremse;
                        device.GaugeName = "Luftstrom Fbv";
                        break;
                    case 1:
                        device.FtdID = id = ZFtdID.ZugsammelschieneOhneBremse;
                        device.GaugeName = "Luftstrom Zbv";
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
