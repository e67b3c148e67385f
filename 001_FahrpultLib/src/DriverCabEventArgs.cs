/*
 * Event payload pairing a ZFtdID with a boxed value whose runtime type is recorded at
 * construction, so a null value throws there.
 */
using System;
using SovomaLib;

namespace FahrpultLib
{
	public class DriverCabEventArgs : EventArgs
	{
		public ZFtdID ID { get; private set; }

		public Type ValueType { get; private set; }

		public object Value { get; private set; }
		
		public DriverCabEventArgs(ZFtdID id, object value)
		{
			ID = id;
			ValueType = value.GetType();
			Value = value;
		}

		public T ToValue<T>()
		{
			// For bool, a float counts as true when nonzero, and any other type counts as false.
			if (typeof(T) == typeof(bool))
				return (T)(object)(Value is bool
					? (bool)Value : Value is float
					? (float)Value != 0 : false);
			return (T)Convert.ChangeType(Value, typeof(T));
		}

		public T GetValue<T>()
		{
			return ValueType == typeof(T) ? (T)Value : default(T);
		}
	}
}
