/*
 * Shows one day's syslog file for a chosen device and port, and lets the user add filter patterns
 * and search text within the loaded log. Device names come from the subfolders of
 * CMSystem.SYSTEM_LOG_PATH, port names from the subfolders of the chosen device, and the file name
 * comes from the picked date. BaseDir is the shared state: device selection sets it, and
 * BtnView_Click reads it to build the path. Changing the port or date, or applying filters,
 * reloads through BtnView_Click, which also restarts the text search.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

using CMControl.Controls;

namespace CMControl.Dialog
{
    public class CMSyslogViewDlg : FormEx
    {
        /// <summary>
        /// Holds the log root at first, then the root plus the selected device folder;
        /// BtnView_Click adds the port folder to it.
        /// </summary>
        private string BaseDir;
        private CMBitmapButton BtnClose;
        private ComboBox CmbDeviceList;
        private ComboBox CmbPortList;
        private DateTimePicker DateEx;
        private ComboBox CmbKeywordList;
        private CMBitmapButton BtnApply;
        private CMBitmapButton BtnView;
        private CMBitmapButton BtnAdd;
        private CMBitmapButton BtnDelete;
        private CMBitmapButton BtnFindXManager;
        private TextBox TxtKeyword;
        private CMRichViewEx LogView;

        /// <summary>
        /// Character offset where the next Find starts. Zero means nothing has been found yet in
        /// this search pass.
        /// </summary>
        private int FindPos = 0;
        private System.ComponentModel.IContainer components = null;

        public CMSyslogViewDlg()
        {
            InitializeComponent();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void CMSyslogViewDlg_Load(object sender, EventArgs e)
        {
            // The global patterns are in place before any file is shown, so the first load already
            // passes them to the view.
            for (int i = 0; i < CMSystem.PatternList.Count; i++)
            {
                string Pattern = (string)CMSystem.PatternList[i];
                LogView.AddFilter(Pattern);
            }
            InitDeviceCombo();
        }

        private void InitDeviceCombo()
        {
            BaseDir = CMSystem.SYSTEM_LOG_PATH;
            string[] Dir = Directory.GetDirectories(BaseDir);
            for (int i = 0; i < Dir.Length; i++)
            {
                CmbDeviceList.Items.Add(Path.GetFileName(Dir[i]));
            }
        }

        private void CmbDeviceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CmbDeviceList.SelectedIndex < 0) return;

            string DeviceIP = CmbDeviceList.Items[CmbDeviceList.SelectedIndex].ToString();
            CmbPortList.Items.Clear();
            // This entry stands for the device folder itself. BtnView_Click compares against this
            // exact text, so the two strings must stay the same.
            CmbPortList.Items.Add("System Log");
            // The device path is built by plain concatenation, so SYSTEM_LOG_PATH must already end
            // with a path separator.
            BaseDir = CMSystem.SYSTEM_LOG_PATH + DeviceIP;
            string[] Dir = Directory.GetDirectories(BaseDir);
            for (int DirCnt = 0; DirCnt < Dir.Length; DirCnt++)
            {
                CmbPortList.Items.Add(Path.GetFileName(Dir[DirCnt]));
                // Selecting index 0 fires CmbPortList_SelectedIndexChanged, which loads the log.
                // If the device has no port folders, nothing is selected and nothing loads.
                if (DirCnt == 0) CmbPortList.SelectedIndex = 0;
            }            
        }

        private void CmbPortList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CmbPortList.SelectedIndex < 0) return;
            BtnView_Click(this, new EventArgs());
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                if (CmbKeywordList.Text.Equals(""))
                {
                    MessageBox.Show("등록할 Keyword를 입력해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    CmbKeywordList.Focus();
                    return;
                }
            }
            catch (Exception) { return; }
            // Duplicates are not checked, so the same keyword can be added twice.
            CmbKeywordList.Items.Add(CmbKeywordList.Text);
            CmbKeywordList.Text = "";
        }

        private void BtnDelete_Click(object sender, EventArgs e)
        {
            if (CmbKeywordList.SelectedIndex < 0) return;
            CmbKeywordList.Items.RemoveAt(CmbKeywordList.SelectedIndex);
            CmbKeywordList.Text = "";
        }

        private void BtnApply_Click(object sender, EventArgs e)
        {     
            // The filter list is rebuilt from scratch, global patterns first and then user
            // keywords, so deleted keywords drop out.
            LogView.ClearFilter();
            for (int i = 0; i < CMSystem.PatternList.Count; i++)
            {
                string Pattern = (string)CMSystem.PatternList[i];
                LogView.AddFilter(Pattern);
            }

            for (int i = 0; i < CmbKeywordList.Items.Count; i++)
            {
                LogView.AddFilter(CmbKeywordList.Items[i].ToString());
            }
            BtnView_Click(this, new EventArgs());
        }

        private void BtnView_Click(object sender, EventArgs e)
        {
            if (CmbPortList.SelectedIndex < 0 || CmbDeviceList.SelectedIndex < 0) return;

            string LogDir = "";
            if (CmbPortList.Items[CmbPortList.SelectedIndex].Equals("System Log"))
            {
                LogDir = BaseDir + "\\";
            }
            else
            {
                LogDir = BaseDir + "\\" + CmbPortList.Items[CmbPortList.SelectedIndex] + "\\";
            }
            // Gives "LOG_SYS_" followed by the eight-digit year, month and day, then ".log".
            string Filename = "LOG_SYS_" + DateEx.Value.ToString("yyyyMMdd") + ".log";

            // Each load restarts the search from the top of the new text.
            FindPos = 0;
            LogView.Text = "";
            try
            {
                // If the file is missing, the view stays empty. Errors while reading are ignored.
                if (File.Exists(LogDir + Filename))
                {
                    LogView.setFile(LogDir + Filename);
                    LogView.ApplyFilter();
                }
            }
            catch (Exception) { }
        }

        private void BtnFindXManager_Click(object sender, EventArgs e)
        {
            LogView.Focus();

            // Matches whole words only, starting at FindPos. On a hit, FindPos moves one character
            // past the start of the match, so the same hit is skipped on the next click.
            int found = LogView.Find(this.TxtKeyword.Text, FindPos, RichTextBoxFinds.WholeWord);
            if (found >= 0)
            {
                LogView.Select(found, this.TxtKeyword.Text.Length);
                FindPos = found + 1;
            }
            else
            {
                // No hit while FindPos is 0 means the text has no match at all. Otherwise the
                // search has passed the last match, so it reports completion and resets FindPos to
                // wrap back to the top.
                if (FindPos == 0)
                {
                    MessageBox.Show(this, "조회 데이타가 존재하지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(this, "조회가 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    FindPos = 0;
                }
            }
        }

        private void DateEx_ValueChanged(object sender, EventArgs e)
        {
            // A new date loads that day's file for the current device and port.
            BtnView_Click(this, new EventArgs());
        }

        protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMSyslogViewDlg));
            this.BtnClose = new CMControl.Controls.CMBitmapButton();
            this.CmbDeviceList = new System.Windows.Forms.ComboBox();
            this.CmbPortList = new System.Windows.Forms.ComboBox();
            this.DateEx = new System.Windows.Forms.DateTimePicker();
            this.CmbKeywordList = new System.Windows.Forms.ComboBox();
            this.BtnApply = new CMControl.Controls.CMBitmapButton();
            this.BtnView = new CMControl.Controls.CMBitmapButton();
            this.BtnAdd = new CMControl.Controls.CMBitmapButton();
            this.BtnDelete = new CMControl.Controls.CMBitmapButton();
            this.BtnFindXManager = new CMControl.Controls.CMBitmapButton();
            this.TxtKeyword = new System.Windows.Forms.TextBox();
            this.LogView = new CMControl.Controls.CMRichViewEx();
            this.SuspendLayout();
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.Location = new System.Drawing.Point(336, 518);
            this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close_click;
            this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close_disable;
            this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close_over;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(61, 30);
            this.BtnClose.TabIndex = 27;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // CmbDeviceList
            // 
            this.CmbDeviceList.FormattingEnabled = true;
            this.CmbDeviceList.Location = new System.Drawing.Point(108, 130);
            this.CmbDeviceList.Name = "CmbDeviceList";
            this.CmbDeviceList.Size = new System.Drawing.Size(159, 20);
            this.CmbDeviceList.TabIndex = 28;
            this.CmbDeviceList.Text = "Device IP";
            this.CmbDeviceList.SelectedIndexChanged += new System.EventHandler(this.CmbDeviceList_SelectedIndexChanged);
            // 
            // CmbPortList
            // 
            this.CmbPortList.FormattingEnabled = true;
            this.CmbPortList.Location = new System.Drawing.Point(346, 131);
            this.CmbPortList.Name = "CmbPortList";
            this.CmbPortList.Size = new System.Drawing.Size(167, 20);
            this.CmbPortList.TabIndex = 29;
            this.CmbPortList.Text = "Port Name";
            this.CmbPortList.SelectedIndexChanged += new System.EventHandler(this.CmbPortList_SelectedIndexChanged);
            // 
            // DateEx
            // 
            this.DateEx.Location = new System.Drawing.Point(568, 130);
            this.DateEx.Name = "DateEx";
            this.DateEx.Size = new System.Drawing.Size(117, 21);
            this.DateEx.TabIndex = 30;
            this.DateEx.ValueChanged += new System.EventHandler(this.DateEx_ValueChanged);
            // 
            // CmbKeywordList
            // 
            this.CmbKeywordList.FormattingEnabled = true;
            this.CmbKeywordList.Location = new System.Drawing.Point(108, 173);
            this.CmbKeywordList.Name = "CmbKeywordList";
            this.CmbKeywordList.Size = new System.Drawing.Size(248, 20);
            this.CmbKeywordList.TabIndex = 31;
            // 
            // BtnApply
            // 
            this.BtnApply.BackgroundImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.Location = new System.Drawing.Point(509, 163);
            this.BtnApply.MouseClickImage = global::CMControl.Properties.Resources.btn_apply_click;
            this.BtnApply.MouseDisableImage = global::CMControl.Properties.Resources.btn_apply_disable;
            this.BtnApply.MouseOffImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.MouseOverImage = global::CMControl.Properties.Resources.btn_apply_over;
            this.BtnApply.Name = "BtnApply";
            this.BtnApply.Size = new System.Drawing.Size(61, 30);
            this.BtnApply.TabIndex = 32;
            this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
            // 
            // BtnView
            // 
            this.BtnView.BackgroundImage = global::CMControl.Properties.Resources.btn_view_off;
            this.BtnView.Location = new System.Drawing.Point(624, 163);
            this.BtnView.MouseClickImage = global::CMControl.Properties.Resources.btn_view_click;
            this.BtnView.MouseDisableImage = global::CMControl.Properties.Resources.btn_view_disable;
            this.BtnView.MouseOffImage = global::CMControl.Properties.Resources.btn_view_off;
            this.BtnView.MouseOverImage = global::CMControl.Properties.Resources.btn_view_over;
            this.BtnView.Name = "BtnView";
            this.BtnView.Size = new System.Drawing.Size(61, 30);
            this.BtnView.TabIndex = 33;
            this.BtnView.Click += new System.EventHandler(this.BtnView_Click);
            // 
            // BtnAdd
            // 
            this.BtnAdd.BackgroundImage = global::CMControl.Properties.Resources.btn_add1_off;
            this.BtnAdd.Location = new System.Drawing.Point(375, 163);
            this.BtnAdd.MouseClickImage = global::CMControl.Properties.Resources.btn_add1_click;
            this.BtnAdd.MouseDisableImage = global::CMControl.Properties.Resources.btn_add1_disable;
            this.BtnAdd.MouseOffImage = global::CMControl.Properties.Resources.btn_add1_off;
            this.BtnAdd.MouseOverImage = global::CMControl.Properties.Resources.btn_add1_over;
            this.BtnAdd.Name = "BtnAdd";
            this.BtnAdd.Size = new System.Drawing.Size(61, 30);
            this.BtnAdd.TabIndex = 34;
            this.BtnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
            // 
            // BtnDelete
            // 
            this.BtnDelete.BackgroundImage = global::CMControl.Properties.Resources.btn_delete1_off;
            this.BtnDelete.Location = new System.Drawing.Point(442, 163);
            this.BtnDelete.MouseClickImage = global::CMControl.Properties.Resources.btn_delete1_click;
            this.BtnDelete.MouseDisableImage = global::CMControl.Properties.Resources.btn_delete1_disable;
            this.BtnDelete.MouseOffImage = global::CMControl.Properties.Resources.btn_delete1_off;
            this.BtnDelete.MouseOverImage = global::CMControl.Properties.Resources.btn_delete1_over;
            this.BtnDelete.Name = "BtnDelete";
            this.BtnDelete.Size = new System.Drawing.Size(61, 30);
            this.BtnDelete.TabIndex = 35;
            this.BtnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // BtnFindXManager
            // 
            this.BtnFindXManager.BackgroundImage = global::CMControl.Properties.Resources.btn_find_off;
            this.BtnFindXManager.Location = new System.Drawing.Point(663, 223);
            this.BtnFindXManager.MouseClickImage = global::CMControl.Properties.Resources.btn_find_over;
            this.BtnFindXManager.MouseDisableImage = global::CMControl.Properties.Resources.btn_find_off;
            this.BtnFindXManager.MouseOffImage = global::CMControl.Properties.Resources.btn_find_off;
            this.BtnFindXManager.MouseOverImage = global::CMControl.Properties.Resources.btn_find_over;
            this.BtnFindXManager.Name = "BtnFindXManager";
            this.BtnFindXManager.Size = new System.Drawing.Size(28, 27);
            this.BtnFindXManager.TabIndex = 38;
            this.BtnFindXManager.Click += new System.EventHandler(this.BtnFindXManager_Click);
            // 
            // TxtKeyword
            // 
            this.TxtKeyword.Location = new System.Drawing.Point(465, 229);
            this.TxtKeyword.Name = "TxtKeyword";
            this.TxtKeyword.Size = new System.Drawing.Size(192, 21);
            this.TxtKeyword.TabIndex = 37;
            // 
            // LogView
            // 
            this.LogView.AccessibleRole = System.Windows.Forms.AccessibleRole.StaticText;
            this.LogView.Location = new System.Drawing.Point(28, 258);
            this.LogView.Name = "LogView";
            this.LogView.ReadOnly = true;
            this.LogView.Size = new System.Drawing.Size(676, 254);
            this.LogView.TabIndex = 36;
            this.LogView.Text = "";
            // 
            // CMSyslogViewDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(729, 560);
            this.Controls.Add(this.BtnFindXManager);
            this.Controls.Add(this.TxtKeyword);
            this.Controls.Add(this.LogView);
            this.Controls.Add(this.BtnDelete);
            this.Controls.Add(this.BtnAdd);
            this.Controls.Add(this.BtnView);
            this.Controls.Add(this.BtnApply);
            this.Controls.Add(this.CmbKeywordList);
            this.Controls.Add(this.DateEx);
            this.Controls.Add(this.CmbPortList);
            this.Controls.Add(this.CmbDeviceList);
            this.Controls.Add(this.BtnClose);
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.Name = "CMSyslogViewDlg";
            this.Text = "Syslog View...";
            this.Load += new System.EventHandler(this.CMSyslogViewDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
	}
}
