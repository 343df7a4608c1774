/*
 * Event data for a redraw: StartRow and EndRow bound the rows to render, while CursorRow, HIS_TOP
 * and UP_ROW carry further row values. BeforePos and NewPos give the cursor before and after, and
 * a flag says whether to render at all.
 */
using System;

namespace VMTerminal
{
	internal class GetDataEventArgs:EventArgs
	{
		private int _StartRow;	//レンダリング開始位置
		private int _EndRow;	//レンダリング終了位置
		//バイトを追加された時に使用する
		private int _CursorRow;
		private	int	 _Histop;
		private int _Up;
		private bool _Render;//レンダリングするかしないか
		private CURSOR_POSITION _Before;
		private CURSOR_POSITION _NewPos;
		internal int StartRow
		{
			get{return _StartRow;}
			set{_StartRow = value;}
		}
		internal int CursorRow
		{
			get{return _CursorRow;}
			set{_CursorRow = value;}
		}
		internal int EndRow
		{
			get{return _EndRow;}
			set{_EndRow = value;}
		}
		/// <summary>
		/// Status reads and writes that render flag.
		/// </summary>
		internal bool Status
		{
			get{return _Render;}
			set{_Render = value;}
		}
		internal int HIS_TOP
		{
			get{return _Histop;}
			set{_Histop = value;}
		}
		internal int UP_ROW
		{
			get{return _Up;}
			set{_Up = value;}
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
