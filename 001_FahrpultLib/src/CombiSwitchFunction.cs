/*
 * Parses a combination switch out of the same length-prefixed node format. CombiSwitch reads its
 * name and notch attributes and builds one CombiSwitchFunction for each nested child node; each of
 * these reads its own function type and parameter. Both constructors stop when they meet a
 * negative length and rewind four bytes, so the enclosing parser can read that end marker.
 */
using System.IO;

namespace FahrpultLib
{
	public class CombiSwitchFunction
	{
		CombiSwitchFunctionType _function;
		float _parameter;

		public CombiSwitchFunctionType Function { get { return _function; } }
		public float Parameter { get { return _parameter; } }

		public CombiSwitchFunction(BinaryReader br)
		{
			int len = br.ReadInt32();
			// A negative first length means the node has no attributes; the four bytes are put
			// back for the caller.
			if (len < 0)
			{
				br.BaseStream.Seek(-4, SeekOrigin.Current);
				return;
			}
			while (true)
			{
				// Unknown ids are skipped; the length counts the two id bytes.
				switch ((CombiSwitchVariableID)br.ReadInt16())
				{
					case CombiSwitchVariableID.Function:
						// Known ids read a fixed-size value (Int16 or Single) rather than len - 2
						// bytes.
						_function = (CombiSwitchFunctionType)br.ReadInt16();
						break;
					case CombiSwitchVariableID.Parameter:
						_parameter = br.ReadSingle();
						break;
					default:
						br.Skip(len - 2);
						break;
				}
				len = br.ReadInt32();
				if (len < 0)
				{
					br.BaseStream.Seek(-4, SeekOrigin.Current);
					break;
				}
			}
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})", _function, _parameter);
		}
	}

	public class CombiSwitch : IInput
	{
		string _name;
		int _currentNotch;
		int _centerPos;
		int _maxNotch;
		System.Collections.Generic.List<CombiSwitchFunction> _functions = new System.Collections.Generic.List<CombiSwitchFunction>();

		public string Name { get { return _name; } }
		public System.Collections.Generic.IEnumerable<CombiSwitchFunction> Functions { get { return _functions; } }
		public int CurrentNotch { get { return _currentNotch; } }
		public int CenterPos { get { return _centerPos; } }
		public int MaxNotch { get { return _maxNotch; } }

		public CombiSwitch(BinaryReader br)
		{
			int len = br.ReadInt32();
			if (len < 0)
			{
				br.BaseStream.Seek(-4, SeekOrigin.Current);
				return;
			}
			while (true)
			{
				var id = (CombiSwitchVariableID)br.ReadInt16();
				// Length 0 marks a nested function node, and the id just read belongs to it. After
				// the node's contents, the next Int32 must be -1 or parsing throws.
				if (len == 0)
				{
					CombiSwitchFunction function = new CombiSwitchFunction(br);
					if ((len = br.ReadInt32()) != -1)
						throw new System.InvalidOperationException(string.Format("Data parsing error: end of node expected, but {0} found.", len));
					_functions.Add(function);
				}
				else
				{
					switch (id)
					{
						case CombiSwitchVariableID.Name:
							// The string length is the attribute length minus the two id bytes.
							_name = br.ReadString(len - 2);
							break;
						case CombiSwitchVariableID.CurrentNotch:
							_currentNotch = br.ReadInt16();
							break;
						case CombiSwitchVariableID.CenterPos:
							_centerPos = br.ReadInt16();
							break;
						case CombiSwitchVariableID.MaxNotch:
							_maxNotch = br.ReadInt16();
							break;
						default:
							br.Skip(len - 2);
							break;
					}
				}
				len = br.ReadInt32();
				if (len < 0)
				{
					br.BaseStream.Seek(-4, SeekOrigin.Current);
					break;
				}
			}
		}

		public override string ToString()
		{
			return _name;
		}
	}
}
