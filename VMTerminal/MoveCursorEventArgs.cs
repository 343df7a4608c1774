/*
 * Event data for a cursor move: a CMoveType, a position, X and Y coordinates, a region flag, an
 * integer cut value and the keypad, app, newline and wrap flags.
 */
using System;

namespace VMTerminal
{
	internal class MoveCursorEventArgs:EventArgs
	{
		private int		pos;
		private int		x;
		private int		y;
		private bool   isRegion;
		private CMoveType type;
		private bool _iskeypad;
		private bool _isapp;

		private bool _newline;

		private bool _iswrap;

		private int _isCut;

		public CMoveType Type
		{
			get{return type;}
			set{type=value;}
		}
		public int Postition
		{
			get{return pos;}
			set{pos=value;}
		}

		/// <summary>
		/// The getter subtracts one from the stored value, so setting X to 1 reads back 0 and an
		/// unset X reads -1; Y behaves the same way.
		/// </summary>
		public int X
		{
			get{
				return x-1;
			}
			set{
				x=value;
			}
		}
		public int Y
		{
			get{
				return y-1;
			}
			set{
				y=value;
			}
		}
		public bool IsRegion
		{
			get{return isRegion;}
			set{isRegion=value;}
		}

		public bool IsWrap
		{
			get{return _iswrap;}
			set{_iswrap = value;}
		}

		public int isCut
		{
			get{return _isCut;}
			set{_isCut = value;}
		}

		public bool IsKeypad
		{
			get{return _iskeypad;}
			set{_iskeypad = value;}
		}

		public bool IsApp
		{
			get{return _isapp;}
			set{_isapp = value;}
		}

		public bool IsNewLine
		{
			get{return _newline;}
			set{_newline = value;}
		}
	}
}
