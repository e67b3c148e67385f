// The stand-in for the simulator's TCP server (the simulator is a Windows program that no machine here has).
// Script, one value per line (blank lines and lines starting with # are ignored, numbers in invariant culture):
//   ftd <ZFtdID> <number>              a Single attribute of DATA_FTD, attribute id = the ZFtdID value
//   node <ZFtdID> <item> ...           a child node of DATA_FTD, node id = the ZFtdID value, holding the items
//       <id>:byte=<n> | <id>:word=<n> | <id>:string=<text>   an attribute
//       <id> { <item> ... }            a child node (may nest; braces may stand alone or touch: 5{ 1:byte=2 })
//       Text with spaces or braces goes in "double quotes"; node strings are written in code page 1252.
//   prog <ZProgID> <text to end of line>   a DATA_PROG attribute: a byte for Ladepause, else the text (UTF-8)
//   key <Zuordnung> <Kommando> <KeyboardAction> <Schalterpos> <Parameter>   a keyboard node of DATA_OPERATION
// Ids are ZFtdID/ZProgID/KeyboardAction member names (or numbers). A bad line is reported and skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using FahrpultLib;

namespace Simulator
{
	public sealed class SimulatorServer : IDisposable
	{
		public const string Version = "stand-in 1.0";
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		static SimulatorServer()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		private readonly int _port;
		private readonly TextWriter _output;
		private readonly object _gate = new object();
		// encoded attribute or node, script order
		private readonly List<(int Id, byte[] Bytes)> _ftd = new List<(int Id, byte[] Bytes)>();
		private readonly List<(int Id, byte[] Bytes)> _prog = new List<(int Id, byte[] Bytes)>();
		// encoded keyboard nodes
		private readonly List<byte[]> _keys = new List<byte[]>();
		private TcpListener _listener;
		private TcpClient _current;
		private Thread _thread;
		private volatile bool _stopping;

		public int Port { get; private set; }

		public SimulatorServer(int port, IEnumerable<string> scriptLines, TextWriter output)
		{
			_port = port;
			_output = output ?? TextWriter.Null;
			int n = 0;
			foreach (var line in scriptLines ?? Enumerable.Empty<string>())
			{
				n++;
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#'))
					continue;
				try
				{
					ParseLine(line);
				}
				catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
				{
					Log(string.Format("SCRIPT ERROR line {0}: {1}: {2}", n, e.Message, line.Trim()));
				}
			}
		}

		public void Start()
		{
			// This stub listens only on the loopback address, so clients on other machines cannot
			// reach it, unlike the simulator, whose server also accepts desks on other computers.
			_listener = new TcpListener(IPAddress.Loopback, _port);
			_listener.Start();
			Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			Log("LISTEN 127.0.0.1:" + Port);
			_thread = new Thread(AcceptLoop) { IsBackground = true, Name = "SimulatorServer" };
			_thread.Start();
		}

		public void Stop()
		{
			if (_stopping)
				return;
			_stopping = true;
			_listener?.Stop();
			lock (_gate)
			{
				_current?.Dispose();
			}
			_thread?.Join(2000);
		}

		public void Dispose()
		{
			Stop();
		}

		private void Log(string line)
		{
			lock (_output)
			{
				_output.WriteLine(line);
				_output.Flush();
			}
		}

