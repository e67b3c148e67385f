/*
 * Immutable event payload pairing an integer category with a message string, both set in the
 * constructor.
 */
using System;
using SovomaLib;

namespace FahrpultLib {
	public class DebugMessageEventArgs : EventArgs {

		public int Category { get; private set; }

		public string Message { get; private set; }

		public DebugMessageEventArgs(int category, string message) {
			Category = category;
			Message = message;
		}
	}
}
