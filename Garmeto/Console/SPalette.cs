/*
 * Holds byte codes for text palette attributes in two separate ranges: style modifiers and colors.
 */
using System;


#pragma warning disable 1591


namespace Garmeto.Console
{
	internal struct SPalette
	{
		internal const byte PAL_DEF = 0;
		internal const byte PAL_BOLD = 1;
		internal const byte PAL_DIM = 2;
		/// <summary>
		/// One past the last modifier code, so it equals the modifier count.
		/// </summary>
		internal const byte PAL_MOD_END = 3;

		/// <summary>
		/// Color codes restart at zero and overlap the modifier values, so a code means something
		/// only within its group.
		/// </summary>
		internal const byte PAL_FORE_DEF = 0;
		internal const byte PAL_BACK_DEF = 1;
		internal const byte PAL_CUR_FORE = 2;
		internal const byte PAL_CUR_BACK = 3;
		internal const byte PAL_BLACK = 4;
		internal const byte PAL_RED = 5;
		internal const byte PAL_GREEN = 6;
		internal const byte PAL_YELLOW = 7;
		internal const byte PAL_BLUE = 8;
		internal const byte PAL_MAGENTA = 9;
		internal const byte PAL_CYAN = 10;
		internal const byte PAL_WHITE = 11;
		internal const byte PAL_COL_END = 12;

	} //SPalette



} //namespace

#pragma warning restore 1591
