/*
 * Event data carrying one flag, IsSave, false until set.
 */
using System;

namespace VMTerminal
{
	internal class SaveCursorPosEventArgs : EventArgs
	{
		private bool isSave;
		internal bool IsSave{
			get{return isSave;}
			set{isSave = value;}
		}

	}
}
