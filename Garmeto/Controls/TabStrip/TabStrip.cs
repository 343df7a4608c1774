using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garmeto.Controls.TabStrip
{
	/// <summary>
	/// A tool strip whose TabStripButtons act as tabs: one of them is the selected tab.
	/// </summary>
	public class TabStrip : System.Windows.Forms.ToolStrip
	{
		private TabStripButton m_SelectedTab;
		private bool m_FlipButtons;
		private bool m_UseVisualStyles = true;

		public TabStripButton SelectedTab
		{
			get { return m_SelectedTab; }
			set
			{
				m_SelectedTab = value;
				foreach (ToolStripItem item in Items)
				{
					TabStripButton b = item as TabStripButton;
					if (b != null)
						b.IsSelected = b == value;
				}
			}
		}

		/// <summary>
		/// true shows the tabs hanging from the bottom edge (the strip is docked at the bottom).
		/// </summary>
		public bool FlipButtons
		{
			get { return m_FlipButtons; }
			set
			{
				m_FlipButtons = value;
				if (value)
					Dock = DockStyle.Bottom;
			}
		}

		/// <summary>
		/// false draws the strip with the plain professional renderer instead of the system's.
		/// </summary>
		public bool UseVisualStyles
		{
			get { return m_UseVisualStyles; }
			set
			{
				m_UseVisualStyles = value;
				if (!value)
					RenderMode = ToolStripRenderMode.Professional;
			}
		}

		public ToolStripRenderMode RenderStyle
		{
			get { return RenderMode; }
			set { RenderMode = value; }
		}
	}
}
