/*
 * Enumerations for the desk protocol. The numbered members are the values the client and its tests
 * write to or read from the wire, so changing a number changes the format.
 */
namespace FahrpultLib
{
	public enum ZClientType : short
	{
		Fahrpult = 2,
	}

	/// <summary>
	/// Keyboard actions, 1-based on the wire; KeyboardCommand.SelectCommand relies on the order.
	/// </summary>
	public enum KeyboardAction : short
	{
		Down = 1,
		Up = 2,
		IncrDown = 3,
		IncrUp = 4,
		DecrDown = 5,
		DecrUp = 6,
		Absolute = 7,
		Joystick = 8,
	}

	public enum CombiSwitchVariableID : short
	{
		Name = 1,
		CurrentNotch = 2,
		CenterPos = 3,
		MaxNotch = 4,
		Function = 5,
		Parameter = 6,
	}

	public enum CombiSwitchFunctionType : short { }

	public enum GrundNullstellungszwang : ushort { }

	public enum GrundTraktionssperre : ushort { }

	public enum Zugart : byte { }

	public enum IndusiModus : byte { }

	/// <summary>
	/// With no explicit values, Unten is 0, Hebt is 1 and Oben is 2.
	/// </summary>
	public enum StatusStromabnehmer
	{
		Unten,
		Hebt,
		Oben,
	}
}
