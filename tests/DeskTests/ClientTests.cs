/*
 * Runs FahrpultClient against SimulatorServer, and once against a bare TcpListener, collecting its
 * events in a BlockingCollection so each test takes them in arrival order with a timeout. The
 * tests check an accepted session with requested values and a logged input, recovery from
 * unreadable and unknown messages, and a refused client.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FahrpultLib;
using Simulator;
using Xunit;
using ZusiKlassenLib.Buchfahrplan;
using static DeskTests.Frames;

namespace DeskTests
{
	/// <summary>
	/// The client end to end against the simulator's stand-in on a free loopback port.
	/// </summary>
	public class ClientTests
	{
		/// <summary>
		/// Of the four ftd values requested below, only Geschwindigkeit, Notbremssystem_Ventil and
		/// Zugbeeinflussung are scripted. HauptluftleitungDruck is scripted but never requested, so
		/// exactly three cab events arrive.
		/// </summary>
		static readonly string[] Script =
		{
			"ftd Geschwindigkeit 22.5",
			"ftd HauptluftleitungDruck 5",
			"node Notbremssystem_Ventil 1:string=\"NBÜ 2004\" 2:byte=1 3:byte=1",
			"node Zugbeeinflussung 2{ 3:string=\"4711\" } 3{ 1:byte=2 2:byte=4 5:byte=1 }",
			"prog Zugnummer 12345",
			"prog Buchfahrplan <Fahrplan><Buchfahrplan BremsH=\"142\" Bremsstellung=\"P\"/></Fahrplan>",
		};

		/// <summary>
		/// Waits up to five seconds for the next event and fails unless it is exactly of type T,
		/// since IsType does not accept subclasses.
		/// </summary>
		static T Take<T>(BlockingCollection<EventArgs> events)
		{
			Assert.True(events.TryTake(out var e, 5000), "no event from the client");
			return Assert.IsType<T>(e);
		}

		/// <summary>
		/// The server starts first so its port is known. Handlers are added before connecting
		/// because ACK_HELLO can arrive before Connect returns; DebugMessage and InputData are left
		/// out so they don't enter the queue.
		/// </summary>
		static FahrpultClient Connect(SimulatorServer server, ZHello hello, BlockingCollection<EventArgs> events)
		{
			server.Start();
			var client = new FahrpultClient();
			client.ClientAccepted += (s, e) => events.Add(e);
			client.Acknowledged += (s, e) => events.Add(e);
			client.DriverCabData += (s, e) => events.Add(e);
			client.ProgramData += (s, e) => events.Add(e);
			client.Disconnected += (s, e) => events.Add(e);
			client.Connect("127.0.0.1", server.Port, hello);
			return client;
		}

		[Fact]
		public void DeskGetsTheValuesItAskedForAndSendsAKeyboardCommand()
		{
			var log = new StringWriter();
			var output = TextWriter.Synchronized(log);
			// The synchronized writer locks on itself, so the log is read under that lock.
			Func<string> text = () => { lock (output) return log.ToString(); };
			var events = new BlockingCollection<EventArgs>();
			using var server = new SimulatorServer(0, Script, output);
			using var client = Connect(server, new ZHello("Test", "1.0"), events);

			var accepted = Take<ClientAcceptedEventArgs>(events);
			Assert.True(accepted.Accepted);
			Assert.Equal(SimulatorServer.Version, accepted.ZusiVersion);

			client.RequestData(new[] { ZFtdID.Geschwindigkeit, ZFtdID.Notbremssystem_Ventil, ZFtdID.Zugbeeinflussung, ZFtdID.Sifa },
				new[] { ZProgID.Zugnummer, ZProgID.Buchfahrplan }, false);
			client.SendInput(new KeyboardCommandIncrUp(1));
			// The server answers NEEDED_DATA with its acknowledgment before any data, so this is
			// the next event after acceptance.
			Assert.True(Take<AcknowledgeEventArgs>(events).Acknowledge);

			// Uses a dictionary so the checks don't depend on the order of values within DATA_FTD.
			var cab = Enumerable.Range(0, 3).Select(_ => Take<DriverCabEventArgs>(events)).ToDictionary(e => e.ID, e => e.Value);
			Assert.Equal(22.5f, cab[ZFtdID.Geschwindigkeit]);
			Assert.Equal("NBÜ 2004", Assert.IsType<Notbremssystem>(cab[ZFtdID.Notbremssystem_Ventil]).Bauart);
			var ti = Assert.IsType<TrainInfluence>(cab[ZFtdID.Zugbeeinflussung]);
			Assert.Equal("4711", ti.IndusiSettings.TrainNumber);
			Assert.Equal((StatusTrainInfluence.Warnung1000, Melderbild.VorsichtFahrt, true), (ti.IndusiRunningData.Status, ti.IndusiRunningData.Info, ti.IndusiRunningData.LMO));

			// The program values come after the cab values, and nothing else came before them.
			var prog = Enumerable.Range(0, 2).Select(_ => Take<ProgramDataEventArgs>(events)).ToDictionary(e => e.ID, e => e.Value);
			Assert.Equal("12345", prog[ZProgID.Zugnummer]);
			// The Buchfahrplan line's XML is parsed by the client, and its BremsH attribute
			// becomes 142.
			Assert.Equal(142, Assert.IsType<Buchfahrplan>(prog[ZProgID.Buchfahrplan]).BremsH);

			// Waits for the server thread to log the input. If the line never arrives, the
			// Assert.Contains below fails.
			SpinWait.SpinUntil(() => text().Contains("INPUT "), 5000);
			// No command was passed to KeyboardCommandIncrUp, so Kommando=2 is the one it chose
			// for Zuordnung 1.
			Assert.Contains("INPUT Zuordnung=1 Kommando=2 Aktion=IncrUp Schalterpos=0", text());
		}

		[Fact]
		public void UnreadableAndUnknownMessagesAreReportedAndTheSessionGoesOn()
		{
			// Uses a bare listener so the test can write arbitrary bytes to the client.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var events = new BlockingCollection<EventArgs>();
			using var client = new FahrpultClient();
			// Only category 1 is collected, so the category 0 connection message stays out of the
			// queue.
			client.DebugMessage += (s, e) => { if (e.Category == 1) events.Add(e); };
			client.DriverCabData += (s, e) => events.Add(e);
			client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, new ZHello("Test", "1.0"));
			using var simulator = listener.AcceptTcpClient();
			listener.Stop();

			// A combination switch whose function node ends with -2 instead of its end marker.
			var function = Node(5, Word(5, 3));
			var combiSwitch = Node(2, function.Take(function.Length - 4).Concat(BitConverter.GetBytes(-2)).ToArray());
			// Sends three messages in one write. The broken CombiSwitch makes its message
			// unreadable, 0x000F is unknown and gets dumped, and the cab value shows the session
			// still works. CopyNode treats -2 as an end marker, so the message boundaries stay
			// aligned.
			simulator.GetStream().Write(Node(2, Node(0x0B, combiSwitch)).Concat(Node(2, Node(0x0F, Byte(1, 7))))
				.Concat(Node(2, Node(0x0A, Single((short)ZFtdID.Geschwindigkeit, 22.5f)))).ToArray());
			Assert.StartsWith("message not readable", Take<DebugMessageEventArgs>(events).Message);
			var dump = Take<DebugMessageEventArgs>(events).Message;
			Assert.StartsWith("unknown message 0x0002/0x000F", dump);
			// DumpNode writes UTF-8 without a byte-order mark.
			Assert.DoesNotContain('\uFEFF', dump);
			Assert.Equal(22.5f, Take<DriverCabEventArgs>(events).Value);
		}

		[Fact]
		public void ARefusedClientEndsItsSessionWithEvents()
		{
			var events = new BlockingCollection<EventArgs>();
			using var server = new SimulatorServer(0, Script, TextWriter.Null);
			// A client type other than ZClientType.Fahrpult is refused by the server.
			using var client = Connect(server, new ZHello((ZClientType)1, "Other", "1.0"), events);

			Assert.False(Take<ClientAcceptedEventArgs>(events).Accepted);
			// ReadAckHello disconnects right after raising ClientAccepted, so Disconnected's
			// EventArgs.Empty is the next event.
			Assert.Equal(EventArgs.Empty, Take<EventArgs>(events));
		}
	}
}
