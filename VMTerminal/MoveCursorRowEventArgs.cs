/*
 * Event data carrying a single cursor row number, zero until set.
 */
using System;

namespace VMTerminal
{
	public class MoveCursorRowEventArgs : EventArgs
	{
		private int _row;
		public int CursorRow{
			get{return _row;}
			set{_row=value;}
		}
	}
}
