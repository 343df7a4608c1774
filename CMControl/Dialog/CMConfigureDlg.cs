/*
 * Runs a settings dialog in which a column of tab buttons swaps one settings panel at a time into
 * DialogPanel. The creator passes the device view and may call InitMenu before the form loads to
 * choose the starting tab and the port. The Load handler then opens either the server tab or the
 * password tab. Each tab handler follows the same order: check IsBusy, tear down every panel
 * through InitTab, mark its own button active, record its index, then build a fresh panel docked
 * into DialogPanel. Closing is refused while busy; otherwise the form closes and then asks the
 * device view to save.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Net.Sockets;
using CMControl;
using CMControl.Properties;
using System.Security.Cryptography;
using CMControl.Panel;

namespace CMControl.Dialog
{
    public partial class CMConfigureDlg : CMControl.Controls.FormEx
    {
        //
        // 기본 인스턴스
        //
        private CMControl.Controls.CMTabButton[] TabObject = new CMControl.Controls.CMTabButton[9];
        /// <summary>
        /// Indexed in parallel with TabObject; InitTab's loop sets every entry back to null on each
        /// tab switch.
        /// </summary>
        private object[] PanelObject = new object[9];
        /// <summary>
        /// Before Load this holds the value passed to InitMenu, and Load treats only 2 specially;
        /// afterwards each tab handler overwrites it with its own slot number.
        /// </summary>
        private int ActiveTabIndex = 0;
        /// <summary>
        /// Starts false and is read only through IsBusy, whose getter can also show a warning.
        /// </summary>
        private bool _IsBusy = false;

        //
        // 내부 인스턴스
        //
        private CMPChgDeviceInfo ChgDeviceInfo;
        /// <summary>
        /// Each panel field gets a new instance when its tab is clicked and is disposed by InitTab
        /// before another tab opens, so only the active tab's panel is live.
        /// </summary>
        private CMPDeviceChangeAuth ChgDeviceAuth;
        private CMPOnlineCheck OnlineCheck;
        private CMPSetClustering SetClustering;
        private CMPSetDevice SetDevice;
        private CMPSetSyslog SetSyslog;
        private CMPSetTerminal SetTerminal;
        private CMPSetTools SetTools;
        private CMPSerialProtocolDlg SerialPort;
        /// <summary>
        /// Set by the constructor and used here only after closing, to call SaveInformation.
        /// </summary>
        internal CMDeviceView DeviceView;
        /// <summary>
        /// Stored by InitMenu and handed to the server panel through SetPort; it keeps its default
        /// value if InitMenu was never called.
        /// </summary>
        private PORT_INFO Port;

        public bool IsBusy
        {
            get
            {
                // Reading the property has a side effect: while busy, every read pops this
                // warning. That is why each handler's single check also serves as the user's
                // notice.
                if (_IsBusy) MessageBox.Show("작업이 진행 중 입니다.\n작업이 완료될 때까지 잠시만 기다려주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return _IsBusy;
            }
            set
            {
                // Assigning shows no dialog; only reads warn.
                _IsBusy = value;
            }
        }

        //
        // 기본 함수
        //
        public CMConfigureDlg(CMDeviceView DV)
        {
            // Stored before InitializeComponent so the device view is in place before any
            // designer-wired handler can run.
            DeviceView = DV;

            InitializeComponent();

            // Slot order is the index each click handler sets as ActiveTabIndex and activates (2 is the
            // server tab, 3 the online check), which differs from the top-to-bottom button order
            // on screen.
            TabObject[0] = TabChgPw;
            TabObject[1] = TabChgInfo;
            TabObject[2] = TabSetServer;
            TabObject[3] = TabOnCheck;
            TabObject[4] = TabTerminal;
            TabObject[5] = TabSyslog;
            TabObject[6] = TabSetExternal;
            TabObject[7] = TabSerialPort;
            TabObject[8] = TabClustering;

            PanelObject[0] = ChgDeviceAuth;
            PanelObject[1] = ChgDeviceInfo;
            PanelObject[2] = SetDevice;
            PanelObject[3] = OnlineCheck;
            PanelObject[4] = SetTerminal;
            PanelObject[5] = SetSyslog;
            PanelObject[6] = SetTools;
            PanelObject[7] = SerialPort;
            PanelObject[8] = SetClustering;
        }

        /// <summary>
        /// Must be called before the form loads, because CMConfigureDlg_Load reads ActiveTabIndex.
        /// For example, idx 2 opens the server tab with tPort passed to SetDevice, while idx 5
        /// still opens the password tab, not syslog.
        /// </summary>
        public void InitMenu(int idx, PORT_INFO tPort)
        {
            ActiveTabIndex = idx;
            Port = tPort;
        }

        private void CMConfigureDlg_Load(object sender, EventArgs e)
        {
            if (ActiveTabIndex == 2)
            {
                // Calling the handler directly takes the same path as a click, including the
                // IsBusy check and InitTab.
                TabSetServer_Click(this, new EventArgs());
            }
            else
            {
                TabChgPw_Click(this, new EventArgs());
            }
        }

        //
        // 이 함수는 탭의 화면을 닫습니다.
        //
        private void InitTab()
        {
            //
            // 인스턴스가 생성된 폼을 해제합니다.
            //
            if (ChgDeviceInfo != null)
            {
                // Every created panel is disposed, not just the visible one. The fields still
                // point at their disposed instances until their handler assigns new ones, so these
                // null checks only skip panels that were never opened.
                ChgDeviceInfo.Dispose();
            }
            if (ChgDeviceAuth != null)
            {
                ChgDeviceAuth.Dispose();
            }
            if (OnlineCheck != null)
            {
                OnlineCheck.Dispose();
            }
            if (SetDevice != null)
            {
                SetDevice.Dispose();
            }
            if (SetSyslog != null)
            {
                SetSyslog.Dispose();
            }
            if (SetTerminal != null)
            {
                SetTerminal.Dispose();
            }
            if (SetTools != null)
            {
                SetTools.Dispose();
            }
            if (SetClustering != null)
            {
                SetClustering.Dispose();
            }
            if (SerialPort != null)
            {
                SerialPort.Dispose();
            }

            //
            // 버튼의 위치를 원래 상태로 되돌립니다.
            //
            for (int i = 0; i < TabObject.Length; i++)
            {
                // Relies on both arrays having nine slots and on the constructor filling every
                // TabObject slot; an empty slot would throw here.
                TabObject[i].ActiveStatus = false;
                PanelObject[i] = null;
            }
        }

        private void TabChgPw_Click(object sender, EventArgs e)
        {
            // Checked before InitTab so that nothing is disposed or switched while work is
            // running.
            if (IsBusy)
                return;

            InitTab();

            // Slot 0 pairs this button with the ChgDeviceAuth panel.
            TabObject[0].ActiveStatus = true;
            ActiveTabIndex = 0;

            ChgDeviceAuth = new CMPDeviceChangeAuth();
            // With Fill docking, the panel takes DialogPanel's whole client area (474 by 438 as
            // designed), so the Location and the 799 by 26 Size set next are replaced at layout.
            ChgDeviceAuth.Dock = DockStyle.Fill;
            ChgDeviceAuth.Location = new System.Drawing.Point(0, 0);
            ChgDeviceAuth.Name = "MemoView";
            ChgDeviceAuth.Size = new System.Drawing.Size(799, 26);
            ChgDeviceAuth.TabIndex = 0;
            // Clearing first leaves the new panel as DialogPanel's only child, even if an earlier
            // panel is still attached.
            DialogPanel.Controls.Clear();
            DialogPanel.Controls.Add(ChgDeviceAuth);
        }

        private void TabChgInfo_Click(object sender, EventArgs e)
        {
            if (IsBusy)
                return;

            InitTab();

            TabObject[1].ActiveStatus = true;
            ActiveTabIndex = 1;

            ChgDeviceInfo = new CMPChgDeviceInfo();
            ChgDeviceInfo.Dock = DockStyle.Fill;
            ChgDeviceInfo.Location = new System.Drawing.Point(0, 0);
            ChgDeviceInfo.Name = "MemoView";
            ChgDeviceInfo.Size = new System.Drawing.Size(799, 26);
            ChgDeviceInfo.TabIndex = 0;
            DialogPanel.Controls.Clear();
            DialogPanel.Controls.Add(ChgDeviceInfo);
        }

        private void TabOnCheck_Click(object sender, EventArgs e)
        {
            if (IsBusy)
                return;

            InitTab();

            TabObject[3].ActiveStatus = true;
            ActiveTabIndex = 3;

            OnlineCheck = new CMPOnlineCheck();
            OnlineCheck.Dock = DockStyle.Fill;
            OnlineCheck.Location = new System.Drawing.Point(0, 0);
            OnlineCheck.Name = "MemoView";
            OnlineCheck.Size = new System.Drawing.Size(799, 26);
            OnlineCheck.TabIndex = 0;
            DialogPanel.Controls.Clear();
            DialogPanel.Controls.Add(OnlineCheck);
        }

        private void TabSetServer_Click(object sender, EventArgs e)
        {
            if (IsBusy)
                return;

            InitTab();

            TabObject[2].ActiveStatus = true;
            ActiveTabIndex = 2;

            SetDevice = new CMPSetDevice();
            // The port is passed before the panel is added to DialogPanel, so SetDevice has it
            // before it is shown.
            SetDevice.SetPort(Port);
            SetDevice.Dock = DockStyle.Fill;
            SetDevice.Location = new System.Drawing.Point(0, 0);
            SetDevice.Name = "MemoView";
            SetDevice.Size = new System.Drawing.Size(799, 26);
            SetDevice.TabIndex = 0;
            DialogPanel.Controls.Clear();
            DialogPanel.Controls.Add(SetDevice);
        }

        private void TabTerminal_Click(object sender, EventArgs e)
        {
            if (IsBusy)
                return;

            InitTab();

            TabObject[4].ActiveStatus = true;
            ActiveTabIndex = 4;

            SetTerminal = new CMPSetTerminal();
            SetTerminal.Dock = DockStyle.Fill;
            SetTerminal.Location = new System.Drawing.Point(0, 0);
            SetTerminal.Name = "MemoView";
            SetTerminal.Size = new System.Drawing.Size(799, 26);
            SetTerminal.TabIndex = 0;
            DialogPanel.Controls.Clear();
            DialogPanel.Controls.Add(SetTerminal);
        }

        private void TabSyslog_Click(object sender, EventArgs e)
        {
            if (IsBusy)
                return;

            InitTab();

            TabObject[5].ActiveStatus = true;
            ActiveTabIndex = 5;

            SetSyslog = new CMPSetSyslog();
            SetSyslog.Dock = DockStyle.Fill;
            SetSyslog.Location = new System.Drawing.Point(0, 0);
            SetSyslog.Name = "MemoView";
            SetSyslog.Size = new System.Drawing.Size(799, 26);
            SetSyslog.TabIndex = 0;
            DialogPanel.Controls.Clear();
            DialogPanel.Controls.Add(SetSyslog);
        }

        private void TabSetExternal_Click(object sender, EventArgs e)
        {
            if (IsBusy)
                return;

            InitTab();

            TabObject[6].ActiveStatus = true;
            ActiveTabIndex = 6;

            SetTools = new CMPSetTools();
            SetTools.Dock = DockStyle.Fill;
            SetTools.Location = new System.Drawing.Point(0, 0);
            SetTools.Name = "MemoView";
            SetTools.Size = new System.Drawing.Size(799, 26);
            SetTools.TabIndex = 0;
            DialogPanel.Controls.Clear();
            DialogPanel.Controls.Add(SetTools);
        }

        private void TabSerialPort_Click(object sender, EventArgs e)
        {
            if (IsBusy)
                return;

            InitTab();

            TabObject[7].ActiveStatus = true;
            ActiveTabIndex = 7;

            // Same sequence as the other tabs; only this panel takes a name other than MemoView.
            SerialPort = new CMPSerialProtocolDlg();
            SerialPort.Dock = DockStyle.Fill;
            SerialPort.Location = new System.Drawing.Point(0, 0);
            SerialPort.Name = "SerialPort";
            SerialPort.Size = new System.Drawing.Size(799, 26);
            SerialPort.TabIndex = 0;
            DialogPanel.Controls.Clear();
            DialogPanel.Controls.Add(SerialPort);
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // When busy, the IsBusy read itself shows the warning and the dialog stays open.
            if (!IsBusy)
            {
                Close();
                // Runs after Close returns, so the save follows the dialog's closing rather than
                // preceding it.
                DeviceView.SaveInformation();
            }
        }

        private void TabClustering_Click(object sender, EventArgs e)
        {
            if (IsBusy)
                return;

            InitTab();

            // Uses the last slot, 8, although on screen this button sits between the server and
            // serial port buttons.
            TabObject[8].ActiveStatus = true;
            ActiveTabIndex = 8;

            SetClustering = new CMPSetClustering();
            SetClustering.Dock = DockStyle.Fill;
            SetClustering.Location = new System.Drawing.Point(0, 0);
            SetClustering.Name = "MemoView";
            SetClustering.Size = new System.Drawing.Size(799, 26);
            SetClustering.TabIndex = 0;
            DialogPanel.Controls.Clear();
            DialogPanel.Controls.Add(SetClustering);
        }
    }
}
