/*
 * Lets the user find devices on the network by UDP broadcast and register the ones they choose.
 * The start button clears the list and starts a background thread running GetProbe, plus a
 * one-second timer. GetProbe sends a fixed 4-byte request to CMSystem.SYSTEM_PROBE_ADDRESS on port
 * 2002 and stores each reply, with its sender address, in PacketList. On the tenth tick the timer
 * restores the buttons, has SetProbePortList turn PacketList into list rows, and aborts the
 * thread. The add button then registers each checked row through CMConnection and the owning
 * CMProbeDlg, which must be the control's grandparent because the handlers cast Parent.Parent to
 * it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO.Ports;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Runtime.InteropServices;

using CMControl.Dialog;

namespace CMControl.Panel
{
    public class CMPProbeAuto : System.Windows.Forms.UserControl 
    {
        private System.Windows.Forms.ProgressBar ProbProg;
        private System.Windows.Forms.ListView ProbePortList;
		private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ContextMenuStrip CtxList;
        private System.Windows.Forms.ToolStripMenuItem MnuCheckAll;
        private System.Windows.Forms.ToolStripMenuItem MnuUnChecked;
        private System.ComponentModel.IContainer components = null;
        private CMControl.Controls.CMBitmapButton BtnStart;
        private CMControl.Controls.CMBitmapButton BtnAdd;
        private System.Windows.Forms.Timer ProbeTimer;
        /// <summary>
        /// Counts timer ticks since the probe began; the tenth tick ends the probe.
        /// </summary>
        private int TimerIntervalCount = 0;
        /// <summary>
        /// ActivePic and FixPic sit at the same spot: ActivePic is shown while a probe runs and
        /// FixPic otherwise.
        /// </summary>
        private System.Windows.Forms.PictureBox ActivePic;
        private System.Windows.Forms.PictureBox FixPic;
        /// <summary>
        /// Replies gathered by GetProbe as PROBE_PACKET entries holding raw bytes and sender IP;
        /// each start replaces it with a new synchronized list.
        /// </summary>
        private System.Collections.ArrayList PacketList;

        /// <summary>
        /// Receiver thread of the current probe; the final timer tick aborts it.
        /// </summary>
        private Thread thread;
        private ArrayList ProbeList;

        public CMPProbeAuto()
        {
            CheckForIllegalCrossThreadCalls = false;

            // 이 호출은 Windows.Forms 폼 디자이너에 필요합니다.
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPProbeAuto));
            this.ProbProg = new System.Windows.Forms.ProgressBar();
            this.ProbePortList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.CtxList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MnuCheckAll = new System.Windows.Forms.ToolStripMenuItem();
            this.MnuUnChecked = new System.Windows.Forms.ToolStripMenuItem();
            this.ProbeTimer = new System.Windows.Forms.Timer(this.components);
            this.BtnAdd = new CMControl.Controls.CMBitmapButton();
            this.BtnStart = new CMControl.Controls.CMBitmapButton();
            this.ActivePic = new System.Windows.Forms.PictureBox();
            this.FixPic = new System.Windows.Forms.PictureBox();
            this.CtxList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ActivePic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FixPic)).BeginInit();
            this.SuspendLayout();
            // 
            // ProbProg
            // 
            this.ProbProg.Location = new System.Drawing.Point(25, 222);
            this.ProbProg.Name = "ProbProg";
            this.ProbProg.Size = new System.Drawing.Size(432, 23);
            this.ProbProg.TabIndex = 5;
            // 
            // ProbePortList
            // 
            this.ProbePortList.CheckBoxes = true;
            this.ProbePortList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.ProbePortList.Location = new System.Drawing.Point(25, 288);
            this.ProbePortList.Name = "ProbePortList";
            this.ProbePortList.Size = new System.Drawing.Size(431, 91);
            this.ProbePortList.ContextMenuStrip = this.CtxList;
            this.ProbePortList.TabIndex = 6;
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
            // ProbeTimer
            // 
            this.ProbeTimer.Tick += new System.EventHandler(this.ProbeTimer_Tick);
            // 
            // BtnAdd
            // 
            this.BtnAdd.BackgroundImage = global::CMControl.Properties.Resources.btn_add1_off;
            this.BtnAdd.Location = new System.Drawing.Point(278, 394);
            this.BtnAdd.MouseClickImage = global::CMControl.Properties.Resources.btn_add1_click;
            this.BtnAdd.MouseDisableImage = global::CMControl.Properties.Resources.btn_add1_disable;
            this.BtnAdd.MouseOffImage = global::CMControl.Properties.Resources.btn_add1_off;
            this.BtnAdd.MouseOverImage = global::CMControl.Properties.Resources.btn_add1_over;
            this.BtnAdd.Name = "BtnAdd";
            this.BtnAdd.Size = new System.Drawing.Size(61, 30);
            this.BtnAdd.TabIndex = 19;
            this.BtnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
            // 
            // BtnStart
            // 
            this.BtnStart.BackgroundImage = global::CMControl.Properties.Resources.btn_start_off;
            this.BtnStart.Location = new System.Drawing.Point(135, 394);
            this.BtnStart.MouseClickImage = global::CMControl.Properties.Resources.btn_start_click;
            this.BtnStart.MouseDisableImage = global::CMControl.Properties.Resources.btn_start_disable;
            this.BtnStart.MouseOffImage = global::CMControl.Properties.Resources.btn_start_off;
            this.BtnStart.MouseOverImage = global::CMControl.Properties.Resources.btn_start_over;
            this.BtnStart.Name = "BtnStart";
            this.BtnStart.Size = new System.Drawing.Size(61, 30);
            this.BtnStart.TabIndex = 18;
            this.BtnStart.Click += new System.EventHandler(this.BtnStart_Click);
            // 
            // ActivePic
            // 
            this.ActivePic.Image = ((System.Drawing.Image)(resources.GetObject("ActivePic.Image")));
            this.ActivePic.Location = new System.Drawing.Point(25, 85);
            this.ActivePic.Name = "ActivePic";
            this.ActivePic.Size = new System.Drawing.Size(432, 96);
            this.ActivePic.TabIndex = 3;
            this.ActivePic.TabStop = false;
            // 
            // FixPic
            // 
            this.FixPic.Image = ((System.Drawing.Image)(resources.GetObject("FixPic.Image")));
            this.FixPic.Location = new System.Drawing.Point(25, 85);
            this.FixPic.Name = "FixPic";
            this.FixPic.Size = new System.Drawing.Size(432, 96);
            this.FixPic.TabIndex = 4;
            this.FixPic.TabStop = false;
            // 
            // CMPProbeAuto
            // 
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.ProbePortList);
            this.Controls.Add(this.BtnAdd);
            this.Controls.Add(this.BtnStart);
            this.Controls.Add(this.ProbProg);
            this.Controls.Add(this.FixPic);
            this.Controls.Add(this.ActivePic);
            this.Name = "CMPProbeAuto";
            this.Size = new System.Drawing.Size(475, 437);
            this.CtxList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ActivePic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FixPic)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void MnuCheckAll_Click(object sender, EventArgs e)
        {
            for(int i=0; i<ProbePortList.Items.Count; i++)
            {
                ProbePortList.Items[i].Checked = true;
            }
        }

        private void MnuUnChecked_Click(object sender, EventArgs e)
        {
            for(int i=0; i<ProbePortList.Items.Count; i++)
            {
                ProbePortList.Items[i].Checked = false;
            }
        }

        private void BtnStart_Click(object sender, EventArgs e)
        {
            BtnStart.Enabled = false;
            BtnAdd.Enabled = false;

            FixPic.Visible = false;
            ActivePic.Visible = true;

            // Ten ticks at 1000 ms give the probe about ten seconds to gather replies.
            ProbeTimer.Interval = 1000;
            TimerIntervalCount = 0;

            // Clearing here means the list shows only the latest probe's replies.
            ProbePortList.Items.Clear();
            ProbeTimer.Start();
            // GetProbe adds to it on its thread while the timer's last tick reads it.
            PacketList = ArrayList.Synchronized(new ArrayList());
            ProbProg.Value = 0;

            ((CMProbeDlg)this.Parent.Parent).IsBusy = true;

            // A background thread does not keep the process alive if the dialog closes mid-probe.
            thread = new Thread(new ThreadStart(this.GetProbe));
            thread.IsBackground = true;
            thread.Start();
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            // Does nothing unless at least one row is checked.
            bool ischecked=false;
            for(int i=0; i<ProbePortList.Items.Count; i++)
            {
                if(ProbePortList.Items[i].Checked) ischecked = true;
            }
            if(!ischecked) return;

            for(int i=0; i<ProbePortList.Items.Count; i++)
            {
                ListViewItem DevItem = ProbePortList.Items[i];
                if(DevItem.Checked)
                {
                    // The warning is shown, and the device skipped, when the returned DEVICE_INFO
                    // has a null DeviceNo; the message names the device by its IP column.
                    DEVICE_INFO DevInfo = CMConnection.GetInstance().AddProbeDevice(DevItem);
                    if(DevInfo.DeviceNo==null)
                    {
                        MessageBox.Show(this, "[" + DevItem.SubItems[1].Text + "] 이미 등록되어있는 장비입니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        ((CMProbeDlg)this.Parent.Parent).DeviceView.AddProbeDevice(DevInfo);
                        // Only devices with a DeviceNo reach here: they are shown in the dialog's
                        // device view, registered with CMConnection and logged.
                        CMConnection.GetInstance().AddDevice(DevInfo);
                        CMLogManager.GetInstance().SetLog("Add Device : " + DevInfo.DeviceName + "  " + DevInfo.DeviceIP);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the probe thread until aborted: it sends one request, then appends each received
        /// datagram to PacketList.
        /// </summary>
        private void GetProbe()
        {
            byte[]	ReqData = { 0xA8, 0x04, 0x15, 0xFC };
				
				UdpClient udp = new UdpClient();
				try
				{
					IPEndPoint broadcast = new IPEndPoint(IPAddress.Parse(CMSystem.SYSTEM_PROBE_ADDRESS), 2002);
					udp.Send(ReqData, 4, broadcast);
					while(true)
					{
						// Receive blocks until a datagram arrives and overwrites broadcast with
						// the sender's endpoint, so pinfo.IPAddress is the replying device's
						// address.
						byte[] receivedBytes = udp.Receive(ref broadcast);
                        PROBE_PACKET pinfo = new PROBE_PACKET();
						pinfo.Packet = receivedBytes;
						pinfo.IPAddress = broadcast.Address.ToString();
						PacketList.Add(pinfo);
					}
				}
				catch(ThreadAbortException)
				{
					// Reached when the last timer tick aborts the thread.
					TimerIntervalCount=10;
				}
				catch(Exception)
				{
				}			
				finally
				{
					// Closing in finally releases the socket however the loop ends.
					udp.Close();
				}
        }

        private void ProbeTimer_Tick(object sender, EventArgs e)
        {
            TimerIntervalCount++;

            // The bar moves by 10 per tick, capped at 100: from 0, ticks one to nine show 10 to
            // 90, and on the tenth 90 + 10 is not below 100, so it is set to 100.
            if(ProbProg.Value + 10 < 100)
            {
                ProbProg.Value += 10;
            }
            else
            {
                ProbProg.Value = 100;
            }

            if(TimerIntervalCount >= 10)
            {
                ProbeTimer.Stop();
                BtnStart.Enabled = true;
                BtnAdd.Enabled = true;

                FixPic.Visible = true;
                ActivePic.Visible = false;

                // Rows are built before the abort, while the receiver may still be appending;
                // PacketList being synchronized keeps those adds and these reads from clashing.
                SetProbePortList();

                thread.Abort();
                ((CMProbeDlg)this.Parent.Parent).IsBusy = false;
            }
        }
        /// <summary>
        /// Left-pads val with zeros to size characters: size 2 and "A" give "0A". A value that is
        /// already that long or longer comes back unchanged. The pad count uses the original
        /// length, so it does not shrink as zeros are added.
        /// </summary>
        private string GetFormat(int size, string val)
        {
            char[] tmp = val.ToCharArray();
            if(tmp.Length < size)
            {
                for(int j=0; j<size-tmp.Length; j++)
                {
                    val = "0"+val;
                }
            }
            return val;
        }

        /// <summary>
        /// Native routine that rewrites the first len bytes of the buffer in place; [Out] marshals
        /// the changed bytes back into the managed array.
        /// </summary>
        [DllImport(@"CMCnsldtMisc.dll")]
        public static extern int CMCnsldtCrypt( [Out]byte[] imsi, int len);

        /// <summary>
        /// Turns each reply in PacketList into a list row. Replies that fail CMSystem.isPacket are
        /// skipped, and an exception while parsing one drops only that reply.
        /// </summary>
        private void SetProbePortList()
        {
            for(int i=0; i<PacketList.Count; i++)
            {
                PROBE_PACKET info = (PROBE_PACKET)this.PacketList[i];
                if( CMSystem.isPacket(info.Packet) == false ) continue;

                try
                {
                    // The version taken from reply byte 4 goes into the row's Tag, apart from the
                    // version text shown in its column.
                    string DevVersion = CMSystem.GetVTSVersion(info.Packet[4]);
                    byte[] retval = CMSystem.GetBytes(info.Packet);	
                    // The bytes from CMSystem.GetBytes are transformed in place, and all parsing
                    // below reads the result.
                    CMCnsldtCrypt(retval, retval.Length);								
					
                    char[] retChars = CMSystem.GetChar(retval);
            							
                    int offset = 0;
                    // Bytes 0 to 5 form the MAC, each written as two hex digits joined by dashes:
                    // 0x0A becomes "0A" through GetFormat.
                    string DevMac =  GetFormat(2, String.Format("{0:X}", retval[0])) + "-" +
                        GetFormat(2, String.Format("{0:X}", retval[1])) + "-" +
                        GetFormat(2, String.Format("{0:X}", retval[2])) + "-" +
                        GetFormat(2, String.Format("{0:X}", retval[3])) + "-" +
                        GetFormat(2, String.Format("{0:X}", retval[4])) + "-" +
                        GetFormat(2, String.Format("{0:X}", retval[5]));
            							
                    offset = 6;
							
                    // Byte 6 holds the length of the version text that follows it: for length 3,
                    // offset becomes 7 and length 10, so characters 7 to 9 are taken.
                    int length = retChars[offset];
                    offset++;	
                    length += offset;
							
                    string DevVerText = "";
                    for(int j=offset; j<length; j++)
                    {
                        DevVerText = DevVerText+retChars[j];
                    }
            							
                    string DevName = "";
                    // The name starts one character past the version text and runs to the end. If
                    // the reply is too short for that, the array size is negative, the code throws
                    // and the reply is dropped.
                    char[] nameChars = new char[retChars.Length-(length+1)];
                    int idx = 0;
                    for(int j=length+1; j<retChars.Length; j++)
                    {
                        nameChars[idx] = retChars[j];
                        idx++;
                    }
						
                    // Each char is narrowed back to a byte, and the bytes are decoded with
                    // Encoding.Default, the system's ANSI code page.
                    byte[] nameBytes = new byte[nameChars.Length];						
                    for(int j=0; j<nameBytes.Length; j++) nameBytes[j] = (byte)nameChars[j];
                    DevName = Encoding.Default.GetString(nameBytes);
													
                    ListViewItem viewitem = new ListViewItem(DevName);
                    viewitem.SubItems.Add(info.IPAddress);
                    viewitem.SubItems.Add(DevVerText);
                    viewitem.SubItems.Add(DevMac);
                    viewitem.Tag = DevVersion;

                    ProbePortList.Items.Add(viewitem);
						
                    CMLogManager.GetInstance().SetLog("Probe : " + DevName+ "  " + info.IPAddress+ "  " + DevVerText+ "   " + DevMac);
                }
                catch(Exception)
                {
                }
            }
        }
    }
}
