// The stand-in for the simulator's TCP server (the simulator is a Windows program that no machine here has).
// Usage: Simulator [port=1436] [script file]   — runs until Ctrl+C, SIGTERM or end of stdin.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Simulator;

int port = 1436;
int argIndex = 0;
if (args.Length > argIndex && int.TryParse(args[argIndex], out int p))
{
	port = p;
	argIndex++;
}
string[] script = args.Length > argIndex ? File.ReadAllLines(args[argIndex]) : Array.Empty<string>();
var done = new ManualResetEventSlim();
using var sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c =>
{
	c.Cancel = true;
	done.Set();
});
using var sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c =>
{
	c.Cancel = true;
	done.Set();
});
using var server = new SimulatorServer(port, script, Console.Out);
server.Start();
new Thread(() =>
{
	while (Console.In.ReadLine() != null)
	{
	}
	done.Set();
}) { IsBackground = true }.Start();
done.Wait();
server.Stop();