		private void ParseLine(string line)
		{
			var t = Tokenize(line);
			switch (t[0])
			{
				case "ftd":
					if (t.Count != 3)
						throw new FormatException("expected: ftd <ZFtdID> <number>");
					int fid = (int)Id<ZFtdID>(t[1]);
					float value = float.Parse(t[2], Inv);
					_ftd.Add((fid, Build(w => Attr(w, fid, BitConverter.GetBytes(value)))));
					break;
				case "node":
					if (t.Count < 2)
						throw new FormatException("expected: node <ZFtdID> <item> ...");
					int nid = (int)Id<ZFtdID>(t[1]);
					int i = 2;
					_ftd.Add((nid, Build(w => Node(w, nid, v => Items(t, ref i, v, false)))));
					break;
				case "prog":
					var m = Regex.Match(line, @"^\s*prog\s+(\S+)(?:\s+(.*))?$");
					if (!m.Success)
						throw new FormatException("expected: prog <ZProgID> <text>");
					var pid = Id<ZProgID>(m.Groups[1].Value);
					string text = m.Groups[2].Value;
					byte[] data;
					if (pid == ZProgID.Ladepause)
						data = new[] { byte.Parse(text.Trim(), Inv) };
					else
						data = Encoding.UTF8.GetBytes(text);
					_prog.Add(((int)pid, Build(w => Attr(w, (int)pid, data))));
					break;
				case "key":
					if (t.Count != 6)
						throw new FormatException("expected: key <Zuordnung> <Kommando> <KeyboardAction> <Schalterpos> <Parameter>");
					short zu = short.Parse(t[1], Inv);
					short ko = short.Parse(t[2], Inv);
					short act = (short)Id<KeyboardAction>(t[3]);
					short pos = short.Parse(t[4], Inv);
					float par = float.Parse(t[5], Inv);
					_keys.Add(Build(w => Node(w, 0x0001, v =>
					{
						Attr(v, 1, BitConverter.GetBytes(zu));
						Attr(v, 2, BitConverter.GetBytes(ko));
						Attr(v, 3, BitConverter.GetBytes(act));
						Attr(v, 4, BitConverter.GetBytes(pos));
						Attr(v, 5, BitConverter.GetBytes(par));
					})));
					break;
				default:
					throw new FormatException(string.Format("unknown keyword '{0}'", t[0]));
			}
		}

		private static T Id<T>(string s) where T : struct, Enum
		{
			if (!s.Contains(',') && Enum.TryParse(s, false, out T v))
				return v;
			throw new FormatException(string.Format("'{0}' is not a {1}", s, typeof(T).Name));
		}

		/// <summary>
		/// Splits at whitespace outside double quotes (which are dropped); { and } outside quotes are
		/// tokens of their own.
		/// </summary>
		private static List<string> Tokenize(string line)
		{
			var list = new List<string>();
			var sb = new StringBuilder();
			bool quoted = false;
			bool any = false;
			void Flush()
			{
				if (any)
					list.Add(sb.ToString());
				sb.Clear();
				any = false;
			}
			foreach (char c in line)
			{
				if (c == '"')
				{
					quoted = !quoted;
					any = true;
				}
				else if (!quoted && char.IsWhiteSpace(c))
					Flush();
				else if (!quoted && (c == '{' || c == '}'))
				{
					Flush();
					list.Add(c.ToString());
				}
				else
				{
					sb.Append(c);
					any = true;
				}
			}
			if (quoted)
				throw new FormatException("unterminated \"");
			Flush();
			return list;
		}

		private static void Items(List<string> t, ref int i, BinaryWriter w, bool nested)
		{
			while (i < t.Count)
			{
				string s = t[i++];
				if (s == "}")
				{
					if (nested)
						return;
					throw new FormatException("unexpected }");
				}
				if (i < t.Count && t[i] == "{")
				{
					i++;
					w.Write(0);
					w.Write(ushort.Parse(s, Inv));
					Items(t, ref i, w, true);
					w.Write(-1);
					continue;
				}
				int colon = s.IndexOf(':');
				int eq = colon < 0 ? -1 : s.IndexOf('=', colon);
				if (eq < 0)
					throw new FormatException(string.Format("bad item '{0}'", s));
				ushort id = ushort.Parse(s.Substring(0, colon), Inv);
				string val = s.Substring(eq + 1);
				string type = s.Substring(colon + 1, eq - colon - 1);
				byte[] data;
				if (type == "byte")
					data = new[] { byte.Parse(val, Inv) };
				else if (type == "word")
					data = BitConverter.GetBytes(Word(val));
				else if (type == "string")
					data = Encoding.GetEncoding(1252).GetBytes(val);
				else
					throw new FormatException(string.Format("unknown type '{0}' in '{1}'", type, s));
				Attr(w, id, data);
			}
			if (nested)
				throw new FormatException("missing }");
		}

