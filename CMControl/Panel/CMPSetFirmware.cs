/*
 * Lets the user send a firmware upgrade request to registered devices. On load, the list is filled
 * with the "REAL_DEV" entries from CMConnection's "REAL" device list. The start button checks that
 * a row is checked and that a hash file name and server IP are entered, then marks the owning
 * CMConfigureDlg busy and starts ExecuteThread. That thread builds one request per checked device
 * with SendRequest and sends each through a DalvaNor socket. It then reports, from the collected
 * replies, which devices answered with an OK code, and finally restores the button and the busy
 * flag.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using CMControl.Controls;
using CMControl.Dialog;
using CMControl.Library;

namespace CMControl.Panel 
{
    public class CMPSetFirmware : UserControl 
    {
        private CMControlEx.IPAddressControl TxtAddress;
        private System.ComponentModel.IContainer components = null;
        private int nCurrentDeviceCnt = 0;
        private TextBox TxtHashFile;
        private ListView DeviceList;
        private ColumnHeader columnHeader1;
        private TextBox TxtLogView;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ContextMenuStrip CtxList;
        private ToolStripMenuItem MnuCheckAll;
        private ToolStripMenuItem MnuUnChecked;
        private CMBitmapButton BtnStart;
        private CMBitmapButton BtnClose;
        /// <summary>
        /// Holds the request last built by SendRequest; each call replaces it.
        /// </summary>
        private byte[] SendBuff;

        public CMPSetFirmware()
        {
            // 이 호출은 Windows.Forms 폼 디자이너에 필요합니다.
            InitializeComponent();

            CheckForIllegalCrossThreadCalls = false;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region 구성 요소 디자이너에서 생성한 코드
        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.TxtAddress = new CMControlEx.IPAddressControl();
            this.TxtHashFile = new System.Windows.Forms.TextBox();
            this.DeviceList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.CtxList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MnuCheckAll = new System.Windows.Forms.ToolStripMenuItem();
            this.MnuUnChecked = new System.Windows.Forms.ToolStripMenuItem();
            this.TxtLogView = new System.Windows.Forms.TextBox();
            this.BtnStart = new CMControl.Controls.CMBitmapButton();
            this.BtnClose = new CMControl.Controls.CMBitmapButton();
            this.CtxList.SuspendLayout();
            this.SuspendLayout();
            // 
            // TxtAddress
            // 
            this.TxtAddress.BackColor = System.Drawing.SystemColors.Window;
            this.TxtAddress.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TxtAddress.Location = new System.Drawing.Point(140, 112);
            this.TxtAddress.Name = "TxtAddress";
            this.TxtAddress.ReadOnly = false;
            this.TxtAddress.Size = new System.Drawing.Size(191, 19);
            this.TxtAddress.TabIndex = 0;
            // 
            // TxtHashFile
            // 
            this.TxtHashFile.Location = new System.Drawing.Point(140, 146);
            this.TxtHashFile.Name = "TxtHashFile";
            this.TxtHashFile.Size = new System.Drawing.Size(295, 21);
            this.TxtHashFile.TabIndex = 1;
            // 
            // DeviceList
            // 
            this.DeviceList.CheckBoxes = true;
            this.DeviceList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.DeviceList.ContextMenuStrip = this.CtxList;
            this.DeviceList.Location = new System.Drawing.Point(23, 225);
            this.DeviceList.Name = "DeviceList";
            this.DeviceList.Size = new System.Drawing.Size(431, 91);
            this.DeviceList.TabIndex = 2;
            this.DeviceList.UseCompatibleStateImageBehavior = false;
            this.DeviceList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Device Name";
            this.columnHeader1.Width = 130;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "IP Address";
            this.columnHeader2.Width = 111;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Version";
            this.columnHeader3.Width = 77;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "MAC Address";
            this.columnHeader4.Width = 110;
            // 
            // CtxList
            // 
            this.CtxList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MnuCheckAll,
            this.MnuUnChecked});
            this.CtxList.Name = "CtxList";
            this.CtxList.Size = new System.Drawing.Size(152, 48);
            // 
            // MnuCheckAll
            // 
            this.MnuCheckAll.Image = global::CMControl.Properties.Resources.checkbox_all;
            this.MnuCheckAll.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MnuCheckAll.Name = "MnuCheckAll";
            this.MnuCheckAll.Size = new System.Drawing.Size(151, 22);
            this.MnuCheckAll.Text = "Check All";
            this.MnuCheckAll.Click += new System.EventHandler(this.MnuCheckAll_Click);
            // 
            // MnuUnChecked
            // 
            this.MnuUnChecked.Image = global::CMControl.Properties.Resources.checkbox_none;
            this.MnuUnChecked.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MnuUnChecked.Name = "MnuUnChecked";
            this.MnuUnChecked.Size = new System.Drawing.Size(151, 22);
            this.MnuUnChecked.Text = "Uncheced All";
            this.MnuUnChecked.Click += new System.EventHandler(this.MnuUnChecked_Click);
            // 
            // TxtLogView
            // 
            this.TxtLogView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TxtLogView.Location = new System.Drawing.Point(24, 322);
            this.TxtLogView.Multiline = true;
            this.TxtLogView.Name = "TxtLogView";
            this.TxtLogView.ReadOnly = true;
            this.TxtLogView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtLogView.Size = new System.Drawing.Size(430, 65);
            this.TxtLogView.TabIndex = 14;
            // 
            // BtnStart
            // 
            this.BtnStart.BackgroundImage = global::CMControl.Properties.Resources.btn_start_off;
            this.BtnStart.Location = new System.Drawing.Point(157, 393);
            this.BtnStart.MouseClickImage = global::CMControl.Properties.Resources.btn_start_click;
            this.BtnStart.MouseDisableImage = global::CMControl.Properties.Resources.btn_start_disable;
            this.BtnStart.MouseOffImage = global::CMControl.Properties.Resources.btn_start_off;
            this.BtnStart.MouseOverImage = global::CMControl.Properties.Resources.btn_start_over;
            this.BtnStart.Name = "BtnStart";
            this.BtnStart.Size = new System.Drawing.Size(61, 30);
            this.BtnStart.TabIndex = 22;
            this.BtnStart.Click += new System.EventHandler(this.BtnStart_Click);
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.Location = new System.Drawing.Point(259, 393);
            this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close_click;
            this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close_disable;
            this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close_over;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(61, 30);
            this.BtnClose.TabIndex = 28;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // CMPSetFirmware
            // 
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::CMControl.Properties.Resources.bg_091;
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.BtnStart);
            this.Controls.Add(this.TxtLogView);
            this.Controls.Add(this.DeviceList);
            this.Controls.Add(this.TxtHashFile);
            this.Controls.Add(this.TxtAddress);
            this.Name = "CMPSetFirmware";
            this.Size = new System.Drawing.Size(477, 439);
            this.Load += new System.EventHandler(this.CMPSetFirmware_Load);
            this.CtxList.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void BtnStart_Click(object sender, EventArgs e)
        {
            // Returns silently when no row is checked; the field checks then run in order, so only
            // the first missing value is reported.
            bool ischecked=false;
            for(int i=0; i<DeviceList.Items.Count; i++)
            {
                if(DeviceList.Items[i].Checked) ischecked = true;
            }
            if(!ischecked)
                return;

            if( TxtHashFile.Text.Equals("") )
            {
                MessageBox.Show(this, "Hash 파일명을 입력해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                TxtHashFile.Focus();
            }
            else if( TxtAddress.Text.Equals("...") )
            {
                // The text "..." is treated as no address entered.
                MessageBox.Show(this, "IP 주소를 입력해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                TxtAddress.Focus();
            }
            else
            {
                BtnStart.Enabled = false;
                TxtLogView.AppendText("Start Firware Upgrade!!\r\n");
                ((CMConfigureDlg)this.Parent.Parent).IsBusy = true;

                // A background thread, so it does not keep the process alive if the dialog closes.
                Thread thread = new Thread(new ThreadStart(this.ExecuteThread));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void MnuCheckAll_Click(object sender, EventArgs e)
        {
            for(int i=0; i<DeviceList.Items.Count; i++)
            {
                DeviceList.Items[i].Checked = true;
            }
        }

        private void MnuUnChecked_Click(object sender, EventArgs e)
        {
            for(int i=0; i<DeviceList.Items.Count; i++)
            {
                DeviceList.Items[i].Checked = false;
            }
        }

        /// <summary>
        /// Runs off the UI thread, so each read of the list or text boxes and each write to the log
        /// goes through Invoke, which waits for the UI thread.
        /// </summary>
        private void ExecuteThread()
        {
            try
            {
                DalvaNor.DalvaNorNonSyncSocket AsyncSocket = new DalvaNor.DalvaNorNonSyncSocket();

                for(int i=0; i<DeviceList.Items.Count; i++)
                {
                    // The list and the text boxes are read, and the log and button written, on the UI thread.
                    if((bool)this.Invoke(new Func<bool>(delegate { return DeviceList.Items[i].Checked; })))
                    {
                        try
                        {
                            // SendRequest reads TxtHashFile, so it runs on the UI thread; it
                            // returns the frame and its byte count.
                            object[] ReqData = (object[])this.Invoke(new Func<object[]>(delegate { return SendRequest(TxtAddress.Text); }));
                            string DeviceIP = (string)this.Invoke(new Func<string>(delegate { return DeviceList.Items[i].SubItems[1].Text; }));
                            // A failed send is logged for that device, and the loop goes on to the
                            // next one.
                            AsyncSocket.StartClient(DeviceIP, (byte[])ReqData[0], (int)ReqData[1]);
                        }
                        catch(Exception)
                        {
                            this.Invoke(new MethodInvoker(delegate { TxtLogView.AppendText("["+DeviceList.Items[i].SubItems[1].Text+"] Request send fail!\r\n"); }));
                            continue;
                        }
                    }
                }
                // Replies gathered by the socket object, each carrying the sender's ip and data.
                ArrayList list = AsyncSocket.GetList();
                for(int i=0; i<list.Count; i++)
                {
                    DalvaNor.SocketData sd = (DalvaNor.SocketData)list[i];
                    // A reply too short to hold the code counts as a failed one.
                    byte[] ret = sd.data.Length >= 12 ? CMSystem.GetBytes(sd.data) : new byte[5];							

                    // Byte 4 of the reply bytes decides the outcome; a short reply was replaced by
                    // zeros, so it fails this test.
                    if(ret[4] == 0xF1)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            TxtLogView.AppendText("["+sd.ip+"] OK-Code received!\r\n");
                            TxtLogView.AppendText("Firmware upgrade! OK-Code from "+sd.ip);
                        }));
                    }
                    else
                    {
                        this.Invoke(new MethodInvoker(delegate { TxtLogView.AppendText("["+sd.ip+"] OK-Code receive fail!\r\n"); }));

                    }
                }
            }
            catch(Exception)
            {
            }
            // Kept apart from the try above, so the button and the busy flag are restored even
            // when the upgrade loop threw.
            try
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    TxtLogView.AppendText("End Firware Upgrade!!\r\n");
                    BtnStart.Enabled = true;
                    ((CMConfigureDlg)this.Parent.Parent).IsBusy = false;
                }));
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Builds one request frame: the server IP and the hash file name are laid out and
        /// transformed, a header and a 0xF0 byte are put in front, and two bytes taken from a byte
        /// sum are appended. It returns the frame and its used length.
        /// </summary>
        private object[] SendRequest(string ServerIP)
        {
            byte[]	Header = { 0xA8, 0x04, 0x15, 0xFC };
            SendBuff = new byte[ 256 ];
            int count=16;

            // The IP text fills bytes 0 onward; a dotted address is at most 15 characters, so it
            // ends before byte 15.
            byte[] ipBytes = Encoding.Default.GetBytes(ServerIP);
            for(int i=0; i<ipBytes.Length; i++)
            {
                SendBuff[i] = ipBytes[i];
            }
            
            // All of it must fit in 256 bytes: 16, plus the name, plus 5 header bytes, plus 2 sum
            // bytes, so the name can be at most 233 bytes.
            byte[] hashFileBytes = System.Text.Encoding.Default.GetBytes(TxtHashFile.Text.Trim());
            // Byte 15 holds the name length, and the name follows from byte 16, which leaves count
            // at 16 plus that length.
            SendBuff[15] = (byte)hashFileBytes.Length;
            for(int i=0; i<hashFileBytes.Length; i++)
            {
                SendBuff[count] = hashFileBytes[i];
                count++;
            }

            // Only the first count bytes pass through the native routine; the header and the sum
            // bytes added below are not.
            CMCnsldtCrypt(SendBuff, count);									

            // The payload shifts by 5 behind the 4 header bytes and 0xF0. With an 8-character IP
            // and a 6-byte name, count goes from 22 to 27, then to 29 after the sum bytes.
            byte[] pBuffer = new byte[ 256 ];

            for(int i=0; i<Header.Length; i++)
                pBuffer[i] = Header[i];

            pBuffer[ 4 ] = 0xF0;

            for(int i=0; i<count; i++)
            {
                pBuffer[ 5 + i ] = SendBuff[i];
            }

            count += 5;
            SendBuff = pBuffer;

            // The sum covers the header and the payload; CMSystem.GetHighByte and GetLowByte of it
            // become the last two bytes, and count includes them.
            int nSum = 0;
            for( int x = 0; x < count; x++ )  
                nSum += SendBuff[x]; 

            SendBuff[count++] = CMSystem.GetHighByte(nSum);
            SendBuff[count++] = CMSystem.GetLowByte(nSum);

            object[] request = new object[2];
            request[0] = SendBuff;
            request[1] = count;

            return request;
        }

        [DllImport(@"CMCnsldtMisc.dll")]
        public static extern int CMCnsldtCrypt( [Out]byte[] imsi, int len);

        private void CMPSetFirmware_Load(object sender, EventArgs e)
        {
            ArrayList list = CMConnection.GetInstance().GetDeviceList("REAL");
            for(int i=0; i<list.Count; i++)
            {
                DEVICE_INFO deviceInfo = (DEVICE_INFO)list[i];

                // Only entries whose DeviceType is "REAL_DEV" are listed, and each row's Tag keeps
                // its DEVICE_INFO.
                if(deviceInfo.DeviceType.Equals("REAL_DEV"))
                {
                    ListViewItem item = new ListViewItem(deviceInfo.DeviceName);
                    item.SubItems.Add(deviceInfo.DeviceIP);
                    item.SubItems.Add(deviceInfo.DeviceVer);
                    item.SubItems.Add(deviceInfo.DeviceMac);
                    item.Tag = deviceInfo;

                    DeviceList.Items.Add(item);
                }
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
			
        }
    }
}
