using System;
using System.Windows.Forms;

namespace Garmeto.Controls
{
	/// <summary>
	/// A text box that hands every key hit on through CharEvent (characters) and KeyDownEvent
	/// (all keys, cursor and function keys included), even while read-only.
	/// </summary>
	public class KeyHitEdit : System.Windows.Forms.TextBox
	{
		public delegate void CharDelegate(object Sender, KeyPressEventArgs e);
		public delegate void KeyDownDelegate(object Sender, KeyEventArgs e);

		public event CharDelegate CharEvent;
		public event KeyDownDelegate KeyDownEvent;

		private const int WM_IME_STARTCOMPOSITION = 0x010D;
		private const int WM_IME_ENDCOMPOSITION = 0x010E;
		private bool m_bComposition = false;

		/// <summary>
		/// true while an input method composition is in progress.
		/// </summary>
		public bool Composition
		{
			get { return m_bComposition; }
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (KeyDownEvent != null)
				KeyDownEvent(this, e);
			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (CharEvent != null)
				CharEvent(this, e);
			base.OnKeyPress(e);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_IME_STARTCOMPOSITION)
				m_bComposition = true;
			else if (m.Msg == WM_IME_ENDCOMPOSITION)
				m_bComposition = false;
			base.WndProc(ref m);
		}
	}
}
