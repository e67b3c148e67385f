using System.IO;

namespace SovomaLib
{
	public static class Utils
	{
		/// <summary>
		/// Writes a length or other 32-bit value as one indented line.
		/// </summary>
		public static void Dump(int value, StreamWriter writer, int indent)
		{
			writer.WriteLine("{0}{1}", new string(' ', indent * 2), value);
		}

		/// <summary>
		/// Writes an id as one indented line in hex.
		/// </summary>
		public static void Dump(short value, StreamWriter writer, int indent)
		{
			writer.WriteLine("{0}0x{1:X4}", new string(' ', indent * 2), value);
		}

		/// <summary>
		/// Writes data bytes as one indented line of hex pairs.
		/// </summary>
		public static void Dump(byte[] data, StreamWriter writer, int indent)
		{
			writer.WriteLine("{0}{1}", new string(' ', indent * 2), System.BitConverter.ToString(data).Replace('-', ' '));
		}
	}
}
