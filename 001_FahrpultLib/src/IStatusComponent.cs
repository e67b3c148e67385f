namespace FahrpultLib
{
	/// <summary>
	/// A status object parsed from a message and merged into a long-lived instance.
	/// </summary>
	public interface IStatusComponent
	{
		void Merge(IStatusComponent source);
	}
}