		private static ushort Word(string v)
		{
			int k = int.Parse(v, Inv);
			if (k < short.MinValue || k > ushort.MaxValue)
				throw new OverflowException("word out of range: " + v);
			return (ushort)k;
		}

		private static byte[] Build(Action<BinaryWriter> f)
		{
			var ms = new MemoryStream();
			using (var w = new BinaryWriter(ms))
			{
				f(w);
			}
			return ms.ToArray();
		}

		private static void Attr(BinaryWriter w, int id, byte[] data)
		{
			w.Write(data.Length + 2);
			w.Write((ushort)id);
			w.Write(data);
		}

		private static void Node(BinaryWriter w, int id, Action<BinaryWriter> content)
		{
			w.Write(0);
			w.Write((ushort)id);
			content(w);
			w.Write(-1);
		}

		private static byte[] Message(int top, int id, Action<BinaryWriter> content)
		{
			return Build(w => Node(w, top, v => Node(v, id, content)));
		}

		private sealed class Msg
		{
			public ushort Id;
			public List<(ushort Id, byte[] Data)> Attrs = new List<(ushort Id, byte[] Data)>();
			public List<Msg> Nodes = new List<Msg>();
			public byte[] Raw;
		}

		/// <summary>
		/// Reads a node's content up to and including its end marker; Raw keeps those bytes as received.
		/// </summary>
		private static Msg ReadContent(BinaryReader r, ushort id)
		{
			var m = new Msg { Id = id };
			var raw = new MemoryStream();
			var w = new BinaryWriter(raw);
			while (true)
			{
				int len = r.ReadInt32();
				w.Write(len);
				if (len < 0)
					break;
				if (len == 1 || len > 16 << 20)
					throw new InvalidDataException("bad length " + len);
				ushort cid = r.ReadUInt16();
				w.Write(cid);
				if (len == 0)
				{
					var c = ReadContent(r, cid);
					m.Nodes.Add(c);
					w.Write(c.Raw);
					continue;
				}
				var d = r.ReadBytes(len - 2);
				if (d.Length < len - 2)
					throw new EndOfStreamException();
				m.Attrs.Add((cid, d));
				w.Write(d);
			}
			m.Raw = raw.ToArray();
			return m;
		}

		private void AcceptLoop()
		{
			while (!_stopping)
			{
				TcpClient c;
				try
				{
					// A new client is accepted only after the current one has disconnected, so
					// this stub serves one client at a time, unlike the simulator, which serves
					// several at once.
					c = _listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					if (_stopping)
						break;
					Thread.Sleep(50);
					continue;
				}
				lock (_gate)
				{
					if (_stopping)
					{
						c.Dispose();
						break;
					}
					_current = c;
				}
				string who = c.Client.RemoteEndPoint?.ToString();
				Log("CONNECT " + who);
				try
				{
					Serve(c);
					Log("DISCONNECT " + who);
				}
				catch (Exception e)
				{
					if (!_stopping)
						Log(string.Format("DISCONNECT {0}: {1}: {2}", who, e.GetType().Name, e.Message));
				}
				finally
				{
					lock (_gate)
					{
						_current = null;
					}
					c.Dispose();
				}
			}
		}

		private void Serve(TcpClient c)
		{
			var s = c.GetStream();
			var r = new BinaryReader(s);
			while (true)
			{
				int start;
				try
				{
					start = r.ReadInt32();
				}
				catch (EndOfStreamException)
				{
					return;
				}
				if (start != 0)
					throw new InvalidDataException(string.Format("expected a node (0), got {0}", start));
				ushort top = r.ReadUInt16();
				var msg = ReadContent(r, top);
				foreach (var n in msg.Nodes)
				{
					if (top == 1 && n.Id == 0x0001)
					{
						if (!Hello(s, n))
						{
							Refuse(c);
							return;
						}
					}
					else if (top == 2 && n.Id == 0x0003)
						NeededData(s, n);
					else if (top == 2 && n.Id == 0x010A)
					{
						foreach (var k in n.Nodes.Where(k => k.Id == 0x0001))
							LogInput(k);
					}
					else
						Log(string.Format("IGNORED message 0x{0:X4}/0x{1:X4}", top, n.Id));
				}
			}
		}

