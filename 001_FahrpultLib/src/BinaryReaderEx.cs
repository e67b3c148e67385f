/*
 * Extension methods for reading a length-prefixed binary node stream with a BinaryReader. The Try
 * readers compare the stream's Remain() with the bytes needed before reading, so a short stream
 * makes them return false with a zero value instead of reading. Dump relies on them to write a
 * recursive trace of nodes and attributes, while ReadString decodes text fields.
 */
using SovomaLib;
using System.IO;
using System.Text;

namespace FahrpultLib
{
	public static class BinaryReaderEx
	{
		/// <summary>
		/// Each item starts with an Int32 length. A length of 0 opens a child node: an Int16 id,
		/// then recursive contents, then a -1 closer. A positive n is an attribute whose n bytes
		/// include the Int16 id. A negative length is rewound so the caller sees the end marker. At
		/// level 0 only one item is dumped.
		/// </summary>
		public static void Dump(this BinaryReader br, StreamWriter writer, int indent, int level)
		{
			int len;
			if (!TryReadInt32(br, out len))
				return;
			if (len < 0)
			{
				br.BaseStream.Seek(-4, SeekOrigin.Current);
				return;
			}
			Utils.Dump(len, writer, indent);
			while (true)
			{
				if (len == 0)
				{
					short id;
					if (!TryReadInt16(br, out id))
						return;
					Utils.Dump(id, writer, indent);
					br.Dump(writer, indent + 1, level + 1);
					if (!TryReadInt32(br, out len))
						return;
					Utils.Dump(len, writer, indent);
					if (len != -1)
						return;
				}
				else
				{
					short id;
					if (!TryReadInt16(br, out id))
						return;
					Utils.Dump(id, writer, indent);
					byte[] data = new byte[len - 2];
					if (br.BaseStream.Remain() < len - 2)
						return;
					br.Read(data, 0, len - 2);
					Utils.Dump(data, writer, indent);
				}
				if (level > 0)
				{
					if (!TryReadInt32(br, out len))
						return;
					if (len < 0)
					{
						br.BaseStream.Seek(-4, SeekOrigin.Current);
						break;
					}
					else
						Utils.Dump(len, writer, indent);
				}
				else
					break;
			}
		}

		public static string ReadString(this BinaryReader r, int len, Encoding encoding = null)
		{
			if (len <= 0)
				return null;
			var data = r.ReadBytes(len);
			encoding = encoding ?? Encoding.UTF8;
			// Skips a leading UTF-8 byte order mark; for example, len 5 with bytes EF BB BF 41 42
			// yields "AB".
			if (data.Length > 3 && data[0] == 0xef && data[1] == 0xbb && data[2] == 0xbf)
				return encoding.GetString(data, 3, data.Length - 3);
			return encoding.GetString(data);
		}

		public static void Skip(this BinaryReader r, int len)
		{
			r.BaseStream.Seek(len, SeekOrigin.Current);
		}

		public static bool TryReadBuffer(this BinaryReader r, byte[] buffer, int index, int count)
		{
			if (r.BaseStream.Remain() < count)
				return false;
			if (buffer == null)
				buffer = new byte[count];
			r.Read(buffer, index, count);
			return true;
		}

		public static bool TryReadInt16(this BinaryReader r, out short value)
		{
			if (r.BaseStream.Remain() < 2)
			{
				value = 0;
				return false;
			}
			value = r.ReadInt16();
			return true;
		}

		public static bool TryReadInt32(this BinaryReader r, out int value)
		{
			if (r.BaseStream.Remain() < 4)
			{
				value = 0;
				return false;
			}
			value = r.ReadInt32();
			return true;
		}
	}
}
