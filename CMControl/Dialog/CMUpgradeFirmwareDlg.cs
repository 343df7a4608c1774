/*
 * Lists the real devices known to the connection and sends each checked one a firmware upgrade
 * request naming a TFTP server address and a hash file. Load fills DeviceList from CMConnection,
 * with the IP in the second column. Start checks the inputs, disables both buttons and runs
 * ExecuteThread in the background. ExecuteThread builds each request frame through SendRequest on
 * the UI thread and sends it over one shared socket. It then reads the collected replies and logs
 * which devices confirmed. SendRequest rewrites the SendBuff field, so calls go one at a time
 * through Invoke.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CMControl.Controls;
using CMControl.Library;
using CMControl.Properties;
using CMControlEx;

namespace CMControl.Dialog
{
	public class CMUpgradeFirmwareDlg : FormEx
	{
		private System.Windows.Forms.ToolStripMenuItem MnuCheckAll;
		private System.Windows.Forms.ContextMenuStrip CtxList;
		private System.Windows.Forms.ToolStripMenuItem MnuUnChecked;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private CMControl.Controls.CMBitmapButton BtnStart;
		private System.Windows.Forms.TextBox TxtLogView;
		private System.Windows.Forms.ListView DeviceList;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.TextBox TxtHashFile;
		private CMControlEx.IPAddressControl TxtAddress;
		private CMControl.Controls.CMBitmapButton BtnClose;

		/// <summary>
		/// Holds the frame being built; SendRequest allocates fresh arrays on every call and
		/// returns the final one, so each device gets its own frame array.
		/// </summary>
		private byte[] SendBuff;

		/// <summary>
		/// Native routine that SendRequest calls with SendBuff and a length; the [Out] marshalling
		/// lets it write its result back into that array.
		/// </summary>
		[DllImport("CMCnsldtMisc.dll", CharSet    = CharSet.Auto)]
		public static extern int CMCnsldtCrypt([Out] byte[] imsi, int len);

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMUpgradeFirmwareDlg));
			this.MnuCheckAll   = new System.Windows.Forms.ToolStripMenuItem();
			this.CtxList       = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.MnuUnChecked  = new System.Windows.Forms.ToolStripMenuItem();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.BtnStart      = new CMControl.Controls.CMBitmapButton();
			this.TxtLogView    = new System.Windows.Forms.TextBox();
			this.DeviceList    = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.TxtHashFile   = new System.Windows.Forms.TextBox();
			this.TxtAddress    = new CMControlEx.IPAddressControl();
			this.BtnClose      = new CMControl.Controls.CMBitmapButton();
			this.CtxList.SuspendLayout();
			this.SuspendLayout();
			// 
			// MnuCheckAll
			// 
			this.MnuCheckAll.Image             = global::CMControl.Properties.Resources.checkbox_all;
			this.MnuCheckAll.ImageScaling      = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.MnuCheckAll.Name              = "MnuCheckAll";
			this.MnuCheckAll.Size              = new System.Drawing.Size(151, 22);
			this.MnuCheckAll.Text              = "Check All";
			this.MnuCheckAll.Click            += new System.EventHandler(this.MnuCheckAll_Click);
			// 
			// CtxList
			// 
			this.CtxList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.MnuCheckAll,
			this.MnuUnChecked});
			this.CtxList.Name = "CtxList";
			this.CtxList.Size = new System.Drawing.Size(152, 48);
			// 
			// MnuUnChecked
			// 
			this.MnuUnChecked.Image              = global::CMControl.Properties.Resources.checkbox_none;
			this.MnuUnChecked.ImageScaling       = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.MnuUnChecked.Name               = "MnuUnChecked";
			this.MnuUnChecked.Size               = new System.Drawing.Size(151, 22);
			this.MnuUnChecked.Text               = "Uncheced All";
			this.MnuUnChecked.Click             += new System.EventHandler(this.MnuUnChecked_Click);
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text  = "MAC Address";
			this.columnHeader4.Width = 110;
			// 
			// BtnStart
			// 
			this.BtnStart.BackgroundImage   = global::CMControl.Properties.Resources.btn_start_off;
			this.BtnStart.Location          = new System.Drawing.Point(134, 403);
			this.BtnStart.MouseClickImage   = global::CMControl.Properties.Resources.btn_start_click;
			this.BtnStart.MouseDisableImage = global::CMControl.Properties.Resources.btn_start_disable;
			this.BtnStart.MouseOffImage     = global::CMControl.Properties.Resources.btn_start_off;
			this.BtnStart.MouseOverImage    = global::CMControl.Properties.Resources.btn_start_over;
			this.BtnStart.Name              = "BtnStart";
			this.BtnStart.Size              = new System.Drawing.Size(61, 30);
			this.BtnStart.TabIndex          = 27;
			this.BtnStart.Click            += new System.EventHandler(this.BtnStart_Click);
			// 
			// TxtLogView
			// 
			this.TxtLogView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.TxtLogView.Location  = new System.Drawing.Point(22, 319);
			this.TxtLogView.Multiline = true;
			this.TxtLogView.Name      = "TxtLogView";
			this.TxtLogView.ReadOnly  = true;
			this.TxtLogView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtLogView.Size      = new System.Drawing.Size(430, 78);
			this.TxtLogView.TabIndex  = 26;
			// 
			// DeviceList
			// 
			this.DeviceList.CheckBoxes  = true;
			this.DeviceList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2,
			this.columnHeader3,
			this.columnHeader4});
			this.DeviceList.ContextMenuStrip = this.CtxList;
			this.DeviceList.Location     = new System.Drawing.Point(21, 222);
			this.DeviceList.Name         = "DeviceList";
			this.DeviceList.Size         = new System.Drawing.Size(431, 91);
			this.DeviceList.TabIndex     = 25;
			this.DeviceList.UseCompatibleStateImageBehavior = false;
			this.DeviceList.View         = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text  = "Device Name";
			this.columnHeader1.Width = 130;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text  = "IP Address";
			this.columnHeader2.Width = 111;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text  = "Version";
			this.columnHeader3.Width = 77;
			// 
			// TxtHashFile
			// 
			this.TxtHashFile.Location = new System.Drawing.Point(139, 142);
			this.TxtHashFile.Name     = "TxtHashFile";
			this.TxtHashFile.Size     = new System.Drawing.Size(295, 21);
			this.TxtHashFile.TabIndex = 24;
			// 
			// TxtAddress
			// 
			this.TxtAddress.BackColor    = System.Drawing.SystemColors.Window;
			this.TxtAddress.BorderStyle  = System.Windows.Forms.BorderStyle.Fixed3D;
			this.TxtAddress.Location     = new System.Drawing.Point(139, 114);
			this.TxtAddress.Name         = "TxtAddress";
			this.TxtAddress.ReadOnly     = false;
			this.TxtAddress.Size         = new System.Drawing.Size(191, 19);
			this.TxtAddress.TabIndex     = 23;
			// 
			// BtnClose
			// 
			this.BtnClose.BackgroundImage   = global::CMControl.Properties.Resources.btn_close_off;
			this.BtnClose.Location          = new System.Drawing.Point(269, 403);
			this.BtnClose.MouseClickImage   = global::CMControl.Properties.Resources.btn_close_click;
			this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close_disable;
			this.BtnClose.MouseOffImage     = global::CMControl.Properties.Resources.btn_close_off;
			this.BtnClose.MouseOverImage    = global::CMControl.Properties.Resources.btn_close_over;
			this.BtnClose.Name              = "BtnClose";
			this.BtnClose.Size              = new System.Drawing.Size(61, 30);
			this.BtnClose.TabIndex          = 28;
			this.BtnClose.Click            += new System.EventHandler(this.BtnClose_Click);
			// 
			// CMUpgradeFirmwareDlg
			// 
			this.Font                    = new System.Drawing.Font("굴림", 9F);
			this.AutoScaleDimensions     = new System.Drawing.SizeF(7F, 12F);
			this.BackgroundImage         = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize              = new System.Drawing.Size(474, 438);
			this.Controls.Add(this.BtnClose);
			this.Controls.Add(this.DeviceList);
			this.Controls.Add(this.TxtHashFile);
			this.Controls.Add(this.TxtAddress);
			this.Controls.Add(this.BtnStart);
			this.Controls.Add(this.TxtLogView);
			this.Name                    = "CMUpgradeFirmwareDlg";
			this.Text                    = "Upgrade Firmware";
			this.Load                   += new System.EventHandler(this.CMUpgradeFirmwareDlg_Load);
			this.CtxList.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private IContainer components        = null;

		private int        nCurrentDeviceCnt = 0;

		/// <summary>
		/// When set before the dialog loads, the device with exactly this name starts checked; an
		/// empty value leaves every row unchecked.
		/// </summary>
		internal string    strSelectDeviceName = string.Empty;

		public CMUpgradeFirmwareDlg()
		{
			InitializeComponent();
			// The worker thread hands its reads of DeviceList and the text boxes and its writes to
			// TxtLogView and the buttons to the UI thread (Invoke).
			CheckForIllegalCrossThreadCalls = false;
		}

		private void BtnStart_Click(object sender, EventArgs e)
		{
			// Without a checked device the click does nothing and shows no message.
			bool anyChecked = false;

			for (int i = 0; i < DeviceList.Items.Count; i++)
			{
				if (DeviceList.Items[i].Checked == true)
				{
					anyChecked = true;
				}
			}

			if (anyChecked == false)
			{
				return;
			}

			if (TxtHashFile.Text.Equals(""))
			{
				MessageBox.Show(this, "Hash 파일을 입력하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else if (TxtAddress.Text.Equals("..."))
			{
				MessageBox.Show(this, "TFTP 서버 IP를 입력하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				// Both buttons stay disabled until the closing Invoke in ExecuteThread enables
				// them, so a second run cannot start and BtnClose cannot close the dialog
				// meanwhile.
				BtnStart.Enabled = false;
				BtnClose.Enabled = false;

				TxtLogView.AppendText("Start Firware Upgrade!!\r\n");
				Thread upgradeThread = new Thread(ExecuteThread);
				// The thread does not keep the process alive once the app exits.
				upgradeThread.IsBackground = true;
				upgradeThread.Start();
			}
		}

		private void MnuCheckAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < DeviceList.Items.Count; ++i)
			{
				DeviceList.Items[i].Checked = true;
			}
		}

		private void MnuUnChecked_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < DeviceList.Items.Count; ++i)
			{
				DeviceList.Items[i].Checked = false;
			}
		}

		private void ExecuteThread()
		{
			try
			{
				// One socket carries every request, and its GetList afterwards returns the replies
				// as SocketData entries with ip and data.
				DalvaNor.DalvaNorNonSyncSocket socket = new DalvaNor.DalvaNorNonSyncSocket();

				for (int i = 0; i < DeviceList.Items.Count; ++i)
				{
					// The anonymous delegates capture i; Invoke runs them synchronously, so each
					// one sees the current index.
					if ((bool)this.Invoke(new Func<bool>(delegate { return DeviceList.Items[i].Checked; })) == true)
					{
						// A failing device is logged and skipped, so the remaining checked devices
						// are still sent.
						try
						{
							// SendRequest reads TxtHashFile and writes SendBuff, so it runs on the
							// UI thread; element 0 is the frame and element 1 the byte count to
							// send.
							object[] request                 = (object[])this.Invoke(new Func<object[]>(delegate { return SendRequest(TxtAddress.Text); }));
							string   ip                      = (string)this.Invoke(new Func<string>(delegate { return DeviceList.Items[i].SubItems[1].Text; }));

							socket.StartClient(ip, (byte[])request[0], (int)request[1]);
						}
						catch (Exception)
						{
							this.Invoke(new MethodInvoker(delegate { TxtLogView.AppendText("[" + DeviceList.Items[i].SubItems[1].Text + "]" + " Request send fail!\r\n"); }));
						}
					}
				}

				// Replies are read once, after every checked device has been sent its request, not
				// per device.
				ArrayList replies = socket.GetList();

				for (int i = 0; i < replies.Count; ++i)
				{
					// A reply is tied to its device only through reply.ip in the log text.
					DalvaNor.SocketData reply     = (DalvaNor.SocketData)replies[i];

					// A reply too short to hold the code counts as a failed one.
					byte[]     okCode    = reply.data.Length >= 12 ? CMSystem.GetBytes(reply.data) : new byte[5];

					// Offset 4 is where the request carried 0xf0. Only 241 (0xf1) counts as
					// confirmed.
					if (okCode[4] == 241)
					{
						this.Invoke(new MethodInvoker(delegate
						{
							TxtLogView.AppendText("[" + reply.ip + "]" + " OK-Code received!\r\n");
							TxtLogView.AppendText("Firmware upgrade! OK-Code from " + reply.ip);
						}));
					}
					else
					{
						this.Invoke(new MethodInvoker(delegate { TxtLogView.AppendText("[" + reply.ip + "]" + " OK-Code receive fail!\r\n"); }));
					}
				}
			}
			catch (Exception)
			{
				// nothing
			}

			// This runs even after an exception, so the buttons are always enabled again; a dialog
			// closed meanwhile has no window left to show them.
			try
			{
				this.Invoke(new MethodInvoker(delegate
				{
					TxtLogView.AppendText("End Firware Upgrade!!\r\n");

					BtnStart.Enabled = true;
					BtnClose.Enabled = true;
				}));
			}
			catch (Exception)
			{
				// nothing
			}
		}

		/// <summary>
		/// Builds one frame from the given server address and the trimmed TxtHashFile text and
		/// returns it with its length.
		/// </summary>
		private object[] SendRequest(string ServerIP)
		{
			// Request frame: 4 header bytes, command 0xf0 at offset 4, the encrypted body from
			// offset 5, then two checksum bytes. Example: a 10-byte hash name gives a 26-byte
			// body, 31 bytes before the checksum and 33 in all.
			byte[] headFlag = { 0xa8, 0x04, 0x15, 0xfc };

			SendBuff             = new byte[256];

			// idx is the write position: it stops at the end of the hash name, becomes the length
			// passed to the crypt call, then grows by the 5-byte prefix and the 2 checksum bytes.
			int    idx           = 16;

			// The address text goes at offset 0. A dotted IPv4 string is at most 15 bytes, so it
			// ends before the length byte at offset 15.
			byte[] arrServerIP   = Encoding.Default.GetBytes(ServerIP);

			for(int i=0;i<arrServerIP.Length;i++)
			{
				SendBuff[i]      = arrServerIP[i];
			}

			// The hash name starts at offset 16. Past 233 bytes the frame and checksum overrun the
			// 256-byte buffers and throw, and that device is logged and skipped.
			byte[] arrHashFile   = Encoding.Default.GetBytes(TxtHashFile.Text.Trim());

			SendBuff[15]         = (byte)arrHashFile.Length;

			for(int i=0;i<arrHashFile.Length;i++)
			{
				SendBuff[idx]    = arrHashFile[i];
				idx++;
			}

			// The body is read back from SendBuff after this call.
			CMCnsldtCrypt(SendBuff, idx); /* Encrypt... */


			// Header and command fill the first 5 bytes, so the encrypted body is copied into a
			// new buffer shifted by 5.
			byte[] tempBuff      = new byte[256];

			for (int i = 0; i < headFlag.Length; i++)
			{
				tempBuff[i]      = headFlag[i];
			}

			tempBuff[4]          = 0xf0;

			for (int i = 0; i < idx; i++)
			{
				tempBuff[5 + i]  = SendBuff[i];
			}

			idx += 5;

			SendBuff             = tempBuff;

			// The sum covers the header, command and encrypted body, but not the checksum bytes.
			int nSum             = 0;

			for (int i = 0; i < idx; ++i)
			{
				nSum            += SendBuff[i];
			}

			// The checksum is written high byte first, then low byte.
			SendBuff[idx++]      = CMSystem.GetHighByte(nSum);
			SendBuff[idx++]      = CMSystem.GetLowByte(nSum);

			object[] request     = new object[2];

			request[0]           = SendBuff;
			request[1]           = idx;

			return request;
		}

		private void CMUpgradeFirmwareDlg_Load(object sender, EventArgs e)
		{
			// Only entries of the REAL list whose DeviceType is REAL_DEV become rows.
			ArrayList devList   = CMConnection.GetInstance().GetDeviceList("REAL");

			for (int i = 0; i < devList.Count; ++i)
			{
				DEVICE_INFO info     = (DEVICE_INFO)devList[i];

				if (info.DeviceType.Equals("REAL_DEV"))
				{
					ListViewItem item = new ListViewItem(info.DeviceName);

					if (!string.IsNullOrEmpty(strSelectDeviceName))
                    {
						if (strSelectDeviceName.Equals(info.DeviceName))
							item.Checked      = true;
                    }
					// ExecuteThread reads the IP from SubItems[1], so this column order must stay.
					item.SubItems.Add(info.DeviceIP);
					item.SubItems.Add(info.DeviceVer);
					item.SubItems.Add(info.DeviceMac);
					// The DEVICE_INFO is kept in Tag, but the upgrade thread reads only the row
					// text.
					item.Tag = info;

					DeviceList.Items.Add(item);
				}
			}
		}

		private void BtnClose_Click(object sender, EventArgs e)
		{
			// Reachable only while no upgrade runs, since Start disables this button until the
			// thread ends.
			Close();
		}
	}
}
