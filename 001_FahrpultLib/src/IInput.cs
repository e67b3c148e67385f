namespace FahrpultLib
{
	/// <summary>
	/// An input of the driver's desk: a keyboard command or a combination switch.
	/// </summary>
	public interface IInput
	{
	}
}
