/*
 * Builds keyboard and joystick input commands whose fields live in the byte buffer of the generic
 * base, either from explicit values or by decoding them from a tagged binary stream. When the
 * command is given as Auto, the constructor looks it up in a fixed table by assignment number and
 * action, and throws if the table has no entry. Each sealed subclass fixes one action and defaults
 * the command to Auto, so callers usually pass only the assignment and, where needed, a position
 * or a joystick value.
 */
using System;
using System.IO;

namespace FahrpultLib
{
	public class KeyboardCommand : KeyboardCommandGeneric<float>
	{
		/// <summary>
		/// Sentinel for the command argument, meaning the command comes from the lookup table
		/// instead of the caller.
		/// </summary>
		public const int Auto = -1;

		public KeyboardCommand(int zuordnung, KeyboardAction action, int pos, float value, int command)
			: base(zuordnung, action, pos, value)
		{
			// The lookup runs after the base constructor has already written assignment, action,
			// position and parameter, so only the command field is set here.
			if (command == Auto)
			{
				int tempCommand = GetCommand(zuordnung, action);
				// Zero is the table's marker for no command, both for assignment numbers that are
				// not listed and for zero entries in a row. It is reported as an ArgumentException
				// naming the assignment and the numeric action.
				if (tempCommand == 0)
				{
					throw new ArgumentException(
						string.Format(
							"Für die Zuordnung {0} kann bei Tastaturaktion {1} kein automatisches " +
							"Tastaturkommando festgelegt werden.", zuordnung, (int)action));
				}
				else
					Kommando = tempCommand;
			}
			else
				Kommando = command;
		}

		/// <summary>
		/// Convenience form for actions without a position or parameter; both are written as zero.
		/// </summary>
		public KeyboardCommand(int zuordnung, KeyboardAction action, int command)
			: this(zuordnung, action, 0, 0, command) {}

		/// <summary>
		/// Reads tagged fields until a negative length marker; unknown ids are skipped with their
		/// payload.
		/// </summary>
		public KeyboardCommand(BinaryReader br)
		{
			int headerLength = br.ReadInt32();
			while (headerLength >= 0)
			{
				switch (br.ReadInt16())
				{
					case 1:
						Zuordnung = br.ReadInt16();
						break;

					case 2:
						Kommando = br.ReadInt16();
						break;

					case 3:
						Aktion = (KeyboardAction) br.ReadInt16();
						break;

					case 4:
						Schalterpos = br.ReadInt16();
						break;

					case 5:
						Parameter = br.ReadSingle();
						break;

					default:
						br.Skip(headerLength - 2);
						break;
				}
				headerLength = br.ReadInt32();
			}
			// Rewinds over the negative length so the end marker is left for whoever reads next.
			br.BaseStream.Seek(-4, SeekOrigin.Current);
		}

