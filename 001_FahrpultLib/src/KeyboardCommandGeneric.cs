/*
 * Keeps an input command as a preset byte buffer and exposes its fields as typed properties that
 * read and write that buffer directly, so Data always reflects the current values. The integer
 * fields occupy 16 bits at offsets 6, 14, 22 and 30, and the parameter is a 32-bit float at offset
 * 38, in the machine byte order used by BitConverter.
 */
using System;
using System.Text;

namespace FahrpultLib
{
	public class KeyboardCommandGeneric<T> : IInput
	{
		private byte[] _data = { 4, 0, 0, 0, 1, 0, 0, 0,
		                         4, 0, 0, 0, 2, 0, 0, 0,
		                         4, 0, 0, 0, 3, 0, 0, 0,
		                         4, 0, 0, 0, 4, 0, 0, 0,
		                         6, 0, 0, 0, 5, 0, 0, 0,
		                         0, 0};

		/// <summary>
		/// Returns the live buffer, not a copy, so changes made through it alter the command.
		/// </summary>
		public byte[] Data { get { return _data; } }
		
		public int Zuordnung
		{
			get
			{
				return BitConverter.ToInt16(_data, 6);
			}
			protected set
			{
				// Only 16 bits are stored, so numbers outside the short range do not read back
				// unchanged.
				Array.Copy(BitConverter.GetBytes((short)value),
				           0, _data, 6, 2);
			}
		}
		
		public int Kommando
		{
			get
			{
				return BitConverter.ToInt16(_data, 14);
			}
			protected set
			{
				Array.Copy(BitConverter.GetBytes((short)value),
				           0, _data, 14, 2);
			}
		}
		
		public KeyboardAction Aktion
		{
			get
			{
				return (KeyboardAction)BitConverter.ToInt16(_data, 22);
			}
			protected set
			{
				Array.Copy(BitConverter.GetBytes((short)value),
				           0, _data, 22, 2);
			}
		}
		
		public int Schalterpos
		{
			get
			{
				return BitConverter.ToInt16(_data, 30);
			}
			protected set
			{
				Array.Copy(BitConverter.GetBytes((short)value),
				           0, _data, 30, 2);
			}
		}

		public T Parameter
		{
			get
			{
				return GetParameter();
			}
			protected set
			{
				SetParameter(value);
			}
		}

		protected KeyboardCommandGeneric() {}
		protected KeyboardCommandGeneric(int zuordnung, KeyboardAction action)
		{
			Zuordnung = zuordnung;
			Aktion = action;
		}
		protected KeyboardCommandGeneric(int zuordnung, KeyboardAction action, int pos, T parameter)
		{
			Zuordnung = zuordnung;
			Aktion = action;
			Schalterpos = pos;
			SetParameter(parameter);
		}
		
		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}, {3}, {4}", Zuordnung, Kommando, Aktion, Schalterpos, Parameter);
		}
		
		/// <summary>
		/// Finds the first generic type up the inheritance chain and converts the stored float to
		/// its first type argument. Float is returned as is, bool is true for any non-zero value,
		/// and other types go through Convert.ChangeType, with failures turned into an
		/// ArgumentException.
		/// </summary>
		private T GetParameter()
		{
			Type t = GetType();
			for (; t != null && !t.IsGenericType; t = t.BaseType);
			if (t == null)
				return default(T);
			t = t.GetGenericArguments()[0];
			float value = BitConverter.ToSingle(_data, 38);
			if (t == typeof(float))
				return (T) (object) value;
			if (t == typeof(bool))
				return (T) (object) (value != 0);
			try
			{
				return (T) Convert.ChangeType(value, t);
			}
			catch
			{
				throw new ArgumentException("Parameter value has illegal type");
			}
		}
		
		/// <summary>
		/// Any value that is not a float is first converted with Convert.ToSingle, so true is
		/// stored as 1.0 and reads back as true.
		/// </summary>
		private void SetParameter(object value)
		{
			if (value is float)
			{
				Array.Copy(BitConverter.GetBytes((float)value),
				           0, _data, 38, 4);
			}
			else
			{
				try
				{
					Array.Copy(BitConverter.GetBytes(Convert.ToSingle(value)),
					           0, _data, 38, 4);
				}
				catch
				{
					throw new ArgumentException("Parameter value has illegal type");
				}
			}
		}
	}
}
