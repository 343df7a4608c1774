/*
 * Shows a read-only dialog for one syslog pattern detection. SetData fills the device, port,
 * pattern and date boxes from an info array, writes a log entry and builds the syslog file path.
 * The Load handler then reads that file into the log view as plain text, so SetData must run
 * before the form is shown. The close button closes the form, and the reload timer's tick handler
 * is empty; the code here never enables the timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CMControl;
using CMControl.Controls;

namespace ConsoleManager
{
    public class CMPatternDectDlg : CMControl.Controls.FormEx
    {
        private System.ComponentModel.IContainer components;
        private TextBox TxtDevice;
        private TextBox TxtPort;
        private TextBox TxtPattern;
        private TextBox TxtDate;
        private CMControl.Controls.CMRichViewEx TxtLog;
        private CMControl.Controls.CMBitmapButton BtnClose;
        private Timer ReloadTimer;

        /// <summary>
        /// Keeps the array given to SetData; elements 0 to 5 are read as device, port, pattern,
        /// date, then two parts of the syslog path.
        /// </summary>
        string[] PatternInfo;
        string SyslogFile;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPatternDectDlg));
            this.TxtDevice = new System.Windows.Forms.TextBox();
            this.TxtPort = new System.Windows.Forms.TextBox();
            this.TxtPattern = new System.Windows.Forms.TextBox();
            this.TxtDate = new System.Windows.Forms.TextBox();
            this.TxtLog = new CMControl.Controls.CMRichViewEx();
            this.BtnClose = new CMControl.Controls.CMBitmapButton();
            this.ReloadTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // TxtDevice
            // 
            this.TxtDevice.Location = new System.Drawing.Point(133, 131);
            this.TxtDevice.Name = "TxtDevice";
            this.TxtDevice.ReadOnly = true;
            this.TxtDevice.Size = new System.Drawing.Size(246, 21);
            this.TxtDevice.TabIndex = 0;
            // 
            // TxtPort
            // 
            this.TxtPort.Location = new System.Drawing.Point(133, 163);
            this.TxtPort.Name = "TxtPort";
            this.TxtPort.ReadOnly = true;
            this.TxtPort.Size = new System.Drawing.Size(246, 21);
            this.TxtPort.TabIndex = 1;
            // 
            // TxtPattern
            // 
            this.TxtPattern.Location = new System.Drawing.Point(449, 163);
            this.TxtPattern.Name = "TxtPattern";
            this.TxtPattern.ReadOnly = true;
            this.TxtPattern.Size = new System.Drawing.Size(222, 21);
            this.TxtPattern.TabIndex = 3;
            // 
            // TxtDate
            // 
            this.TxtDate.Location = new System.Drawing.Point(449, 131);
            this.TxtDate.Name = "TxtDate";
            this.TxtDate.ReadOnly = true;
            this.TxtDate.Size = new System.Drawing.Size(222, 21);
            this.TxtDate.TabIndex = 2;
            // 
            // TxtLog
            // 
            this.TxtLog.AccessibleRole = System.Windows.Forms.AccessibleRole.StaticText;
            this.TxtLog.Location = new System.Drawing.Point(23, 244);
            this.TxtLog.Name = "TxtLog";
            this.TxtLog.ReadOnly = true;
            this.TxtLog.Size = new System.Drawing.Size(664, 186);
            this.TxtLog.TabIndex = 4;
            this.TxtLog.Text = "";
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImage = global::ConsoleManager.Properties.Resources.btn_close1_off;
            this.BtnClose.Location = new System.Drawing.Point(323, 438);
            this.BtnClose.MouseClickImage = global::ConsoleManager.Properties.Resources.btn_close1_click;
            this.BtnClose.MouseDisableImage = global::ConsoleManager.Properties.Resources.btn_close1_disable;
            this.BtnClose.MouseOffImage = global::ConsoleManager.Properties.Resources.btn_close1_off;
            this.BtnClose.MouseOverImage = global::ConsoleManager.Properties.Resources.btn_close1_over;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(61, 30);
            this.BtnClose.TabIndex = 5;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // ReloadTimer
            // 
            this.ReloadTimer.Tick += new System.EventHandler(this.ReloadTimer_Tick);
            // 
            // CMPatternDectDlg
            // 
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(707, 477);
            this.ControlBox = true;
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.TxtLog);
            this.Controls.Add(this.TxtPattern);
            this.Controls.Add(this.TxtDate);
            this.Controls.Add(this.TxtPort);
            this.Controls.Add(this.TxtDevice);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CMPatternDectDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultLocation;
            this.Load += new System.EventHandler(this.CMPatternDectDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public CMPatternDectDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Info needs at least six elements or indexing throws; Info[4] and Info[5] are joined with
        /// no separator added between them.
        /// </summary>
        internal void SetData(string[] Info)
        {
            PatternInfo = Info;
            // The title uses trimmed values, so " R1 " and "2001" give "R1 - 2001", while the text
            // boxes keep the untrimmed strings.
            this.Text = Info[0].Trim() + " - " + Info[1].Trim();
            TxtDevice.Text = Info[0];
            TxtPort.Text = Info[1];
            TxtPattern.Text = Info[2];
            TxtDate.Text = Info[3];

            CMLogManager.GetInstance().SetLog("Syslog Pattern Detect!!\n" + TxtDevice.Text + "-" + TxtPort.Text + "(" + TxtPattern.Text + ")");

            //Syslog File Full PathName
            SyslogFile = Info[4] + Info[5];
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CMPatternDectDlg_Load(object sender, EventArgs e)
        {
            // Fails if SyslogFile was never set or the file cannot be opened.
            TxtLog.LoadFile(SyslogFile, RichTextBoxStreamType.PlainText);
        }

        private void ReloadTimer_Tick(object sender, EventArgs e)
        {
        }
    }
}