		/// <summary>
		/// Each row lists six candidate commands, and SelectCommand picks one from the action. Rows
		/// whose six entries are all zero, and assignment numbers not listed here, both return 0
		/// and make the Auto constructor throw.
		/// </summary>
		private int GetCommand(int zuordnung, KeyboardAction action)
		{
			switch (zuordnung)
			{
				case 1:
					return SelectCommand(action, 0, 0, 1, 2, 3, 4);
				case 2:
					return SelectCommand(action, 0, 0, 8, 9, 10, 11);
				case 3:
					// Assignment 3 is the only row with non-zero entries in all six positions; an
					// action with numeric value 2 selects index 1 and yields command 21.
					return SelectCommand(action, 20, 21, 15, 16, 17, 18);
				case 4:
					return SelectCommand(action, 0, 0, 27, 28, 29, 30);
				case 5:
					return SelectCommand(action, 0, 0, 33, 34, 35, 36);
				case 6:
					return SelectCommand(action, 0, 0, 22, 23, 24, 25);
				case 7:
					return SelectCommand(action, 0, 0, 39, 40, 41, 42);
				case 8:
					return SelectCommand(action, 0, 0, 43, 44, 45, 46);
				case 9:
					return SelectCommand(action, 47, 48, 0, 0, 0, 0);
				case 10:
					return SelectCommand(action, 59, 60, 0, 0, 0, 0);
				case 11:
					return SelectCommand(action, 67, 68, 0, 0, 0, 0);
				case 12:
					return SelectCommand(action, 69, 70, 0, 0, 0, 0);
				case 13:
					return SelectCommand(action, 71, 72, 0, 0, 0, 0);
				case 14:
					return SelectCommand(action, 73, 74, 0, 0, 0, 0);
				case 16:
					return SelectCommand(action, 57, 58, 0, 0, 0, 0);
				case 17:
					return SelectCommand(action, 79, 80, 0, 0, 0, 0);
				case 19:
					return SelectCommand(action, 49, 50, 0, 0, 0, 0);
				case 20:
					return SelectCommand(action, 37, 38, 0, 0, 0, 0);
				case 22:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 23:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 24:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 25:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 26:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 27:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 28:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 29:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 30:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 31:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 32:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 33:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 34:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 35:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 36:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 37:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 38:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 39:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 40:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 41:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 43:
					return SelectCommand(action, 0, 0, 83, 84, 85, 86);
				case 45:
					return SelectCommand(action, 95, 96, 0, 0, 0, 0);
				case 48:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 49:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 50:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 51:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 52:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 53:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 54:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 55:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 56:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 57:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 58:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 59:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 60:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 61:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 62:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 63:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 64:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 65:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 66:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 67:
					return SelectCommand(action, 0, 0, 0, 0, 0, 0);
				case 69:
					return SelectCommand(action, 0, 0, 109, 110, 111, 112);
				case 70:
					return SelectCommand(action, 0, 0, 113, 114, 115, 116);
				case 72:
					return SelectCommand(action, 123, 124, 0, 0, 0, 0);
				case 73:
					return SelectCommand(action, 125, 126, 0, 0, 0, 0);
				default:
					return 0;
			}
		}

		/// <summary>
		/// Uses the action's numeric value minus one as the index into the six entries, and any
		/// action numbered above DecrUp falls back to the first entry. For an action value that
		/// does not exceed DecrUp, value 2 picks the second entry, which is 48 in the row (47, 48,
		/// 0, 0, 0, 0).
		/// </summary>
		private int SelectCommand(KeyboardAction action, params int[] values)
		{
			int index = (int) action - 1;
			return (index <= (int) KeyboardAction.DecrUp - 1) ? values[index] : values[0];
		}
	}

	/// <summary>
	/// Each sealed subclass below only fixes the action; the assignment and the optional command
	/// are passed through unchanged, and Auto triggers the table lookup.
	/// </summary>
	public sealed class KeyboardCommandDown : KeyboardCommand
	{
		public KeyboardCommandDown(int zuordnung, int command = Auto) :
			base(zuordnung, KeyboardAction.Down, command) {}
	}

	public sealed class KeyboardCommandUp : KeyboardCommand
	{
		public KeyboardCommandUp(int zuordnung, int command = Auto) :
			base(zuordnung, KeyboardAction.Up, command) {}
	}

	public sealed class KeyboardCommandIncrDown : KeyboardCommand
	{
		public KeyboardCommandIncrDown(int zuordnung, int command = Auto) :
			base(zuordnung, KeyboardAction.IncrDown, command) {}
	}

	public sealed class KeyboardCommandIncrUp : KeyboardCommand
	{
		public KeyboardCommandIncrUp(int zuordnung, int command = Auto) :
			base(zuordnung, KeyboardAction.IncrUp, command) {}
	}

	public sealed class KeyboardCommandDecrDown : KeyboardCommand
	{
		public KeyboardCommandDecrDown(int zuordnung, int command = Auto) :
			base(zuordnung, KeyboardAction.DecrDown, command) {}
	}

	public sealed class KeyboardCommandDecrUp : KeyboardCommand
	{
		public KeyboardCommandDecrUp(int zuordnung, int command = Auto) :
			base(zuordnung, KeyboardAction.DecrUp, command) {}
	}

	public sealed class KeyboardCommandAbsolute : KeyboardCommand
	{
		/// <summary>
		/// Absolute carries a switch position but a zero parameter.
		/// </summary>
		public KeyboardCommandAbsolute(int zuordnung, int pos, int command = Auto) :
			base(zuordnung, KeyboardAction.Absolute, pos, 0, command) {}
	}

	public sealed class JoystickCommand : KeyboardCommand
	{
		/// <summary>
		/// Joystick carries a float parameter value and position 0.
		/// </summary>
		public JoystickCommand(int zuordnung, float value, int command = Auto) :
			base(zuordnung, KeyboardAction.Joystick, 0, value, command) {}
	}
}
