using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ZusiKlassenLib.Buchfahrplan
{
	/// <summary>
	/// Brake settings in the order the gauges index them.
	/// </summary>
	public enum Bremsstellung
	{
		G,
		P,
		P_Mg,
		R,
		R_Mg,
	}

	/// <summary>
	/// The train's data from a timetable XML document: its first element named Buchfahrplan, with
	/// the attributes BremsH, Mass (kg), Bremsstellung (a member name) and Length (m).
	/// </summary>
	public class Buchfahrplan
	{
		public int BremsH { get; private set; }

		public double Mass { get; private set; }

		public Bremsstellung Bremsstellung { get; private set; }

		public double Length { get; private set; }

		/// <summary>
		/// Throws when the text is no XML or holds no Buchfahrplan element.
		/// </summary>
		public Buchfahrplan(string xml)
		{
			var doc = XDocument.Parse(xml);
			var bf = doc.Descendants("Buchfahrplan").FirstOrDefault()
				?? throw new InvalidDataException("The document holds no Buchfahrplan element.");
			BremsH = (int?)bf.Attribute("BremsH") ?? 0;
			Mass = (double?)bf.Attribute("Mass") ?? 0;
			Length = (double?)bf.Attribute("Length") ?? 0;
			var bs = (string)bf.Attribute("Bremsstellung");
			if (bs != null)
				Bremsstellung = (Bremsstellung)Enum.Parse(typeof(Bremsstellung), bs.Replace('+', '_'), true);
		}
	}
}
