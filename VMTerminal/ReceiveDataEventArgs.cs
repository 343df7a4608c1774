/*
 * Event data for a single received byte, plus its style attribute and the keypad, app, newline and
 * wrap mode flags.
 */
using System;

namespace VMTerminal
{
	internal class ReceiveDataEventArgs:EventArgs
	{
		/// <summary>
		/// Data holds exactly one byte, so each event carries one byte.
		/// </summary>
		byte data;
		private bool _iskeypad;
		private bool _isapp;

		private bool _newline;

		private bool _iswrap;

		//スタイル属性
		private int _style;

		public byte Data
		{
			get { return data; }
			set { data = value; }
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

		public int Style
		{
			get{return _style;}
			set{_style = value;}
		}

	}
}
