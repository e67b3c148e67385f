using System;
using System.IO;
using System.Text;

namespace SovomaLib
{
	public static class StreamEx
	{
		/// <summary>
		/// The number of bytes from the position to the end.
		/// </summary>
		public static long Remain(this Stream s)
		{
			return s.Length - s.Position;
		}

		/// <summary>
		/// Writes an attribute: Int32 length (id plus data), Int16 id, Int16 value.
		/// </summary>
		public static void WriteAttribute(this Stream s, short id, short value)
		{
			WriteAttribute(s, id, BitConverter.GetBytes(value));
		}

		/// <summary>
		/// Writes an attribute whose data is the string's bytes, with no terminator.
		/// </summary>
		public static void WriteAttribute(this Stream s, short id, string value)
		{
			WriteAttribute(s, id, Encoding.UTF8.GetBytes(value));
		}

		private static void WriteAttribute(Stream s, short id, byte[] data)
		{
			s.Write(BitConverter.GetBytes(data.Length + 2), 0, 4);
			s.Write(BitConverter.GetBytes(id), 0, 2);
			s.Write(data, 0, data.Length);
		}
	}
}
