/*
 * Loads the "REAL_DEV" devices into a combo box and lets the user pick a parameter path: a folder
 * for VTS-II or a redirect file for VTS-I. Start parses that path into candidate ports, and each
 * ListView item's Tag holds its PORT_INFO. Apply replaces the device's ports with the listed ones.
 * Every handler indexes DeviceList by CmbDevice.SelectedIndex, so the two must stay aligned. The
 * panel casts Parent.Parent to CMPGetParamDlg to set IsBusy and to reach DeviceView, so it only
 * works when hosted two levels under that dialog.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CMControl.Controls;
using CMControl.Library;

namespace CMControl.Panel
{
	/// <summary>
	/// 장비의 저장된 설정(VTS-II: 설정 폴더, VTS-I: redirect 파일)에서 시리얼 포트 파라미터를 읽어
	/// 포트를 등록한다.
	/// </summary>
	public class CMPGetParam : UserControl
	{
		#region < 사용되는 Local 변수들... >
		/// <summary>
		/// Name of the device to select on load; set by CMPGetParamDlg before the panel is shown.
		/// </summary>
		public string strSelectDeviceName = string.Empty;

		/// <summary>
		/// Holds only "REAL_DEV" entries, in the order of the combo box items.
		/// </summary>
		private ArrayList DeviceList;

		private Label LblDevice;
		private Label LblPath;
		private ComboBox CmbDevice;
		private TextBox TxtPath;
		private CMBitmapButton BtnFind;
		private CMBitmapButton BtnStart;
		private ListView PortList;
		private ColumnHeader ColPortNo;
		private ColumnHeader ColPortName;
		private ColumnHeader ColLocalIP;
		private ColumnHeader ColLocalPort;
		private CMBitmapButton BtnApply;
		private CMBitmapButton BtnReset;
		private System.ComponentModel.IContainer components = null;
		#endregion

		public CMPGetParam()
		{
			InitializeComponent();
		}

		private void CMPGetParam_Load(object sender, EventArgs e)
		{
			// The "REAL" list may hold other entries; only "REAL_DEV" rows are added to DeviceList
			// and the combo, together, which keeps their indices equal.
			ArrayList LocalDeviceList = CMConnection.GetInstance().GetDeviceList("REAL");

			DeviceList = new ArrayList();
			for (int i = 0; i < LocalDeviceList.Count; i++)
			{
				DEVICE_INFO di = (DEVICE_INFO)LocalDeviceList[i];
				if (di.DeviceType.Equals("REAL_DEV"))
				{
					DeviceList.Add(di);
					CmbDevice.Items.Add(di.DeviceName);
					// If several devices share the name, each match moves the selection, so the
					// last one is selected; the selection change clears the path and list, which
					// are still empty at this point.
					if (di.DeviceName.Equals(strSelectDeviceName))
						CmbDevice.SelectedIndex = CmbDevice.Items.Count - 1;
				}
			}
		}

		private void CmbDevice_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing on every device change means a non-empty list always belongs to the
			// selected device, which Apply relies on.
			BtnReset_Click(this, new EventArgs());
		}

		private void BtnReset_Click(object sender, EventArgs e)
		{
			TxtPath.Text = "";
			PortList.Items.Clear();
		}

		/// <summary>
		/// VTS-II (DEVICE_EX5 "2") keeps its parameters in a configuration folder, VTS-I in a
		/// redirect file.
		/// </summary>
		private bool IsVTSII()
		{
			// Precondition: SelectedIndex >= 0, which both callers check first. A null DeviceEx5
			// gives false here rather than throwing.
			return "2".Equals(((DEVICE_INFO)DeviceList[CmbDevice.SelectedIndex]).DeviceEx5);
		}

		private void BtnFind_Click(object sender, EventArgs e)
		{
			// With no device, it is unknown whether a folder or a file is wanted, so nothing is
			// shown.
			if (CmbDevice.SelectedIndex < 0) return;

			if (IsVTSII())
			{
				FolderBrowserDialog dlg = new FolderBrowserDialog();
				dlg.Description = "VTS-II Configuration Folder";
				if (dlg.ShowDialog() == DialogResult.OK)
					TxtPath.Text = dlg.SelectedPath;
			}
			else
			{
				OpenFileDialog dlg = new OpenFileDialog();
				dlg.Title = "Open Redirect File";
				if (dlg.ShowDialog() == DialogResult.OK)
					TxtPath.Text = dlg.FileName;
			}
		}

		/// <summary>
		/// 파라미터를 읽어 등록할 포트 목록을 보여준다.
		/// </summary>
		private void BtnStart_Click(object sender, EventArgs e)
		{
			if (CmbDevice.SelectedIndex < 0)
			{
				MessageBox.Show("장비를 선택해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			if (TxtPath.Text.Trim().Equals(""))
			{
				MessageBox.Show("파라미터 경로를 선택해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			DEVICE_INFO Device = (DEVICE_INFO)DeviceList[CmbDevice.SelectedIndex];

			// Cleared first so a second Start replaces the list instead of appending to it.
			PortList.Items.Clear();
			((Dialog.CMPGetParamDlg)(this.Parent.Parent)).IsBusy = true;
			try
			{
				if (IsVTSII())
				{
					// The parser expects the folder path to end with a separator.
					string Path = TxtPath.Text.Trim();
					if (!Path.EndsWith("\\")) Path += "\\";
					ArrayList Params = new VTSIIParamParser(Path).getPortList();
					for (int i = 0; i < Params.Count; i++)
					{
						// Example: PORT_NO "3" lists port "3" with local port "70" + "03" =
						// "7003"; PORT_NO 12 gives "7012".
						int PortNo = Int32.Parse(((Hashtable)Params[i])["PORT_NO"].ToString());
						// The file gives only the serial port number; its TCP service is 70NN.
						AddPortItem(Device, PortNo + "", "70" + PortNo.ToString("00"));
					}
				}
				else
				{
					ArrayList Params = CMSystem.GetRedirectInfo(TxtPath.Text.Trim());
					for (int i = 0; i < Params.Count; i++)
					{
						// The port number is the entry's 1-based position among all entries,
						// including those without LOCALPORT. For example, if only entries 1 and 3
						// have one, ports "1" and "3" are listed.
						Hashtable Param = (Hashtable)Params[i];
						if (Param["LOCALPORT"] != null)
							AddPortItem(Device, (i + 1) + "", Param["LOCALPORT"].ToString());
					}
				}
			}
			catch (Exception Ex)
			{
				// The finally block still clears IsBusy, and any items added before the failure
				// stay in the list.
				MessageBox.Show("파라미터를 읽을 수 없습니다.\n" + Ex.Message, "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				((Dialog.CMPGetParamDlg)(this.Parent.Parent)).IsBusy = false;
			}
		}

		/// <summary>
		/// Builds a new port row with PortID left unset. The title is the device name, "#" and the
		/// number, e.g. "SW1#3". The boxed copy in Tag is what Apply registers.
		/// </summary>
		private void AddPortItem(DEVICE_INFO Device, string PortNo, string LocalPort)
		{
			PORT_INFO Port = new PORT_INFO();
			Port.PortType = "REAL";
			Port.PortNo = PortNo;
			Port.PortParentID = "";
			Port.DeviceID = Device.DeviceNo;
			Port.DeviceType = "REAL";
			Port.PortOrgName = "";
			Port.PortName = Device.DeviceName + "#" + PortNo;
			Port.LocalIP = Device.DeviceIP;
			Port.LocalPort = LocalPort;
			Port.LocalProtocol = "0";

			ListViewItem Item = new ListViewItem(Port.PortNo);
			Item.SubItems.Add(Port.PortName);
			Item.SubItems.Add(Port.LocalIP);
			Item.SubItems.Add(Port.LocalPort);
			Item.Tag = Port;
			PortList.Items.Add(Item);
		}

		/// <summary>
		/// 목록의 포트를 장비에 등록한다.
		/// </summary>
		private void BtnApply_Click(object sender, EventArgs e)
		{
			if (PortList.Items.Count == 0)
			{
				MessageBox.Show("등록할 포트가 없습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			((Dialog.CMPGetParamDlg)(this.Parent.Parent)).IsBusy = true;
			try
			{
				// The device is left with the ports of the parameters, as the other port dialogs replace them.
				CMConnection.GetInstance().RemoveDevicePort(((DEVICE_INFO)DeviceList[CmbDevice.SelectedIndex]).DeviceNo);
				// If an add throws, finally still clears IsBusy, but the exception escapes, so the
				// log entry and the messages below are skipped.
				for (int i = 0; i < PortList.Items.Count; i++)
					CMConnection.GetInstance().AddRealPort((PORT_INFO)PortList.Items[i].Tag);
			}
			finally
			{
				((Dialog.CMPGetParamDlg)(this.Parent.Parent)).IsBusy = false;
			}

			// Reached only when every port was added; the device view is then told that the device
			// data changed.
			CMLogManager.GetInstance().SetLog("Get Parameter : " + CmbDevice.Text + " " + PortList.Items.Count + " Ports");
			((Dialog.CMPGetParamDlg)(this.Parent.Parent)).DeviceView.SetDeviceChange(true);
			MessageBox.Show("적용이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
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
			this.LblPath = new System.Windows.Forms.Label();
			this.CmbDevice = new System.Windows.Forms.ComboBox();
			this.TxtPath = new System.Windows.Forms.TextBox();
			this.BtnFind = new CMControl.Controls.CMBitmapButton();
			this.BtnStart = new CMControl.Controls.CMBitmapButton();
			this.PortList = new System.Windows.Forms.ListView();
			this.ColPortNo = new System.Windows.Forms.ColumnHeader();
			this.ColPortName = new System.Windows.Forms.ColumnHeader();
			this.ColLocalIP = new System.Windows.Forms.ColumnHeader();
			this.ColLocalPort = new System.Windows.Forms.ColumnHeader();
			this.BtnApply = new CMControl.Controls.CMBitmapButton();
			this.BtnReset = new CMControl.Controls.CMBitmapButton();
			this.SuspendLayout();
			// 
			// LblDevice
			// 
			this.LblDevice.AutoSize = true;
			this.LblDevice.BackColor = System.Drawing.Color.Transparent;
			this.LblDevice.Location = new System.Drawing.Point(28, 40);
			this.LblDevice.Name = "LblDevice";
			this.LblDevice.TabIndex = 0;
			this.LblDevice.Text = "Device";
			// 
			// LblPath
			// 
			this.LblPath.AutoSize = true;
			this.LblPath.BackColor = System.Drawing.Color.Transparent;
			this.LblPath.Location = new System.Drawing.Point(28, 76);
			this.LblPath.Name = "LblPath";
			this.LblPath.TabIndex = 1;
			this.LblPath.Text = "Parameter";
			// 
			// CmbDevice
			// 
			this.CmbDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmbDevice.FormattingEnabled = true;
			this.CmbDevice.Location = new System.Drawing.Point(110, 36);
			this.CmbDevice.Name = "CmbDevice";
			this.CmbDevice.Size = new System.Drawing.Size(300, 20);
			this.CmbDevice.TabIndex = 2;
			this.CmbDevice.SelectedIndexChanged += new System.EventHandler(this.CmbDevice_SelectedIndexChanged);
			// 
			// TxtPath
			// 
			this.TxtPath.Location = new System.Drawing.Point(110, 72);
			this.TxtPath.Name = "TxtPath";
			this.TxtPath.Size = new System.Drawing.Size(230, 21);
			this.TxtPath.TabIndex = 3;
			// 
			// BtnFind
			// 
			this.BtnFind.BackgroundImage = global::CMControl.Properties.Resources.btn_find_off;
			this.BtnFind.Location = new System.Drawing.Point(346, 69);
			this.BtnFind.MouseClickImage = global::CMControl.Properties.Resources.btn_find_over;
			this.BtnFind.MouseDisableImage = global::CMControl.Properties.Resources.btn_find_off;
			this.BtnFind.MouseOffImage = global::CMControl.Properties.Resources.btn_find_off;
			this.BtnFind.MouseOverImage = global::CMControl.Properties.Resources.btn_find_over;
			this.BtnFind.Name = "BtnFind";
			this.BtnFind.Size = new System.Drawing.Size(28, 27);
			this.BtnFind.TabIndex = 4;
			this.BtnFind.Click += new System.EventHandler(this.BtnFind_Click);
			// 
			// BtnStart
			// 
			this.BtnStart.BackgroundImage = global::CMControl.Properties.Resources.btn_start_off;
			this.BtnStart.Location = new System.Drawing.Point(380, 68);
			this.BtnStart.MouseClickImage = global::CMControl.Properties.Resources.btn_start_click;
			this.BtnStart.MouseDisableImage = global::CMControl.Properties.Resources.btn_start_disable;
			this.BtnStart.MouseOffImage = global::CMControl.Properties.Resources.btn_start_off;
			this.BtnStart.MouseOverImage = global::CMControl.Properties.Resources.btn_start_over;
			this.BtnStart.Name = "BtnStart";
			this.BtnStart.Size = new System.Drawing.Size(61, 30);
			this.BtnStart.TabIndex = 5;
			this.BtnStart.Click += new System.EventHandler(this.BtnStart_Click);
			// 
			// PortList
			// 
			this.PortList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ColPortNo,
			this.ColPortName,
			this.ColLocalIP,
			this.ColLocalPort});
			this.PortList.FullRowSelect = true;
			this.PortList.GridLines = true;
			this.PortList.Location = new System.Drawing.Point(28, 110);
			this.PortList.Name = "PortList";
			this.PortList.Size = new System.Drawing.Size(418, 250);
			this.PortList.TabIndex = 6;
			this.PortList.UseCompatibleStateImageBehavior = false;
			this.PortList.View = System.Windows.Forms.View.Details;
			// 
			// ColPortNo
			// 
			this.ColPortNo.Text = "Port";
			this.ColPortNo.Width = 50;
			// 
			// ColPortName
			// 
			this.ColPortName.Text = "Port Title";
			this.ColPortName.Width = 160;
			// 
			// ColLocalIP
			// 
			this.ColLocalIP.Text = "Device IP Address";
			this.ColLocalIP.Width = 120;
			// 
			// ColLocalPort
			// 
			this.ColLocalPort.Text = "Port";
			this.ColLocalPort.Width = 70;
			// 
			// BtnApply
			// 
			this.BtnApply.BackgroundImage = global::CMControl.Properties.Resources.btn_apply_off;
			this.BtnApply.Location = new System.Drawing.Point(156, 376);
			this.BtnApply.MouseClickImage = global::CMControl.Properties.Resources.btn_apply_click;
			this.BtnApply.MouseDisableImage = global::CMControl.Properties.Resources.btn_apply_disable;
			this.BtnApply.MouseOffImage = global::CMControl.Properties.Resources.btn_apply_off;
			this.BtnApply.MouseOverImage = global::CMControl.Properties.Resources.btn_apply_over;
			this.BtnApply.Name = "BtnApply";
			this.BtnApply.Size = new System.Drawing.Size(61, 30);
			this.BtnApply.TabIndex = 7;
			this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
			// 
			// BtnReset
			// 
			this.BtnReset.BackgroundImage = global::CMControl.Properties.Resources.btn_reset_off;
			this.BtnReset.Location = new System.Drawing.Point(258, 376);
			this.BtnReset.MouseClickImage = global::CMControl.Properties.Resources.btn_reset_click;
			this.BtnReset.MouseDisableImage = global::CMControl.Properties.Resources.btn_reset_disable;
			this.BtnReset.MouseOffImage = global::CMControl.Properties.Resources.btn_reset_off;
			this.BtnReset.MouseOverImage = global::CMControl.Properties.Resources.btn_reset_on;
			this.BtnReset.Name = "BtnReset";
			this.BtnReset.Size = new System.Drawing.Size(61, 30);
			this.BtnReset.TabIndex = 8;
			this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);
			// 
			// CMPGetParam
			// 
			this.Font = new System.Drawing.Font("굴림", 9F);
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.BtnReset);
			this.Controls.Add(this.BtnApply);
			this.Controls.Add(this.PortList);
			this.Controls.Add(this.BtnStart);
			this.Controls.Add(this.BtnFind);
			this.Controls.Add(this.TxtPath);
			this.Controls.Add(this.CmbDevice);
			this.Controls.Add(this.LblPath);
			this.Controls.Add(this.LblDevice);
			this.Name = "CMPGetParam";
			this.Size = new System.Drawing.Size(474, 438);
			this.Load += new System.EventHandler(this.CMPGetParam_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
