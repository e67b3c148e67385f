using System;
using System.IO;
using System.Linq;
using System.Text;

namespace DeskTests
{
	/// <summary>
	/// Builds tagged byte streams in the simulator's framing for the parser tests.
	/// </summary>
	static class Frames
	{
		public static byte[] Attr(short id, params byte[] data) =>
			BitConverter.GetBytes(data.Length + 2).Concat(BitConverter.GetBytes(id)).Concat(data).ToArray();

		public static byte[] Byte(short id, byte value) => Attr(id, value);
		public static byte[] Word(short id, short value) => Attr(id, BitConverter.GetBytes(value));
		public static byte[] Single(short id, float value) => Attr(id, BitConverter.GetBytes(value));
		public static byte[] Text(short id, string value, Encoding enc) => Attr(id, enc.GetBytes(value));

		public static byte[] Node(short id, params byte[][] content) =>
			BitConverter.GetBytes(0).Concat(BitConverter.GetBytes(id)).Concat(content.SelectMany(c => c)).Concat(End).ToArray();

		public static readonly byte[] End = BitConverter.GetBytes(-1);

		/// <summary>
		/// A reader over the content followed by an end marker, as a parser sees a node's inside.
		/// </summary>
		public static BinaryReader Reader(params byte[][] content) =>
			new BinaryReader(new MemoryStream(content.SelectMany(c => c).Concat(End).ToArray()));

		/// <summary>
		/// True when the reader stands at the end marker, which the parser left for its caller.
		/// </summary>
		public static bool AtEndMarker(BinaryReader br) => br.ReadInt32() == -1 && br.BaseStream.Position == br.BaseStream.Length;
	}
}
