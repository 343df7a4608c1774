/*
 * Defines three dialogs built on FormEx: two tabbed hosts that swap a newly built panel into
 * DialogPanel, and a viewer that loads one day's manager log and searches it. In the tabbed
 * dialogs, each tab click first reads IsBusy, whose getter warns the user while a job runs.
 * InitTab then turns every tab off, the clicked tab is marked active, and its panel replaces
 * whatever DialogPanel held. Load clicks the first tab, so a panel is shown as soon as the dialog
 * opens. TabObject slots, PanelObject slots and ActiveTabIndex share the same numbering. The log
 * dialog reloads text from CMLogManager whenever the calendar date changes and keeps FindPos
 * between Find clicks to step through the matches.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Text;


namespace CMControl.Dialog
{
    #region < CMProbeDlg : CMProbe를 실행하기 위한 Common Dialog >

    /// <summary>
    /// Tabbed probe dialog for a CMDeviceView, with three tab buttons that each build one probe
    /// panel into DialogPanel.
    /// </summary>
    public class CMProbeDlg : CMControl.Controls.FormEx
    {
        #region < 사용되는 Local 변수들... >

        /// <summary>
        /// These panel fields are created only by the tab click handlers. Each click replaces the
        /// previous instance.
        /// </summary>
        private CMControl.Panel.CMPProbeAuto ProbeAuto;
        private CMControl.Panel.CMPProbeRegion ProbeRegion;
        private CMControl.Panel.CMPProbeManual ProbeManual;

        /// <summary>
        /// Device view passed in through the constructor.
        /// </summary>
        internal CMDeviceView DeviceView;

        #endregion      

        /// <summary>
        /// 현재 Panel의 상태 값을 Return한다...
        /// </summary>
        public bool IsBusy
        {
            // Reading the property while busy pops a warning box, so each busy check in the click
            // handlers also tells the user why nothing happened. Nothing in this class sets it
            // true, so a busy state only arrives through the setter from outside.
            get

            {
                if (_IsBusy) MessageBox.Show("작업이 진행중 입니다.\n작업이 완료될 때까지 기다려주세요.",
                    "VTS Manager",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return _IsBusy;
            }
            set { _IsBusy = value; }
        }


        #region << TAB 초기화 설정 합니다. >>
        /// <summary>
        /// Selected tab: 0 for auto, 1 for region, 2 for manual, matching the TabObject slots.
        /// </summary>
        private int          ActiveTabIndex = 0;
        /// <summary>
        /// Tab buttons and panels share slot numbers. Both arrays are filled in the constructor
        /// after InitializeComponent has created the buttons.
        /// </summary>
        private CMControl.Controls.CMTabButton[] TabObject = new CMControl.Controls.CMTabButton[3];
        private Object[]     PanelObject = new Object[3];
        #endregion;

        private System.Windows.Forms.Panel DialogPanel;
        private CMControl.Controls.CMTabButton TabProbeManual;
        private CMControl.Controls.CMTabButton TabProbeRegion;
        private CMControl.Controls.CMTabButton TabProbeAuto;
        private CMControl.Controls.CMBitmapButton BtnClose;
        
        /// <summary>
        /// Panel의 상태 값를 가진다.
        /// </summary>
        private bool _IsBusy = false;
        private System.ComponentModel.IContainer components = null;

        public CMProbeDlg(CMDeviceView DV)
        {
            this.DeviceView = DV;
            InitializeComponent();
            // Must follow InitializeComponent, because the tab buttons do not exist before it
            // runs. The panel fields are still null at this point, since panels are built only
            // when a tab is clicked.
            TabObject[0] = TabProbeAuto;
            TabObject[1] = TabProbeRegion;
            TabObject[2] = TabProbeManual;
            PanelObject[0] = ProbeAuto;
            PanelObject[1] = ProbeRegion;
            PanelObject[2] = ProbeManual;

            

       }

        #region << TAB 초기화 설정 합니다. >>
        /// <summary>
        /// Turns every tab off and clears every panel slot before the caller activates one tab, so
        /// exactly one tab shows as active afterwards.
        /// </summary>
        private void InitTab()
        {
            for (int Index = 0; Index < TabObject.Length; Index++)
            {
                TabObject[Index].ActiveStatus = false;
                PanelObject[Index] = null;
            }
        }

        /// <summary>
        /// Runs the auto tab's click handler so the dialog opens with a panel shown. If IsBusy is
        /// already true at load, the warning appears and DialogPanel stays empty.
        /// </summary>
        private void CMProbeDlg_Load(object sender, EventArgs e)
        {
            TabProbeAuto_Click(this, new EventArgs());
        }



        /// <summary>
        /// Closes without consulting IsBusy, unlike BtnClose_Click.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        #endregion

        private void TabProbeAuto_Click(object sender, System.EventArgs e)
        {
            // Returning here leaves the current tab and panel untouched while a job runs.
            if (this.IsBusy) return;

            this.InitTab();
            this.TabObject[0].ActiveStatus = true;
            this.ActiveTabIndex = 0;


            // A new panel is built on every click, so coming back to this tab starts it fresh
            // rather than restoring its last state.
            ProbeAuto = new CMControl.Panel.CMPProbeAuto();
            // Dock Fill sizes the panel to DialogPanel's client area once it is added, so the
            // Location and Size set below do not decide its final bounds.
            ProbeAuto.Dock = DockStyle.Fill;
            ProbeAuto.Location = new System.Drawing.Point(0, 0);
            ProbeAuto.Name = "ProbeAuto";
            ProbeAuto.Size = new System.Drawing.Size(799, 26);
            ProbeAuto.TabIndex = 0;
            // Removes the previous panel before adding the new one, so DialogPanel holds at most
            // one panel.
            this.DialogPanel.Controls.Clear();
            this.DialogPanel.Controls.Add(ProbeAuto);
        }

        private void TabProbeRegion_Click(object sender, EventArgs e)
        {
            // Same busy check, reset, activate and rebuild sequence as the auto tab, for slot 1.
            if (this.IsBusy) return;

            this.InitTab();
            this.TabObject[1].ActiveStatus = true;
            this.ActiveTabIndex = 1;

            ProbeRegion = new CMControl.Panel.CMPProbeRegion();
            ProbeRegion.Dock = DockStyle.Fill;
            ProbeRegion.Location = new System.Drawing.Point(0, 0);
            ProbeRegion.Name = "ProbeRegion";
            ProbeRegion.Size = new System.Drawing.Size(799, 26);
            ProbeRegion.TabIndex = 0;
            this.DialogPanel.Controls.Clear();
            this.DialogPanel.Controls.Add(ProbeRegion);
        }



        private void TabProbeManual_Click(object sender, EventArgs e)
        {
            // Same sequence again, for slot 2.
            if (this.IsBusy) return;

            this.InitTab();
            this.TabObject[2].ActiveStatus = true;
            this.ActiveTabIndex = 2;

            ProbeManual = new CMControl.Panel.CMPProbeManual();
            ProbeManual.Dock = DockStyle.Fill;
            ProbeManual.Location = new System.Drawing.Point(0, 0);
            ProbeManual.Name = "ProbeManual";
            ProbeManual.Size = new System.Drawing.Size(799, 26);
            ProbeManual.TabIndex = 0;
            this.DialogPanel.Controls.Clear();
            this.DialogPanel.Controls.Add(ProbeManual);
        }

     

      
        private void BtnClose_Click(object sender, EventArgs e)
        {
            // Reading IsBusy shows the warning itself when busy, so this handler needs no message
            // of its own.
            if (!this.IsBusy) this.Close();
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 사용되는 모든 리소스를 정리합니다.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only the base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 이 메서드의 내용을
        /// 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.DialogPanel = new System.Windows.Forms.Panel();
            this.TabProbeManual = new CMControl.Controls.CMTabButton();
            this.TabProbeRegion = new CMControl.Controls.CMTabButton();
            this.TabProbeAuto = new CMControl.Controls.CMTabButton();
            this.BtnClose = new CMControl.Controls.CMBitmapButton();
            this.SuspendLayout();
            // 
            // DialogPanel
            // 
            this.DialogPanel.Location = new System.Drawing.Point(150, 12);
            this.DialogPanel.Name = "DialogPanel";
            this.DialogPanel.Size = new System.Drawing.Size(474, 438);
            this.DialogPanel.TabIndex = 0;
            // 
            // TabProbeManual
            // 
            this.TabProbeManual.ActiveStatus = false;
            this.TabProbeManual.BackgroundImage = global::CMControl.Properties.Resources.btn_manualProbe_off1;
            this.TabProbeManual.Location = new System.Drawing.Point(12, 100);
            this.TabProbeManual.MouseActiveImage = global::CMControl.Properties.Resources.btn_manualProbe_on1;
            this.TabProbeManual.MouseClickImage = global::CMControl.Properties.Resources.btn_manualProbe_on1;
            this.TabProbeManual.MouseOffImage = global::CMControl.Properties.Resources.btn_manualProbe_off1;
            this.TabProbeManual.MouseOverImage = global::CMControl.Properties.Resources.btn_manualProbe_over1;
            this.TabProbeManual.Name = "TabProbeManual";
            this.TabProbeManual.Size = new System.Drawing.Size(132, 44);
            this.TabProbeManual.TabIndex = 5;
            this.TabProbeManual.Click += new System.EventHandler(this.TabProbeManual_Click);
            // 
            // TabProbeRegion
            // 
            this.TabProbeRegion.ActiveStatus = false;
            this.TabProbeRegion.BackgroundImage = global::CMControl.Properties.Resources.btn_territoryProbe_off;
            this.TabProbeRegion.Location = new System.Drawing.Point(12, 56);
            this.TabProbeRegion.MouseActiveImage = global::CMControl.Properties.Resources.btn_territoryProbe_on;
            this.TabProbeRegion.MouseClickImage = global::CMControl.Properties.Resources.btn_territoryProbe_on;
            this.TabProbeRegion.MouseOffImage = global::CMControl.Properties.Resources.btn_territoryProbe_off;
            this.TabProbeRegion.MouseOverImage = global::CMControl.Properties.Resources.btn_territoryProbe_over;
            this.TabProbeRegion.Name = "TabProbeRegion";
            this.TabProbeRegion.Size = new System.Drawing.Size(132, 44);
            this.TabProbeRegion.TabIndex = 4;
            this.TabProbeRegion.Click += new System.EventHandler(this.TabProbeRegion_Click);
            // 
            // TabProbeAuto
            // 
            this.TabProbeAuto.ActiveStatus = false;
            this.TabProbeAuto.BackgroundImage = global::CMControl.Properties.Resources.btn_autoProbe_off;
            this.TabProbeAuto.Location = new System.Drawing.Point(12, 12);
            this.TabProbeAuto.MouseActiveImage = global::CMControl.Properties.Resources.btn_autoProbe_on;
            this.TabProbeAuto.MouseClickImage = global::CMControl.Properties.Resources.btn_autoProbe_on;
            this.TabProbeAuto.MouseOffImage = global::CMControl.Properties.Resources.btn_autoProbe_off;
            this.TabProbeAuto.MouseOverImage = global::CMControl.Properties.Resources.btn_autoProbe_over;
            this.TabProbeAuto.Name = "TabProbeAuto";
            this.TabProbeAuto.Size = new System.Drawing.Size(132, 44);
            this.TabProbeAuto.TabIndex = 3;
            this.TabProbeAuto.Click += new System.EventHandler(this.TabProbeAuto_Click);
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close01_off;
            this.BtnClose.Location = new System.Drawing.Point(566, 459);
            this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close01_click;
            this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close01_disable;
            this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close01_off;
            this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close01_on;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(58, 30);
            this.BtnClose.TabIndex = 22;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // CMProbeDlg
            // 
            this.Font = new System.Drawing.Font("굴림", 9f);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::CMControl.Properties.Resources.bg_configuration1;
            this.ClientSize = new System.Drawing.Size(640, 501);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.TabProbeManual);
            this.Controls.Add(this.TabProbeRegion);
            this.Controls.Add(this.TabProbeAuto);
            this.Controls.Add(this.DialogPanel);
            this.Name = "CMProbeDlg";
            this.Text = "Probe...";
            this.Load += new System.EventHandler(this.CMProbeDlg_Load);
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }

    #endregion

    #region < CMPGetParamDlg : GetParameter를 실행하기 위한 Commond Dialog >

    /// <summary>
    /// Two-tab dialog for reading parameters, built the same way as CMProbeDlg but passing the
    /// selected device name to its first panel.
    /// </summary>
    public class CMPGetParamDlg : CMControl.Controls.FormEx
    {
        /// <summary>
        /// 현재 Panel의 상태 값을 Return한다...
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // Same warn-on-read behaviour as CMProbeDlg.IsBusy.
                if (_IsBusy) MessageBox.Show("작업이 진행중 입니다.\n작업이 완료될 때까지 기다려주세요.",
                    "VTS Manager",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return _IsBusy;
            }
            set { _IsBusy = value; }
        }

        /// <summary>
        /// Assigned to the GetParam panel each time that tab builds it, including the click that
        /// Load performs, so set it before the dialog is shown.
        /// </summary>
        public string strSelectDeviceName = string.Empty;
        private CMControl.Controls.CMTabButton TabParamManual;
        private CMControl.Controls.CMTabButton TabGetParam;
        private System.Windows.Forms.Panel DialogPanel;
        private CMControl.Controls.CMBitmapButton BtnClose;
        private CMControl.Panel.CMPGetParam GetParam;
        private CMControl.Panel.CMPGetParamManual ParamManual;
        
        
        private System.ComponentModel.IContainer components = null;

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 사용되는 모든 리소스를 정리합니다.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 이 메서드의 내용을
        /// 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.TabParamManual = new CMControl.Controls.CMTabButton();
            this.TabGetParam = new CMControl.Controls.CMTabButton();
            this.DialogPanel = new System.Windows.Forms.Panel();
            this.BtnClose = new CMControl.Controls.CMBitmapButton();
            this.SuspendLayout();
            // 
            // TabParamManual
            // 
            this.TabParamManual.ActiveStatus = false;
            this.TabParamManual.BackgroundImage = global::CMControl.Properties.Resources.btn_getParaManual_off;
            this.TabParamManual.Location = new System.Drawing.Point(12, 56);
            this.TabParamManual.MouseActiveImage = global::CMControl.Properties.Resources.btn_getParaManual_on;
            this.TabParamManual.MouseClickImage = global::CMControl.Properties.Resources.btn_getParaManual_on;
            this.TabParamManual.MouseOffImage = global::CMControl.Properties.Resources.btn_getParaManual_off;
            this.TabParamManual.MouseOverImage = global::CMControl.Properties.Resources.btn_getParaManual_over;
            this.TabParamManual.Name = "TabParamManual";
            this.TabParamManual.Size = new System.Drawing.Size(132, 44);
            this.TabParamManual.TabIndex = 4;
            this.TabParamManual.Click += new System.EventHandler(this.TabParamManual_Click);
            // 
            // TabGetParam
            // 
            this.TabGetParam.ActiveStatus = false;
            this.TabGetParam.BackgroundImage = global::CMControl.Properties.Resources.btn_14_off;
            this.TabGetParam.Location = new System.Drawing.Point(12, 12);
            this.TabGetParam.MouseActiveImage = global::CMControl.Properties.Resources.btn_14_on;
            this.TabGetParam.MouseClickImage = global::CMControl.Properties.Resources.btn_14_on;
            this.TabGetParam.MouseOffImage = global::CMControl.Properties.Resources.btn_14_off;
            this.TabGetParam.MouseOverImage = global::CMControl.Properties.Resources.btn_14_over;
            this.TabGetParam.Name = "TabGetParam";
            this.TabGetParam.Size = new System.Drawing.Size(132, 44);
            this.TabGetParam.TabIndex = 3;
            this.TabGetParam.Click += new System.EventHandler(this.TabGetParam_Click);
            // 
            // DialogPanel
            // 
            this.DialogPanel.Location = new System.Drawing.Point(150, 12);
            this.DialogPanel.Name = "DialogPanel";
            this.DialogPanel.Size = new System.Drawing.Size(474, 438);
            this.DialogPanel.TabIndex = 5;
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close01_off;
            this.BtnClose.Location = new System.Drawing.Point(566, 457);
            this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close01_click;
            this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close01_disable;
            this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close01_off;
            this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close01_on;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(58, 30);
            this.BtnClose.TabIndex = 23;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // CMPGetParamDlg
            // 
            this.Font = new System.Drawing.Font("굴림", 9f);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::CMControl.Properties.Resources.bg_configuration1;
            this.ClientSize = new System.Drawing.Size(638, 499);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.DialogPanel);
            this.Controls.Add(this.TabParamManual);
            this.Controls.Add(this.TabGetParam);
            this.Name = "CMPGetParamDlg";
            this.Text = "Get Parameter...";
            this.Load += new System.EventHandler(this.CMPGetParamDlg_Load);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

        #region << TAB 초기화 설정 합니다. >>
        /// <summary>
        /// 0 for the GetParam tab, 1 for the manual tab.
        /// </summary>
        private int ActiveTabIndex = 0;
        private CMControl.Controls.CMTabButton[] TabObject = new CMControl.Controls.CMTabButton[2];
        private Object[] PanelObject = new Object[2];
        #endregion;

        /// <summary>
        /// Panel의 상태 값를 가진다.
        /// </summary>
        private bool _IsBusy = false;


        internal CMDeviceView DeviceView;

        /// <summary>
        /// The tab arrays are filled after InitializeComponent so the buttons exist. GetParam and
        /// ParamManual are still null at this point.
        /// </summary>
        public CMPGetParamDlg(CMDeviceView DV)
        {
            this.DeviceView = DV;
            this.InitializeComponent();
            TabObject[0] = TabGetParam;
            TabObject[1] = TabParamManual;
            PanelObject[0] = GetParam;
            PanelObject[1] = ParamManual;

         


        }


        #region << TAB 초기화 설정 합니다. >>
        /// <summary>
        /// Resets both tabs and clears both panel slots before one tab is reactivated.
        /// </summary>
        private void InitTab()
        {
            for (int Index = 0; Index < TabObject.Length; Index++)
            {
                TabObject[Index].ActiveStatus = false;
                PanelObject[Index] = null;
            }
        }

        #endregion


        private void TabGetParam_Click(object sender, System.EventArgs e)
        {
            if (this.IsBusy) return;

            this.InitTab();
            this.TabObject[0].ActiveStatus = true;
            this.ActiveTabIndex = 0;


            // A new panel on every click, handed the current strSelectDeviceName.
            GetParam = new CMControl.Panel.CMPGetParam();
            GetParam.strSelectDeviceName = this.strSelectDeviceName;
            GetParam.Dock = DockStyle.Fill;
            GetParam.Location = new System.Drawing.Point(0, 0);
            GetParam.Name = "GetParam";
            GetParam.Size = new System.Drawing.Size(799, 26);
            GetParam.TabIndex = 0;
            this.DialogPanel.Controls.Clear();
            this.DialogPanel.Controls.Add(GetParam);
        }
        private void TabParamManual_Click(object sender, System.EventArgs e)
        {
            if (this.IsBusy) return;

            this.InitTab();
            this.TabObject[1].ActiveStatus = true;
            this.ActiveTabIndex = 1;


            // The manual panel receives no device name.
            ParamManual = new CMControl.Panel.CMPGetParamManual();
            ParamManual.Dock = DockStyle.Fill;
            ParamManual.Location = new System.Drawing.Point(0, 0);
            ParamManual.Name = "ParamManual";
            ParamManual.Size = new System.Drawing.Size(799, 26);
            ParamManual.TabIndex = 0;
            this.DialogPanel.Controls.Clear();
            this.DialogPanel.Controls.Add(ParamManual);
        }

        private void CMPGetParamDlg_Load(object sender, EventArgs e)
        {
            // Opens the dialog on the GetParam tab, subject to the same busy check.
            TabGetParam_Click(this, new EventArgs());
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // Reading IsBusy shows the warning when busy, so the dialog stays open without a
            // message from this handler.
            if (!this.IsBusy) this.Close();
        }



    }
    #endregion
    #region <CMManagerLogDlg: VTS Manager의 Log 관리 Class >
    /// <summary>
    /// Log viewer: the calendar picks a day, that day's manager log is loaded from CMLogManager
    /// into LogView, and the Find button steps through whole-word matches of the keyword.
    /// </summary>
    public class CMManagerLogDlg : CMControl.Controls.FormEx
    {
        private CMControl.Controls.CMRichViewEx LogView;
        private System.Windows.Forms.TextBox TxtKeyword;
        private CMControl.Controls.CMBitmapButton BtnFindXManager;
        private System.Windows.Forms.DateTimePicker CalendarEx;
        private CMControl.Controls.CMBitmapButton BtnClose;



        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 사용되는 모든 리소스를 정리합니다.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 이 메서드의 내용을
        /// 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMManagerLogDlg));
            this.LogView = new CMControl.Controls.CMRichViewEx();
            this.TxtKeyword = new System.Windows.Forms.TextBox();
            this.BtnFindXManager = new CMControl.Controls.CMBitmapButton();
            this.CalendarEx = new System.Windows.Forms.DateTimePicker();
            this.BtnClose = new CMControl.Controls.CMBitmapButton();
            this.SuspendLayout();
            // 
            // LogView
            // 
            this.LogView.AccessibleRole = System.Windows.Forms.AccessibleRole.StaticText;
            this.LogView.Location = new System.Drawing.Point(12, 109);
            this.LogView.Name = "LogView";
            this.LogView.ReadOnly = true;
            this.LogView.Size = new System.Drawing.Size(449, 229);
            this.LogView.TabIndex = 0;
            this.LogView.Text = "";
            // 
            // TxtKeyword
            // 
            this.TxtKeyword.Location = new System.Drawing.Point(307, 78);
            this.TxtKeyword.Name = "TxtKeyword";
            this.TxtKeyword.Size = new System.Drawing.Size(120, 21);
            this.TxtKeyword.TabIndex = 2;
            // 
            // BtnFindXManager
            // 
            this.BtnFindXManager.BackgroundImage = global::CMControl.Properties.Resources.btn_find_off;
            this.BtnFindXManager.Location = new System.Drawing.Point(433, 76);
            this.BtnFindXManager.MouseClickImage = global::CMControl.Properties.Resources.btn_find_over;
            this.BtnFindXManager.MouseDisableImage = global::CMControl.Properties.Resources.btn_find_off;
            this.BtnFindXManager.MouseOffImage = global::CMControl.Properties.Resources.btn_find_off;
            this.BtnFindXManager.MouseOverImage = global::CMControl.Properties.Resources.btn_find_over;
            this.BtnFindXManager.Name = "BtnFindXManager";
            this.BtnFindXManager.Size = new System.Drawing.Size(28, 27);
            this.BtnFindXManager.TabIndex = 7;
            this.BtnFindXManager.Click += new System.EventHandler(this.BtnFindXManager_Click);
            // 
            // CalendarEx
            // 
            this.CalendarEx.Location = new System.Drawing.Point(12, 77);
            this.CalendarEx.Name = "CalendarEx";
            this.CalendarEx.Size = new System.Drawing.Size(172, 21);
            this.CalendarEx.TabIndex = 8;
            this.CalendarEx.ValueChanged += new System.EventHandler(this.CalendarEx_ValueChanged);
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.Location = new System.Drawing.Point(206, 344);
            this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close_click;
            this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close_disable;
            this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close_over;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(61, 30);
            this.BtnClose.TabIndex = 27;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // CMManagerLogDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.Font = new System.Drawing.Font("굴림", 9f);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(473, 378);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.CalendarEx);
            this.Controls.Add(this.BtnFindXManager);
            this.Controls.Add(this.TxtKeyword);
            this.Controls.Add(this.LogView);
            this.Name = "CMManagerLogDlg";
            this.Text = "View Log...";
            this.Load += new System.EventHandler(this.CMManagerLogDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Start offset for the next Find. A value of 0 means nothing has been found since the last
        /// reset.
        /// </summary>
        int FindPos = 0;

        /// <summary>
        /// Log을 보여주는 Dialog을 실행합니다.
        /// </summary>
        public CMManagerLogDlg()
        {
            InitializeComponent();


        }

        private void CalendarEx_ValueChanged(object sender, System.EventArgs e)
        {
            // Only the date part of the picker value is used, as a yyyyMMdd key for GetDateLog.
            string Date = this.CalendarEx.Value.ToString("yyyyMMdd");
            StringBuilder LogString = CMLogManager.GetInstance().GetDateLog(Date);
            this.LogView.Clear();
            this.LogView.AppendText(LogString.ToString());
            // New text invalidates the old search position, so the next Find starts from the top.
            FindPos = 0;

        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CMManagerLogDlg_Load(object sender, EventArgs e)
        {
            // The dialog opens on the current date.
            this.CalendarEx.Value = DateTime.Now;
            // The handler is also called directly, so the log loads whether or not the assignment
            // above raised ValueChanged.
            this.CalendarEx_ValueChanged(this, e);
        }

        private void BtnFindXManager_Click(object sender, EventArgs e)
        {
            // Moves focus to the log view so the match selected below is the active selection
            // there.
            this.LogView.Focus();
            // Whole-word search from FindPos. A hit returns the match's start index; -1 means no
            // match from there to the end.
            int SelectIndex = this.LogView.Find(this.TxtKeyword.Text, FindPos, RichTextBoxFinds.WholeWord);
            if (SelectIndex >= 0)
            {
                this.LogView.Select(SelectIndex, this.TxtKeyword.Text.Length);
                // The next search starts one past this match's start. For the text "a err b err"
                // and keyword "err", clicks find 2 and then 8. The third click gets -1 with
                // FindPos 9, shows the completion message and resets FindPos to 0.
                FindPos = SelectIndex + 1;
            }
            else
            {
                // A miss with FindPos 0 means the keyword matched nowhere in the text, so the
                // no-data message is shown.
                if (FindPos == 0)
                {
                    MessageBox.Show(this, "조회 데이타가 존재하지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(this, "조회가 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Resets so the next click searches from the start again.
                    FindPos = 0;
                }
            }
        }
    }

    #endregion
}
