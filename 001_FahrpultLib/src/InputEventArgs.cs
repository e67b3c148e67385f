/*
 * Event payload wrapping the IInput instance that the event concerns.
 */
using System;

namespace FahrpultLib {
	public class InputEventArgs : EventArgs {

		public IInput Input { get; private set; }

		public InputEventArgs(IInput i) : base() {
			Input = i;
		}

	}

}
