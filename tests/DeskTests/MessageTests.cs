/*
 * Unit tests on byte frames built with the Frames helpers, with no connection. They cover keyboard
 * command choice and encoding, the HELLO bytes, CombiSwitch parsing, ReadString, Dump, and the
 * DriverCabEventArgs conversions.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using FahrpultLib;
using Xunit;
using static DeskTests.Frames;

namespace DeskTests
{
	public class MessageTests
	{
		[Fact]
		public void KeyboardCommandPicksTheAutomaticCommandOrThrows()
		{
			Assert.Equal(1, new KeyboardCommandIncrDown(1).Kommando);
			Assert.Equal(21, new KeyboardCommandUp(3).Kommando);
			// Absolute falls back to the first action's code.
			Assert.Equal(20, new KeyboardCommandAbsolute(3, 4).Kommando);
			// A given command, even 0, is kept.
			Assert.Equal(0, new KeyboardCommandDown(1, 0).Kommando);
			// With no command given, Down for Zuordnung 1 and any action for Zuordnung 99 have no
			// command to fall back on, so the constructors throw.
			Assert.Throws<ArgumentException>(() => new KeyboardCommandDown(1));
			Assert.Throws<ArgumentException>(() => new KeyboardCommandUp(99));
		}

		[Fact]
		public void KeyboardCommandDataHoldsTheFiveAttributes()
		{
			var cmd = new JoystickCommand(3, 0.75f, 99);
			// Expects the attributes in order 1 to 5: Zuordnung, Kommando, the action as a short,
			// Schalterpos 0 and the parameter as a Single.
			var expected = Word(1, 3).Concat(Word(2, 99)).Concat(Word(3, (short)KeyboardAction.Joystick))
				.Concat(Word(4, 0)).Concat(Single(5, 0.75f));
			Assert.Equal(expected, cmd.Data);

			var read = new KeyboardCommand(Reader(cmd.Data));
			Assert.Equal((3, 99, KeyboardAction.Joystick, 0.75f), (read.Zuordnung, read.Kommando, read.Aktion, read.Parameter));
		}

		[Fact]
		public void ZHelloStreamHoldsItsFourAttributes()
		{
			using var hello = new ZHello("Pult", "1.0");
			// The stream holds the four attributes with no node header; FahrpultClient.Connect
			// wraps them in the HELLO nodes.
			var bytes = ((MemoryStream)(Stream)hello).ToArray();
			var expected = Word(1, 2).Concat(Word(2, (short)ZClientType.Fahrpult))
				.Concat(Text(3, "Pult", Encoding.UTF8)).Concat(Text(4, "1.0", Encoding.UTF8));
			Assert.Equal(expected, bytes);
		}

		[Fact]
		public void CombiSwitchReadsFunctionNodesAndNeedsTheirEndMarker()
		{
			// The unknown attribute 9 is skipped in the switch and in its function.
			var function = Node(5, Attr(9, 1, 2), Word(5, 3), Single(6, 1.5f));
			var br = Reader(Text(1, "Fahrschalter", Encoding.UTF8), Attr(9, 1, 2), Word(2, 4), Word(3, 2), Word(4, 8), function);
			var cs = new CombiSwitch(br);
			// The constructor must stop before the end marker, which ReadOperationData then reads
			// itself.
			Assert.True(AtEndMarker(br));
			Assert.Equal(("Fahrschalter", 4, 2, 8), (cs.Name, cs.CurrentNotch, cs.CenterPos, cs.MaxNotch));
			var f = Assert.Single(cs.Functions);
			Assert.Equal(3, (int)f.Function);
			Assert.Equal(1.5f, f.Parameter);

			// Putting -2 in place of the function's -1 makes CombiSwitch throw
			// InvalidOperationException, which ReadLoop reports as an unreadable message.
			var broken = function.Take(function.Length - 4).Concat(BitConverter.GetBytes(-2)).ToArray();
			Assert.Throws<InvalidOperationException>(() => new CombiSwitch(Reader(broken)));
		}

		[Fact]
		public void ReadStringDropsAByteOrderMarkAndGivesNullForNoLength()
		{
			// The first three bytes are the UTF-8 byte-order mark, and the length 5 includes them.
			var r = new BinaryReader(new MemoryStream(new byte[] { 0xef, 0xbb, 0xbf, (byte)'a', (byte)'b' }));
			Assert.Equal("ab", r.ReadString(5));
			Assert.Null(r.ReadString(0));
			// ReadString(0) reads nothing, so the position stays at 5.
			Assert.Equal(5, r.BaseStream.Position);
		}

		[Fact]
		public void DumpWritesANodeAndStopsAtItsEndMarker()
		{
			var br = Reader(Byte(1, 0x2a), Node(2, Word(3, 7)));
			var m = new MemoryStream();
			// Dump starts at the first attribute and writes the bytes in hex and the child's id.
			using (var w = new StreamWriter(m, Encoding.UTF8, 256, true))
				br.Dump(w, 0, 1);
			var text = Encoding.UTF8.GetString(m.ToArray());
			Assert.Contains("2A", text);
			Assert.Contains("0x0003", text);
			Assert.Contains("07 00", text);
			// Dump stops before the end marker, leaving it for the caller.
			Assert.True(AtEndMarker(br));
		}

		[Fact]
		public void DriverCabEventArgsConvertsOrGetsOnlyTheExactType()
		{
			var e = new DriverCabEventArgs(ZFtdID.Geschwindigkeit, 2.6f);
			// ToValue converts the 2.6 float, to true as a bool and to 3 as an int.
			Assert.True(e.ToValue<bool>());
			Assert.Equal(3, e.ToValue<int>());
			Assert.Equal(2.6f, e.GetValue<float>());
			// GetValue gives the type's default unless the value is exactly of that type, so a
			// double gives 0.0 here.
			Assert.Equal(0.0, e.GetValue<double>());
			Assert.False(new DriverCabEventArgs(ZFtdID.Sifa, new Sifa()).ToValue<bool>());
		}
	}
}
