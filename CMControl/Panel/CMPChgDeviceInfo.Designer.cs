namespace CMControl.Panel {
    partial class CMPChgDeviceInfo {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPChgDeviceInfo));
            this.CmbDevice = new System.Windows.Forms.ComboBox();
            this.TxtBeforeIP = new CMControlEx.IPAddressControl();
            this.TxtNewIP = new CMControlEx.IPAddressControl();
            this.CmbProtocol = new System.Windows.Forms.ComboBox();
            this.ChkAllport = new System.Windows.Forms.CheckBox();
            this.PortNo = new System.Windows.Forms.NumericUpDown();
            this.BtnApply = new CMControl.Controls.CMBitmapButton();
            this.BtnReset = new CMControl.Controls.CMBitmapButton();
            ((System.ComponentModel.ISupportInitialize)(this.PortNo)).BeginInit();
            this.SuspendLayout();
            // 
            // CmbDevice
            // 
            this.CmbDevice.FormattingEnabled = true;
            this.CmbDevice.Location = new System.Drawing.Point(151, 113);
            this.CmbDevice.Name = "CmbDevice";
            this.CmbDevice.Size = new System.Drawing.Size(287, 20);
            this.CmbDevice.TabIndex = 0;
            this.CmbDevice.Text = "Select Device";
            this.CmbDevice.SelectedIndexChanged += new System.EventHandler(this.CmbDevice_SelectedIndexChanged);
            // 
            // TxtBeforeIP
            // 
            this.TxtBeforeIP.BackColor = System.Drawing.SystemColors.Window;
            this.TxtBeforeIP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TxtBeforeIP.Location = new System.Drawing.Point(151, 153);
            this.TxtBeforeIP.Name = "TxtBeforeIP";
            this.TxtBeforeIP.ReadOnly = true;
            this.TxtBeforeIP.Size = new System.Drawing.Size(187, 19);
            this.TxtBeforeIP.TabIndex = 1;
            // 
            // TxtNewIP
            // 
            this.TxtNewIP.BackColor = System.Drawing.SystemColors.Window;
            this.TxtNewIP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TxtNewIP.Location = new System.Drawing.Point(151, 182);
            this.TxtNewIP.Name = "TxtNewIP";
            this.TxtNewIP.ReadOnly = false;
            this.TxtNewIP.Size = new System.Drawing.Size(187, 19);
            this.TxtNewIP.TabIndex = 2;
            // 
            // CmbProtocol
            // 
            this.CmbProtocol.FormattingEnabled = true;
            this.CmbProtocol.Items.AddRange(new object[] {
            "Telnet",
            "SSH",
            "Raw"});
            this.CmbProtocol.Location = new System.Drawing.Point(151, 209);
            this.CmbProtocol.Name = "CmbProtocol";
            this.CmbProtocol.Size = new System.Drawing.Size(107, 20);
            this.CmbProtocol.TabIndex = 3;
            this.CmbProtocol.Text = "Protocol";
            this.CmbProtocol.SelectedIndexChanged += new System.EventHandler(this.CmbProtocol_SelectedIndexChanged);
            // 
            // ChkAllport
            // 
            this.ChkAllport.AutoSize = true;
            this.ChkAllport.BackColor = System.Drawing.Color.Transparent;
            this.ChkAllport.Location = new System.Drawing.Point(181, 350);
            this.ChkAllport.Name = "ChkAllport";
            this.ChkAllport.Size = new System.Drawing.Size(15, 14);
            this.ChkAllport.TabIndex = 4;
            this.ChkAllport.UseVisualStyleBackColor = false;
            this.ChkAllport.Visible = false;
            // 
            // PortNo
            // 
            this.PortNo.Location = new System.Drawing.Point(264, 210);
            this.PortNo.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.PortNo.Name = "PortNo";
            this.PortNo.Size = new System.Drawing.Size(74, 21);
            this.PortNo.TabIndex = 4;
            // 
            // BtnApply
            // 
            this.BtnApply.BackgroundImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.Location = new System.Drawing.Point(151, 334);
            this.BtnApply.MouseClickImage = global::CMControl.Properties.Resources.btn_apply_click;
            this.BtnApply.MouseDisableImage = global::CMControl.Properties.Resources.btn_apply_disable;
            this.BtnApply.MouseOffImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.MouseOverImage = global::CMControl.Properties.Resources.btn_apply_over;
            this.BtnApply.Name = "BtnApply";
            this.BtnApply.Size = new System.Drawing.Size(61, 30);
            this.BtnApply.TabIndex = 5;
            this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
            // 
            // BtnReset
            // 
            this.BtnReset.BackgroundImage = global::CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.Location = new System.Drawing.Point(264, 334);
            this.BtnReset.MouseClickImage = global::CMControl.Properties.Resources.btn_reset_click;
            this.BtnReset.MouseDisableImage = global::CMControl.Properties.Resources.btn_reset_disable;
            this.BtnReset.MouseOffImage = global::CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.MouseOverImage = global::CMControl.Properties.Resources.btn_reset_on;
            this.BtnReset.Name = "BtnReset";
            this.BtnReset.Size = new System.Drawing.Size(61, 30);
            this.BtnReset.TabIndex = 6;
            this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);
            // 
            // CMPChgDeviceInfo
            // 
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.BtnReset);
            this.Controls.Add(this.BtnApply);
            this.Controls.Add(this.PortNo);
            this.Controls.Add(this.ChkAllport);
            this.Controls.Add(this.CmbProtocol);
            this.Controls.Add(this.TxtNewIP);
            this.Controls.Add(this.TxtBeforeIP);
            this.Controls.Add(this.CmbDevice);
            this.Name = "CMPChgDeviceInfo";
            this.Size = new System.Drawing.Size(476, 436);
            this.Load += new System.EventHandler(this.CMPChgDeviceInfo_Load);
            ((System.ComponentModel.ISupportInitialize)(this.PortNo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox CmbDevice;
        private CMControlEx.IPAddressControl TxtBeforeIP;
        private CMControlEx.IPAddressControl TxtNewIP;
        private System.Windows.Forms.ComboBox CmbProtocol;
        private System.Windows.Forms.CheckBox ChkAllport;
        private System.Windows.Forms.NumericUpDown PortNo;
        private CMControl.Controls.CMBitmapButton BtnApply;
        private CMControl.Controls.CMBitmapButton BtnReset;
    }
}
