using System;

namespace VMTerminal
{
	/// <summary>
	/// A cursor position on the terminal screen (0-based).
	/// </summary>
	internal struct CURSOR_POSITION
	{
		public int Row;
		public int Col;
	}

	/// <summary>
	/// Region cleared by an erase (ESC [ n J / ESC [ n K).
	/// </summary>
	internal enum EraseMode
	{
		ToEndOfScreen,
		ToStartOfScreen,
		EntireScreen,
		ToEndOfLine,
		ToStartOfLine,
		EntireLine
	}

	/// <summary>
	/// Kind of cursor move.
	/// </summary>
	internal enum CMoveType
	{
		Absolute,
		Up,
		Down,
		Forward,
		Back
	}
}
