namespace CMControl.Panel {
    partial class CMPSerialProtocolDlg {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPSerialProtocolDlg));
            this.CmbDevice = new System.Windows.Forms.ComboBox();
            this.LstSerial = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.CmbLocalProtocol = new System.Windows.Forms.ComboBox();
            this.BtnSave = new CMControl.Controls.CMBitmapButton();
            this.BtnApply = new CMControl.Controls.CMBitmapButton();
            this.BtnReset = new CMControl.Controls.CMBitmapButton();
            this.SuspendLayout();
            // 
            // CmbDevice
            // 
            this.CmbDevice.FormattingEnabled = true;
            this.CmbDevice.Location = new System.Drawing.Point(92, 109);
            this.CmbDevice.Name = "CmbDevice";
            this.CmbDevice.Size = new System.Drawing.Size(342, 20);
            this.CmbDevice.TabIndex = 1;
            this.CmbDevice.Text = "Select Device";
            this.CmbDevice.SelectedIndexChanged += new System.EventHandler(this.CmbDevice_SelectedIndexChanged);
            // 
            // LstSerial
            // 
            this.LstSerial.CheckBoxes = true;
            this.LstSerial.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader4,
            this.columnHeader3});
            this.LstSerial.Location = new System.Drawing.Point(34, 135);
            this.LstSerial.MultiSelect = false;
            this.LstSerial.Name = "LstSerial";
            this.LstSerial.Size = new System.Drawing.Size(400, 161);
            this.LstSerial.TabIndex = 2;
            this.LstSerial.UseCompatibleStateImageBehavior = false;
            this.LstSerial.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Port Title";
            this.columnHeader1.Width = 155;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Port";
            this.columnHeader2.Width = 51;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Device IP Address";
            this.columnHeader4.Width = 126;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Protocol";
            this.columnHeader3.Width = 64;
            // 
            // CmbLocalProtocol
            // 
            this.CmbLocalProtocol.FormattingEnabled = true;
            this.CmbLocalProtocol.Items.AddRange(new object[] {
            "Telnet",
            "SSH",
            "Raw"});
            this.CmbLocalProtocol.Location = new System.Drawing.Point(92, 306);
            this.CmbLocalProtocol.Name = "CmbLocalProtocol";
            this.CmbLocalProtocol.Size = new System.Drawing.Size(106, 20);
            this.CmbLocalProtocol.TabIndex = 24;
            this.CmbLocalProtocol.Text = "Port Protocol";
            // 
            // BtnSave
            // 
            this.BtnSave.BackgroundImage = CMControl.Properties.Resources.btn_save_off;
            this.BtnSave.Location = new System.Drawing.Point(145, 383);
            this.BtnSave.MouseClickImage = CMControl.Properties.Resources.btn_save_click;
            this.BtnSave.MouseDisableImage = CMControl.Properties.Resources.btn_save_disable;
            this.BtnSave.MouseOffImage = CMControl.Properties.Resources.btn_save_off;
            this.BtnSave.MouseOverImage = CMControl.Properties.Resources.btn_save_over;
            this.BtnSave.Name = "BtnSave";
            this.BtnSave.Size = new System.Drawing.Size(61, 30);
            this.BtnSave.TabIndex = 23;
            this.BtnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // BtnApply
            // 
            this.BtnApply.BackgroundImage = CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.Location = new System.Drawing.Point(204, 302);
            this.BtnApply.MouseClickImage = CMControl.Properties.Resources.btn_apply_click;
            this.BtnApply.MouseDisableImage = CMControl.Properties.Resources.btn_apply_disable;
            this.BtnApply.MouseOffImage = CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.MouseOverImage = CMControl.Properties.Resources.btn_apply_over;
            this.BtnApply.Name = "BtnApply";
            this.BtnApply.Size = new System.Drawing.Size(61, 30);
            this.BtnApply.TabIndex = 22;
            this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
            // 
            // BtnReset
            // 
            this.BtnReset.BackgroundImage = CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.Location = new System.Drawing.Point(269, 383);
            this.BtnReset.MouseClickImage = CMControl.Properties.Resources.btn_reset_click;
            this.BtnReset.MouseDisableImage = CMControl.Properties.Resources.btn_reset_disable;
            this.BtnReset.MouseOffImage = CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.MouseOverImage = CMControl.Properties.Resources.btn_reset_on;
            this.BtnReset.Name = "BtnReset";
            this.BtnReset.Size = new System.Drawing.Size(61, 30);
            this.BtnReset.TabIndex = 20;
            this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);
            // 
            // CMPSerialProtocolDlg
            // 
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.CmbLocalProtocol);
            this.Controls.Add(this.BtnSave);
            this.Controls.Add(this.BtnApply);
            this.Controls.Add(this.BtnReset);
            this.Controls.Add(this.LstSerial);
            this.Controls.Add(this.CmbDevice);
            this.Name = "CMPSerialProtocolDlg";
            this.Size = new System.Drawing.Size(475, 441);
            this.Load += new System.EventHandler(this.CMPSerialProtocolDlg_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ComboBox CmbDevice;
        private System.Windows.Forms.ListView LstSerial;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private CMControl.Controls.CMBitmapButton BtnReset;
        private CMControl.Controls.CMBitmapButton BtnApply;
        private CMControl.Controls.CMBitmapButton BtnSave;
        private System.Windows.Forms.ComboBox CmbLocalProtocol;
        private System.Windows.Forms.ColumnHeader columnHeader4;
    }
}
