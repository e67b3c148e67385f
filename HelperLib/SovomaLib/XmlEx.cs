using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace SovomaLib
{
	/// <summary>
	/// Reads and writes layout attributes. Values are written in the invariant culture, and what
	/// these writers produce is what the readers parse back.
	/// </summary>
	public static class XmlEx
	{
		/// <summary>
		/// The attribute's value converted to T, or defaultValue when the attribute is absent. For a
		/// nullable T the underlying type is parsed. Text that does not convert throws.
		/// </summary>
		public static T GetAttrValue<T>(this XElement x, XName name, T defaultValue)
		{
			XAttribute a = x.Attribute(name);
			if (a == null)
				return defaultValue;
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			return (T)Convert.ChangeType(a.Value, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Parses a member name (case-sensitive; a number is accepted too), or returns defaultValue
		/// when the attribute is absent. An unknown name throws.
		/// </summary>
		public static T GetAttrEnum<T>(this XElement x, XName name, T defaultValue) where T : struct, Enum
		{
			XAttribute a = x.Attribute(name);
			if (a == null)
				return defaultValue;
			return Enum.Parse<T>(a.Value);
		}

		/// <summary>
		/// Writes the value as invariant text; enums as their member name, null as an empty value.
		/// </summary>
		public static void WriteAttribute(this XmlWriter writer, string name, object value)
		{
			writer.WriteAttributeString(name, Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		public static void WriteAttributeIf(this XmlWriter writer, bool condition, string name, object value)
		{
			if (condition)
				writer.WriteAttribute(name, value);
		}

		public static void WriteAttributeStringIfNotEmpty(this XmlWriter writer, string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
				writer.WriteAttributeString(name, value);
		}

		/// <summary>
		/// Writes the value rounded to the given number of decimals, e.g. 0.7 with 3 gives "0.7".
		/// </summary>
		public static void WriteAttributeDoubleIf(this XmlWriter writer, bool condition, string name, double value, int decimals)
		{
			if (condition)
				writer.WriteAttributeString(name, Math.Round(value, decimals).ToString(CultureInfo.InvariantCulture));
		}
	}
}
