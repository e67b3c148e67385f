/*
 * Torque gauge control that maps a selector value to one of the device's additional IDs and shows
 * the value for that ID, grouping the device changes in one update.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using FahrpultLib;
using ZusiMeterGaugesLib.GaugeTemplates;

namespace ZusiMeterGaugesLib.Gauges
{
    public partial class Torquemeter : GaugeControlBase, IComponentConnector
    {
        public Torquemeter()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(UInt32 value)
        {
            var id = ZFtdID.Unknown;
            device.ClearOverflow();
            device.BeginUpdate();
            // ElementAt throws for an index past the end of the list, and the finally block still
            // ends the update.
            try
            {
                device.FtdID = id = device.GetAdditionalIDs().ElementAt((Int32)value);
                device.UpdateValue(id);
            }
            finally
            {
                device.EndUpdate();
            }
        }
    }
}
