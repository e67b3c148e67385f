/*
 * Unit tests that feed hand-built binary frames into the status types of FahrpultLib and check
 * both parsing and merging. Each test builds a reader from the frame helpers, constructs the
 * status object from it, and checks the fields that were read and that the reader stops at the end
 * marker. Merge tests then attach a recorder to a target object and check which PropertyChanged
 * names a merge raises and in what order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using FahrpultLib;
using Xunit;
using ZusiKlassenLib.Buchfahrplan;
using static DeskTests.Frames;

namespace DeskTests
{
	public class StatusParserTests
	{
		static readonly Encoding Ansi = Encoding.GetEncoding(1252);

		/// <summary>
		/// Subscribes a handler that records each raised property name in order; the returned list
		/// keeps filling as later events fire, so tests clear it between phases instead of
		/// subscribing again.
		/// </summary>
		static List<string> Changes(System.ComponentModel.INotifyPropertyChanged o)
		{
			var names = new List<string>();
			o.PropertyChanged += (s, e) => names.Add(e.PropertyName);
			return names;
		}

		[Fact]
		public void FahrzeugReadsItsFieldsAndLeavesTheEndMarker()
		{
			// The unknown field 9 is skipped.
			var br = Reader(Attr(1, 3, 0), Attr(9, 1, 2), Attr(2, 5, 0), Byte(3, 2), Byte(4, 1));
			// The unknown field 9 sits between known ones, so the final assertion also shows that
			// skipping it leaves the reader aligned for the fields after it.
			var f = new Fahrzeug(br);
			Assert.Equal(3, (int)f.NullstellungsZwang);
			Assert.Equal(5, (int)f.Traktionssperre);
			Assert.True(f.Fahrschalter);
			Assert.False(f.DynamischeBremse);
			Assert.True(AtEndMarker(br));
		}

		[Fact]
		public void NotbremssystemReadsA1252StringAndMergesOnlyChanges()
		{
			var br = Reader(Text(1, "NBÜ 2004", Ansi), Attr(7, 1, 2), Byte(2, 3), Byte(3, 1), Byte(5, 2));
			var source = new Notbremssystem(br);
			Assert.True(AtEndMarker(br));

			var target = new Notbremssystem();
			var changes = Changes(target);
			target.Merge(source);
			Assert.Equal("NBÜ 2004", target.Bauart);
			Assert.Equal(StatusNotbremssystem.NotbremseWirkt_NBUEbereit, target.Status);
			Assert.Equal(ModeNotbremssystem.NBU_PZB, target.Mode);
			// The expected names include LM_SystemBereit right after Status even though no frame
			// field sets it directly, so a Status change also reports it.
			Assert.Equal(new[] { "Bauart", "Status", "LM_SystemBereit", "Mode" }, changes);

			// A message without the type string keeps the known one, and nothing changed.
			changes.Clear();
			// Same status bytes as before but no field 1, so Bauart must survive the merge and no
			// property may report a change.
			target.Merge(new Notbremssystem(Reader(Byte(2, 3), Byte(3, 1), Byte(5, 2))));
			Assert.Equal("NBÜ 2004", target.Bauart);
			Assert.Empty(changes);
		}

		[Fact]
		public void TrainDataReadsTheModeOnlyFromAOneByteField()
		{
			var td = new TrainData(Reader(Word(1, 120), Word(2, 0), Word(3, 400), Word(4, 160), Byte(5, 2), Byte(6, 7)));
			Assert.Equal(120u, td.BRH);
			Assert.Equal(400u, td.ZugLaenge);
			Assert.Equal(160u, td.VMZ);
			Assert.Equal(2, (int)td.Zugart);
			Assert.Equal(7, (int)td.Modus);

			// A mode field of another length and an unknown field are skipped.
			var other = new TrainData(Reader(Attr(6, 7, 0), Attr(9, 1, 2), Word(1, 90)));
			// The tuple compares both values at once: Modus stays at its default 0 because field 6
			// had the wrong length, while BRH after the skipped field still reads 90.
			Assert.Equal((0, 90u), ((int)other.Modus, other.BRH));
		}

		[Fact]
		public void IndusiSettingsReadsNestedTrainDataAndMergesIntoExistingSets()
		{
			var br = Reader(Byte(1, 1), Attr(11, 1, 2), Text(3, "4711", Ansi), Node(4, Word(1, 80)), Node(6, Word(1, 95)), Byte(7, 2));
			var source = new IndusiSettings(br);
			Assert.True(AtEndMarker(br));
			Assert.Equal("4711", source.TrainNumber);
			Assert.True(source.Hauptschalter);
			Assert.Equal(80u, source.BasicData.BRH);
			Assert.Equal(95u, source.CurrentTrainData.BRH);

			// Append reads more fields into an existing object, changing only Luftabsperrhahn and
			// keeping the train number read earlier.
			source.Append(Reader(Byte(10, 2)));
			Assert.True(source.Luftabsperrhahn);
			Assert.Equal("4711", source.TrainNumber);

			var target = new IndusiSettings();
			var targetChanges = Changes(target);
			target.Merge(source);
			Assert.Contains("BasicData", targetChanges);
			var basic = target.BasicData;
			var changes = Changes(basic);
			// Merging a second time updates the existing BasicData instance in place, so the
			// change is raised on that nested object rather than on the target.
			target.Merge(new IndusiSettings(Reader(Node(4, Word(1, 85)))));
			Assert.Same(basic, target.BasicData);
			Assert.Equal(85u, basic.BRH);
			Assert.Equal(new[] { "BRH" }, changes);
			// The source had no current set, so the old one stays.
			Assert.Equal(95u, target.CurrentTrainData.BRH);
		}

		[Fact]
		public void StromabnehmerDecodesUpAndRisingBits()
		{
			var sa = new Stromabnehmer(Reader(PantographBits(0x21 | 0x10)));
			Assert.True(sa.SA1);
			Assert.False(sa.SA1_Hebt);
			Assert.True(sa.SA2_Hebt);
			Assert.Equal(StatusStromabnehmer.Unten, sa.GetStatus(3));
			Assert.Throws<System.ArgumentOutOfRangeException>(() => sa.GetStatus(5));

			var target = new Stromabnehmer();
			var changes = Changes(target);
			target.Merge(sa);
			Assert.True(target.SA1);
			// Merging into a default object raises eight property changes for this bit pattern.
			Assert.Equal(8, changes.Count);
		}

		/// <summary>
		/// Converts the integer to a float value and returns that float's four bytes, not the
		/// integer's bytes.
		/// </summary>
		static byte[] PantographBits(int bits) => System.BitConverter.GetBytes((float)bits);

		[Fact]
		public void TrainInfluenceReadsBothNodesAndMergesIntoTheSameObjects()
		{
			var br = Reader(Node(2, Text(3, "4711", Ansi)), Node(3, Byte(1, 1), Byte(2, 1), Byte(3, 1), Byte(6, 1)));
			var source = new TrainInfluence(br);
			Assert.True(AtEndMarker(br));
			Assert.Equal("4711", source.IndusiSettings.TrainNumber);
			Assert.Equal(StatusTrainInfluence.Betrieb1000, source.IndusiRunningData.Status);
			Assert.Equal(Melderbild.HaupttaktYellow, source.IndusiRunningData.Info);
			Assert.True(source.IndusiRunningData.LMU);
			Assert.True(source.IndusiRunningData.LM1000Hz);

			var target = new TrainInfluence();
			target.Merge(source);
			var settings = target.IndusiSettings;
			var running = target.IndusiRunningData;
			var changes = Changes(target);
			// Only the train number inside the settings differs, and the recorder on the outer
			// object stays empty, so a nested settings update raises nothing at the TrainInfluence
			// level.
			target.Merge(new TrainInfluence(Reader(Node(2, Text(3, "4712", Ansi)), Node(3, Byte(1, 1), Byte(2, 1), Byte(3, 1), Byte(6, 1)))));
			Assert.Same(settings, target.IndusiSettings);
			Assert.Equal("4712", settings.TrainNumber);
			Assert.Empty(changes);

			target.Merge(new TrainInfluence(Reader(Node(3, Byte(1, 2)))));
			Assert.Same(running, target.IndusiRunningData);
			Assert.Equal(StatusTrainInfluence.Warnung1000, running.Status);
			// A running-data change does raise IndusiRunningData exactly once on the outer object,
			// although the same instance is kept.
			Assert.Equal(new[] { "IndusiRunningData" }, changes);
		}

		[Fact]
		public void BuchfahrplanRefusesOtherDocuments()
		{
			Assert.Throws<InvalidDataException>(() => new Buchfahrplan("<Layout/>"));
			// Text that is not XML fails with the XML parser's exception, while well-formed XML of
			// another kind gives InvalidDataException.
			Assert.Throws<System.Xml.XmlException>(() => new Buchfahrplan("kein XML"));
		}
	}
}
