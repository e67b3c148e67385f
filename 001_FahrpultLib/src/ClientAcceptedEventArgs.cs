/*
 * Immutable event payload holding an Accepted flag plus two strings, ZusiVersion and
 * ZusiConnectionInfo, all fixed at construction.
 */
using System;
using SovomaLib;

namespace FahrpultLib
{
	public class ClientAcceptedEventArgs : EventArgs
	{

		public bool Accepted { get; private set; }

		public string ZusiVersion { get; private set; }

		public string ZusiConnectionInfo { get; private set; }

		public ClientAcceptedEventArgs(bool accepted, string zusiVersion, string zusiConnectionInfo)
		{
			Accepted = accepted;
			ZusiVersion = zusiVersion;
			ZusiConnectionInfo = zusiConnectionInfo;
		}

	}
}
