/*
 * Event data for moving the top position: the new position, the cursor row, the line height, and
 * the cursor positions before and after the move.
 */
using System;

namespace VMTerminal
{
	internal class MoveTopPositionEventArgs : EventArgs
	{
		private int _pos;
		private int _cursorRow; 
		private int _line;
		/// <summary>
		/// BeforePos and NewPos carry the same pair as in GetDataEventArgs.
		/// </summary>
		private CURSOR_POSITION _Before;
		private CURSOR_POSITION _NewPos;
		internal int Posititon
		{	
			get{ return _pos;}
			set{ _pos = value; }
		}
		internal int CursorRow
		{	
			get{ return _cursorRow;}
			set{ _cursorRow = value; }
		}
		internal int LineHeight
		{	
			get{ return _line;}
			set{ _line = value;}
		}
		internal CURSOR_POSITION BeforePos
		{
			get{return _Before;}
			set{_Before = value;}
		}
		internal CURSOR_POSITION NewPos
		{
			get{return _NewPos;}
			set{_NewPos = value;}
		}
	}
}
