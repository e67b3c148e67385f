/*
 * Speaks the simulator's binary node protocol over TCP for a driver's desk. Connect opens the
 * socket, starts a background read thread and sends HELLO. After that, RequestData and SendInput
 * may be called from any thread, because Send builds each message in memory and writes it under a
 * lock. The read thread buffers each incoming top-level node whole, and HandleMessage hands its
 * child nodes to readers; each reader stops before its end marker, which its caller consumes. All
 * events from incoming data are raised on that thread, and Disconnect closes the socket at most
 * once, which also ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SovomaLib;
using ZusiKlassenLib.Buchfahrplan;

namespace FahrpultLib
{
	/// <summary>
	/// The driver's desk's connection to the simulator: sends HELLO, NEEDED_DATA and INPUT, and
	/// reads the simulator's messages on its own thread, raising one event per value. Debug
	/// messages use category 0 for the connection and 1 for data it does not know.
	/// </summary>
	public class FahrpultClient : Disposable
	{
		public event EventHandler<ClientAcceptedEventArgs> ClientAccepted;
		public event EventHandler<AcknowledgeEventArgs> Acknowledged;
		public event EventHandler<DriverCabEventArgs> DriverCabData;
		public event EventHandler<ProgramDataEventArgs> ProgramData;
		public event EventHandler<InputEventArgs> InputData;
		public event EventHandler<DebugMessageEventArgs> DebugMessage;
		/// <summary>
		/// Raised once when the session ends: lost connection, refusal or Disconnect.
		/// </summary>
		public event EventHandler Disconnected;

		private TcpClient _tcp;
		private Stream _stream;
		/// <summary>
		/// Holds 0 while open and 1 once Disconnect has run. It is swapped atomically so that
		/// closing and the Disconnected event happen once.
		/// </summary>
		private int _closed;
		private readonly object _sendLock = new object();

		/// <summary>
		/// Connects to the host and port and sends HELLO built from the given ZHello.
		/// </summary>
		public void Connect(string host, int port, ZHello hello)
		{
			// Connect must come first, because _stream, which Send writes to, is set only here.
			// The read thread starts before HELLO is sent, so ClientAccepted is raised on that
			// thread and may arrive before Connect returns.
			_tcp = new TcpClient();
			_tcp.Connect(host, port);
			_stream = _tcp.GetStream();
			OnDebug(0, string.Format("connected to {0}:{1}", host, port));
			new Thread(ReadLoop) { IsBackground = true, Name = "FahrpultClient" }.Start();

			var helloStream = (Stream)hello;
			// Rewinds the stream so that CopyTo sends all of it, even if the stream was read
			// before.
			helloStream.Position = 0;
			Send(0x0001, 0x0001, m => helloStream.CopyTo(m));
		}

		/// <summary>
		/// Sends NEEDED_DATA for the cab values, the program values and, when asked, the operation
		/// data (the driver's inputs).
		/// </summary>
		public void RequestData(IEnumerable<ZFtdID> ftdIds, IEnumerable<ZProgID> progIds, bool operationData)
		{
			Send(0x0002, 0x0003, m =>
			{
				// Nodes 0x000A and 0x000C are always written, even when empty. Node 0x000B is
				// written only when operation data is wanted, and it has no attributes.
				WriteNodeStart(m, 0x000A);
				foreach (var id in ftdIds)
					m.WriteAttribute(0x0001, (short)id);
				WriteNodeEnd(m);
				if (operationData)
				{
					WriteNodeStart(m, 0x000B);
					WriteNodeEnd(m);
				}
				WriteNodeStart(m, 0x000C);
				foreach (var id in progIds)
					m.WriteAttribute(0x0001, (short)id);
				WriteNodeEnd(m);
			});
		}

		/// <summary>
		/// Sends a keyboard command as INPUT.
		/// </summary>
		public void SendInput(IInput input)
		{
			// Only a KeyboardCommandGeneric<float> passes the as-cast; any other input, or null,
			// throws. Its Data holds the command's attributes, which are wrapped here in node
			// 0x0001.
			var data = (input as KeyboardCommandGeneric<float>)?.Data
				?? throw new ArgumentException("Only keyboard commands can be sent.", nameof(input));
			Send(0x0002, 0x010A, m =>
			{
				WriteNodeStart(m, 0x0001);
				m.Write(data, 0, data.Length);
				WriteNodeEnd(m);
			});
		}

		public void Disconnect()
		{
			// Only the first caller gets 0 back. So a user's call, a refusal and the read loop's
			// final call together close the socket and raise Disconnected once.
			if (Interlocked.Exchange(ref _closed, 1) == 0)
			{
				_tcp?.Close();
				OnDebug(0, "disconnected");
				Disconnected?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Disconnect();
		}

		/// <summary>
		/// Every message is two nested nodes, group then message id; HELLO, for example, is
		/// 0x0001/0x0001. Writing the finished buffer under _sendLock keeps messages from different
		/// threads from interleaving on the socket. GetBuffer avoids a copy, and m.Length limits
		/// the write to the bytes actually written.
		/// </summary>
		private void Send(short group, short message, Action<Stream> writeContent)
		{
			var m = new MemoryStream();
			WriteNodeStart(m, group);
			WriteNodeStart(m, message);
			writeContent(m);
			WriteNodeEnd(m);
			WriteNodeEnd(m);
			lock (_sendLock)
			{
				_stream.Write(m.GetBuffer(), 0, (int)m.Length);
			}
		}

		/// <summary>
		/// A node starts with a length of 0 and a 2-byte id, both written by BitConverter in the
		/// machine's byte order.
		/// </summary>
		private static void WriteNodeStart(Stream s, short id)
		{
			s.Write(BitConverter.GetBytes(0), 0, 4);
			s.Write(BitConverter.GetBytes(id), 0, 2);
		}

		private static void WriteNodeEnd(Stream s)
		{
			// A length of -1 (bytes FF FF FF FF) ends a node.
			s.Write(BitConverter.GetBytes(-1), 0, 4);
		}

		/// <summary>
		/// Reads whole top-level messages into memory, since the parsers step back in their stream,
		/// and handles each; any failure of the connection ends the session.
		/// </summary>
		private void ReadLoop()
		{
			try
			{
				var net = new BinaryReader(_stream);
				while (true)
				{
					var m = new MemoryStream();
					var copy = new BinaryWriter(m);
					int start = net.ReadInt32();
					// Each top-level message must start as a node. Anything else means the stream
					// is no longer aligned, so the exception ends the session.
					if (start != 0)
						throw new InvalidDataException(string.Format("node expected, but {0} found", start));
					copy.Write(start);
					CopyNode(net, copy);
					m.Position = 0;
					// A parsing error in one message is reported in category 1 and the loop goes
					// on with the next message. Any other exception, including one thrown by an
					// event handler, reaches the outer catch and ends the session.
					try
					{
						HandleMessage(new BinaryReader(m));
					}
					catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is ArgumentException || ex is InvalidOperationException)
					{
						OnDebug(1, "message not readable: " + ex.Message);
					}
				}
			}
			catch (Exception ex)
			{
				// After Disconnect the failing read is expected, so only an unexpected loss is
				// reported.
				if (Volatile.Read(ref _closed) == 0)
					OnDebug(0, "connection lost: " + ex.Message);
			}
			Disconnect();
		}

		/// <summary>
		/// Copies a node's id and content byte for byte, recursing into child nodes. Any negative
		/// length counts as the end marker, so a wrong marker such as -2 still ends the copy and
		/// the next message stays aligned.
		/// </summary>
		private static void CopyNode(BinaryReader r, BinaryWriter w)
		{
			w.Write(r.ReadInt16());
			while (true)
			{
				int len = r.ReadInt32();
				w.Write(len);
				if (len < 0)
					return;
				if (len == 0)
					CopyNode(r, w);
				else
					w.Write(r.ReadBytes(len));
			}
		}

		private void HandleMessage(BinaryReader br)
		{
			// Reads the 0 start marker, which ReadLoop has already checked.
			br.ReadInt32();
			short group = br.ReadInt16();
			int len;
			while ((len = br.ReadInt32()) >= 0)
			{
				short id = br.ReadInt16();
				// Attributes directly under the group are skipped. The length includes the 2-byte
				// id, hence len - 2.
				if (len > 0)
					br.Skip(len - 2);
				else
				{
					if (group == 0x0001 && id == 0x0002)
						ReadAckHello(br);
					else if (group == 0x0002 && id == 0x0004)
						Acknowledged?.Invoke(this, new AcknowledgeEventArgs(ReadResult(br) == 0));
					else if (group == 0x0002 && id == 0x000A)
						ReadCabData(br);
					else if (group == 0x0002 && id == 0x000B)
						ReadOperationData(br);
					else if (group == 0x0002 && id == 0x000C)
						ReadProgramData(br);
					else
						DumpNode(br, string.Format("unknown message 0x{0:X4}/0x{1:X4}", group, id));
					// Each reader stops before the message node's end marker. It is consumed here
					// so that the loop next sees another child or the group's end.
					br.ReadInt32();
				}
			}
		}

		/// <summary>
		/// Reads the attributes of a node, which holds no child nodes, up to its end marker, which is
		/// left for the caller.
		/// </summary>
		private static void ReadAttributes(BinaryReader br, Action<short, int> read)
		{
			int len;
			while ((len = br.ReadInt32()) >= 0)
			{
				short id = br.ReadInt16();
				// end is computed before the callback runs, so whatever the callback reads, or
				// doesn't, the stream moves to the next attribute. For example, length 3 with id 1
				// leaves one data byte, and end = position + 1.
				long end = br.BaseStream.Position + len - 2;
				read(id, len - 2);
				br.BaseStream.Position = end;
			}
			// Steps back over the -1 just read so that the caller consumes the end marker.
			br.BaseStream.Seek(-4, SeekOrigin.Current);
		}

		private static int ReadResult(BinaryReader br)
		{
			// Stays -1 when attribute 1 is missing, which AcknowledgeEventArgs receives as false.
			int result = -1;
			ReadAttributes(br, (id, size) => { if (id == 0x0001) result = br.ReadByte(); });
			return result;
		}

		private void ReadAckHello(BinaryReader br)
		{
			string version = null, info = null;
			int result = -1;
			ReadAttributes(br, (id, size) =>
			{
				if (id == 0x0001)
					version = br.ReadString(size);
				else if (id == 0x0002)
					info = br.ReadString(size);
				else if (id == 0x0003)
					result = br.ReadByte();
			});
			ClientAccepted?.Invoke(this, new ClientAcceptedEventArgs(result == 0, version, info));
			// A missing result stays -1 and counts as a refusal. ClientAccepted is raised before
			// Disconnect, so handlers see it before Disconnected. Closing the socket then ends the
			// read loop without a "connection lost" message.
			if (result != 0)
			{
				OnDebug(0, "refused by the simulator");
				Disconnect();
			}
		}

		private void ReadCabData(BinaryReader br)
		{
			int len;
			while ((len = br.ReadInt32()) >= 0)
			{
				// Ids are read unsigned and cast, so an id that is not a ZFtdID member still
				// raises an event when it is a 6-byte attribute.
				var id = (ZFtdID)br.ReadUInt16();
				object value = null;
				// A node (length 0) is built by its type's constructor, which stops before the end
				// marker read below.
				if (len == 0)
				{
					switch (id)
					{
						case ZFtdID.Notbremssystem_Ventil:
							value = new Notbremssystem(br);
							break;
						case ZFtdID.Sifa:
							value = new Sifa(br);
							break;
						case ZFtdID.Tueren:
							value = new Tueren(br);
							break;
						case ZFtdID.Zugbeeinflussung:
							value = new TrainInfluence(br);
							break;
						case ZFtdID.Fahrzeug:
							value = new Fahrzeug(br);
							break;
						default:
							DumpNode(br, "unknown cab value node " + id);
							break;
					}
					br.ReadInt32();
				}
				else if (len == 6)
				{
					// Length 6 is the 2-byte id plus 4 bytes of data, read as a Single except for
					// the two Stromabnehmer ids.
					if (id == ZFtdID.Stromabnehmer_Vorn || id == ZFtdID.Stromabnehmer_Hinten)
						value = new Stromabnehmer(br);
					else
						value = br.ReadSingle();
				}
				else
					br.Skip(len - 2);
				// Skipped attributes of other lengths and unknown nodes leave value null and raise
				// no event.
				if (value != null)
					DriverCabData?.Invoke(this, new DriverCabEventArgs(id, value));
			}
			br.BaseStream.Seek(-4, SeekOrigin.Current);
		}

		private void ReadOperationData(BinaryReader br)
		{
			int len;
			while ((len = br.ReadInt32()) >= 0)
			{
				short id = br.ReadInt16();
				IInput input = null;
				if (len > 0)
					br.Skip(len - 2);
				else
				{
					// Node 0x0001 becomes a KeyboardCommand and node 0x0002 a CombiSwitch. Each
					// constructor stops before the end marker, which is read below.
					if (id == 0x0001)
						input = new KeyboardCommand(br);
					else if (id == 0x0002)
						input = new CombiSwitch(br);
					else
						DumpNode(br, string.Format("unknown operation data 0x{0:X4}", id));
					br.ReadInt32();
				}
				if (input != null)
					InputData?.Invoke(this, new InputEventArgs(input));
			}
			br.BaseStream.Seek(-4, SeekOrigin.Current);
		}

		private void ReadProgramData(BinaryReader br)
		{
			ReadAttributes(br, (id, size) =>
			{
				var progId = (ZProgID)id;
				object value;
				// Ladepause is one byte. Every other id is read as a string of the attribute's
				// size, which the tests show is null for size 0; a null value raises no event.
				if (progId == ZProgID.Ladepause)
					value = br.ReadByte();
				else
					value = br.ReadString(size);
				if (progId == ZProgID.Buchfahrplan && value != null)
				{
					try
					{
						// The timetable text is parsed into a Buchfahrplan. A parse error is
						// reported in category 1 and only that value is dropped; the remaining
						// attributes are still read.
						value = new Buchfahrplan((string)value);
					}
					catch (Exception ex) when (ex is System.Xml.XmlException || ex is InvalidDataException || ex is FormatException || ex is ArgumentException)
					{
						OnDebug(1, "timetable not readable: " + ex.Message);
						value = null;
					}
				}
				if (value != null)
					ProgramData?.Invoke(this, new ProgramDataEventArgs(progId, value));
			});
		}

		/// <summary>
		/// Reports a node's content as a debug message, reading it up to its end marker.
		/// </summary>
		private void DumpNode(BinaryReader br, string title)
		{
			var m = new MemoryStream();
			// UTF8Encoding(false) keeps a byte-order mark out of the message. leaveOpen keeps m
			// readable after disposing the writer flushes it.
			using (var writer = new StreamWriter(m, new UTF8Encoding(false), 1024, true))
			{
				br.Dump(writer, 1, 1);
			}
			OnDebug(1, title + Environment.NewLine + Encoding.UTF8.GetString(m.ToArray()));
		}

		private void OnDebug(int category, string message)
		{
			DebugMessage?.Invoke(this, new DebugMessageEventArgs(category, message));
		}
	}
}
