/*
 * Registers a run of serial ports for a chosen "REAL_DEV" device from a start port, a count and a
 * protocol. CMConnection.Add_GetParameterByManual does the registration and returns the existing
 * ports it skipped. Unlike CMPGetParam, no device is preselected on load.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CMControl.Controls;

namespace CMControl.Panel
{
	/// <summary>
	/// 장비의 시리얼 포트를 시작 포트 번호, 개수, 프로토콜로 직접 등록한다.
	/// </summary>
	public class CMPGetParamManual : UserControl
	{
		#region < 사용되는 Local 변수들... >
		/// <summary>
		/// Holds only "REAL_DEV" entries, in the order of the combo box items.
		/// </summary>
		private ArrayList DeviceList;

		private Label LblDevice;
		private Label LblStartPort;
		private Label LblPortCnt;
		private Label LblProtocol;
		private ComboBox CmbDevice;
		private NumericUpDown TxtStartPort;
		private NumericUpDown TxtPortCnt;
		private ComboBox CmbProtocol;
		private CheckBox ChkKeepPort;
		private CMBitmapButton BtnApply;
		private CMBitmapButton BtnReset;
		private System.ComponentModel.IContainer components = null;
		#endregion

		public CMPGetParamManual()
		{
			InitializeComponent();
		}

		private void CMPGetParamManual_Load(object sender, EventArgs e)
		{
			ArrayList LocalDeviceList = CMConnection.GetInstance().GetDeviceList("REAL");

			DeviceList = new ArrayList();
			for (int i = 0; i < LocalDeviceList.Count; i++)
			{
				DEVICE_INFO di = (DEVICE_INFO)LocalDeviceList[i];
				if (di.DeviceType.Equals("REAL_DEV"))
				{
					DeviceList.Add(di);
					CmbDevice.Items.Add(di.DeviceName);
				}
			}
			// The designer sets no protocol selection and leaves the check box clear, so this
			// reset is what gives CmbProtocol index 0 before Apply can read it.
			BtnReset_Click(this, new EventArgs());
		}

		private void BtnReset_Click(object sender, EventArgs e)
		{
			// The inputs allow 1–65535 for the start port and 1–256 for the count; these defaults
			// match the designer values.
			TxtStartPort.Value = 7001;
			TxtPortCnt.Value = 16;
			CmbProtocol.SelectedIndex = 0;
			ChkKeepPort.Checked = true;
		}

		private void BtnApply_Click(object sender, EventArgs e)
		{
			if (CmbDevice.SelectedIndex < 0)
			{
				MessageBox.Show("장비를 선택해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			// DeviceList and the combo items are filled together, so a valid index picks the
			// matching device. The (int) casts are exact because the inputs have no decimal
			// places.
			DEVICE_INFO Device = (DEVICE_INFO)DeviceList[CmbDevice.SelectedIndex];

			// Unchecked, the device's ports are removed first; checked, ports whose local port
			// already exists are kept and reported back.
			ArrayList OldPorts = CMConnection.GetInstance().Add_GetParameterByManual(Device, (int)TxtStartPort.Value, (int)TxtPortCnt.Value,
				CMSystem.GetProtocolInfo(CmbProtocol.SelectedIndex), ChkKeepPort.Checked);

			// The log entry and the device-change notice happen even when some ports were skipped.
			CMLogManager.GetInstance().SetLog("Get Parameter By Manual : " + Device.DeviceName);
			((Dialog.CMPGetParamDlg)(this.Parent.Parent)).DeviceView.SetDeviceChange(true);

			// The skipped ports are joined with ", ". For example, two returned ports 7001 and
			// 7002 show as "7001, 7002".
			if (OldPorts.Count > 0)
			{
				string Ports = "";
				for (int i = 0; i < OldPorts.Count; i++)
					Ports += (i > 0 ? ", " : "") + OldPorts[i];
				MessageBox.Show("이미 등록된 포트는 제외하였습니다.\n" + Ports, "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show("적용이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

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
			this.LblDevice = new System.Windows.Forms.Label();
			this.LblStartPort = new System.Windows.Forms.Label();
			this.LblPortCnt = new System.Windows.Forms.Label();
			this.LblProtocol = new System.Windows.Forms.Label();
			this.CmbDevice = new System.Windows.Forms.ComboBox();
			this.TxtStartPort = new System.Windows.Forms.NumericUpDown();
			this.TxtPortCnt = new System.Windows.Forms.NumericUpDown();
			this.CmbProtocol = new System.Windows.Forms.ComboBox();
			this.ChkKeepPort = new System.Windows.Forms.CheckBox();
			this.BtnApply = new CMControl.Controls.CMBitmapButton();
			this.BtnReset = new CMControl.Controls.CMBitmapButton();
			((System.ComponentModel.ISupportInitialize)(this.TxtStartPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TxtPortCnt)).BeginInit();
			this.SuspendLayout();
			// 
			// LblDevice
			// 
			this.LblDevice.AutoSize = true;
			this.LblDevice.BackColor = System.Drawing.Color.Transparent;
			this.LblDevice.Location = new System.Drawing.Point(48, 60);
			this.LblDevice.Name = "LblDevice";
			this.LblDevice.TabIndex = 0;
			this.LblDevice.Text = "Device";
			// 
			// LblStartPort
			// 
			this.LblStartPort.AutoSize = true;
			this.LblStartPort.BackColor = System.Drawing.Color.Transparent;
			this.LblStartPort.Location = new System.Drawing.Point(48, 96);
			this.LblStartPort.Name = "LblStartPort";
			this.LblStartPort.TabIndex = 1;
			this.LblStartPort.Text = "Start Port";
			// 
			// LblPortCnt
			// 
			this.LblPortCnt.AutoSize = true;
			this.LblPortCnt.BackColor = System.Drawing.Color.Transparent;
			this.LblPortCnt.Location = new System.Drawing.Point(48, 132);
			this.LblPortCnt.Name = "LblPortCnt";
			this.LblPortCnt.TabIndex = 2;
			this.LblPortCnt.Text = "Port Count";
			// 
			// LblProtocol
			// 
			this.LblProtocol.AutoSize = true;
			this.LblProtocol.BackColor = System.Drawing.Color.Transparent;
			this.LblProtocol.Location = new System.Drawing.Point(48, 168);
			this.LblProtocol.Name = "LblProtocol";
			this.LblProtocol.TabIndex = 3;
			this.LblProtocol.Text = "Protocol";
			// 
			// CmbDevice
			// 
			this.CmbDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmbDevice.FormattingEnabled = true;
			this.CmbDevice.Location = new System.Drawing.Point(150, 56);
			this.CmbDevice.Name = "CmbDevice";
			this.CmbDevice.Size = new System.Drawing.Size(270, 20);
			this.CmbDevice.TabIndex = 4;
			// 
			// TxtStartPort
			// 
			this.TxtStartPort.Location = new System.Drawing.Point(150, 92);
			this.TxtStartPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
			this.TxtStartPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.TxtStartPort.Name = "TxtStartPort";
			this.TxtStartPort.Size = new System.Drawing.Size(80, 21);
			this.TxtStartPort.TabIndex = 5;
			this.TxtStartPort.Value = new decimal(new int[] { 7001, 0, 0, 0 });
			// 
			// TxtPortCnt
			// 
			this.TxtPortCnt.Location = new System.Drawing.Point(150, 128);
			this.TxtPortCnt.Maximum = new decimal(new int[] { 256, 0, 0, 0 });
			this.TxtPortCnt.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.TxtPortCnt.Name = "TxtPortCnt";
			this.TxtPortCnt.Size = new System.Drawing.Size(80, 21);
			this.TxtPortCnt.TabIndex = 6;
			this.TxtPortCnt.Value = new decimal(new int[] { 16, 0, 0, 0 });
			// 
			// CmbProtocol
			// 
			this.CmbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmbProtocol.FormattingEnabled = true;
			this.CmbProtocol.Items.AddRange(new object[] { "Telnet", "SSH", "Raw" });
			this.CmbProtocol.Location = new System.Drawing.Point(150, 164);
			this.CmbProtocol.Name = "CmbProtocol";
			this.CmbProtocol.Size = new System.Drawing.Size(120, 20);
			this.CmbProtocol.TabIndex = 7;
			// 
			// ChkKeepPort
			// 
			this.ChkKeepPort.AutoSize = true;
			this.ChkKeepPort.BackColor = System.Drawing.Color.Transparent;
			this.ChkKeepPort.Location = new System.Drawing.Point(50, 204);
			this.ChkKeepPort.Name = "ChkKeepPort";
			this.ChkKeepPort.TabIndex = 8;
			this.ChkKeepPort.Text = "기존 포트 유지";
			this.ChkKeepPort.UseVisualStyleBackColor = false;
			// 
			// BtnApply
			// 
			this.BtnApply.BackgroundImage = global::CMControl.Properties.Resources.btn_apply_off;
			this.BtnApply.Location = new System.Drawing.Point(156, 263);
			this.BtnApply.MouseClickImage = global::CMControl.Properties.Resources.btn_apply_click;
			this.BtnApply.MouseDisableImage = global::CMControl.Properties.Resources.btn_apply_disable;
			this.BtnApply.MouseOffImage = global::CMControl.Properties.Resources.btn_apply_off;
			this.BtnApply.MouseOverImage = global::CMControl.Properties.Resources.btn_apply_over;
			this.BtnApply.Name = "BtnApply";
			this.BtnApply.Size = new System.Drawing.Size(61, 30);
			this.BtnApply.TabIndex = 9;
			this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
			// 
			// BtnReset
			// 
			this.BtnReset.BackgroundImage = global::CMControl.Properties.Resources.btn_reset_off;
			this.BtnReset.Location = new System.Drawing.Point(258, 263);
			this.BtnReset.MouseClickImage = global::CMControl.Properties.Resources.btn_reset_click;
			this.BtnReset.MouseDisableImage = global::CMControl.Properties.Resources.btn_reset_disable;
			this.BtnReset.MouseOffImage = global::CMControl.Properties.Resources.btn_reset_off;
			this.BtnReset.MouseOverImage = global::CMControl.Properties.Resources.btn_reset_on;
			this.BtnReset.Name = "BtnReset";
			this.BtnReset.Size = new System.Drawing.Size(61, 30);
			this.BtnReset.TabIndex = 10;
			this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);
			// 
			// CMPGetParamManual
			// 
			this.Font = new System.Drawing.Font("굴림", 9F);
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.BtnReset);
			this.Controls.Add(this.BtnApply);
			this.Controls.Add(this.ChkKeepPort);
			this.Controls.Add(this.CmbProtocol);
			this.Controls.Add(this.TxtPortCnt);
			this.Controls.Add(this.TxtStartPort);
			this.Controls.Add(this.CmbDevice);
			this.Controls.Add(this.LblProtocol);
			this.Controls.Add(this.LblPortCnt);
			this.Controls.Add(this.LblStartPort);
			this.Controls.Add(this.LblDevice);
			this.Name = "CMPGetParamManual";
			this.Size = new System.Drawing.Size(474, 438);
			this.Load += new System.EventHandler(this.CMPGetParamManual_Load);
			((System.ComponentModel.ISupportInitialize)(this.TxtStartPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TxtPortCnt)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
