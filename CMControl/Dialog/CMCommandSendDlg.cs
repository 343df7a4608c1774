/*
 * A dialog forwards keyboard input to the CMTerminalView given at construction. In character mode,
 * the default, KeyDown sends the arrow and Delete key codes, while KeyPress sends every other
 * character at once and echoes most of them into a read-only box. The context menu toggles to line
 * mode, where the box becomes editable and Send Line passes its whole text plus a newline to the
 * terminal. Both key handlers check the shared bCharMode flag, so in line mode typed keys only
 * edit the box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using CMControl.Controls;

namespace CMControl.Dialog
{
    public class CMCommandSendDlg : FormEx
    {
        /// <summary>
        /// Every send goes through this view; the constructor stores it without a check, so a null
        /// view fails at the first key sent.
        /// </summary>
        CMTerminalView TermView ;
        /// <summary>
        /// True means each key goes straight to the terminal; false lets the user edit text and
        /// send it whole through the menu.
        /// </summary>
        bool bCharMode = true;

        private System.Windows.Forms.TextBox TxtSender;
        private CMControl.Controls.CMBitmapButton BtnClose;
        private System.Windows.Forms.ContextMenuStrip SenderMenu;
        private System.Windows.Forms.ToolStripMenuItem Mnu_LineMode;
        private System.Windows.Forms.ToolStripMenuItem Mnu_SendLine;
        private IContainer components = null;

        public CMCommandSendDlg(CMTerminalView TV)
        {
            this.TermView = TV;
            InitializeComponent();
        }

        //#####################################################
        //  Key Input.
        //#####################################################
        private void TxtSender_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if ( bCharMode == true )
            {
                if( (e.KeyData ==  Keys.Up || e.KeyData == Keys.Down || 
                     e.KeyData ==  Keys.Left || e.KeyData == Keys.Right || 
                     e.KeyData == Keys.Delete 
                   )
                  )   // Up,Down,Right,Left,Delete Key
                {
                    // Only the arrow and Delete keys pass their virtual key code here; all other
                    // keys are sent from KeyPress as characters.
                    TermView.SendKey( e.KeyValue );
                }
            }
        }

        private void TxtSender_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (bCharMode == true)
            {
                // Enter and Escape clear the echo box so it shows only the current line.
                if (e.KeyChar == '\r')
                {
                    TxtSender.Text = "";
                    TermView.SendKey(e.KeyChar);
                }
                else if (e.KeyChar == (char)27)
                {
                    TxtSender.Text = "";
                    TermView.SendKey(e.KeyChar);
                }
                else if (e.KeyChar == (char)8 || e.KeyChar >= (char)127 || e.KeyChar == '\t' || e.KeyChar == (char)27)
                {
                    // Backspace, Tab and characters from 127 up are sent but not appended, so the
                    // box does not show them.
                    TermView.SendKey(e.KeyChar);
                }
                else
                {
                    // The box is read-only in this mode, so typed characters appear only through
                    // this append.
                    TxtSender.AppendText(e.KeyChar + "");
                    TermView.SendKey(e.KeyChar);
                }
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Each click toggles the mode; the menu text names the mode a click would switch to, and
        /// the box is cleared both ways.
        /// </summary>
        private void Mnu_LineMode_Click(object sender, EventArgs e)
        {
            if (bCharMode == true)
            {
                // Switching to line mode: with bCharMode false both key handlers stop sending, and
                // the box is editable and multi-line for composing text.
                Mnu_LineMode.Text = "Charcter Mode";
                TxtSender.Text = "";
                TxtSender.Multiline = true;
                TxtSender.ReadOnly = false;
                this.bCharMode = false;
                this.Mnu_SendLine.Enabled = true;
            }
            else
            {
                // Back to character mode: the box becomes single-line and read-only again, and the
                // send menu item is disabled.
                Mnu_LineMode.Text = "Line Mode";
                TxtSender.ReadOnly = true;
                TxtSender.Multiline = false;
                this.bCharMode = true;
                TxtSender.Text = "";
                this.Mnu_SendLine.Enabled = false;
            }
        }

        private void Mnu_SendLine_Click(object sender, EventArgs e)
        {
            // Only a newline is added, so a multi-line text goes out with its own embedded line
            // breaks.
            this.TermView.SendLine(this.TxtSender.Text + "\n");
            TxtSender.Text = "";
        }

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The designer container owns the context menu, so disposing it releases the menu
				// too.
				if(components != null)
                    components.Dispose();
			}
			base.Dispose(disposing);
		}


        #region Windows Form Designer generated code
        /// <summary>
        /// The box starts read-only with Send Line disabled, matching character mode, but it starts
        /// multi-line, unlike the single-line box after toggling back.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.TxtSender = new System.Windows.Forms.TextBox();
            this.SenderMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Mnu_LineMode = new System.Windows.Forms.ToolStripMenuItem();
            this.Mnu_SendLine = new System.Windows.Forms.ToolStripMenuItem();
            this.BtnClose = new CMControl.Controls.CMBitmapButton();
            this.SenderMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // TxtSender
            // 
            this.TxtSender.ContextMenuStrip = this.SenderMenu;
            this.TxtSender.Location = new System.Drawing.Point(17, 70);
            this.TxtSender.Multiline = true;
            this.TxtSender.Name = "TxtSender";
            this.TxtSender.ReadOnly = true;
            this.TxtSender.Size = new System.Drawing.Size(281, 83);
            this.TxtSender.TabIndex = 0;
            this.TxtSender.TabStop = false;
            this.TxtSender.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtSender_KeyPress);
            this.TxtSender.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtSender_KeyDown);
            // 
            // SenderMenu
            // 
            this.SenderMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Mnu_LineMode,
            this.Mnu_SendLine});
            this.SenderMenu.Name = "SenderMenu";
            this.SenderMenu.Size = new System.Drawing.Size(137, 48);
            // 
            // Mnu_LineMode
            // 
            this.Mnu_LineMode.Name = "Mnu_LineMode";
            this.Mnu_LineMode.Size = new System.Drawing.Size(136, 22);
            this.Mnu_LineMode.Text = "Line Mode";
            this.Mnu_LineMode.Click += new System.EventHandler(this.Mnu_LineMode_Click);
            // 
            // Mnu_SendLine
            // 
            this.Mnu_SendLine.Enabled = false;
            this.Mnu_SendLine.Name = "Mnu_SendLine";
            this.Mnu_SendLine.Size = new System.Drawing.Size(136, 22);
            this.Mnu_SendLine.Text = "Send Line";
            this.Mnu_SendLine.Click += new System.EventHandler(this.Mnu_SendLine_Click);
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.Font = new System.Drawing.Font("굴림", 9F);
            this.BtnClose.Location = new System.Drawing.Point(304, 65);
            this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close_click;
            this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close_disable;
            this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close_over;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(61, 30);
            this.BtnClose.TabIndex = 27;
            this.BtnClose.TabStop = false;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // CMCommandSendDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.BackgroundImage = global::CMControl.Properties.Resources.RES_IMG_COMMAND_SENDER_BG;
            this.ClientSize = new System.Drawing.Size(400, 176);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.TxtSender);
            this.Name = "CMCommandSendDlg";
            this.Text = "Command Sender...";
            this.SenderMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
