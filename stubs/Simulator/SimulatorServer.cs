// The stand-in for the simulator's TCP server (the simulator is a Windows program that no machine here has).
// Script, one value per line (blank lines and lines starting with # are ignored, numbers in invariant culture):
//   ftd <ZFtdID> <number>              a Single attribute of DATA_FTD, attribute id = the ZFtdID value
//   node <ZFtdID> <item> ...           a child node of DATA_FTD, node id = the ZFtdID value, holding the items
//       <id>:byte=<n> | <id>:word=<n> | <id>:int=<n> | <id>:single=<x> | <id>:string=<text>   an attribute
//       <id> { <item> ... }            a child node (may nest; braces may stand alone or touch: 5{ 1:byte=2 })
//       Text with spaces or braces goes in "double quotes"; node strings are written in code page 1252.
//   prog <ZProgID> <text to end of line>   a DATA_PROG attribute: a byte for Ladepause, else the text (UTF-8)
//   key <Zuordnung> <Kommando> <KeyboardAction> <Schalterpos> <Parameter>   a keyboard node of DATA_OPERATION
// Ids are ZFtdID/ZProgID/KeyboardAction member names (or numbers). A bad line is reported and skipped.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using FahrpultLib;

namespace Simulator;
public sealed class SimulatorServer : IDisposable
{
    public const string Version = "stand-in 1.0";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static SimulatorServer() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }

    readonly int _port;
    readonly TextWriter _output;
    readonly object _gate = new();
    readonly List<(int Id, byte[] Bytes)> _ftd = new(), _prog = new(); // encoded attribute or node, script order
    readonly List<byte[]> _keys = new();                                 // encoded keyboard nodes
    TcpListener _listener;
    TcpClient _current;
    Thread _thread;
    volatile bool _stopping;

    public int Port { get; private set; }

    public SimulatorServer(int port, IEnumerable<string> scriptLines, TextWriter output)
    {
        _port = port; _output = output ?? TextWriter.Null; int n = 0;
        foreach (var line in scriptLines ?? Enumerable.Empty<string>())
        {
            n++; if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#')) continue;
            try { ParseLine(line); }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            { Log($"SCRIPT ERROR line {n}: {e.Message}: {line.Trim()}"); }
        }
    }

    public void Start()
    {
        _listener = new TcpListener(IPAddress.Loopback, _port); _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        Log($"LISTEN 127.0.0.1:{Port}");
        (_thread = new Thread(AcceptLoop) { IsBackground = true, Name = "SimulatorServer" }).Start();
    }

    public void Stop()
    {
        if (_stopping) return;
        _stopping = true; _listener?.Stop();
        lock (_gate) _current?.Dispose();
        _thread?.Join(2000);
    }

    public void Dispose() => Stop();

    void Log(string line) { lock (_output) { _output.WriteLine(line); _output.Flush(); } }

    // ---- script ----
    void ParseLine(string line)
    {
        var t = Tokenize(line);
        switch (t[0])
        {
            case "ftd":
                if (t.Count != 3) throw new FormatException("expected: ftd <ZFtdID> <number>");
                int fid = (int)Id<ZFtdID>(t[1]);
                _ftd.Add((fid, Build(w => Attr(w, fid, Build(v => v.Write(float.Parse(t[2], Inv)))))));
                break;
            case "node":
                if (t.Count < 2) throw new FormatException("expected: node <ZFtdID> <item> ...");
                int nid = (int)Id<ZFtdID>(t[1]), i = 2;
                _ftd.Add((nid, Build(w => { w.Write(0); w.Write((ushort)nid); Items(t, ref i, w, false); w.Write(-1); })));
                break;
            case "prog":
                var m = Regex.Match(line, @"^\s*prog\s+(\S+)(?:\s+(.*))?$");
                if (!m.Success) throw new FormatException("expected: prog <ZProgID> <text>");
                var pid = Id<ZProgID>(m.Groups[1].Value);
                string text = m.Groups[2].Value;
                byte[] data = pid == ZProgID.Ladepause ? new[] { byte.Parse(text.Trim(), Inv) } : Encoding.UTF8.GetBytes(text);
                _prog.Add(((int)pid, Build(w => Attr(w, (int)pid, data))));
                break;
            case "key":
                if (t.Count != 6) throw new FormatException("expected: key <Zuordnung> <Kommando> <KeyboardAction> <Schalterpos> <Parameter>");
                short zu = short.Parse(t[1], Inv), ko = short.Parse(t[2], Inv), act = (short)Id<KeyboardAction>(t[3]), pos = short.Parse(t[4], Inv);
                float par = float.Parse(t[5], Inv);
                _keys.Add(Build(w => Node(w, 0x0001, v => { Attr(v, 1, Build(x => x.Write(zu))); Attr(v, 2, Build(x => x.Write(ko)));
                    Attr(v, 3, Build(x => x.Write(act))); Attr(v, 4, Build(x => x.Write(pos))); Attr(v, 5, Build(x => x.Write(par))); })));
                break;
            default: throw new FormatException($"unknown keyword '{t[0]}'");
        }
    }

    static T Id<T>(string s) where T : struct, Enum =>
        !s.Contains(',') && Enum.TryParse(s, false, out T v) ? v : throw new FormatException($"'{s}' is not a {typeof(T).Name}");

    // Splits at whitespace outside double quotes (which are dropped); { and } outside quotes are tokens of their own.
    static List<string> Tokenize(string line)
    {
        var list = new List<string>(); var sb = new StringBuilder(); bool quoted = false, any = false;
        void Flush() { if (any) list.Add(sb.ToString()); sb.Clear(); any = false; }
        foreach (char c in line)
        {
            if (c == '"') { quoted = !quoted; any = true; }
            else if (!quoted && char.IsWhiteSpace(c)) Flush();
            else if (!quoted && (c == '{' || c == '}')) { Flush(); list.Add(c.ToString()); }
            else { sb.Append(c); any = true; }
        }
        if (quoted) throw new FormatException("unterminated \"");
        Flush(); return list;
    }

    static void Items(List<string> t, ref int i, BinaryWriter w, bool nested)
    {
        while (i < t.Count)
        {
            string s = t[i++];
            if (s == "}") { if (nested) return; throw new FormatException("unexpected }"); }
            if (i < t.Count && t[i] == "{") { i++; w.Write(0); w.Write(ushort.Parse(s, Inv)); Items(t, ref i, w, true); w.Write(-1); continue; }
            int colon = s.IndexOf(':'), eq = colon < 0 ? -1 : s.IndexOf('=', colon);
            if (eq < 0) throw new FormatException($"bad item '{s}'");
            ushort id = ushort.Parse(s[..colon], Inv);
            string val = s[(eq + 1)..];
            byte[] data = s[(colon + 1)..eq] switch
            {
                "byte" => new[] { byte.Parse(val, Inv) },
                "word" => Build(x => x.Write(Word(val))),
                "int" => Build(x => x.Write(int.Parse(val, Inv))),
                "single" => Build(x => x.Write(float.Parse(val, Inv))),
                "string" => Encoding.GetEncoding(1252).GetBytes(val),
                var ty => throw new FormatException($"unknown type '{ty}' in '{s}'"),
            };
            Attr(w, id, data);
        }
        if (nested) throw new FormatException("missing }");
    }

    static ushort Word(string v) =>
        int.Parse(v, Inv) is var k && k >= short.MinValue && k <= ushort.MaxValue ? (ushort)k : throw new OverflowException($"word out of range: {v}");

    // ---- framing ----
    static byte[] Build(Action<BinaryWriter> f) { var ms = new MemoryStream(); using (var w = new BinaryWriter(ms)) f(w); return ms.ToArray(); }
    static void Attr(BinaryWriter w, int id, byte[] data) { w.Write(data.Length + 2); w.Write((ushort)id); w.Write(data); }
    static void Node(BinaryWriter w, int id, Action<BinaryWriter> content) { w.Write(0); w.Write((ushort)id); content(w); w.Write(-1); }
    static byte[] Message(int top, int id, Action<BinaryWriter> content) => Build(w => Node(w, top, v => Node(v, id, content)));

    sealed class Msg { public ushort Id; public List<(ushort Id, byte[] Data)> Attrs = new(); public List<Msg> Nodes = new(); public byte[] Raw; }

    // Reads a node's content up to and including its end marker; Raw keeps those bytes as received.
    static Msg ReadContent(BinaryReader r, ushort id)
    {
        var m = new Msg { Id = id }; var raw = new MemoryStream(); var w = new BinaryWriter(raw);
        for (int len = r.ReadInt32(); ; len = r.ReadInt32())
        {
            w.Write(len);
            if (len < 0) break;
            if (len == 1 || len > 16 << 20) throw new InvalidDataException($"bad length {len}");
            ushort cid = r.ReadUInt16(); w.Write(cid);
            if (len == 0) { var c = ReadContent(r, cid); m.Nodes.Add(c); w.Write(c.Raw); continue; }
            var d = r.ReadBytes(len - 2);
            if (d.Length < len - 2) throw new EndOfStreamException();
            m.Attrs.Add((cid, d)); w.Write(d);
        }
        m.Raw = raw.ToArray(); return m;
    }

    // ---- serving ----
    void AcceptLoop()
    {
        while (!_stopping)
        {
            TcpClient c;
            try { c = _listener.AcceptTcpClient(); }
            catch (Exception) { if (_stopping) break; Thread.Sleep(50); continue; }
            lock (_gate) { if (_stopping) { c.Dispose(); break; } _current = c; }
            string who = c.Client.RemoteEndPoint?.ToString();
            Log($"CONNECT {who}");
            try { Serve(c); Log($"DISCONNECT {who}"); }
            catch (Exception e) { if (!_stopping) Log($"DISCONNECT {who}: {e.GetType().Name}: {e.Message}"); }
            finally { lock (_gate) _current = null; c.Dispose(); }
        }
    }

    void Serve(TcpClient c)
    {
        var s = c.GetStream(); var r = new BinaryReader(s);
        while (true)
        {
            int start;
            try { start = r.ReadInt32(); } catch (EndOfStreamException) { return; }
            if (start != 0) throw new InvalidDataException($"expected a node (0), got {start}");
            ushort top = r.ReadUInt16();
            var msg = ReadContent(r, top);
            foreach (var n in msg.Nodes)
            {
                if (top == 1 && n.Id == 0x0001) { if (!Hello(s, n)) { Refuse(c); return; } }
                else if (top == 2 && n.Id == 0x0003) NeededData(s, n);
                else if (top == 2 && n.Id == 0x010A)
                    foreach (var k in n.Nodes.Where(k => k.Id == 0x0001))
                    try
                    {
                        var kc = new KeyboardCommand(new BinaryReader(new MemoryStream(k.Raw)));
                        Log($"INPUT Zuordnung={kc.Zuordnung} Kommando={kc.Kommando} Aktion={kc.Aktion} Schalterpos={kc.Schalterpos} Parameter={kc.Parameter.ToString(Inv)}");
                    }
                    catch (Exception e) { Log($"INPUT undecodable: {e.Message}"); }
                else Log($"IGNORED message 0x{top:X4}/0x{n.Id:X4}");
            }
        }
    }

    bool Hello(NetworkStream s, Msg n)
    {
        byte[] A(int id) => n.Attrs.FirstOrDefault(a => a.Id == id).Data ?? Array.Empty<byte>();
        int type = A(2).Length >= 2 ? BitConverter.ToInt16(A(2), 0) : -1;
        bool ok = type == (int)ZClientType.Fahrpult;
        Log($"HELLO {Encoding.UTF8.GetString(A(3))} {Encoding.UTF8.GetString(A(4))} type {type}: {(ok ? "accepted" : "refused")}");
        s.Write(Message(1, 0x0002, w =>
        {
            Attr(w, 1, Encoding.UTF8.GetBytes(Version));
            Attr(w, 2, Encoding.UTF8.GetBytes(ok ? "connected to the simulator's stand-in" : "only a driver's desk (type 2) may connect"));
            Attr(w, 3, new[] { (byte)(ok ? 0 : 1) });
        }));
        return ok;
    }

    // Sends FIN after the refusal and drains what the client still sends, so the close does not reset the answer away.
    static void Refuse(TcpClient c)
    {
        try { c.Client.Shutdown(SocketShutdown.Send); c.Client.ReceiveTimeout = 1000; var b = new byte[4096]; while (c.Client.Receive(b) > 0) { } }
        catch (Exception) { }
    }

    void NeededData(NetworkStream s, Msg n)
    {
        HashSet<int> Ids(int node) => n.Nodes.Where(x => x.Id == node).SelectMany(x => x.Attrs).Where(a => a.Id == 1 && a.Data.Length >= 2)
                                             .Select(a => (int)BitConverter.ToUInt16(a.Data, 0)).ToHashSet();
        var ftd = Ids(0x000A); var prog = Ids(0x000C); bool op = n.Nodes.Any(x => x.Id == 0x000B);
        string Names<T>(HashSet<int> ids) where T : struct, Enum => ids.Count == 0 ? "(none)" : string.Join(" ", ids.Select(i => Enum.ToObject(typeof(T), i).ToString()));
        Log($"NEEDED_DATA ftd: {Names<ZFtdID>(ftd)}, prog: {Names<ZProgID>(prog)}, operation: {(op ? "yes" : "no")}");
        s.Write(Message(2, 0x0004, w => Attr(w, 1, new byte[] { 0 })));
        var f = _ftd.Where(e => ftd.Contains(e.Id)).ToList();
        if (f.Count > 0) { Log($"SENT DATA_FTD {f.Count} entries"); s.Write(Message(2, 0x000A, w => f.ForEach(e => w.Write(e.Bytes)))); }
        var p = _prog.Where(e => prog.Contains(e.Id)).ToList();
        if (p.Count > 0) { Log($"SENT DATA_PROG {p.Count} entries"); s.Write(Message(2, 0x000C, w => p.ForEach(e => w.Write(e.Bytes)))); }
        if (op && _keys.Count > 0) { Log($"SENT DATA_OPERATION {_keys.Count} keys"); s.Write(Message(2, 0x000B, w => _keys.ForEach(k => w.Write(k)))); }
    }
}
