/*
 * Scans a range of IPv4 addresses for devices and lets the user add chosen ones to the connection.
 * Start builds the address list from the typed address and the end number, then starts the timer
 * and a background thread. The thread sends the same fixed UDP datagram to each address and
 * collects every reply into a shared list. On its 15th tick the timer turns the collected replies
 * into list rows. On its 21st tick it ends the receive loop and closes the socket. Add then hands
 * each checked row to CMConnection and to the owning dialog's device view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.InteropServices;
using CMControl.Controls;
using System.Collections;
using System.Data.OleDb;
using CMControl.Dialog;

namespace CMControl.Panel {
    public class CMPProbeRegion : UserControl {
        private System.Windows.Forms.PictureBox FixPic;
        private System.Windows.Forms.PictureBox ActivePic;
        private System.Windows.Forms.ListView ProbePortList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ContextMenuStrip CtxList;
        private System.Windows.Forms.ToolStripMenuItem MnuCheckAll;
        private System.Windows.Forms.ToolStripMenuItem MnuUnChecked;
        private CMControlEx.IPAddressControl TxtAddress;
        private System.Windows.Forms.NumericUpDown EndAddress;
        private System.Windows.Forms.ProgressBar ProbProg;
        private System.Windows.Forms.Timer ProbeTimer;
        private CMControl.Controls.CMBitmapButton BtnAdd;
        private CMControl.Controls.CMBitmapButton BtnStart;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Counts timer ticks since Start and drives both the progress bar and the stop point; it
        /// is reset to 0 on Start and when the timer stops.
        /// </summary>
        private int probeCnt = 0;
        private ArrayList PacketList = null;
        /// <summary>
        /// Opened by the worker thread and closed by the timer on the UI thread, which is how the
        /// blocked Receive is ended.
        /// </summary>
        private UdpClient client = null;
        /// <summary>
        /// Filled on the UI thread before the worker thread starts, then only read by that thread.
        /// </summary>
        private ArrayList AddrList;
        private bool receiving = true;

        /// <summary>
        /// Native routine applied to a copy of each reply's data before the MAC, version and name
        /// are read from that copy.
        /// </summary>
        [DllImport("CMCnsldtMisc.dll", EntryPoint = "CMCnsldtCrypt", CharSet = CharSet.Auto)]
        public static extern int CMCnsldtCrypt([Out] byte[] imsi, int len);

        public CMPProbeRegion() {
            CheckForIllegalCrossThreadCalls = false;
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPProbeRegion));
            this.FixPic = new System.Windows.Forms.PictureBox();
            this.ActivePic = new System.Windows.Forms.PictureBox();
            this.ProbePortList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.CtxList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MnuCheckAll = new System.Windows.Forms.ToolStripMenuItem();
            this.MnuUnChecked = new System.Windows.Forms.ToolStripMenuItem();
            this.TxtAddress = new CMControlEx.IPAddressControl();
            this.EndAddress = new System.Windows.Forms.NumericUpDown();
            this.ProbProg = new System.Windows.Forms.ProgressBar();
            this.ProbeTimer = new System.Windows.Forms.Timer(this.components);
            this.BtnAdd = new CMControl.Controls.CMBitmapButton();
            this.BtnStart = new CMControl.Controls.CMBitmapButton();
            ((System.ComponentModel.ISupportInitialize)(this.FixPic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ActivePic)).BeginInit();
            this.CtxList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EndAddress)).BeginInit();
            this.SuspendLayout();
            // 
            // FixPic
            // 
            this.FixPic.Image = ((System.Drawing.Image)(resources.GetObject("FixPic.Image")));
            this.FixPic.Location = new System.Drawing.Point(19, 92);
            this.FixPic.Name = "FixPic";
            this.FixPic.Size = new System.Drawing.Size(432, 96);
            this.FixPic.TabIndex = 6;
            this.FixPic.TabStop = false;
            // 
            // ActivePic
            // 
            this.ActivePic.Image = ((System.Drawing.Image)(resources.GetObject("ActivePic.Image")));
            this.ActivePic.Location = new System.Drawing.Point(20, 92);
            this.ActivePic.Name = "ActivePic";
            this.ActivePic.Size = new System.Drawing.Size(432, 96);
            this.ActivePic.TabIndex = 5;
            this.ActivePic.TabStop = false;
            // 
            // ProbePortList
            // 
            this.ProbePortList.CheckBoxes = true;
            this.ProbePortList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2,
                this.columnHeader3,
                this.columnHeader4});
            this.ProbePortList.Location = new System.Drawing.Point(20, 263);
            this.ProbePortList.Name = "ProbePortList";
            this.ProbePortList.Size = new System.Drawing.Size(431, 101);
            this.ProbePortList.ContextMenuStrip = this.CtxList;
            this.ProbePortList.TabIndex = 7;
            this.ProbePortList.UseCompatibleStateImageBehavior = false;
            this.ProbePortList.View = System.Windows.Forms.View.Details;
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
            // TxtAddress
            // 
            this.TxtAddress.BackColor = System.Drawing.SystemColors.Window;
            this.TxtAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TxtAddress.Location = new System.Drawing.Point(81, 207);
            this.TxtAddress.Name = "TxtAddress";
            this.TxtAddress.ReadOnly = false;
            this.TxtAddress.Size = new System.Drawing.Size(163, 21);
            this.TxtAddress.TabIndex = 9;
            this.TxtAddress.Leave += new System.EventHandler(this.TxtAddress_Leave);
            // 
            // EndAddress
            // 
            this.EndAddress.Location = new System.Drawing.Point(370, 207);
            this.EndAddress.Maximum = new decimal(new int[] {
                255,
                0,
                0,
                0});
            this.EndAddress.Name = "EndAddress";
            this.EndAddress.Size = new System.Drawing.Size(81, 21);
            this.EndAddress.TabIndex = 10;
            // 
            // ProbProg
            // 
            this.ProbProg.Location = new System.Drawing.Point(20, 234);
            this.ProbProg.Name = "ProbProg";
            this.ProbProg.Size = new System.Drawing.Size(432, 23);
            this.ProbProg.TabIndex = 11;
            // 
            // ProbeTimer
            // 
            this.ProbeTimer.Tick += new System.EventHandler(this.ProbeTimer_Tick);
            // 
            // BtnAdd
            // 
            this.BtnAdd.BackgroundImage = global::CMControl.Properties.Resources.btn_add1_off;
            this.BtnAdd.Font = new System.Drawing.Font("굴림", 9F);
            this.BtnAdd.Location = new System.Drawing.Point(259, 390);
            this.BtnAdd.MouseClickImage = global::CMControl.Properties.Resources.btn_add1_click;
            this.BtnAdd.MouseDisableImage = global::CMControl.Properties.Resources.btn_add1_disable;
            this.BtnAdd.MouseOffImage = global::CMControl.Properties.Resources.btn_add1_off;
            this.BtnAdd.MouseOverImage = global::CMControl.Properties.Resources.btn_add1_over;
            this.BtnAdd.Name = "BtnAdd";
            this.BtnAdd.Size = new System.Drawing.Size(61, 30);
            this.BtnAdd.TabIndex = 23;
            this.BtnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
            // 
            // BtnStart
            // 
            this.BtnStart.BackgroundImage = global::CMControl.Properties.Resources.btn_start_off;
            this.BtnStart.Font = new System.Drawing.Font("굴림", 9F);
            this.BtnStart.Location = new System.Drawing.Point(150, 390);
            this.BtnStart.MouseClickImage = global::CMControl.Properties.Resources.btn_start_click;
            this.BtnStart.MouseDisableImage = global::CMControl.Properties.Resources.btn_start_disable;
            this.BtnStart.MouseOffImage = global::CMControl.Properties.Resources.btn_start_off;
            this.BtnStart.MouseOverImage = global::CMControl.Properties.Resources.btn_start_over;
            this.BtnStart.Name = "BtnStart";
            this.BtnStart.Size = new System.Drawing.Size(61, 30);
            this.BtnStart.TabIndex = 22;
            this.BtnStart.Click += new System.EventHandler(this.BtnStart_Click);
            // 
            // CMPProbeRegion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.BtnAdd);
            this.Controls.Add(this.BtnStart);
            this.Controls.Add(this.FixPic);
            this.Controls.Add(this.ProbProg);
            this.Controls.Add(this.TxtAddress);
            this.Controls.Add(this.EndAddress);
            this.Controls.Add(this.ProbePortList);
            this.Controls.Add(this.ActivePic);
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.Name = "CMPProbeRegion";
            this.Size = new System.Drawing.Size(471, 438);
            ((System.ComponentModel.ISupportInitialize)(this.FixPic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ActivePic)).EndInit();
            this.CtxList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EndAddress)).EndInit();
            this.ResumeLayout(false);
        }

        private void MnuCheckAll_Click(object sender, EventArgs e) {
            for(int i = 0; i < ProbePortList.Items.Count; i++) {
                ProbePortList.Items[i].Checked = true;
            }
        }

        private void MnuUnChecked_Click(object sender, EventArgs e) {
            for(int i = 0; i < ProbePortList.Items.Count; i++) {
                ProbePortList.Items[i].Checked = false;
            }
        }

        /// <summary>
        /// Left-pads val with zeros up to size characters, so that size 2 and "A" give "0A", while
        /// a value already size long or longer is returned unchanged.
        /// </summary>
        private string GetFormat(int size, string val) {
            char[] ch = val.ToCharArray();

            if(ch.Length < size) {
                for(int i = 0; i < size - ch.Length; i++) {
                    val = "0" + val;
                }
            }

            return val;
        }
        private void BtnStart_Click(object sender, EventArgs e) {
            string[] ip;
            int SearchBeginIP = 0;
            int SearchEndIP = 0;

            try {
                // Everything that can throw on bad input runs before any control changes, so a
                // rejected range leaves the panel as it was.
                AddrList = new ArrayList();

                string Addr = TxtAddress.Text;
                ip = Addr.Split('.');
                SearchBeginIP = int.Parse(ip[3]);
                SearchEndIP = (int)EndAddress.Value;

                for(int i = SearchBeginIP; i <= SearchEndIP; i++) {
                    AddrList.Add(ip[0] + "." + ip[1] + "." + ip[2] + "." + i);
                }

                ProbePortList.Items.Clear();
                FixPic.Visible = false;
                ActivePic.Visible = true;
                BtnStart.Enabled = false;
                BtnAdd.Enabled = false;

                ((CMProbeDlg)(this.Parent.Parent)).IsBusy = true;

                ProbeTimer.Interval = 500;
                ProbeTimer.Start();
                probeCnt = 0;
                receiving = true;

                // The list is recreated for each probe, so replies from an earlier run are not
                // shown again.
                PacketList = ArrayList.Synchronized(new ArrayList());
                Thread controlThread = new Thread(new ThreadStart(StartProbeRegion));
                controlThread.IsBackground = true;
                controlThread.Start();


            } catch(Exception ) {
                System.Windows.Forms.MessageBox.Show(this, "Please exactly input  search range of IP address."
                    , "VTS Manager",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);

            }
        }

        /// <summary>
        /// Runs on the background thread started by BtnStart_Click and lasts until the timer clears
        /// receiving.
        /// </summary>
        public void StartProbeRegion() {
            int port = 2002;
            byte[] byteArray = new byte[] { 0xa8, 0x04, 0x15, 0xfc };

            try {
                // Binds local port 2002, the same port the probes are sent to. If the port is
                // taken, the outer catch ends the thread quietly, and the timer still runs its
                // full course with no rows listed.
                client = new UdpClient(port, System.Net.Sockets.AddressFamily.InterNetwork);

                for(int i = 0; i < this.AddrList.Count; i++) {
                    string ipAddress = (string)AddrList[i];
                    IPEndPoint ep = new IPEndPoint(IPAddress.Parse(ipAddress), port);
                    client.Send(byteArray, byteArray.Length, ep);
                    System.Console.WriteLine(ep.Address);
                }

                // Only the timer ends this loop. Receive errors, including the one caused by
                // Close, are swallowed so the loop keeps polling receiving.
                while(receiving) {
                    try {

                        IPEndPoint epSend = new IPEndPoint(IPAddress.Any, 0);
                        // Accepts a reply from any sender; the sender's address, not anything in
                        // the payload, fills the IP column.
                        byte[] received = client.Receive(ref epSend);

                        PROBE_PACKET packet = new PROBE_PACKET();
                        packet.IPAddress = epSend.Address.ToString();
                        packet.Packet = received;

                        System.Console.WriteLine(epSend.Address + " " + Encoding.Default.GetString(packet.Packet));
                        // PacketList is appended here on the worker thread and read by
                        // parseProbedata on the UI thread, through its synchronized wrapper.
                        PacketList.Add(packet);
                    } catch(Exception) {
                    }
                }
            } catch(Exception) {
            } finally {
                try {
                    client.Close();
                } catch(Exception) {
                }
            }

        }

        /// <summary>
        /// The first pass returns early when nothing is checked. The second pass then handles each
        /// checked row separately, so one rejected row does not stop the others.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e) {
            bool bCheck = false;

            for(int i = 0; i < ProbePortList.Items.Count; i++) {
                if(ProbePortList.Items[i].Checked)
                    bCheck = true;
            }
            if(bCheck == false)
                return;

            for(int i = 0; i < ProbePortList.Items.Count; i++) {
                ListViewItem info = ProbePortList.Items[i];

                if(info.Checked) {
                    DEVICE_INFO dev = CMConnection.GetInstance().AddProbeDevice(info);
                    // A null DeviceNo from AddProbeDevice marks a rejected row; SubItems[1] is the
                    // IP Address column.
                    if(dev.DeviceNo == null) {
                        MessageBox.Show(this, "[" + info.SubItems[1].Text + "] is already used device name "
                            , "VTS Manager",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    } else {
                        ((CMProbeDlg)(this.Parent.Parent)).DeviceView.AddProbeDevice(dev);
                        // An accepted device goes to the dialog's view first, then to the
                        // connection's device set, and is then logged.
                        CMConnection.GetInstance().AddDevice(dev);

                        CMLogManager.GetInstance().SetLog("Probe By Territory - Add Device : " + dev.DeviceName + "  " + dev.DeviceIP);
                    }
                }
            }
        }

        /// <summary>
        /// Ticks every 500 ms. Progress is probeCnt * 5, reaching 100 at tick 20. Tick 21, about
        /// 10.5 s, ends the receive loop, and only then are Start and the dialog offered again.
        /// </summary>
        private void ProbeTimer_Tick(object sender, EventArgs e) {
            probeCnt++;
            // Parsing happens once, at tick 15, on the UI thread.
            if(probeCnt == 15) {
                parseProbedata();
            }

            if(probeCnt > 20) {
                // Clear the flag before closing. Close makes the blocked Receive throw, the loop's
                // catch swallows it, and the loop then sees receiving false and exits.
                receiving = false;
                try {
                    client.Close();
                } catch(Exception) { }
                // The counter resets here so that a later Start begins at tick 0.
                this.probeCnt = 0;
                ProbProg.Value = 100;
                ProbeTimer.Stop();
                // A new probe binds the same port, so it can start only once this socket is closed.
                BtnStart.Enabled = true;
                ((CMProbeDlg)(this.Parent.Parent)).IsBusy = false;
            } else {
                ProbProg.Value = probeCnt * 5;
            }
        }

        /// <summary>
        /// Runs on the UI thread from the timer's 15th tick, about 7.5 s after start. Only packets
        /// received by then are listed, and later replies are ignored. It re-enables Add; Start and
        /// IsBusy wait for the 21st tick, which closes the socket.
        /// </summary>
        private void parseProbedata() {

            try {
                
            for(int i = 0; i < PacketList.Count; i++) {
                PROBE_PACKET rData = (PROBE_PACKET)PacketList[i];
                // Packets that CMSystem.isPacket rejects are skipped and produce no row.
                if(!CMSystem.isPacket(rData.Packet)) continue;

                try { 
                    #region -----  PARSE PROBE SIGNAL ---------
                    // The version code is taken from byte 4 of the raw reply, before the data is
                    // copied and transformed.
                    string ver = CMSystem.GetVTSVersion(rData.Packet[4]);
                    byte[] pData = CMSystem.GetBytes(rData.Packet);
                    CMCnsldtCrypt(pData, pData.Length);
                    char[] ch = CMSystem.GetChar(pData);
                    int pos = 0;

                    // Bytes 0 to 5 of the transformed data are the MAC, each shown as two hex
                    // digits, such as 0-1A gives "00-1A".
                    string mac = GetFormat(2, string.Format("{0:X}", pData[0])) + "-" +
                        GetFormat(2, string.Format("{0:X}", pData[1])) + "-" +
                        GetFormat(2, string.Format("{0:X}", pData[2])) + "-" +
                        GetFormat(2, string.Format("{0:X}", pData[3])) + "-" +
                        GetFormat(2, string.Format("{0:X}", pData[4])) + "-" +
                        GetFormat(2, string.Format("{0:X}", pData[5]));

                    pos = 6;
                    // Byte 6 holds the length of the version text that follows. For example, a
                    // value of 3 makes pos 7 and pLen 10, so ch[7] to ch[9] are the version text.
                    int pLen = ch[pos];
                    pos++;
                    pLen = pos + pLen;
                    string verText = "";

                    for(int j = pos; j < pLen; j++) {
                        verText = verText + ch[j];
                    }

                    string probename = "";
                    char[] nameChars;

                    // One character after the version text is skipped, and the rest is the device
                    // name. With pLen 10, the name starts at ch[11]. A length byte that points
                    // past the end throws, and the inner catch drops only that packet.
                    nameChars = new char[ch.Length - (pLen + 1)];
                    int n = 0;
                    for(int j = (pLen + 1); j < ch.Length; j++) {
                        nameChars[n] = ch[j];
                        n++;
                    }

                    // Each char is narrowed back to one byte, so the name is decoded with the
                    // system's default code page rather than char by char.
                    byte[] nameBytes = new byte[nameChars.Length];

                    for(int j = 0; j < nameBytes.Length; j++) {
                        nameBytes[j] = (byte)nameChars[j];
                    }
                    probename = System.Text.Encoding.Default.GetString(nameBytes);

                    ListViewItem info = new ListViewItem(probename);
                    info.SubItems.Add(rData.IPAddress);
                    info.SubItems.Add(verText);
                    info.SubItems.Add(mac);
                    // The version code from byte 4 rides in Tag, separate from the version text
                    // shown in the column.
                    info.Tag = ver;

                    ProbePortList.Items.Add(info);

                    CMLogManager.GetInstance().SetLog("Probe By Territory - Search Device : " +
                        probename + "  " +
                        rData.IPAddress + "  " +
                        verText + "   " + mac);
                    #endregion
                } catch(Exception) { }
            }
                }catch ( Exception ) { }

            // These steps run even when no packet was valid, so the idle image returns and Add is
            // enabled with an empty list.
            FixPic.Visible = true;
            ActivePic.Visible = false;
            BtnAdd.Enabled = true;
            ProbProg.Value = 100;
        }

        /// <summary>
        /// Suggests the end of the range by copying the typed address's fourth octet into
        /// EndAddress.
        /// </summary>
        private void TxtAddress_Leave(object sender, EventArgs e)
        {
            string Addr = TxtAddress.Text;
            string[] ip;

            ip = Addr.Split('.');

            try
            {
                EndAddress.Value = int.Parse(ip[3]);
            }
            catch (Exception)
            {
                // A missing or non-numeric octet, or one that EndAddress cannot hold (above 255),
                // resets the end to 0.
                EndAddress.Value = 0;
            }
        }
    }
}
