/*
 * Lets a knob step the gauge range by 2 within 2 to 100 and recompute the tick spacing, while
 * UpdateDevice selects the value read.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FahrpultLib;
using ZusiMeterGaugesLib;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Interaction logic for Fahrstufe.xaml
    /// </summary>
    public partial class Fahrstufe : GaugeControlBase
    {
        public Fahrstufe()
        {
            InitializeComponent();
        }

        void PlusMinusKnob_Tick(object sender, PlusMinusKnobEventArgs e)
        {
            device.ClearOverflow();
            device.BeginUpdate();

            try
            {
                // If a step would leave 2..100 the maximum stays, but the ticks below are still
                // recomputed from it.
                var max = device.Maximum;
                
                if (e.Upwards)
                {
                    if (max + 2 <= 100)
                    {
                        max += 2;

                        device.Maximum = max;
                    }
                }
                else
                {
                    if (max - 2 >= 2)
                    {
                        max -= 2;

                        device.Maximum = max;
                    }
                }

                // Stepping up from 50 gives 52 and switches to major ticks every 2, minor every 1;
                // stepping back to 50 restores major every 1, minor 0.
                if (max > 50)
                {
                    device.TickFrequency = 2;
                    device.SmallTickFrequency = 1;
                }
                else
                {
                    device.TickFrequency = 1;
                    device.SmallTickFrequency = 0;
                }
            }
            finally { device.EndUpdate(); }
        }

        protected override void UpdateDevice(uint value)
        {
            ZFtdID id = ZFtdID.Unknown;
            device.ClearOverflow();
            device.BeginUpdate();

            try
            {
                // value indexes the ID list directly without a cap, and the value is fetched even
                // for an Unknown entry.
                device.FtdID = id = device.GetAdditionalIDs().ElementAt((int)value);
                device.UpdateValue(id);
            }
            finally { device.EndUpdate(); }
        }
    }
}
