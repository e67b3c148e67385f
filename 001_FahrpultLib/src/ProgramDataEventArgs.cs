/*
 * Event payload pairing a ZProgID with a value and its runtime type. A null value throws in the
 * constructor. ToValue treats bool requests specially and converts other types through
 * Convert.ChangeType.
 */
using System;
using SovomaLib;

namespace FahrpultLib
{
	public class ProgramDataEventArgs : EventArgs
	{
		public ZProgID ID { get; private set; }

		public Type ValueType { get; private set; }

		public object Value { get; private set; }
		
		public ProgramDataEventArgs(ZProgID id, object value)
		{
			ID = id;
			ValueType = value.GetType();
			Value = value;
		}

		public T ToValue<T>()
		{
			if (typeof(T) == typeof(bool))
				return (T)(object)(Value is bool
					? (bool)Value : Value is float
					? (float)Value != 0 : false);
			return (T)Convert.ChangeType(Value, typeof(T));
		}
	}
}
