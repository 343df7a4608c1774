#region import

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace CMControl.Panel
{
    partial class CMPSetDevice : UserControl
    {
        #region Member Variable

        private IContainer components = null;
        private System.Windows.Forms.ComboBox CmbDevice;
        private System.Windows.Forms.ListView ListPort;
        private CMControlEx.IPAddressControl TxtRemote;
        private System.Windows.Forms.ComboBox CmbLocalProtocol;
        private System.Windows.Forms.ComboBox CmbProtocol;
        private System.Windows.Forms.NumericUpDown TxtPort;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private CMControl.Controls.CMBitmapButton BtnReset;
        private CMControl.Controls.CMBitmapButton BtnModify;
        private CMControl.Controls.CMBitmapButton BtnDelete;
        private CMControl.Controls.CMBitmapButton BtnApply;

        #endregion

        #region Constructor

        public CMPSetDevice()
        {
            InitializeComponent();
        }

        #endregion

        #region Method

        /// <summary>
        /// 자원을 해제합니다.
        /// </summary>
        /// <param name="disposing">관리되는 자원이 삭제되어야 하면 true이고 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPSetDevice));
            this.CmbDevice = new System.Windows.Forms.ComboBox();
            this.ListPort = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader4 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader5 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.TxtRemote = new CMControlEx.IPAddressControl();
            this.CmbLocalProtocol = new System.Windows.Forms.ComboBox();
            this.CmbProtocol = new System.Windows.Forms.ComboBox();
            this.TxtPort = new System.Windows.Forms.NumericUpDown();
            this.BtnDelete = new CMControl.Controls.CMBitmapButton();
            this.BtnModify = new CMControl.Controls.CMBitmapButton();
            this.BtnReset = new CMControl.Controls.CMBitmapButton();
            this.BtnApply = new CMControl.Controls.CMBitmapButton();
            ((System.ComponentModel.ISupportInitialize)(this.TxtPort)).BeginInit();
            this.SuspendLayout();
            // 
            // CmbDevice
            // 
            this.CmbDevice.FormattingEnabled = true;
            this.CmbDevice.Location = new System.Drawing.Point(103, 115);
            this.CmbDevice.Name = "CmbDevice";
            this.CmbDevice.Size = new System.Drawing.Size(341, 20);
            this.CmbDevice.TabIndex = 0;
            this.CmbDevice.Text = "Select Device";
            this.CmbDevice.SelectedIndexChanged += new System.EventHandler(this.CmbDevice_SelectedIndexChanged);
            // 
            // ListPort
            // 
            this.ListPort.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.ListPort.FullRowSelect = true;
            this.ListPort.HideSelection = false;
            this.ListPort.Location = new System.Drawing.Point(30, 167);
            this.ListPort.MultiSelect = false;
            this.ListPort.Name = "ListPort";
            this.ListPort.Size = new System.Drawing.Size(226, 185);
            this.ListPort.TabIndex = 1;
            this.ListPort.UseCompatibleStateImageBehavior = false;
            this.ListPort.View = System.Windows.Forms.View.Details;
            this.ListPort.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListPort_MouseDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Port Title";
            this.columnHeader1.Width = 127;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Port";
            this.columnHeader2.Width = 48;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Server IP";
            this.columnHeader3.Width = 80;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Port";
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Protocol";
            // 
            // TxtRemote
            // 
            this.TxtRemote.BackColor = System.Drawing.SystemColors.Window;
            this.TxtRemote.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TxtRemote.Location = new System.Drawing.Point(265, 167);
            this.TxtRemote.Name = "TxtRemote";
            this.TxtRemote.ReadOnly = false;
            this.TxtRemote.Size = new System.Drawing.Size(182, 19);
            this.TxtRemote.TabIndex = 2;
            // 
            // CmbLocalProtocol
            // 
            this.CmbLocalProtocol.FormattingEnabled = true;
            this.CmbLocalProtocol.Items.AddRange(new object[] {
            "Telnet",
            "SSH",
            "Raw"});
            this.CmbLocalProtocol.Location = new System.Drawing.Point(30, 481);
            this.CmbLocalProtocol.Name = "CmbLocalProtocol";
            this.CmbLocalProtocol.Size = new System.Drawing.Size(106, 20);
            this.CmbLocalProtocol.TabIndex = 3;
            this.CmbLocalProtocol.Text = "Port Protocol";
            this.CmbLocalProtocol.Visible = false;
            // 
            // CmbProtocol
            // 
            this.CmbProtocol.FormattingEnabled = true;
            this.CmbProtocol.Items.AddRange(new object[] {
            "Telnet",
            "SSH",
            "Raw"});
            this.CmbProtocol.Location = new System.Drawing.Point(265, 231);
            this.CmbProtocol.Name = "CmbProtocol";
            this.CmbProtocol.Size = new System.Drawing.Size(114, 20);
            this.CmbProtocol.TabIndex = 4;
            this.CmbProtocol.Text = "Server Protocol";
            this.CmbProtocol.SelectedIndexChanged += new System.EventHandler(this.CmbProtocol_SelectedIndexChanged);
            // 
            // TxtPort
            // 
            this.TxtPort.Location = new System.Drawing.Point(265, 257);
            this.TxtPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.TxtPort.Name = "TxtPort";
            this.TxtPort.Size = new System.Drawing.Size(59, 21);
            this.TxtPort.TabIndex = 9;
            // 
            // BtnDelete
            // 
            this.BtnDelete.BackgroundImage = global::CMControl.Properties.Resources.btn_delete1_off;
            this.BtnDelete.Location = new System.Drawing.Point(352, 322);
            this.BtnDelete.MouseClickImage = global::CMControl.Properties.Resources.btn_delete1_click;
            this.BtnDelete.MouseDisableImage = global::CMControl.Properties.Resources.btn_delete1_disable;
            this.BtnDelete.MouseOffImage = global::CMControl.Properties.Resources.btn_delete1_off;
            this.BtnDelete.MouseOverImage = global::CMControl.Properties.Resources.btn_delete1_over;
            this.BtnDelete.Name = "BtnDelete";
            this.BtnDelete.Size = new System.Drawing.Size(61, 30);
            this.BtnDelete.TabIndex = 18;
            this.BtnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // BtnModify
            // 
            this.BtnModify.BackgroundImage = global::CMControl.Properties.Resources.btn_modify_off;
            this.BtnModify.Location = new System.Drawing.Point(262, 322);
            this.BtnModify.MouseClickImage = global::CMControl.Properties.Resources.btn_modify_click;
            this.BtnModify.MouseDisableImage = global::CMControl.Properties.Resources.btn_modify_disable;
            this.BtnModify.MouseOffImage = global::CMControl.Properties.Resources.btn_modify_off;
            this.BtnModify.MouseOverImage = global::CMControl.Properties.Resources.btn_modify_over;
            this.BtnModify.Name = "BtnModify";
            this.BtnModify.Size = new System.Drawing.Size(61, 30);
            this.BtnModify.TabIndex = 17;
            this.BtnModify.Click += new System.EventHandler(this.BtnModify_Click);
            // 
            // BtnReset
            // 
            this.BtnReset.BackgroundImage = global::CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.Location = new System.Drawing.Point(273, 370);
            this.BtnReset.MouseClickImage = global::CMControl.Properties.Resources.btn_reset_click;
            this.BtnReset.MouseDisableImage = global::CMControl.Properties.Resources.btn_reset_disable;
            this.BtnReset.MouseOffImage = global::CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.MouseOverImage = global::CMControl.Properties.Resources.btn_reset_on;
            this.BtnReset.Name = "BtnReset";
            this.BtnReset.Size = new System.Drawing.Size(61, 30);
            this.BtnReset.TabIndex = 16;
            this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);
            // 
            // BtnApply
            // 
            this.BtnApply.BackgroundImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.Location = new System.Drawing.Point(142, 370);
            this.BtnApply.MouseClickImage = global::CMControl.Properties.Resources.btn_apply_click;
            this.BtnApply.MouseDisableImage = global::CMControl.Properties.Resources.btn_apply_disable;
            this.BtnApply.MouseOffImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.MouseOverImage = global::CMControl.Properties.Resources.btn_apply_over;
            this.BtnApply.Name = "BtnApply";
            this.BtnApply.Size = new System.Drawing.Size(61, 30);
            this.BtnApply.TabIndex = 19;
            this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
            // 
            // CMPSetDevice
            // 
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.BtnApply);
            this.Controls.Add(this.BtnDelete);
            this.Controls.Add(this.BtnModify);
            this.Controls.Add(this.BtnReset);
            this.Controls.Add(this.TxtPort);
            this.Controls.Add(this.CmbProtocol);
            this.Controls.Add(this.CmbLocalProtocol);
            this.Controls.Add(this.TxtRemote);
            this.Controls.Add(this.ListPort);
            this.Controls.Add(this.CmbDevice);
            this.Name = "CMPSetDevice";
            this.Size = new System.Drawing.Size(478, 441);
            this.Load += new System.EventHandler(this.CMPSetDevice_Load);
            ((System.ComponentModel.ISupportInitialize)(this.TxtPort)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
