/*
 * Configures a force gauge from a selection number. The number picks the value ID from the
 * device's additional IDs, and a mode that sets the label, scale, range and ticks. All changes
 * happen between BeginUpdate and an EndUpdate in finally, so the batch is closed even if the ID
 * lookup throws.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FahrpultLib;
using ZusiMeterGaugesLib;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Interaction logic for Dynamometer.xaml
    /// </summary>
    public partial class Dynamometer : GaugeControlBase
    {
        public Dynamometer()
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
                // The index is capped at 8 while the mode uses value >> 1, so values 10 and 11
                // both read the ninth ID and select mode 5, electric brake force.
                uint index = Math.Min(value, 8);
                device.FtdID = id = device.GetAdditionalIDs().ElementAt((int)index);

                // Each pair of values shares a mode: 6 or 7 give 6 >> 1 = 3, per-axle set force. A
                // mode above 5 matches no case and leaves the previous label and scale in place.
                switch (value >> 1)
                {
                    case 0:
                        device.GaugeName = "Zugkraft Gesamt";
                        device.DialScale = 1e3;
                        device.Maximum = 3e5;
                        // A maximum of 3e5 with major ticks every 5e4 and minor ticks every 1e4
                        // gives 6 major and 30 minor intervals.
                        device.SmallTickFrequency = 1e4;
                        device.TickFrequency = 5e4;
                        device.Unit = MeasuringUnit.Kraftx1000;
                        break;
                    case 1:
                        device.GaugeName = "Zugkraft pro Achse";
                        device.DialScale = 1e2;
                        device.Maximum = 1e4;
                        device.SmallTickFrequency = 0.5e3;
                        device.TickFrequency = 1e3;
                        device.Unit = MeasuringUnit.Kraftx100;
                        break;
                    case 2:
                        device.GaugeName = "Zugkraftsoll Gesamt";
                        device.DialScale = 1e3;
                        device.Maximum = 3e5;
                        device.SmallTickFrequency = 1e4;
                        device.TickFrequency = 5e4;
                        device.Unit = MeasuringUnit.Kraftx1000;
                        break;
                    case 3:
                        device.GaugeName = "Zugkraftsoll pro Achse";
                        device.DialScale = 1e2;
                        device.Maximum = 1e4;
                        device.SmallTickFrequency = 0.5e3;
                        device.TickFrequency = 1e3;
                        device.Unit = MeasuringUnit.Kraftx100;
                        break;
                    case 4:
                        device.GaugeName = "Zugkraftvor. Autopilot";
                        device.DialScale = 1e3;
                        device.Maximum = 3e5;
                        device.SmallTickFrequency = 1e4;
                        device.TickFrequency = 5e4;
                        device.Unit = MeasuringUnit.Kraftx1000;
                        break;
                    case 5:
                        device.GaugeName = "E-Bremskraft";
                        // Scale, maximum and both tick spacings are negative here, unlike every
                        // other mode.
                        device.DialScale = -1e3;
                        device.Maximum = -1e5;
                        device.SmallTickFrequency = -0.5e4;
                        device.TickFrequency = -1e4;
                        device.Unit = MeasuringUnit.Kraftx1000;
                        break;
                }

                // If the looked-up entry is Unknown, it is still stored in FtdID but no value is
                // fetched.
                if (id != ZFtdID.Unknown)
                {
                    device.UpdateValue(id);
                }
            }
            finally { device.EndUpdate(); }
        }
    }
}
