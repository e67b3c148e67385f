namespace FahrpultLib
{
	/// <summary>
	/// Program value ids (DATA_PROG attributes).
	/// </summary>
	public enum ZProgID
	{
		Zugdatei = 0x0001,
		Zugnummer = 0x0002,
		Ladepause = 0x0003,
		Buchfahrplan = 0x0004,
	}
}
