/*
 * Syslog settings page. On Load it copies the auto-start flag, the pattern-dialog flag and the
 * listener's live state into the check boxes, and the saved patterns into the list box. Add and
 * Delete edit only that list box. Apply writes the flags and a fresh pattern list back to
 * CMSystem, starts or stops the listener to match the Running box, logs the change and asks the
 * owning dialog's device view to save. Reset reruns the Load handler, which drops edits that were
 * not applied.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CMControl.Controls;

namespace CMControl.Panel
{
	/// <summary>
	/// Syslog 환경설정: 자동 시작, 패턴 알림창 사용, 패턴 목록, Syslog Daemon 시작/정지
	/// </summary>
	public class CMPSetSyslog : UserControl
	{
		#region < 사용되는 Local 변수들... >
		private CheckBox ChkAutoStart;
		private CheckBox ChkPatternDlg;
		private CheckBox ChkRunning;
		private Label LblPattern;
		private TextBox TxtPattern;
		private ListBox LstPattern;
		private CMBitmapButton BtnAdd;
		private CMBitmapButton BtnDelete;
		private CMBitmapButton BtnApply;
		private CMBitmapButton BtnReset;
		private System.ComponentModel.IContainer components = null;
		#endregion

		public CMPSetSyslog()
		{
			InitializeComponent();
		}

		#region < 설정 로딩 >
		private void CMPSetSyslog_Load(object sender, EventArgs e)
		{
			// The flags are kept as the strings "YES" and "NO"; any other value, including null,
			// leaves the box unchecked.
			ChkAutoStart.Checked = "YES".Equals(CMSystem.SYSTEM_SYSLOG_AUTO_START);
			ChkPatternDlg.Checked = "YES".Equals(CMSystem.SYSTEM_USE_PATTERN_DLG);
			// Running shows the live thread, not a saved setting; Apply compares the box against
			// the thread to decide whether to start or stop it.
			ChkRunning.Checked = CMSyslogManager.GetInstance().isAlive();

			// The list box holds a working copy; CMSystem.PatternList changes only on Apply.
			LstPattern.Items.Clear();
			for (int i = 0; i < CMSystem.PatternList.Count; i++)
				LstPattern.Items.Add(CMSystem.PatternList[i]);
			TxtPattern.Text = "";
		}

		private void BtnReset_Click(object sender, EventArgs e)
		{
			CMPSetSyslog_Load(this, new EventArgs());
		}
		#endregion

		#region < 패턴 추가/삭제 >
		private void BtnAdd_Click(object sender, EventArgs e)
		{
			if (TxtPattern.Text.Trim().Equals(""))
			{
				MessageBox.Show("등록할 Pattern을 입력해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				TxtPattern.Focus();
				return;
			}
			// Patterns are stored trimmed. An exact, case-sensitive duplicate is dropped without a
			// message, and the text box is cleared either way.
			if (!LstPattern.Items.Contains(TxtPattern.Text.Trim()))
				LstPattern.Items.Add(TxtPattern.Text.Trim());
			TxtPattern.Text = "";
		}

		private void BtnDelete_Click(object sender, EventArgs e)
		{
			// With nothing selected SelectedIndex is -1, which RemoveAt would reject with an
			// exception.
			if (LstPattern.SelectedIndex < 0) return;
			LstPattern.Items.RemoveAt(LstPattern.SelectedIndex);
		}
		#endregion

		#region < 적용 >
		private void BtnApply_Click(object sender, EventArgs e)
		{
			CMSystem.SYSTEM_SYSLOG_AUTO_START = ChkAutoStart.Checked ? "YES" : "NO";
			CMSystem.SYSTEM_USE_PATTERN_DLG = ChkPatternDlg.Checked ? "YES" : "NO";

			ArrayList Patterns = new ArrayList();
			for (int i = 0; i < LstPattern.Items.Count; i++)
				Patterns.Add(LstPattern.Items[i].ToString());
			// The listener reads the list on its own thread, so the list object is swapped whole.
			CMSystem.PatternList = Patterns;

			CMSyslogManager Syslog = CMSyslogManager.GetInstance();
			if (ChkRunning.Checked && !Syslog.isAlive())
			{
				// Cleared first so that a message left by an earlier failed start is not read as a
				// failure of this one.
				Syslog.errorSyslogMsg = null;
				Syslog.StartThread();
				// Binding UDP 514 happens on the listener thread; a failed bind ends it at once.
				for (int i = 0; i < 10 && Syslog.isAlive() && Syslog.errorSyslogMsg == null; i++)
					System.Threading.Thread.Sleep(50);
				// The wait above lasts at most 10 × 50 ms = 500 ms; a thread that is still alive
				// with no error after that is taken as started.
				if (!Syslog.isAlive() || Syslog.errorSyslogMsg != null)
				{
					ChkRunning.Checked = false;
					MessageBox.Show("Syslog Daemon을 시작할 수 없습니다.\n" + Syslog.errorSyslogMsg, "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
			else if (!ChkRunning.Checked && Syslog.isAlive())
			{
				Syslog.StopThread();
			}

			// Reached even when the start failed, so the flags and patterns are still applied.
			// This control must sit two levels inside a CMConfigureDlg, or the cast below throws.
			CMLogManager.GetInstance().SetLog("Change Syslog Info : AutoStart " + CMSystem.SYSTEM_SYSLOG_AUTO_START + ", Pattern " + Patterns.Count);
			((Dialog.CMConfigureDlg)(this.Parent.Parent)).DeviceView.SaveInformation();

			MessageBox.Show("적용이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.ChkAutoStart = new System.Windows.Forms.CheckBox();
			this.ChkPatternDlg = new System.Windows.Forms.CheckBox();
			this.ChkRunning = new System.Windows.Forms.CheckBox();
			this.LblPattern = new System.Windows.Forms.Label();
			this.TxtPattern = new System.Windows.Forms.TextBox();
			this.LstPattern = new System.Windows.Forms.ListBox();
			this.BtnAdd = new CMControl.Controls.CMBitmapButton();
			this.BtnDelete = new CMControl.Controls.CMBitmapButton();
			this.BtnApply = new CMControl.Controls.CMBitmapButton();
			this.BtnReset = new CMControl.Controls.CMBitmapButton();
			this.SuspendLayout();
			// 
			// ChkAutoStart
			// 
			this.ChkAutoStart.AutoSize = true;
			this.ChkAutoStart.BackColor = System.Drawing.Color.Transparent;
			this.ChkAutoStart.Location = new System.Drawing.Point(50, 40);
			this.ChkAutoStart.Name = "ChkAutoStart";
			this.ChkAutoStart.TabIndex = 0;
			this.ChkAutoStart.Text = "프로그램 시작 시 Syslog Daemon 자동 시작";
			this.ChkAutoStart.UseVisualStyleBackColor = false;
			// 
			// ChkPatternDlg
			// 
			this.ChkPatternDlg.AutoSize = true;
			this.ChkPatternDlg.BackColor = System.Drawing.Color.Transparent;
			this.ChkPatternDlg.Location = new System.Drawing.Point(50, 66);
			this.ChkPatternDlg.Name = "ChkPatternDlg";
			this.ChkPatternDlg.TabIndex = 1;
			this.ChkPatternDlg.Text = "Pattern 감지 시 알림창 표시";
			this.ChkPatternDlg.UseVisualStyleBackColor = false;
			// 
			// ChkRunning
			// 
			this.ChkRunning.AutoSize = true;
			this.ChkRunning.BackColor = System.Drawing.Color.Transparent;
			this.ChkRunning.Location = new System.Drawing.Point(50, 92);
			this.ChkRunning.Name = "ChkRunning";
			this.ChkRunning.TabIndex = 2;
			this.ChkRunning.Text = "Syslog Daemon 실행 (UDP 514)";
			this.ChkRunning.UseVisualStyleBackColor = false;
			// 
			// LblPattern
			// 
			this.LblPattern.AutoSize = true;
			this.LblPattern.BackColor = System.Drawing.Color.Transparent;
			this.LblPattern.Location = new System.Drawing.Point(48, 128);
			this.LblPattern.Name = "LblPattern";
			this.LblPattern.TabIndex = 3;
			this.LblPattern.Text = "감지 Pattern";
			// 
			// TxtPattern
			// 
			this.TxtPattern.Location = new System.Drawing.Point(50, 148);
			this.TxtPattern.Name = "TxtPattern";
			this.TxtPattern.Size = new System.Drawing.Size(236, 21);
			this.TxtPattern.TabIndex = 4;
			// 
			// LstPattern
			// 
			this.LstPattern.FormattingEnabled = true;
			this.LstPattern.ItemHeight = 12;
			this.LstPattern.Location = new System.Drawing.Point(50, 176);
			this.LstPattern.Name = "LstPattern";
			this.LstPattern.Size = new System.Drawing.Size(236, 136);
			this.LstPattern.TabIndex = 5;
			// 
			// BtnAdd
			// 
			this.BtnAdd.BackgroundImage = global::CMControl.Properties.Resources.btn_add1_off;
			this.BtnAdd.Location = new System.Drawing.Point(300, 144);
			this.BtnAdd.MouseClickImage = global::CMControl.Properties.Resources.btn_add1_click;
			this.BtnAdd.MouseDisableImage = global::CMControl.Properties.Resources.btn_add1_disable;
			this.BtnAdd.MouseOffImage = global::CMControl.Properties.Resources.btn_add1_off;
			this.BtnAdd.MouseOverImage = global::CMControl.Properties.Resources.btn_add1_over;
			this.BtnAdd.Name = "BtnAdd";
			this.BtnAdd.Size = new System.Drawing.Size(61, 30);
			this.BtnAdd.TabIndex = 6;
			this.BtnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
			// 
			// BtnDelete
			// 
			this.BtnDelete.BackgroundImage = global::CMControl.Properties.Resources.btn_delete1_off;
			this.BtnDelete.Location = new System.Drawing.Point(300, 176);
			this.BtnDelete.MouseClickImage = global::CMControl.Properties.Resources.btn_delete1_click;
			this.BtnDelete.MouseDisableImage = global::CMControl.Properties.Resources.btn_delete1_disable;
			this.BtnDelete.MouseOffImage = global::CMControl.Properties.Resources.btn_delete1_off;
			this.BtnDelete.MouseOverImage = global::CMControl.Properties.Resources.btn_delete1_over;
			this.BtnDelete.Name = "BtnDelete";
			this.BtnDelete.Size = new System.Drawing.Size(61, 30);
			this.BtnDelete.TabIndex = 7;
			this.BtnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
			// 
			// BtnApply
			// 
			this.BtnApply.BackgroundImage = global::CMControl.Properties.Resources.btn_apply_off;
			this.BtnApply.Location = new System.Drawing.Point(156, 340);
			this.BtnApply.MouseClickImage = global::CMControl.Properties.Resources.btn_apply_click;
			this.BtnApply.MouseDisableImage = global::CMControl.Properties.Resources.btn_apply_disable;
			this.BtnApply.MouseOffImage = global::CMControl.Properties.Resources.btn_apply_off;
			this.BtnApply.MouseOverImage = global::CMControl.Properties.Resources.btn_apply_over;
			this.BtnApply.Name = "BtnApply";
			this.BtnApply.Size = new System.Drawing.Size(61, 30);
			this.BtnApply.TabIndex = 8;
			this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
			// 
			// BtnReset
			// 
			this.BtnReset.BackgroundImage = global::CMControl.Properties.Resources.btn_reset_off;
			this.BtnReset.Location = new System.Drawing.Point(258, 340);
			this.BtnReset.MouseClickImage = global::CMControl.Properties.Resources.btn_reset_click;
			this.BtnReset.MouseDisableImage = global::CMControl.Properties.Resources.btn_reset_disable;
			this.BtnReset.MouseOffImage = global::CMControl.Properties.Resources.btn_reset_off;
			this.BtnReset.MouseOverImage = global::CMControl.Properties.Resources.btn_reset_on;
			this.BtnReset.Name = "BtnReset";
			this.BtnReset.Size = new System.Drawing.Size(61, 30);
			this.BtnReset.TabIndex = 9;
			this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);
			// 
			// CMPSetSyslog
			// 
			this.Font = new System.Drawing.Font("굴림", 9F);
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.BtnReset);
			this.Controls.Add(this.BtnApply);
			this.Controls.Add(this.BtnDelete);
			this.Controls.Add(this.BtnAdd);
			this.Controls.Add(this.LstPattern);
			this.Controls.Add(this.TxtPattern);
			this.Controls.Add(this.LblPattern);
			this.Controls.Add(this.ChkRunning);
			this.Controls.Add(this.ChkPatternDlg);
			this.Controls.Add(this.ChkAutoStart);
			this.Name = "CMPSetSyslog";
			this.Size = new System.Drawing.Size(474, 438);
			this.Load += new System.EventHandler(this.CMPSetSyslog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
