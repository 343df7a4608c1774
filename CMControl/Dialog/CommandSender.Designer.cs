namespace CMControl.Dialog
{
	partial class CommandSender
	{
		/// <summary>
		/// 사용 중인 모든 리소스를 정리합니다.
		/// </summary>
		/// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region 구성 요소 디자이너에서 생성한 코드

		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.cmnCommandSender = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmnCommandMode = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnCommandLineSend = new System.Windows.Forms.ToolStripMenuItem();
            this.txtLineMode = new System.Windows.Forms.TextBox();
            this.timCommand = new System.Windows.Forms.Timer(this.components);
            this.txtCharMode = new Garmeto.Controls.KeyHitEdit();
            this.btnClose = new CMControl.Controls.CMBitmapButton();
            this.tabStripInputMode = new Garmeto.Controls.TabStrip.TabStrip();
            this.tabStripButtonCharacter = new Garmeto.Controls.TabStrip.TabStripButton();
            this.tabStripButtonLine = new Garmeto.Controls.TabStrip.TabStripButton();
            this.cmnCommandSender.SuspendLayout();
            this.tabStripInputMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmnCommandSender
            // 
            this.cmnCommandSender.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmnCommandMode,
            this.cmnCommandLineSend});
            this.cmnCommandSender.Name = "cmnCommandSender";
            this.cmnCommandSender.Size = new System.Drawing.Size(137, 48);
            // 
            // cmnCommandMode
            // 
            this.cmnCommandMode.Name = "cmnCommandMode";
            this.cmnCommandMode.Size = new System.Drawing.Size(136, 22);
            this.cmnCommandMode.Text = "&Line Mode";
            this.cmnCommandMode.Click += new System.EventHandler(this.cmnCommandMode_Click);
            // 
            // cmnCommandLineSend
            // 
            this.cmnCommandLineSend.Name = "cmnCommandLineSend";
            this.cmnCommandLineSend.Size = new System.Drawing.Size(136, 22);
            this.cmnCommandLineSend.Text = "&Send Line";
            this.cmnCommandLineSend.Click += new System.EventHandler(this.cmnCommandLineSend_Click);
            // 
            // txtLineMode
            // 
            this.txtLineMode.BackColor = System.Drawing.Color.White;
            this.txtLineMode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtLineMode.ContextMenuStrip = this.cmnCommandSender;
            this.txtLineMode.Location = new System.Drawing.Point(22, 93);
            this.txtLineMode.MaxLength = 512;
            this.txtLineMode.Name = "txtLineMode";
            this.txtLineMode.Size = new System.Drawing.Size(259, 21);
            this.txtLineMode.TabIndex = 0;
            this.txtLineMode.TabStop = false;
            this.txtLineMode.Click += new System.EventHandler(this.txtLineMode_Click);
            this.txtLineMode.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtLineMode_KeyUp);
            this.txtLineMode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtLineMode_KeyPress);
            this.txtLineMode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtLineMode_KeyDown);
            // 
            // timCommand
            // 
            this.timCommand.Enabled = true;
            this.timCommand.Interval = 2000;
            this.timCommand.Tick += new System.EventHandler(this.timCommand_Tick);
            // 
            // txtCharMode
            // 
            this.txtCharMode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(191)))), ((int)(((byte)(110)))));
            this.txtCharMode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCharMode.ContextMenuStrip = this.cmnCommandSender;
            this.txtCharMode.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtCharMode.Location = new System.Drawing.Point(22, 93);
            this.txtCharMode.MaxLength = 512;
            this.txtCharMode.Name = "txtCharMode";
            this.txtCharMode.ReadOnly = true;
            this.txtCharMode.Size = new System.Drawing.Size(259, 21);
            this.txtCharMode.TabIndex = 1;
            this.txtCharMode.TabStop = false;
            this.txtCharMode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtCharMode.Click += new System.EventHandler(this.txtCharMode_Click);
            // 
            // btnClose
            // 
            this.btnClose.BackgroundImage = Properties.Resources.btn_close_off;
            this.btnClose.Font = new System.Drawing.Font("Arial", 9F);
            this.btnClose.Location = new System.Drawing.Point(302, 88);
            this.btnClose.MouseClickImage = Properties.Resources.btn_close_click;
            this.btnClose.MouseDisableImage = Properties.Resources.btn_close_disable;
            this.btnClose.MouseOffImage = Properties.Resources.btn_close_off;
            this.btnClose.MouseOverImage = Properties.Resources.btn_close_over;
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(61, 30);
            this.btnClose.TabIndex = 2;
            this.btnClose.TabStop = false;
            this.btnClose.Enter += new System.EventHandler(this.btnClose_Enter);
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // tabStripInputMode
            // 
            this.tabStripInputMode.BackColor = System.Drawing.Color.LightSteelBlue;
            this.tabStripInputMode.BackgroundImage = Properties.Resources.RES_IMG_COMMAND_SENDER_TILE_BG;
            this.tabStripInputMode.Dock = System.Windows.Forms.DockStyle.None;
            this.tabStripInputMode.FlipButtons = false;
            this.tabStripInputMode.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabStripInputMode.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tabStripInputMode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tabStripButtonCharacter,
            this.tabStripButtonLine});
            this.tabStripInputMode.Location = new System.Drawing.Point(22, 69);
            this.tabStripInputMode.Name = "tabStripInputMode";
            this.tabStripInputMode.RenderStyle = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.tabStripInputMode.SelectedTab = this.tabStripButtonCharacter;
            this.tabStripInputMode.Size = new System.Drawing.Size(200, 25);
            this.tabStripInputMode.TabIndex = 3;
            this.tabStripInputMode.Text = "tabStrip1";
            this.tabStripInputMode.UseVisualStyles = false;
            // 
            // tabStripButtonCharacter
            // 
            this.tabStripButtonCharacter.AutoToolTip = false;
            this.tabStripButtonCharacter.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.tabStripButtonCharacter.Checked = true;
            this.tabStripButtonCharacter.HotTextColor = System.Drawing.SystemColors.ControlText;
            this.tabStripButtonCharacter.Image = Properties.Resources.RES_IMG_MODE_CHAR;
            this.tabStripButtonCharacter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tabStripButtonCharacter.IsSelected = true;
            this.tabStripButtonCharacter.Margin = new System.Windows.Forms.Padding(0);
            this.tabStripButtonCharacter.Name = "tabStripButtonCharacter";
            this.tabStripButtonCharacter.Padding = new System.Windows.Forms.Padding(0);
            this.tabStripButtonCharacter.SelectedFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabStripButtonCharacter.SelectedTextColor = System.Drawing.SystemColors.ControlText;
            this.tabStripButtonCharacter.Size = new System.Drawing.Size(114, 25);
            this.tabStripButtonCharacter.Text = "Character Mode";
            this.tabStripButtonCharacter.Click += new System.EventHandler(this.tabStripButtonCharacter_Click);
            // 
            // tabStripButtonLine
            // 
            this.tabStripButtonLine.AutoToolTip = false;
            this.tabStripButtonLine.BackColor = System.Drawing.SystemColors.Control;
            this.tabStripButtonLine.HotTextColor = System.Drawing.SystemColors.ControlText;
            this.tabStripButtonLine.Image = Properties.Resources.RES_IMG_MODE_LINE;
            this.tabStripButtonLine.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tabStripButtonLine.IsSelected = false;
            this.tabStripButtonLine.Margin = new System.Windows.Forms.Padding(0);
            this.tabStripButtonLine.Name = "tabStripButtonLine";
            this.tabStripButtonLine.Padding = new System.Windows.Forms.Padding(0);
            this.tabStripButtonLine.SelectedFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabStripButtonLine.SelectedTextColor = System.Drawing.SystemColors.ControlText;
            this.tabStripButtonLine.Size = new System.Drawing.Size(84, 25);
            this.tabStripButtonLine.Text = "Line Mode";
            this.tabStripButtonLine.Click += new System.EventHandler(this.tabStripButtonLine_Click);
            // 
            // CommandSender
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = Properties.Resources.RES_IMG_COMMAND_SENDER_BG;
            this.ClientSize = new System.Drawing.Size(383, 140);
            this.Controls.Add(this.txtCharMode);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtLineMode);
            this.Controls.Add(this.tabStripInputMode);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommandSender";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Command Sender";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CommandSender_FormClosed);
            this.Activated += new System.EventHandler(this.CommandSender_Activated);
            this.Load += new System.EventHandler(this.CommandSender_Load);
            this.cmnCommandSender.ResumeLayout(false);
            this.tabStripInputMode.ResumeLayout(false);
            this.tabStripInputMode.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

		private System.ComponentModel.IContainer components = null;

		private Controls.CMBitmapButton btnClose;
		private System.Windows.Forms.ContextMenuStrip cmnCommandSender;
		private System.Windows.Forms.ToolStripMenuItem cmnCommandMode;
		private System.Windows.Forms.ToolStripMenuItem cmnCommandLineSend;
		private System.Windows.Forms.TextBox txtLineMode;
		private System.Windows.Forms.Timer timCommand;
        private Garmeto.Controls.TabStrip.TabStrip tabStripInputMode;
        private Garmeto.Controls.TabStrip.TabStripButton tabStripButtonCharacter;
        private Garmeto.Controls.TabStrip.TabStripButton tabStripButtonLine;
        private Garmeto.Controls.KeyHitEdit txtCharMode;
	}
}
