/*
 * Event data holding raw line text, a position and a row range.
 */
using System;

namespace VMTerminal
{
	internal class NewLineEventArgs:EventArgs
	{
		private int _pos;
		private int _srow;
		private int _erow;
		internal char[] _Line;

		internal char[] Line{ set{_Line=value;}}
		internal int Position
		{	
			get{ return _pos; }
			set{ _pos = value; }
		}
		/// <summary>
		/// Narrows each char to its low byte and decodes the bytes with Encoding.Default, so Line
		/// must be set first.
		/// </summary>
		internal string Message
		{	
			get{ 
				return VMCommand.GetUniString(_Line);
			}
		}
		internal int StartRow
		{ 
			get{return _srow;}
			set{_srow=value;}
		}
		internal int EndRow
		{ 
			get{return _erow;}
			set{_erow=value;}
		}
	}
}
