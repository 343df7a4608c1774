/*
 * Dialog that forwards keyboard input to the parent terminal view in one of two modes. In
 * character mode a read-only KeyHitEdit raises CharEvent and KeyDownEvent, and each key is sent at
 * once, while a two-second timer restores the placeholder text once typing stops. In line mode a
 * text box collects a whole line that is sent on Enter or from the context menu. Every mode switch
 * goes through ChangeCommandMode, which swaps the visible box, tab selection, menu state, timer
 * and caret together.
 */
using System;
using System.Windows.Forms;

using System.Runtime.InteropServices;

using Garmeto.Controls;

namespace CMControl.Dialog
{
    public partial class CommandSender : Form
    {
        #region 헤더 정의
        #region API
        /// <summary>
        /// Win32 caret calls, so the line box shows its caret and the character box, which only
        /// displays a placeholder, shows none.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ShowCaret(IntPtr hwnd);
        [DllImport("user32.dll")]
        public static extern int HideCaret(IntPtr hwnd);
        #endregion
        #endregion

        #region 멤버 정의
        /// <summary>
        /// Cast to CMTerminalView wherever input is sent, so another non-null type throws there;
        /// null makes the dialog accept input without sending it.
        /// </summary>
        private object m_objParent = null;
        private bool m_bLineMode = false;
        /// <summary>
        /// Captured on KeyDown and KeyUp of the line box; only the Control flag is read, in
        /// txtLineMode_KeyPress.
        /// </summary>
        private bool m_bAlt = false;
        private bool m_bControl = false;
        private bool m_bShift = false;
        #endregion

        #region 생성자
        public CommandSender(object objParent)
        {
            InitializeComponent();

            m_objParent = objParent;
            // Must follow InitializeComponent because it touches the controls; with m_bLineMode
            // false the dialog always opens in character mode.
            ChangeCommandMode(m_bLineMode);

            // Character-mode keys reach the terminal only through these two events.
            txtCharMode.CharEvent += new KeyHitEdit.CharDelegate(txtCharMode_CharEvent);
            txtCharMode.KeyDownEvent += new KeyHitEdit.KeyDownDelegate(txtCharMode_KeyDownEvent);
        }
        #endregion

        #region 멤버 함수
        #region private
        private void CommandSender_Load(object sender, EventArgs e)
        {

        }

        private void CommandSender_FormClosed(object sender, FormClosedEventArgs e)
        {

        }
        
        /// <summary>
        /// Each activation returns focus to the box the current mode shows and reapplies its caret
        /// state.
        /// </summary>
        private void CommandSender_Activated(object sender, EventArgs e)
        {
            if (m_bLineMode)
            {
                ShowCaret(txtLineMode.Handle);
                txtLineMode.Focus();
            }
            else
            {
                txtCharMode.Focus();
                txtCharMode.SelectionStart = txtCharMode.Text.Length;

                HideCaret(txtCharMode.Handle);
            }
        }
        
        private void txtLineMode_Click(object sender, EventArgs e)
        {
            ShowCaret(txtLineMode.Handle);
        }

        private void txtCharMode_Click(object sender, EventArgs e)
        {
            HideCaret(txtCharMode.Handle);
        }

