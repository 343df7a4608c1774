/*
 * Event data carrying UpRow and LineHeight integers, both zero until set.
 */
using System;

namespace VMTerminal
{
	internal class SizeIncreEventArgs : EventArgs
	{
		int	_row;
		int	_line;
		internal int UpRow
		{
			get { return _row; }
			set { _row = value; }
		}
		internal int LineHeight
		{
			get { return _line; }
			set { _line = value; }
		}

	}
}
