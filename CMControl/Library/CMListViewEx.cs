using System;
using System.Drawing;
using System.Windows.Forms;

namespace CMControl.Library
{
	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);

	/// <summary>
	/// Raised when an in-place edit ends. DisplayText is what goes into the cell unless Cancel is set.
	/// </summary>
	public class SubItemEndEditingEventArgs : EventArgs
	{
		private ListViewItem mItem;
		private int mSubItem;
		private string mDisplayText;
		private bool mCancel;

		public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string displayText, bool cancel)
		{
			mItem = item;
			mSubItem = subItem;
			mDisplayText = displayText;
			mCancel = cancel;
		}
		public ListViewItem Item
		{
			get { return mItem; }
		}
		public int SubItem
		{
			get { return mSubItem; }
		}
		public string DisplayText
		{
			get { return mDisplayText; }
			set { mDisplayText = value; }
		}
		public bool Cancel
		{
			get { return mCancel; }
		}
	}

	/// <summary>
	/// ListView with in-place editing of sub items. StartEditing lays an editor control (which may
	/// belong to any parent) over the cell; Enter or leaving the editor ends the edit, Esc cancels it.
	/// SubItemEndEditing is raised, and then e.DisplayText is written into the cell unless cancelled.
	/// </summary>
	public class CMListViewEx : ListView
	{
		private bool mDoubleClickActivation = false;
		private Control mEditor;
		private ListViewItem mEditItem;
		private int mEditSubItem;

		public event SubItemEndEditingEventHandler SubItemEndEditing;

		#region Component Property Editor
		/// <summary>
		/// Whether a double-click (rather than a click) activates editing; the host starts edits
		/// itself through StartEditing.
		/// </summary>
		public bool DoubleClickActivation
		{
			get { return mDoubleClickActivation; }
			set { mDoubleClickActivation = value; }
		}
		#endregion

		/// <summary>
		/// Shows the editor over cell (item, subItem) with the cell text and focuses it.
		/// </summary>
		public void StartEditing(Control editor, ListViewItem item, int subItem)
		{
			EndEditing(true);

			item.EnsureVisible();
			Rectangle cell = item.SubItems[subItem].Bounds;
			if (cell.Right > this.ClientSize.Width) cell.Width = this.ClientSize.Width - cell.Left;
			Point pos = this.PointToScreen(cell.Location);
			if (editor.Parent != null) pos = editor.Parent.PointToClient(pos);
			editor.Bounds = new Rectangle(pos, cell.Size);
			editor.Text = item.SubItems[subItem].Text;

			mEditor = editor;
			mEditItem = item;
			mEditSubItem = subItem;
			editor.Leave += new EventHandler(this.Editor_Leave);
			editor.KeyDown += new KeyEventHandler(this.Editor_KeyDown);
			editor.Visible = true;
			editor.BringToFront();
			editor.Focus();
		}

		/// <summary>
		/// Ends the running edit: raises SubItemEndEditing and, unless cancelled, writes DisplayText into the cell.
		/// </summary>
		private void EndEditing(bool accept)
		{
			if (mEditor == null) return;
			Control editor = mEditor;
			ListViewItem item = mEditItem;
			mEditor = null;
			mEditItem = null;
			editor.Leave -= new EventHandler(this.Editor_Leave);
			editor.KeyDown -= new KeyEventHandler(this.Editor_KeyDown);

			SubItemEndEditingEventArgs e = new SubItemEndEditingEventArgs(item, mEditSubItem,
				accept ? editor.Text : item.SubItems[mEditSubItem].Text, !accept);
			if (SubItemEndEditing != null) SubItemEndEditing(this, e);
			if (!e.Cancel) item.SubItems[mEditSubItem].Text = e.DisplayText;
			editor.Visible = false;
		}

		private void Editor_Leave(object sender, EventArgs e)
		{
			EndEditing(true);
		}

		private void Editor_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				EndEditing(e.KeyCode == Keys.Enter);
			}
		}
	}
}
