// Connects to the simulator (or its stand-in), asks for the values named on the command line,
// prints every event, sends one keyboard command and disconnects on Enter or after the given time.
// Usage: FahrpultExample <host> <port> <seconds> <Zuordnung> <KeyboardAction> <ZFtdID or ZProgID name>...
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using FahrpultLib;

if (args.Length < 5)
{
	Console.WriteLine("usage: FahrpultExample <host> <port> <seconds> <Zuordnung> <KeyboardAction> <value name>...");
	return 1;
}
var names = args.Skip(5).ToList();
var ftdIds = names.Where(n => Enum.IsDefined(typeof(ZFtdID), n)).Select(Enum.Parse<ZFtdID>).ToList();
var progIds = names.Where(n => Enum.IsDefined(typeof(ZProgID), n)).Select(Enum.Parse<ZProgID>).ToList();
KeyboardCommand command;
try
{
	command = new KeyboardCommand(int.Parse(args[3]), Enum.Parse<KeyboardAction>(args[4]), KeyboardCommand.Auto);
}
catch (ArgumentException ex)
{
	Console.WriteLine($"keyboard command refused: {ex.Message}");
	return 1;
}

var client = new FahrpultClient();
var ended = new ManualResetEventSlim();
client.ClientAccepted += (s, e) =>
{
	Console.WriteLine($"accepted: {e.Accepted} ({e.ZusiVersion}, {e.ZusiConnectionInfo})");
	if (e.Accepted)
	{
		client.RequestData(ftdIds, progIds, true);
		client.SendInput(command);
		Console.WriteLine($"sent keyboard command: {command}");
	}
};
client.Acknowledged += (s, e) => Console.WriteLine($"acknowledged: {e.Acknowledge}");
client.DriverCabData += (s, e) => Console.WriteLine($"cab value {e.ID}: {Describe(e.Value)}");
client.ProgramData += (s, e) => Console.WriteLine($"program value {e.ID}: {Describe(e.Value)}");
client.InputData += (s, e) => Console.WriteLine($"input: {e.Input}");
client.DebugMessage += (s, e) => Console.WriteLine($"debug {e.Category}: {e.Message}");
client.Disconnected += (s, e) => ended.Set();
try
{
	client.Connect(args[0], int.Parse(args[1]), new ZHello("FahrpultExample", "1.0"));
}
catch (SocketException ex)
{
	Console.WriteLine($"cannot connect to {args[0]}:{args[1]}: {ex.Message}");
	return 1;
}

new Thread(() => { if (Console.ReadLine() != null) ended.Set(); }) { IsBackground = true }.Start();
ended.Wait(TimeSpan.FromSeconds(double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture)));
client.Disconnect();
return 0;

// A status object is shown with its properties, nested ones in braces.
static string Describe(object value)
{
	if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
		return value?.ToString() ?? "-";
	return "{ " + string.Join(", ", value.GetType().GetProperties().Select(p => $"{p.Name}={Describe(p.GetValue(value))}")) + " }";
}
