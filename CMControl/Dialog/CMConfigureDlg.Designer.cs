namespace CMControl.Dialog
{
    partial class CMConfigureDlg
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.TabChgPw = new CMControl.Controls.CMTabButton();
            this.TabChgInfo = new CMControl.Controls.CMTabButton();
            this.TabOnCheck = new CMControl.Controls.CMTabButton();
            this.TabSetServer = new CMControl.Controls.CMTabButton();
            this.TabTerminal = new CMControl.Controls.CMTabButton();
            this.TabSyslog = new CMControl.Controls.CMTabButton();
            this.TabSetExternal = new CMControl.Controls.CMTabButton();
            this.TabClustering = new CMControl.Controls.CMTabButton();
            this.DialogPanel = new System.Windows.Forms.Panel();
            this.BtnClose = new CMControl.Controls.CMBitmapButton();
            this.TabSerialPort = new CMControl.Controls.CMTabButton();
            this.SuspendLayout();
            // 
            // TabChgPw
            // 
            this.TabChgPw.ActiveStatus = false;
            this.TabChgPw.BackgroundImage = global::CMControl.Properties.Resources.btn_02_off;
            this.TabChgPw.Font = new System.Drawing.Font("굴림", 9F);
            this.TabChgPw.Location = new System.Drawing.Point(12, 16);
            this.TabChgPw.MouseActiveImage = global::CMControl.Properties.Resources.btn_02_on;
            this.TabChgPw.MouseClickImage = global::CMControl.Properties.Resources.btn_02_on;
            this.TabChgPw.MouseOffImage = global::CMControl.Properties.Resources.btn_02_off;
            this.TabChgPw.MouseOverImage = global::CMControl.Properties.Resources.btn_02_over;
            this.TabChgPw.Name = "TabChgPw";
            this.TabChgPw.Size = new System.Drawing.Size(132, 44);
            this.TabChgPw.TabIndex = 1;
            this.TabChgPw.Click += new System.EventHandler(this.TabChgPw_Click);
            // 
            // TabChgInfo
            // 
            this.TabChgInfo.ActiveStatus = false;
            this.TabChgInfo.BackgroundImage = global::CMControl.Properties.Resources.btn_03_off;
            this.TabChgInfo.Font = new System.Drawing.Font("굴림", 9F);
            this.TabChgInfo.Location = new System.Drawing.Point(12, 60);
            this.TabChgInfo.MouseActiveImage = global::CMControl.Properties.Resources.btn_03_on;
            this.TabChgInfo.MouseClickImage = global::CMControl.Properties.Resources.btn_03_on;
            this.TabChgInfo.MouseOffImage = global::CMControl.Properties.Resources.btn_03_off;
            this.TabChgInfo.MouseOverImage = global::CMControl.Properties.Resources.btn_03_over;
            this.TabChgInfo.Name = "TabChgInfo";
            this.TabChgInfo.Size = new System.Drawing.Size(132, 44);
            this.TabChgInfo.TabIndex = 2;
            this.TabChgInfo.Click += new System.EventHandler(this.TabChgInfo_Click);
            // 
            // TabOnCheck
            // 
            this.TabOnCheck.ActiveStatus = false;
            this.TabOnCheck.BackgroundImage = global::CMControl.Properties.Resources.btn_04_off;
            this.TabOnCheck.Font = new System.Drawing.Font("굴림", 9F);
            this.TabOnCheck.Location = new System.Drawing.Point(12, 105);
            this.TabOnCheck.MouseActiveImage = global::CMControl.Properties.Resources.btn_04_on;
            this.TabOnCheck.MouseClickImage = global::CMControl.Properties.Resources.btn_04_on;
            this.TabOnCheck.MouseOffImage = global::CMControl.Properties.Resources.btn_04_off;
            this.TabOnCheck.MouseOverImage = global::CMControl.Properties.Resources.btn_04_over;
            this.TabOnCheck.Name = "TabOnCheck";
            this.TabOnCheck.Size = new System.Drawing.Size(132, 44);
            this.TabOnCheck.TabIndex = 3;
            this.TabOnCheck.Click += new System.EventHandler(this.TabOnCheck_Click);
            // 
            // TabSetServer
            // 
            this.TabSetServer.ActiveStatus = false;
            this.TabSetServer.BackgroundImage = global::CMControl.Properties.Resources.btn_serverip_off2;
            this.TabSetServer.Font = new System.Drawing.Font("굴림", 9F);
            this.TabSetServer.Location = new System.Drawing.Point(12, 150);
            this.TabSetServer.MouseActiveImage = global::CMControl.Properties.Resources.btn_serverip_on2;
            this.TabSetServer.MouseClickImage = global::CMControl.Properties.Resources.btn_serverip_on2;
            this.TabSetServer.MouseOffImage = global::CMControl.Properties.Resources.btn_serverip_off2;
            this.TabSetServer.MouseOverImage = global::CMControl.Properties.Resources.btn_serverip_over2;
            this.TabSetServer.Name = "TabSetServer";
            this.TabSetServer.Size = new System.Drawing.Size(132, 44);
            this.TabSetServer.TabIndex = 4;
            this.TabSetServer.Click += new System.EventHandler(this.TabSetServer_Click);
            // 
            // TabTerminal
            // 
            this.TabTerminal.ActiveStatus = false;
            this.TabTerminal.BackgroundImage = global::CMControl.Properties.Resources.btn_06_off;
            this.TabTerminal.Font = new System.Drawing.Font("굴림", 9F);
            this.TabTerminal.Location = new System.Drawing.Point(12, 288);
            this.TabTerminal.MouseActiveImage = global::CMControl.Properties.Resources.btn_06_on;
            this.TabTerminal.MouseClickImage = global::CMControl.Properties.Resources.btn_06_on;
            this.TabTerminal.MouseOffImage = global::CMControl.Properties.Resources.btn_06_off;
            this.TabTerminal.MouseOverImage = global::CMControl.Properties.Resources.btn_06_over;
            this.TabTerminal.Name = "TabTerminal";
            this.TabTerminal.Size = new System.Drawing.Size(132, 44);
            this.TabTerminal.TabIndex = 5;
            this.TabTerminal.Click += new System.EventHandler(this.TabTerminal_Click);
            // 
            // TabSyslog
            // 
            this.TabSyslog.ActiveStatus = false;
            this.TabSyslog.BackgroundImage = global::CMControl.Properties.Resources.btn_07_off;
            this.TabSyslog.Font = new System.Drawing.Font("굴림", 9F);
            this.TabSyslog.Location = new System.Drawing.Point(12, 333);
            this.TabSyslog.MouseActiveImage = global::CMControl.Properties.Resources.btn_07_on;
            this.TabSyslog.MouseClickImage = global::CMControl.Properties.Resources.btn_07_on;
            this.TabSyslog.MouseOffImage = global::CMControl.Properties.Resources.btn_07_off;
            this.TabSyslog.MouseOverImage = global::CMControl.Properties.Resources.btn_07_over;
            this.TabSyslog.Name = "TabSyslog";
            this.TabSyslog.Size = new System.Drawing.Size(132, 44);
            this.TabSyslog.TabIndex = 6;
            this.TabSyslog.Click += new System.EventHandler(this.TabSyslog_Click);
            // 
            // TabSetExternal
            // 
            this.TabSetExternal.ActiveStatus = false;
            this.TabSetExternal.BackgroundImage = global::CMControl.Properties.Resources.btn_08_off1;
            this.TabSetExternal.Font = new System.Drawing.Font("굴림", 9F);
            this.TabSetExternal.Location = new System.Drawing.Point(12, 378);
            this.TabSetExternal.MouseActiveImage = global::CMControl.Properties.Resources.btn_08_on1;
            this.TabSetExternal.MouseClickImage = global::CMControl.Properties.Resources.btn_08_on1;
            this.TabSetExternal.MouseOffImage = global::CMControl.Properties.Resources.btn_08_off1;
            this.TabSetExternal.MouseOverImage = global::CMControl.Properties.Resources.btn_08_over1;
            this.TabSetExternal.Name = "TabSetExternal";
            this.TabSetExternal.Size = new System.Drawing.Size(132, 44);
            this.TabSetExternal.TabIndex = 7;
            this.TabSetExternal.Click += new System.EventHandler(this.TabSetExternal_Click);
            // 
            // TabClustering
            // 
            this.TabClustering.ActiveStatus = false;
            this.TabClustering.BackgroundImage = global::CMControl.Properties.Resources.btn_09_off;
            this.TabClustering.Font = new System.Drawing.Font("굴림", 9F);
            this.TabClustering.Location = new System.Drawing.Point(12, 196);
            this.TabClustering.MouseActiveImage = global::CMControl.Properties.Resources.btn_09_on;
            this.TabClustering.MouseClickImage = global::CMControl.Properties.Resources.btn_09_on;
            this.TabClustering.MouseOffImage = global::CMControl.Properties.Resources.btn_09_off;
            this.TabClustering.MouseOverImage = global::CMControl.Properties.Resources.btn_09_over;
            this.TabClustering.Name = "TabClustering";
            this.TabClustering.Size = new System.Drawing.Size(132, 44);
            this.TabClustering.TabIndex = 8;
            this.TabClustering.Click += new System.EventHandler(this.TabClustering_Click);
            // 
            // DialogPanel
            // 
            this.DialogPanel.Location = new System.Drawing.Point(150, 15);
            this.DialogPanel.Name = "DialogPanel";
            this.DialogPanel.Size = new System.Drawing.Size(474, 438);
            this.DialogPanel.TabIndex = 10;
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close01_off;
            this.BtnClose.Font = new System.Drawing.Font("굴림", 9F);
            this.BtnClose.Location = new System.Drawing.Point(566, 460);
            this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close01_click;
            this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close01_disable;
            this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close01_off;
            this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close01_on;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(58, 30);
            this.BtnClose.TabIndex = 24;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // TabSerialPort
            // 
            this.TabSerialPort.ActiveStatus = false;
            this.TabSerialPort.BackgroundImage = global::CMControl.Properties.Resources.btn_serialPort_off1;
            this.TabSerialPort.Font = new System.Drawing.Font("굴림", 9F);
            this.TabSerialPort.Location = new System.Drawing.Point(12, 243);
            this.TabSerialPort.MouseActiveImage = global::CMControl.Properties.Resources.btn_serialPort_on1;
            this.TabSerialPort.MouseClickImage = global::CMControl.Properties.Resources.btn_serialPort_on;
            this.TabSerialPort.MouseOffImage = global::CMControl.Properties.Resources.btn_serialPort_off1;
            this.TabSerialPort.MouseOverImage = global::CMControl.Properties.Resources.btn_serialPort_over1;
            this.TabSerialPort.Name = "TabSerialPort";
            this.TabSerialPort.Size = new System.Drawing.Size(132, 44);
            this.TabSerialPort.TabIndex = 25;
            this.TabSerialPort.Click += new System.EventHandler(this.TabSerialPort_Click);
            // 
            // CMConfigureDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::CMControl.Properties.Resources.bg_configuration1;
            this.ClientSize = new System.Drawing.Size(641, 502);
            this.Controls.Add(this.TabSerialPort);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.TabClustering);
            this.Controls.Add(this.DialogPanel);
            this.Controls.Add(this.TabSetExternal);
            this.Controls.Add(this.TabSyslog);
            this.Controls.Add(this.TabTerminal);
            this.Controls.Add(this.TabSetServer);
            this.Controls.Add(this.TabOnCheck);
            this.Controls.Add(this.TabChgInfo);
            this.Controls.Add(this.TabChgPw);
            this.Name = "CMConfigureDlg";
            this.Text = "Preference...";
            this.Load += new System.EventHandler(this.CMConfigureDlg_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private CMControl.Controls.CMTabButton TabChgPw;
        private CMControl.Controls.CMTabButton TabChgInfo;
        private CMControl.Controls.CMTabButton TabOnCheck;
        private CMControl.Controls.CMTabButton TabSetServer;
        private CMControl.Controls.CMTabButton TabTerminal;
        private CMControl.Controls.CMTabButton TabSyslog;
        private CMControl.Controls.CMTabButton TabSetExternal;
        private CMControl.Controls.CMTabButton TabClustering;
        private System.Windows.Forms.Panel DialogPanel;
        private CMControl.Controls.CMBitmapButton BtnClose;
        private CMControl.Controls.CMTabButton TabSerialPort;
    }
}
