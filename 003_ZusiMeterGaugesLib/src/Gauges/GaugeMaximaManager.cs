/*
 * Empty dependency object type with no properties or members of its own.
 */
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    public class GaugeMaximaManager : DependencyObject
    {
    }
}