		private void LogInput(Msg k)
		{
			try
			{
				var kc = new KeyboardCommand(new BinaryReader(new MemoryStream(k.Raw)));
				Log(string.Format("INPUT Zuordnung={0} Kommando={1} Aktion={2} Schalterpos={3} Parameter={4}",
					kc.Zuordnung, kc.Kommando, kc.Aktion, kc.Schalterpos, kc.Parameter.ToString(Inv)));
			}
			catch (Exception e)
			{
				Log("INPUT undecodable: " + e.Message);
			}
		}

		private bool Hello(NetworkStream s, Msg n)
		{
			byte[] AttrData(int id) => n.Attrs.FirstOrDefault(a => a.Id == id).Data ?? Array.Empty<byte>();
			int type = AttrData(2).Length >= 2 ? BitConverter.ToInt16(AttrData(2), 0) : -1;
			bool ok = type == (int)ZClientType.Fahrpult;
			Log(string.Format("HELLO {0} {1} type {2}: {3}", Encoding.UTF8.GetString(AttrData(3)), Encoding.UTF8.GetString(AttrData(4)), type, ok ? "accepted" : "refused"));
			s.Write(Message(1, 0x0002, w =>
			{
				Attr(w, 1, Encoding.UTF8.GetBytes(Version));
				Attr(w, 2, Encoding.UTF8.GetBytes(ok ? "connected to the simulator's stand-in" : "only a driver's desk (type 2) may connect"));
				Attr(w, 3, new[] { (byte)(ok ? 0 : 1) });
			}));
			return ok;
		}

		/// <summary>
		/// Sends FIN after the refusal and drains what the client still sends, so the close does not
		/// reset the answer away.
		/// </summary>
		private static void Refuse(TcpClient c)
		{
			try
			{
				c.Client.Shutdown(SocketShutdown.Send);
				c.Client.ReceiveTimeout = 1000;
				var b = new byte[4096];
				while (c.Client.Receive(b) > 0)
				{
				}
			}
			catch (Exception)
			{
			}
		}

		private void NeededData(NetworkStream s, Msg n)
		{
			HashSet<int> Ids(int node) => n.Nodes.Where(x => x.Id == node).SelectMany(x => x.Attrs)
				.Where(a => a.Id == 1 && a.Data.Length >= 2).Select(a => (int)BitConverter.ToUInt16(a.Data, 0)).ToHashSet();
			string Names<T>(HashSet<int> ids) where T : struct, Enum => ids.Count == 0
				? "(none)" : string.Join(" ", ids.Select(i => Enum.ToObject(typeof(T), i).ToString()));
			var ftd = Ids(0x000A);
			var prog = Ids(0x000C);
			bool op = n.Nodes.Any(x => x.Id == 0x000B);
			Log(string.Format("NEEDED_DATA ftd: {0}, prog: {1}, operation: {2}", Names<ZFtdID>(ftd), Names<ZProgID>(prog), op ? "yes" : "no"));
			s.Write(Message(2, 0x0004, w => Attr(w, 1, new byte[] { 0 })));
			// In this stub, each scripted entry whose id was requested is sent once, right after
			// the acknowledgement, and no further values follow. The simulator instead keeps
			// sending values as they change while the client stays connected.
			var f = _ftd.Where(e => ftd.Contains(e.Id)).ToList();
			if (f.Count > 0)
			{
				Log(string.Format("SENT DATA_FTD {0} entries", f.Count));
				s.Write(Message(2, 0x000A, w => f.ForEach(e => w.Write(e.Bytes))));
			}
			var p = _prog.Where(e => prog.Contains(e.Id)).ToList();
			if (p.Count > 0)
			{
				Log(string.Format("SENT DATA_PROG {0} entries", p.Count));
				s.Write(Message(2, 0x000C, w => p.ForEach(e => w.Write(e.Bytes))));
			}
			if (op && _keys.Count > 0)
			{
				Log(string.Format("SENT DATA_OPERATION {0} keys", _keys.Count));
				s.Write(Message(2, 0x000B, w => _keys.ForEach(k => w.Write(k))));
			}
		}
	}
}
