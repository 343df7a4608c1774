namespace CMControl.Panel
{
    partial class CMPImportExport
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.TxtPath = new System.Windows.Forms.TextBox();
            this.ProgStatus = new System.Windows.Forms.ProgressBar();
            this.BtnFind = new CMControl.Controls.CMBitmapButton();
            this.BtnExport = new CMControl.Controls.CMBitmapButton();
            this.BtnImport = new CMControl.Controls.CMBitmapButton();
            this.ChkImport = new System.Windows.Forms.RadioButton();
            this.ChkExport = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // TxtPath
            // 
            this.TxtPath.Location = new System.Drawing.Point(82, 142);
            this.TxtPath.Name = "TxtPath";
            this.TxtPath.ReadOnly = true;
            this.TxtPath.Size = new System.Drawing.Size(329, 21);
            this.TxtPath.TabIndex = 1;
            // 
            // ProgStatus
            // 
            this.ProgStatus.Location = new System.Drawing.Point(50, 173);
            this.ProgStatus.Name = "ProgStatus";
            this.ProgStatus.Size = new System.Drawing.Size(328, 23);
            this.ProgStatus.TabIndex = 2;
            // 
            // BtnFind
            // 
            this.BtnFind.BackgroundImage = global::CMControl.Properties.Resources.btn_find_off;
            this.BtnFind.Font = new System.Drawing.Font("굴림", 9F);
            this.BtnFind.Location = new System.Drawing.Point(417, 139);
            this.BtnFind.MouseClickImage = global::CMControl.Properties.Resources.btn_find_over;
            this.BtnFind.MouseDisableImage = global::CMControl.Properties.Resources.btn_find_off;
            this.BtnFind.MouseOffImage = global::CMControl.Properties.Resources.btn_find_off;
            this.BtnFind.MouseOverImage = global::CMControl.Properties.Resources.btn_find_over;
            this.BtnFind.Name = "BtnFind";
            this.BtnFind.Size = new System.Drawing.Size(28, 27);
            this.BtnFind.TabIndex = 4;
            this.BtnFind.Click += new System.EventHandler(this.BtnFind_Click);
            // 
            // BtnExport
            // 
            this.BtnExport.BackgroundImage = global::CMControl.Properties.Resources.btn_export_off;
            this.BtnExport.Font = new System.Drawing.Font("굴림", 9F);
            this.BtnExport.Location = new System.Drawing.Point(384, 170);
            this.BtnExport.MouseClickImage = global::CMControl.Properties.Resources.btn_export_click;
            this.BtnExport.MouseDisableImage = global::CMControl.Properties.Resources.btn_export_disable;
            this.BtnExport.MouseOffImage = global::CMControl.Properties.Resources.btn_export_off;
            this.BtnExport.MouseOverImage = global::CMControl.Properties.Resources.btn_export_over;
            this.BtnExport.Name = "BtnExport";
            this.BtnExport.Size = new System.Drawing.Size(61, 30);
            this.BtnExport.TabIndex = 5;
            this.BtnExport.Click += new System.EventHandler(this.BtnExport_Click);
            // 
            // BtnImport
            // 
            this.BtnImport.BackgroundImage = global::CMControl.Properties.Resources.btn_import_off;
            this.BtnImport.Font = new System.Drawing.Font("굴림", 9F);
            this.BtnImport.Location = new System.Drawing.Point(384, 170);
            this.BtnImport.MouseClickImage = global::CMControl.Properties.Resources.btn_import_click;
            this.BtnImport.MouseDisableImage = global::CMControl.Properties.Resources.btn_import_disable;
            this.BtnImport.MouseOffImage = global::CMControl.Properties.Resources.btn_import_off;
            this.BtnImport.MouseOverImage = global::CMControl.Properties.Resources.btn_import_over;
            this.BtnImport.Name = "BtnImport";
            this.BtnImport.Size = new System.Drawing.Size(61, 30);
            this.BtnImport.TabIndex = 6;
            this.BtnImport.Click += new System.EventHandler(this.BtnImport_Click);
            // 
            // ChkImport
            // 
            this.ChkImport.AutoSize = true;
            this.ChkImport.BackColor = System.Drawing.Color.Transparent;
            this.ChkImport.Location = new System.Drawing.Point(50, 112);
            this.ChkImport.Name = "ChkImport";
            this.ChkImport.Size = new System.Drawing.Size(14, 13);
            this.ChkImport.TabIndex = 7;
            this.ChkImport.TabStop = true;
            this.ChkImport.UseVisualStyleBackColor = false;
            this.ChkImport.CheckedChanged += new System.EventHandler(this.ChkImport_CheckedChanged);
            // 
            // ChkExport
            // 
            this.ChkExport.AutoSize = true;
            this.ChkExport.BackColor = System.Drawing.Color.Transparent;
            this.ChkExport.Location = new System.Drawing.Point(186, 112);
            this.ChkExport.Name = "ChkExport";
            this.ChkExport.Size = new System.Drawing.Size(14, 13);
            this.ChkExport.TabIndex = 8;
            this.ChkExport.TabStop = true;
            this.ChkExport.UseVisualStyleBackColor = false;
            this.ChkExport.CheckedChanged += new System.EventHandler(this.ChkExport_CheckedChanged);
            // 
            // CMPImportExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::CMControl.Properties.Resources.bg_011;
            this.Controls.Add(this.ChkExport);
            this.Controls.Add(this.ChkImport);
            this.Controls.Add(this.BtnImport);
            this.Controls.Add(this.BtnExport);
            this.Controls.Add(this.BtnFind);
            this.Controls.Add(this.ProgStatus);
            this.Controls.Add(this.TxtPath);
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.Name = "CMPImportExport";
            this.Size = new System.Drawing.Size(474, 438);
            this.Load += new System.EventHandler(this.CMPImportExport_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox TxtPath;
        private System.Windows.Forms.ProgressBar ProgStatus;
        private CMControl.Controls.CMBitmapButton BtnFind;
        private CMControl.Controls.CMBitmapButton BtnExport;
        private CMControl.Controls.CMBitmapButton BtnImport;
        private System.Windows.Forms.RadioButton ChkImport;
        private System.Windows.Forms.RadioButton ChkExport;
    }
}
