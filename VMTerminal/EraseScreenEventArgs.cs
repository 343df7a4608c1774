/*
 * Event data for a screen erase: an EraseMode value plus keypad, app, newline and wrap flags, all
 * false until set.
 */
using System;

namespace VMTerminal
{
	internal class EraseScreenEventArgs:EventArgs
	{
		private EraseMode erase;
		private bool _iskeypad;
		/// <summary>
		/// These flags repeat the ones in the cursor-move and receive-data event args.
		/// </summary>
		private bool _isapp;

		private bool _newline;

		private bool _iswrap;

		public EraseMode EraseType
		{
			get{return erase;}
			set{erase = value;}
		}

		public bool IsWrap
		{
			get{return _iswrap;}
			set{_iswrap = value;}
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
