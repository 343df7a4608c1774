/*
 * Lets the user look up one device over UDP and then register it by hand. BtnStart_Click copies
 * TxtAddress into AddrList, locks the inputs, sets the hosting CMProbeDlg busy and runs FindDevice
 * on a background thread. FindDevice sends a fixed datagram to port 2362 and parses any reply with
 * DalvaNorSocket into a PAYLOAD_FORMAT. It then fills the name, MAC, version, IP and port fields
 * on the UI thread and unlocks them. BtnAdd_Click checks the fields, has CMConnection build a
 * DEVICE_INFO, and adds it to the dialog's view and the connection. Parent.Parent must be a
 * CMProbeDlg, or the casts throw InvalidCastException.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

using System.Runtime.InteropServices;
using DalvaNor;
using CMControlEx;
using CMControl.Dialog;

namespace CMControl.Panel
{
	public class CMPProbeManual : System.Windows.Forms.UserControl
	{
		[DllImport("CMCnsldtMisc.dll", CharSet=CharSet.Auto)]
		public static extern int CMCnsldtCrypt([System.Runtime.InteropServices.Out] byte[] imsi ,int len);
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Replaced on each start click with a one-entry list holding the TxtAddress text, and
		/// FindDevice reads only index 0.
		/// </summary>
		private System.Collections.ArrayList AddrList;
		private System.Windows.Forms.TextBox TxtDevice;
		private IPAddressControl TxtDeviceIP;
		private System.Windows.Forms.TextBox TxtMac;
		private System.Windows.Forms.TextBox TxtVersion;
		/// <summary>
		/// The designer sets Maximum to 65535, so Value stays in 0..65535. Its Text, not Value,
		/// ends up in DeviceEx4.
		/// </summary>
		private System.Windows.Forms.NumericUpDown TxtPortNo;
		private IPAddressControl TxtAddress;
		private CMControl.Controls.CMBitmapButton BtnAdd;
		private CMControl.Controls.CMBitmapButton BtnStart;

		public CMPProbeManual()
		{
			InitializeComponent();
		}

		private void BtnStart_Click(object sender, System.EventArgs e)
		{
			AddrList = new ArrayList();
			AddrList.Add(this.TxtAddress.Text);

			// Controls stay disabled until FindDevice finishes, so a second probe cannot start
			// while one runs.
			BtnStart.Enabled = false;
			BtnAdd.Enabled = false;
			TxtDevice.Enabled = false;
			this.TxtMac.Enabled = false;
			this.TxtVersion.Enabled = false;
			this.TxtDeviceIP.Enabled = false;
			this.TxtPortNo.Enabled = false;

			TxtDevice.Text = "";
			this.TxtMac.Text = "";
			this.TxtVersion.Text = "";
			this.TxtDeviceIP.Text = "";
			this.TxtPortNo.Text = "";

			((CMProbeDlg)this.Parent.Parent).IsBusy = true;

			// As a background thread it does not keep the process alive if the dialog closes
			// mid-probe.
			Thread thread = new Thread(new ThreadStart(FindDevice));
			thread.IsBackground = true;
			thread.Start();
		}

		private void FindDevice()
		{
			// Created up front so the UI step always has an object to read from, even when any
			// discovery step throws.
			PAYLOAD_FORMAT pf = new PAYLOAD_FORMAT();

			#region ADDP Discovery

			try
			{
				byte[] Discovery = new byte[14] {0x44, 0x49, 0x47, 0x49, 0x00, 0x01, 0x00, 0x06,
													0xff, 0xff, 0xff, 0xff, 0xff, 0xff};
				// IPAddress.Parse throws FormatException on text that is not an address. The outer
				// catch treats that like a missing reply.
				Socket socket = new Socket(AddressFamily.InterNetwork,SocketType.Dgram,ProtocolType.Udp);
				try
				{
					// Connecting a UDP socket fixes the peer for Send and Receive, and Receive
					// then accepts datagrams only from that address.
					socket.Connect(IPAddress.Parse((string)AddrList[0]),2362);
					// Receive gives up after 1500 ms with a SocketException. The catch below then
					// leaves pf as the freshly created PAYLOAD_FORMAT.
					socket.ReceiveTimeout = 1500;
					socket.Send(Discovery,SocketFlags.None);
				
					// A reply longer than 1024 bytes makes Receive throw, which is handled the
					// same way as no reply.
					Byte[] receive = new Byte[1024];
					// The byte count Receive returns is discarded, so ParseMessage gets the whole
					// 1024-byte buffer, including any unused zero tail.
					socket.Receive(receive);

					DalvaNorSocket addp	= new DalvaNorSocket();
					pf					= addp.ParseMessage(receive);

				}
				catch(Exception) {}
				finally {socket.Close();}
			}
			catch(Exception) {}
			#endregion
		
			// The controls and the dialog's busy flag are set on the UI thread; a dialog closed
			// meanwhile has no window left for them.
			try
			{
				// Invoke blocks this worker thread until the delegate has run on the control's UI
				// thread.
				this.Invoke(new MethodInvoker(delegate
				{
					// These fields are filled even when discovery failed, and the port is always reset to
					// 23.
					TxtDevice.Text	= pf.Get(ADDP_CODE.ADDP_NAME);
					this.TxtMac.Text	= pf.Get(ADDP_CODE.ADDP_MAC);
					this.TxtVersion.Text	= pf.Get(ADDP_CODE.ADDP_VERSION);
					this.TxtDeviceIP.Text	= pf.Get(ADDP_CODE.ADDP_IPADDR);
					this.TxtPortNo.Text	= "23";

					TxtDevice.Enabled = true;
					this.TxtMac.Enabled = true;
					this.TxtVersion.Enabled = true;
					this.TxtDeviceIP.Enabled = true;

					BtnStart.Enabled = true;
					BtnAdd.Enabled = true;
					this.TxtPortNo.Enabled = true;

					((CMProbeDlg)this.Parent.Parent).IsBusy = false;
				}));
			}
			catch(Exception) {}
		}

		private void BtnAdd_Click(object sender, System.EventArgs e)
		{
			// All empty-field checks come before the IP format check. Focus moves to the first
			// failing field.
			if ( string.IsNullOrEmpty(this.TxtDeviceIP.Text) )
			{
				MessageBox.Show("IP를 입력하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.TxtDeviceIP.Focus();
			}
			else if ( string.IsNullOrEmpty(TxtDevice.Text) )
			{
				MessageBox.Show("장비명을 입력하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				TxtDevice.Focus();
			}
			else if ( string.IsNullOrEmpty(this.TxtVersion.Text) )
			{
				MessageBox.Show("버전을 입력하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.TxtVersion.Focus();
			}
			else if ( string.IsNullOrEmpty(this.TxtMac.Text) )
			{
				MessageBox.Show("Mac Address를 입력하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.TxtMac.Focus();
			}
			else if ( CMSystem.IsVaild(this.TxtDeviceIP.Text) == false )
			{
				MessageBox.Show("IP 주소가 정확하지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.TxtDeviceIP.Focus();
			}
			else
			{
				// Columns are name, IP, version, MAC, and AddProbeManualDevice builds the
				// DEVICE_INFO from this item.
				ListViewItem lvi = new ListViewItem(TxtDevice.Text);
				lvi.SubItems.Add(this.TxtDeviceIP.Text);
				lvi.SubItems.Add(this.TxtVersion.Text);
				lvi.SubItems.Add(this.TxtMac.Text);

				// The duplicate warning quotes SubItems[1], which is the IP text, not the device
				// name.
				DEVICE_INFO di = CMConnection.GetInstance().AddProbeManualDevice(lvi);
				// A null DeviceNo counts as already registered, and then nothing is added.
				if(di.DeviceNo == null) 
					MessageBox.Show(this, "[" + lvi.SubItems[1].Text + "] 이미 등록되어있는 장비명입니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else
				{
					try
					{
						// If reading the value throws, the port resets to 23 and the method
						// returns before the device reaches the dialog's view or AddDevice.
						int portNo = (int)this.TxtPortNo.Value;
					}
					catch(Exception)
					{
						MessageBox.Show("Port 번호가 정확하지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						this.TxtPortNo.Value = new decimal(23);
						return;
					}

					// The port is stored as the control's text, for example "23", not as a number.
					di.DeviceEx4 = this.TxtPortNo.Text;

					((CMProbeDlg)this.Parent.Parent).DeviceView.AddProbeDevice(di);
					// The device goes into the dialog's view first, then into CMConnection, and
					// after that a log line records its name and IP.
					CMConnection.GetInstance().AddDevice(di);
					CMLogManager.GetInstance().SetLog("Probe By Manual - Add Device : " + di.DeviceName + "  " + di.DeviceIP);

					MessageBox.Show("Device 등록이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}

		private void CMPProbeManual_Load(object sender, System.EventArgs e)
		{
			// Starts at 23, the same value FindDevice writes back after every probe.
			this.TxtPortNo.Value = new decimal(23);
			// This static switch turns off the WinForms cross-thread check for the whole process.
			// FindDevice hands its writes to these controls to the UI thread.
			Control.CheckForIllegalCrossThreadCalls = false;
		}

		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose. The base class is
			// disposed on both paths.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// TxtAddress and BtnStart are created with Visible set to false, while the four info
		/// boxes, the port box and BtnAdd stay visible.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPProbeManual));
			this.TxtDevice = new System.Windows.Forms.TextBox();
			this.TxtDeviceIP = new CMControlEx.IPAddressControl();
			this.TxtMac = new System.Windows.Forms.TextBox();
			this.TxtVersion = new System.Windows.Forms.TextBox();
			this.TxtPortNo = new System.Windows.Forms.NumericUpDown();
			this.TxtAddress = new CMControlEx.IPAddressControl();
			this.BtnAdd = new CMControl.Controls.CMBitmapButton();
			this.BtnStart = new CMControl.Controls.CMBitmapButton();
			((System.ComponentModel.ISupportInitialize)(this.TxtPortNo)).BeginInit();
			this.SuspendLayout();
			// TxtDevice
			this.TxtDevice.Location = new System.Drawing.Point(148, 104);
			this.TxtDevice.Name = "TxtDevice";
			this.TxtDevice.Size = new System.Drawing.Size(292, 21);
			this.TxtDevice.TabIndex = 1;
			// TxtDeviceIP
			this.TxtDeviceIP.BackColor = System.Drawing.SystemColors.Window;
			this.TxtDeviceIP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.TxtDeviceIP.Location = new System.Drawing.Point(148, 136);
			this.TxtDeviceIP.Name = "TxtDeviceIP";
			this.TxtDeviceIP.ReadOnly = false;
			this.TxtDeviceIP.Size = new System.Drawing.Size(190, 21);
			this.TxtDeviceIP.TabIndex = 2;
			// TxtMac
			this.TxtMac.Location = new System.Drawing.Point(148, 163);
			this.TxtMac.Name = "TxtMac";
			this.TxtMac.Size = new System.Drawing.Size(292, 21);
			this.TxtMac.TabIndex = 3;
			// TxtVersion
			this.TxtVersion.Location = new System.Drawing.Point(148, 190);
			this.TxtVersion.Name = "TxtVersion";
			this.TxtVersion.Size = new System.Drawing.Size(292, 21);
			this.TxtVersion.TabIndex = 4;
			// TxtPortNo
			this.TxtPortNo.Location = new System.Drawing.Point(353, 136);
			this.TxtPortNo.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.TxtPortNo.Name = "TxtPortNo";
			this.TxtPortNo.Size = new System.Drawing.Size(87, 21);
			this.TxtPortNo.TabIndex = 5;
			// TxtAddress
			this.TxtAddress.BackColor = System.Drawing.SystemColors.Window;
			this.TxtAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.TxtAddress.Location = new System.Drawing.Point(250, 489);
			this.TxtAddress.Name = "TxtAddress";
			this.TxtAddress.ReadOnly = false;
			this.TxtAddress.Size = new System.Drawing.Size(190, 21);
			this.TxtAddress.TabIndex = 6;
			this.TxtAddress.Visible = false;
			// BtnAdd
			this.BtnAdd.BackgroundImage = CMControl.Properties.Resources.btn_add1_off;
			this.BtnAdd.Location = new System.Drawing.Point(207, 245);
			this.BtnAdd.MouseClickImage = CMControl.Properties.Resources.btn_add1_click;
			this.BtnAdd.MouseDisableImage = CMControl.Properties.Resources.btn_add1_disable;
			this.BtnAdd.MouseOffImage = CMControl.Properties.Resources.btn_add1_off;
			this.BtnAdd.MouseOverImage = CMControl.Properties.Resources.btn_add1_over;
			this.BtnAdd.Name = "BtnAdd";
			this.BtnAdd.Size = new System.Drawing.Size(61, 30);
			this.BtnAdd.TabIndex = 21;
			this.BtnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
			// BtnStart
			this.BtnStart.BackgroundImage = CMControl.Properties.Resources.btn_start_off;
			this.BtnStart.Location = new System.Drawing.Point(148, 489);
			this.BtnStart.MouseClickImage = CMControl.Properties.Resources.btn_start_click;
			this.BtnStart.MouseDisableImage = CMControl.Properties.Resources.btn_start_disable;
			this.BtnStart.MouseOffImage = CMControl.Properties.Resources.btn_start_off;
			this.BtnStart.MouseOverImage = CMControl.Properties.Resources.btn_start_over;
			this.BtnStart.Name = "BtnStart";
			this.BtnStart.Size = new System.Drawing.Size(61, 30);
			this.BtnStart.TabIndex = 20;
			this.BtnStart.Visible = false;
			this.BtnStart.Click += new System.EventHandler(this.BtnStart_Click);
			// CMPProbeManual
			this.Font = new System.Drawing.Font("굴림", 9F);
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.BtnAdd);
			this.Controls.Add(this.BtnStart);
			this.Controls.Add(this.TxtAddress);
			this.Controls.Add(this.TxtPortNo);
			this.Controls.Add(this.TxtVersion);
			this.Controls.Add(this.TxtMac);
			this.Controls.Add(this.TxtDeviceIP);
			this.Controls.Add(this.TxtDevice);
			this.Name = "CMPProbeManual";
			this.Size = new System.Drawing.Size(475, 440);
			this.Load += new System.EventHandler(this.CMPProbeManual_Load);
			((System.ComponentModel.ISupportInitialize)(this.TxtPortNo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
