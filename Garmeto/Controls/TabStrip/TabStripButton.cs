/*
 * Each tab keeps two looks, a normal one and a selected one, and swaps between them. When it
 * becomes selected it saves its current ForeColor and Font as the normal look, then shows the
 * selected look. Hovering shows HotTextColor, and leaving brings back whichever look the selection
 * state calls for. TabStrip.SelectedTab drives IsSelected on every tab.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garmeto.Controls.TabStrip
{
	/// <summary>
	/// One tab of a TabStrip: shown checked, in SelectedFont and SelectedTextColor while selected,
	/// and in HotTextColor under the mouse.
	/// </summary>
	public class TabStripButton : System.Windows.Forms.ToolStripButton
	{
		private bool m_IsSelected;
		private Color m_HotTextColor = SystemColors.ControlText;
		private Color m_SelectedTextColor = SystemColors.ControlText;
		private Font m_SelectedFont;
		private Color m_TextColor = SystemColors.ControlText;
		private Font m_TextFont;

		public bool IsSelected
		{
			get { return m_IsSelected; }
			set
			{
				// Only the change from false to true saves the normal look, so setting IsSelected
				// to true twice does not overwrite the saved colour with SelectedTextColor.
				if (value && !m_IsSelected)
				{
					m_TextColor = ForeColor;
					m_TextFont = Font;
				}
				m_IsSelected = value;
				Checked = value;
				ForeColor = value ? m_SelectedTextColor : m_TextColor;
				// A null SelectedFont leaves Font unchanged, and a tab that was never selected has
				// no saved font to put back.
				if (value && m_SelectedFont != null)
					Font = m_SelectedFont;
				else if (!value && m_TextFont != null)
					Font = m_TextFont;
			}
		}

		public Color HotTextColor
		{
			get { return m_HotTextColor; }
			set { m_HotTextColor = value; }
		}

		public Color SelectedTextColor
		{
			get { return m_SelectedTextColor; }
			set
			{
				m_SelectedTextColor = value;
				if (m_IsSelected)
					ForeColor = value;
			}
		}

		public Font SelectedFont
		{
			get { return m_SelectedFont; }
			set
			{
				m_SelectedFont = value;
				if (m_IsSelected && value != null)
					Font = value;
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			ForeColor = m_HotTextColor;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			ForeColor = m_IsSelected ? m_SelectedTextColor : m_TextColor;
			base.OnMouseLeave(e);
		}
	}
}