        /// <summary>
        /// If the close button takes focus, focus is handed back to the input box so typed keys
        /// keep going to the terminal.
        /// </summary>
        private void btnClose_Enter(object sender, EventArgs e)
        {
            if (m_bLineMode)
            {
                ShowCaret(txtLineMode.Handle);
                txtLineMode.Focus();
            }
            else
            {
                txtCharMode.Focus();
                txtCharMode.SelectionStart = txtCharMode.Text.Length;

                HideCaret(txtCharMode.Handle);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cmnCommandMode_Click(object sender, EventArgs e)
        {
            m_bLineMode = !m_bLineMode;

            ChangeCommandMode(m_bLineMode);
        }

        private void cmnCommandLineSend_Click(object sender, EventArgs e)
        {
            if (m_objParent != null)
            {
                // Sends the text and then a carriage return; an empty box sends nothing, and the
                // box is cleared either way.
                if (!string.IsNullOrEmpty(txtLineMode.Text))
                {
                    ((CMTerminalView)m_objParent).SendCommand(txtLineMode.Text);
                    ((CMTerminalView)m_objParent).SendCommand('\r');
                }
            }

            txtLineMode.Text = string.Empty;
        }

        private void txtLineMode_KeyDown(object sender, KeyEventArgs e)
        {
            m_bAlt = e.Alt;
            m_bControl = e.Control;
            m_bShift = e.Shift;
        }
        
        private void txtLineMode_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r' || e.KeyChar == '\n')
            {
                if (m_objParent != null)
                {
                    if (!string.IsNullOrEmpty(txtLineMode.Text)) 
                        ((CMTerminalView)m_objParent).SendCommand(txtLineMode.Text);

                    // The line text goes first, then the Enter keypress itself; holding Control
                    // suppresses that key, so typing ls and pressing Ctrl+Enter sends only "ls".
                    if(!m_bControl)
                        ((CMTerminalView)m_objParent).SendCommand(e);
                }
                
                txtLineMode.Text = string.Empty;
            }
        }

        private void txtLineMode_KeyUp(object sender, KeyEventArgs e)
        {
            m_bAlt = e.Alt;
            m_bControl = e.Control;
            m_bShift = e.Shift;
        }

        /// <summary>
        /// Character 이벤트
        /// </summary>
        /// <param name="e"></param>
        private void txtCharMode_CharEvent(object Sender, KeyPressEventArgs e)
        {
            // Restarting on every key postpones the placeholder reset until 2000 ms after the last
            // key.
            timCommand.Stop();
            timCommand.Start();

            if (m_objParent != null) ((CMTerminalView)m_objParent).SendCommand(e);

            txtCharMode.SelectionStart = txtCharMode.Text.Length;
        }

        /// <summary>
        /// KeyDown 이벤트
        /// </summary>
        /// <param name="e"></param>
        private void txtCharMode_KeyDownEvent(object Sender, KeyEventArgs e)
        {
            timCommand.Stop();
            timCommand.Start();

            if (m_objParent != null) ((CMTerminalView)m_objParent).SendCommand(e);

            txtCharMode.SelectionStart = txtCharMode.Text.Length;
        }

        private void timCommand_Tick(object sender, EventArgs e)
        {
            if (m_bLineMode)
            {
                timCommand.Stop();
            }
            else
            {
                // While Composition is true the text is left alone; in line mode the timer only
                // stops itself.
                if (!txtCharMode.Composition) txtCharMode.Text = "Input string";
            }
        }

        private void tabStripButtonCharacter_Click(object sender, EventArgs e)
        {
            this.m_bLineMode = false;

            ChangeCommandMode(m_bLineMode);
        }

        private void tabStripButtonLine_Click(object sender, EventArgs e)
        {
            this.m_bLineMode = true;

            ChangeCommandMode(m_bLineMode);
        }

        /// <summary>
        /// Command Mode를 변경함.
        /// </summary>
        /// <param name="bLineMode"></param>
        private void ChangeCommandMode(bool bLineMode)
        {
            if (bLineMode)
            {
                // Stopping the timer keeps the placeholder reset from firing in line mode; the box
                // is cleared and Send Line enabled.
                timCommand.Stop();
                
                cmnCommandMode.Text = "Character &Mode";
                cmnCommandLineSend.Enabled = true;

                tabStripInputMode.SelectedTab = tabStripButtonLine;

                txtLineMode.Text = string.Empty;
                txtCharMode.Visible = false;
                txtLineMode.Visible = true;

                ShowCaret(txtLineMode.Handle);
                txtLineMode.Focus();
            }
            else
            {
                timCommand.Start();

                cmnCommandMode.Text = "Line &Mode";
                cmnCommandLineSend.Enabled = false;

                tabStripInputMode.SelectedTab = tabStripButtonCharacter;
                
                // Only the placeholder is shown, since typed keys were already sent one by one.
                txtCharMode.Text = "Input string";
                txtCharMode.SelectionStart = txtCharMode.Text.Length;
                txtCharMode.Visible = true;
                txtLineMode.Visible = false;

                HideCaret(txtCharMode.Handle);
                txtCharMode.Focus();
            }
        }
        #endregion
        #endregion
    }
}
