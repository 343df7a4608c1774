namespace CMControl.Panel {
    partial class CMPOnlineCheck {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPOnlineCheck));
            this.BtnOnlineCheck = new System.Windows.Forms.CheckBox();
            this.TxtMinute = new System.Windows.Forms.NumericUpDown();
            this.TxtSecond = new System.Windows.Forms.NumericUpDown();
            this.BtnReset = new CMControl.Controls.CMBitmapButton();
            this.BtnApply = new CMControl.Controls.CMBitmapButton();
            ((System.ComponentModel.ISupportInitialize)(this.TxtMinute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TxtSecond)).BeginInit();
            this.SuspendLayout();
            // 
            // BtnOnlineCheck
            // 
            this.BtnOnlineCheck.AutoSize = true;
            this.BtnOnlineCheck.BackColor = System.Drawing.Color.Transparent;
            this.BtnOnlineCheck.Location = new System.Drawing.Point(50, 122);
            this.BtnOnlineCheck.Name = "BtnOnlineCheck";
            this.BtnOnlineCheck.Size = new System.Drawing.Size(15, 14);
            this.BtnOnlineCheck.TabIndex = 5;
            this.BtnOnlineCheck.UseVisualStyleBackColor = false;
            this.BtnOnlineCheck.CheckedChanged += new System.EventHandler(this.BtnOnlineCheck_CheckedChanged);
            // 
            // TxtMinute
            // 
            this.TxtMinute.Location = new System.Drawing.Point(149, 156);
            this.TxtMinute.Name = "TxtMinute";
            this.TxtMinute.Size = new System.Drawing.Size(64, 21);
            this.TxtMinute.TabIndex = 6;
            // 
            // TxtSecond
            // 
            this.TxtSecond.Location = new System.Drawing.Point(272, 156);
            this.TxtSecond.Name = "TxtSecond";
            this.TxtSecond.Size = new System.Drawing.Size(64, 21);
            this.TxtSecond.TabIndex = 7;
            // 
            // BtnReset
            // 
            this.BtnReset.BackgroundImage = CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.Location = new System.Drawing.Point(258, 263);
            this.BtnReset.MouseClickImage = CMControl.Properties.Resources.btn_reset_click;
            this.BtnReset.MouseDisableImage = CMControl.Properties.Resources.btn_reset_disable;
            this.BtnReset.MouseOffImage = CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.MouseOverImage = CMControl.Properties.Resources.btn_reset_on;
            this.BtnReset.Name = "BtnReset";
            this.BtnReset.Size = new System.Drawing.Size(61, 30);
            this.BtnReset.TabIndex = 10;
            this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);
            // 
            // BtnApply
            // 
            this.BtnApply.BackgroundImage = CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.Location = new System.Drawing.Point(156, 263);
            this.BtnApply.MouseClickImage = CMControl.Properties.Resources.btn_apply_click;
            this.BtnApply.MouseDisableImage = CMControl.Properties.Resources.btn_apply_disable;
            this.BtnApply.MouseOffImage = CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.MouseOverImage = CMControl.Properties.Resources.btn_apply_over;
            this.BtnApply.Name = "BtnApply";
            this.BtnApply.Size = new System.Drawing.Size(61, 30);
            this.BtnApply.TabIndex = 11;
            this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
            // 
            // CMPOnlineCheck
            // 
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.BtnApply);
            this.Controls.Add(this.BtnReset);
            this.Controls.Add(this.TxtSecond);
            this.Controls.Add(this.TxtMinute);
            this.Controls.Add(this.BtnOnlineCheck);
            this.Name = "CMPOnlineCheck";
            this.Size = new System.Drawing.Size(474, 437);
            this.Load += new System.EventHandler(this.CMPOnlineCheck_Load);
            ((System.ComponentModel.ISupportInitialize)(this.TxtMinute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TxtSecond)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox BtnOnlineCheck;
        private System.Windows.Forms.NumericUpDown TxtMinute;
        private System.Windows.Forms.NumericUpDown TxtSecond;
        private CMControl.Controls.CMBitmapButton BtnReset;
        private CMControl.Controls.CMBitmapButton BtnApply;
    }
}
