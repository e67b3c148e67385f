/*
 * Event payload carrying one read-only boolean, Acknowledge, set once in the constructor.
 */
using System;
using SovomaLib;

namespace FahrpultLib
{
	public class AcknowledgeEventArgs : EventArgs
	{
		public bool Acknowledge { get; private set; }

		public AcknowledgeEventArgs(bool acknowledge)
		{
			Acknowledge = acknowledge;
		}
	}
}
