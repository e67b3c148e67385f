// Shows a layout file's gauges and feeds them the values of the simulator (or its stand-in).
// Runs on Windows. Usage: GaugesExample [layout file=layout.xml] [host=127.0.0.1] [port=1436]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FahrpultLib;
using ZusiMeterGaugesLib.Controls;
using ZusiMeterGaugesLib.Gauges;
using ZusiMeterGaugesLib.Interfaces;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        string layout = args.Length > 0 ? args[0] : System.IO.Path.Combine(AppContext.BaseDirectory, "layout.xml");
        string host = args.Length > 1 ? args[1] : "127.0.0.1";
        int port = args.Length > 2 ? int.Parse(args[2]) : 1436;

        var app = new Application();
        app.Resources.MergedDictionaries.Add(new ResourceDictionary
        {
            Source = new Uri("pack://application:,,,/ZusiMeterGaugesLib;component/Themes/GaugeThemes.xaml")
        });

        // Every gauge raises RegisterGauge when it loads; the ones that bubble up here get values.
        var gauges = new List<IGauge>();
        // The preview enables its gauges only when IsReadOnly is set.
        var preview = new LayoutPreview { IsReadOnly = true };
        preview.AddHandler(ComponentControl.RegisterGaugeEvent, new RoutedEventHandler((s, e) =>
        {
            if (e.OriginalSource is IGauge g && !gauges.Contains(g))
                gauges.Add(g);
        }));
        var border = new Border { Child = preview };
        border.SetBinding(Border.BackgroundProperty, new Binding("Background") { Source = preview.LayoutBackground });
        var window = new Window { Title = layout, Content = border };
        window.Loaded += (s, e) => preview.ShowPreview(layout);

        var client = new FahrpultClient();
        client.DriverCabData += (s, e) => app.Dispatcher.BeginInvoke(() =>
        {
            foreach (var g in gauges.Where(g => g.FtdID == e.ID || g.GetAdditionalIDs().Contains(e.ID)))
                g.SetFtdValue(e);
        });
        client.ProgramData += (s, e) => app.Dispatcher.BeginInvoke(() =>
        {
            foreach (var g in gauges.Where(g => g.GetProgIDs().Contains(e.ID)))
                g.SetProgValue(e);
        });
        client.ClientAccepted += (s, e) => app.Dispatcher.BeginInvoke(() =>
        {
            if (e.Accepted)
                client.RequestData(gauges.SelectMany(g => g.GetAdditionalIDs().Append(g.FtdID)).Where(id => id != ZFtdID.Unknown).Distinct().ToList(),
                    gauges.SelectMany(g => g.GetProgIDs()).Distinct().ToList(), false);
        });
        // Once the layout is shown, every gauge has loaded and registered.
        window.ContentRendered += (s, e) =>
        {
            try
            {
                client.Connect(host, port, new ZHello("GaugesExample", "1.0"));
            }
            catch (SocketException ex)
            {
                window.Title = $"{layout}: no values, cannot connect to {host}:{port}: {ex.Message}";
            }
        };
        window.Closed += (s, e) => client.Dispose();
        app.Run(window);
    }
}
