/*
 * Main window of the console manager. The constructor reads every setting from the registry into
 * CMSystem and the terminal view's statics, builds the layout, restores the window and splitter
 * geometry and subscribes to the syslog listener's events. Once the form is shown a small password
 * prompt opens; a correct password fills the device tree and may start the listener, and Logout,
 * which also runs on closing, ends the session and writes every setting back. Menu clicks are
 * passed on by caption to the device, port or terminal view, and before the Device and Port menus
 * open their items copy their enabled state from the matching context-menu items. Events from the
 * views, the syslog listener and the database layer are moved to the UI thread before they touch
 * controls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CMControl;
using CMControl.Dialog;
using CMControl.Library;

namespace ConsoleManager
{
	/// <summary>
	/// The main window: device tree and memo on the left, port list and terminal area on the right.
	/// It loads and saves the settings, logs in, and joins the views' events.
	/// </summary>
	public class ConsoleManager : System.Windows.Forms.Form
	{
		#region API
		[DllImport("user32.dll")]
		public static extern int FindWindow(string lpClassName, string lpWindowName);
		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(int hWnd);
		#endregion

		#region " Components "

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu MainMenu;
		private System.Windows.Forms.MenuItem MnuFile;
		private System.Windows.Forms.MenuItem MnuLogin;
		private System.Windows.Forms.MenuItem MnuLogout;
		internal System.Windows.Forms.MenuItem MnuDevice;
		internal System.Windows.Forms.MenuItem MnuPort;
		private System.Windows.Forms.MenuItem MnuTools;
		private System.Windows.Forms.MenuItem MnuPreference;
		private System.Windows.Forms.MenuItem MnuChangePassword;
		internal System.Windows.Forms.MenuItem MnuWindow;
		private System.Windows.Forms.MenuItem MnuHelp;
		private System.Windows.Forms.Panel LeftPanel;
		private System.Windows.Forms.Splitter MainSplitter;
		private System.Windows.Forms.Splitter MemoSplitter;
		private System.Windows.Forms.Splitter PortSplitter;
		private System.Windows.Forms.StatusBar StatusMain;
		internal CMDeviceView DeviceView;
		internal CMPortView PortView;
		internal CMMemoView MemoView;
		internal CMTerminalView TerminalView;

		#endregion

		#region " Field & Constructor "

		/// <summary>
		/// Every value name is prefixed with the sub key and a backslash, so "PosX" is read and
		/// written as REGISTRY_SUB_KEY\PosX under REGISTRY_KEY.
		/// </summary>
		private const string SUB = CMMessage.Message.REGISTRY_SUB_KEY + "\\";
		/// <summary>The password prompt; open while nobody is logged in.</summary>
		internal Form LoginDlg = null;

		public ConsoleManager()
		{
			// Must come first: the log path and the database path are built from it. The folder of
			// this exe (Application.StartupPath too, unless a host such as a test runner loads it).
			CMSystem.SYSTEM_PATH = System.IO.Path.GetDirectoryName(typeof(ConsoleManager).Assembly.Location);
			InitSystem();

			InitializeComponent();

			// A width of zero means no geometry was saved (the default read), so the form keeps
			// its default start position.
			if (CMSystem.SYSTEM_WINDOW_SIZE_WIDTH > 0)
			{
				this.StartPosition = FormStartPosition.Manual;
				this.Bounds = new Rectangle(CMSystem.SYSTEM_WINDOW_POS_X, CMSystem.SYSTEM_WINDOW_POS_Y,
					CMSystem.SYSTEM_WINDOW_SIZE_WIDTH, CMSystem.SYSTEM_WNIDOW_SIZE_HEIGHT);
			}
			if (CMSystem.SYSTEM_WINDOW_MAXIMIZE == 1)
				this.WindowState = FormWindowState.Maximized;
			// Layout is forced here so that LeftPanel.Height already matches the restored window
			// size when the memo height is worked out from it below.
			this.PerformLayout();
			// The splitters are kept as their locations.
			if (CMSystem.SYSTEM_VHSPLITER_POS.X > 0)
				LeftPanel.Width = CMSystem.SYSTEM_VHSPLITER_POS.X;
			if (CMSystem.SYSTEM_HSPLITER_POS.Y > 0)
				PortView.Height = CMSystem.SYSTEM_HSPLITER_POS.Y;
			// The saved memo splitter Y is turned back into a memo height. For example, a panel
			// 680 high, a splitter at Y 500 and a splitter 3 high give 680 - 500 - 3 = 177. The
			// height is never less than 30.
			if (CMSystem.SYSTEM_VHHSPLITER_POS.Y > 0)
				MemoView.Height = Math.Max(LeftPanel.Height - CMSystem.SYSTEM_VHHSPLITER_POS.Y - MemoSplitter.Height, 30);

			// Both handlers may be raised on the listener thread, and each one moves itself onto
			// the UI thread.
			CMSyslogManager.GetInstance().SyslogPatternDect += new SyslogPatternDectEventHandler(Syslog_PatternDect);
			CMSyslogManager.GetInstance().SyslogSocketClose += new SyslogSocketCloseEventHandler(Syslog_SocketClose);
			// Nobody is logged in yet, so of these four items only Login is enabled.
			SetMenuState();
			CMLogManager.GetInstance().SetLog("VTS Manager Start");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// The singletons outlive the form.
			CMSyslogManager.GetInstance().SyslogPatternDect -= new SyslogPatternDectEventHandler(Syslog_PatternDect);
			CMSyslogManager.GetInstance().SyslogSocketClose -= new SyslogSocketCloseEventHandler(Syslog_SocketClose);
			CMConnection.DeadDB -= new CantDBEventHandler(Connection_DeadDB);
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.MainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.MnuFile = new System.Windows.Forms.MenuItem();
			this.MnuLogin = new System.Windows.Forms.MenuItem();
			this.MnuLogout = new System.Windows.Forms.MenuItem();
			this.MnuDevice = new System.Windows.Forms.MenuItem();
			this.MnuPort = new System.Windows.Forms.MenuItem();
			this.MnuTools = new System.Windows.Forms.MenuItem();
			this.MnuPreference = new System.Windows.Forms.MenuItem();
			this.MnuChangePassword = new System.Windows.Forms.MenuItem();
			this.MnuWindow = new System.Windows.Forms.MenuItem();
			this.MnuHelp = new System.Windows.Forms.MenuItem();
			this.LeftPanel = new System.Windows.Forms.Panel();
			this.MainSplitter = new System.Windows.Forms.Splitter();
			this.MemoSplitter = new System.Windows.Forms.Splitter();
			this.PortSplitter = new System.Windows.Forms.Splitter();
			this.StatusMain = new System.Windows.Forms.StatusBar();
			this.DeviceView = new CMDeviceView();
			this.PortView = new CMPortView();
			this.MemoView = new CMMemoView();
			this.TerminalView = new CMTerminalView();
			this.LeftPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// MainMenu
			// 
			this.MainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.MnuFile, this.MnuDevice, this.MnuPort, this.MnuTools, this.MnuWindow, this.MnuHelp});
			// 
			// MnuFile
			// 
			this.MnuFile.Text = "&File";
			this.MnuLogin.Text = "&Login";
			this.MnuLogin.Click += new System.EventHandler(this.MnuLogin_Click);
			this.MnuLogout.Text = "Log&out";
			this.MnuLogout.Click += new System.EventHandler(this.MnuLogout_Click);
			this.MnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.MnuLogin, this.MnuLogout, new MenuItem("-"),
				new MenuItem("&Import/Export...", new System.EventHandler(this.MnuImportExport_Click)), new MenuItem("-"),
				new MenuItem("E&xit", new System.EventHandler(this.MnuExit_Click))});
			// 
			// MnuDevice: captions are the ones CMDeviceView.ExecMenuItem dispatches on.
			// 
			System.EventHandler dev = new System.EventHandler(this.MnuDevice_Click);
			this.MnuDevice.Text = "&Device";
			this.MnuDevice.Popup += new System.EventHandler(this.MnuDevice_Popup);
			this.MnuDevice.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				new MenuItem("&Connect", new MenuItem[] {
					new MenuItem("Connect &All", dev), new MenuItem("Web Interface HTTP", dev),
					new MenuItem("Web Interface HTTPS", dev), new MenuItem("Telnet/SSH/Raw", dev)}),
				new MenuItem("-"),
				new MenuItem("&Probe...", dev), new MenuItem("&Get Parameters...", dev), new MenuItem("Upgrade Firmware...", dev),
				new MenuItem("-"),
				new MenuItem("Command", new MenuItem[] { new MenuItem("Reboot", dev)}),
				new MenuItem("-"),
				new MenuItem("&New Group", dev), new MenuItem("R&ename", dev), new MenuItem("Re&move", dev),
				new MenuItem("-"),
				new MenuItem("Gro&ups", new MenuItem[] { new MenuItem("Add Group Device", dev), new MenuItem("Add Port", dev)}),
				new MenuItem("&Windows", new MenuItem[] { new MenuItem("Add Device", dev), new MenuItem("Add Server", dev)}),
				new MenuItem("-"),
				new MenuItem("&Memo...", dev)});
			// 
			// MnuPort: captions are the ones CMPortView.ExecMenuItem dispatches on.
			// 
			System.EventHandler port = new System.EventHandler(this.MnuPort_Click);
			this.MnuPort.Text = "&Port";
			this.MnuPort.Popup += new System.EventHandler(this.MnuPort_Popup);
			this.MnuPort.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				new MenuItem("Connect ...", new MenuItem[] {
					new MenuItem("VTS Port", port), new MenuItem("Remote DeskTop", port),
					new MenuItem("X-Window Manager", port), new MenuItem("Direct Connect To Server", port)}),
				new MenuItem("-"),
				new MenuItem("Port Reset", port),
				new MenuItem("-"),
				new MenuItem("Rename", port), new MenuItem("Remove", port),
				new MenuItem("-"),
				new MenuItem("Memo...", port), new MenuItem("Setting", port)});
			// 
			// MnuTools
			// 
			this.MnuTools.Text = "&Tools";
			this.MnuPreference.Text = "&Preference...";
			this.MnuPreference.Click += new System.EventHandler(this.MnuPreference_Click);
			this.MnuChangePassword.Text = "&Change Password";
			this.MnuChangePassword.Click += new System.EventHandler(this.MnuChangePassword_Click);
			this.MnuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.MnuPreference,
				new MenuItem("-"),
				new MenuItem("&Syslog View...", new System.EventHandler(this.MnuSyslogView_Click)),
				new MenuItem("&View Log...", new System.EventHandler(this.MnuViewLog_Click)),
				new MenuItem("-"),
				this.MnuChangePassword});
			// 
			// MnuWindow: captions are the ones CMTerminalView.ExecMenuItem dispatches on.
			// 
			System.EventHandler win = new System.EventHandler(this.MnuWindow_Click);
			this.MnuWindow.Text = "&Window";
			this.MnuWindow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				new MenuItem("Command Sender", win),
				new MenuItem("-"),
				new MenuItem("Cascade", win), new MenuItem("Tile Horizontal", win), new MenuItem("Tile Vertical", win),
				new MenuItem("-"),
				new MenuItem("Minimize All", win), new MenuItem("Restored All", win), new MenuItem("Close All", win)});
			// 
			// MnuHelp
			// 
			this.MnuHelp.Text = "&Help";
			this.MnuHelp.MenuItems.Add(new MenuItem("&About VTS Manager...", new System.EventHandler(this.MnuAbout_Click)));
			// 
			// DeviceView
			// 
			this.DeviceView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.DeviceView.Name = "DeviceView";
			this.DeviceView.SelectDeviceChange += new CMDeviceView.SelectDeviceChangeEventHandler(this.DeviceView_SelectDeviceChange);
			this.DeviceView.ConsoleConnect += new CMDeviceView.ConsoleConnectEventHandler(this.View_ConsoleConnect);
			this.DeviceView.TermColorChange += new CMDeviceView.TermColorChangeEventHandler(this.DeviceView_TermColorChange);
			this.DeviceView.SaveRegistry += new CMDeviceView.SaveRegistryEventHandler(this.DeviceView_SaveRegistry);
			// 
			// MemoSplitter
			// 
			this.MemoSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.MemoSplitter.Name = "MemoSplitter";
			// 
			// MemoView
			// 
			this.MemoView.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.MemoView.Name = "MemoView";
			this.MemoView.Size = new System.Drawing.Size(260, 160);
			// 
			// LeftPanel
			// 
			this.LeftPanel.Controls.Add(this.DeviceView);
			this.LeftPanel.Controls.Add(this.MemoSplitter);
			this.LeftPanel.Controls.Add(this.MemoView);
			this.LeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.LeftPanel.Name = "LeftPanel";
			this.LeftPanel.Size = new System.Drawing.Size(260, 680);
			// 
			// MainSplitter
			// 
			this.MainSplitter.Dock = System.Windows.Forms.DockStyle.Left;
			this.MainSplitter.Name = "MainSplitter";
			// 
			// PortView
			// 
			this.PortView.Dock = System.Windows.Forms.DockStyle.Top;
			this.PortView.Name = "PortView";
			this.PortView.Size = new System.Drawing.Size(760, 200);
			this.PortView.ConsoleConnect += new ConsoleConnectEventHandler(this.View_ConsoleConnect);
			this.PortView.PortChange += new PortChangeEventHandler(this.PortView_PortChange);
			this.PortView.PortSetting += new PortSettingEventHandler(this.PortView_PortSetting);
			// 
			// PortSplitter
			// 
			this.PortSplitter.Dock = System.Windows.Forms.DockStyle.Top;
			this.PortSplitter.Name = "PortSplitter";
			// 
			// TerminalView
			// 
			this.TerminalView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TerminalView.Name = "TerminalView";
			// 
			// StatusMain
			// 
			this.StatusMain.Name = "StatusMain";
			this.StatusMain.Text = "Syslog : Stop";
			// 
			// ConsoleManager
			// 
			this.ClientSize = new System.Drawing.Size(1024, 700);
			this.Controls.Add(this.TerminalView);
			this.Controls.Add(this.PortSplitter);
			this.Controls.Add(this.PortView);
			this.Controls.Add(this.MainSplitter);
			this.Controls.Add(this.LeftPanel);
			this.Controls.Add(this.StatusMain);
			this.Menu = this.MainMenu;
			this.Name = "ConsoleManager";
			this.Text = CMMessage.Message.PROGRAM_TITLE;
			this.Shown += new System.EventHandler(this.ConsoleManager_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConsoleManager_FormClosing);
			this.LeftPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region " Settings "

		/// <summary>
		/// Reads the settings from HKCU\Software\SELNONOR\VTSManager; a missing value keeps a default.
		/// </summary>
		private void InitSystem()
		{
			CMRegistry reg = new CMRegistry(CMMessage.Message.REGISTRY_KEY);

			// TermColor holds four ARGB integers separated by commas. Any other count leaves the
			// terminal colours at their defaults, while a part that is not a number makes
			// int.Parse throw.
			string[] color = CMSystem.Split(GetSetting(reg, "TermColor", ""), ",");
			if (color.Length == 4)
			{
				CMTerminalView.NormalFGC.Color = Color.FromArgb(int.Parse(color[0]));
				CMTerminalView.NormalBGC.Color = Color.FromArgb(int.Parse(color[1]));
				CMTerminalView.CommandFGC.Color = Color.FromArgb(int.Parse(color[2]));
				CMTerminalView.CommandBGC.Color = Color.FromArgb(int.Parse(color[3]));
			}
			CMTerminalView.Font_Name = GetSetting(reg, "FontName", CMTerminalView.Font_Name);
			// Preference's Terminal tab selects the font among the installed ones: one that is not
			// installed here gives way to the system's fixed-width font.
			if (!Array.Exists(FontFamily.Families, delegate(FontFamily f) { return f.Name.Equals(CMTerminalView.Font_Name); }))
				CMTerminalView.Font_Name = FontFamily.GenericMonospace.Name;
			CMTerminalView.Font_Size = GetSetting(reg, "FontSize", CMTerminalView.Font_Size);

			CMSystem.SYSTEM_XMANGER_PATH = GetSetting(reg, "XManagerPath", "");
			CMSystem.SYSTEM_REMOTE_ACCESS_PATH = GetSetting(reg, "RemoteAccessPath", "");
			// Booleans are stored as bool.ToString() text, so only the exact string "True" turns
			// them on.
			CMSystem.SYSTEM_USE_EXTERNAL_TERMINAL = GetSetting(reg, "UseExternalTerminal", "False").Equals("True");
			CMSystem.SYSTEM_EXTERNAL_TERMINAL_PATH = GetSetting(reg, "ExternalTerminalPath", "");
			CMSystem.SYSTEM_EXTERNAL_TERMINAL_OPTION = GetSetting(reg, "ExternalTerminalOption", "");
			CMSystem.SYSTEM_DEFAULT_TELNET = GetSetting(reg, "DefaultTelnet", "NO");
			CMSystem.SYSTEM_USE_XSTART = GetSetting(reg, "UseXStart", "NO");
			CMSystem.SYSTEM_SYSLOG_AUTO_START = GetSetting(reg, "SyslogAutoStart", "NO");
			CMSystem.SYSTEM_USE_PATTERN_DLG = GetSetting(reg, "UsePatternDlg", "YES");
			CMSystem.SYSTEM_CLUSTER_PRIMARY = GetSetting(reg, "ClusterPrimary", "NO");
			CMSystem.SYSTEM_PROBE_ADDRESS = GetSetting(reg, "ProbeAddress", "255.255.255.255");
			CMSystem.SYSTEM_CHECK_DEVICE = GetSetting(reg, "CheckDevice", "False").Equals("True");
			// The online check refuses intervals under 3 minutes (CMPOnlineCheck).
			CMSystem.SYSTEM_CHECK_INTERVAL = Math.Max(int.Parse(GetSetting(reg, "CheckInterval", "180000")), 180000);

			// Cleared first so that the list holds only what is stored. The value is split on '|',
			// and an empty value leaves the list empty.
			CMSystem.PatternList.Clear();
			string patterns = GetSetting(reg, "PatternList", "");
			if (!patterns.Equals(""))
				CMSystem.PatternList.AddRange(CMSystem.GetArrayList(CMSystem.Split(patterns, "|")));

			// A missing or empty value falls back to "0", but a value that is not a number makes
			// int.Parse throw while the form is being built.
			CMSystem.SYSTEM_WINDOW_POS_X = int.Parse(GetSetting(reg, "PosX", "0"));
			CMSystem.SYSTEM_WINDOW_POS_Y = int.Parse(GetSetting(reg, "PosY", "0"));
			CMSystem.SYSTEM_WINDOW_SIZE_WIDTH = int.Parse(GetSetting(reg, "Width", "0"));
			CMSystem.SYSTEM_WNIDOW_SIZE_HEIGHT = int.Parse(GetSetting(reg, "Height", "0"));
			CMSystem.SYSTEM_WINDOW_MAXIMIZE = int.Parse(GetSetting(reg, "Maximize", "0"));
			CMSystem.SYSTEM_HSPLITER_POS = GetPoint(reg, "HSpliter");
			CMSystem.SYSTEM_VHSPLITER_POS = GetPoint(reg, "VHSpliter");
			CMSystem.SYSTEM_VHHSPLITER_POS = GetPoint(reg, "VHHSpliter");

			// Subscribed before anything asks CMConnection for the database.
			CMConnection.DeadDB += new CantDBEventHandler(Connection_DeadDB);
		}

		private static string GetSetting(CMRegistry reg, string name, string defaultValue)
		{
			object data = reg[SUB + name];
			if (data == null || data.ToString().Equals(""))
				return defaultValue;
			return data.ToString();
		}

		/// <summary>
		/// Parses an "x,y" pair. An absent setting gives (0,0), which the constructor treats as no
		/// saved position.
		/// </summary>
		private static Point GetPoint(CMRegistry reg, string name)
		{
			string[] xy = CMSystem.Split(GetSetting(reg, name, "0,0"), ",");
			return new Point(int.Parse(xy[0]), int.Parse(xy[1]));
		}

		/// <summary>
		/// Writes the settings and the window geometry back under VTSManager.
		/// </summary>
		private void SaveSettings()
		{
			// Bounds are recorded only in the normal state, so a maximized or minimized window
			// keeps its last normal bounds for the next start.
			if (this.WindowState == FormWindowState.Normal)
			{
				CMSystem.SYSTEM_WINDOW_POS_X = this.Left;
				CMSystem.SYSTEM_WINDOW_POS_Y = this.Top;
				CMSystem.SYSTEM_WINDOW_SIZE_WIDTH = this.Width;
				CMSystem.SYSTEM_WNIDOW_SIZE_HEIGHT = this.Height;
			}
			CMSystem.SYSTEM_WINDOW_MAXIMIZE = (this.WindowState == FormWindowState.Maximized) ? 1 : 0;
			// Splitter locations are stored, not panel sizes; the constructor turns them back into
			// the LeftPanel width, the PortView height and the MemoView height.
			CMSystem.SYSTEM_VHSPLITER_POS = MainSplitter.Location;
			CMSystem.SYSTEM_HSPLITER_POS = PortSplitter.Location;
			CMSystem.SYSTEM_VHHSPLITER_POS = MemoSplitter.Location;

			CMRegistry reg = new CMRegistry(CMMessage.Message.REGISTRY_KEY);
			// Same form as CMPSetTerminal writes it.
			reg[SUB + "TermColor"] = CMTerminalView.NormalFGC.Color.ToArgb() + ","
									+ CMTerminalView.NormalBGC.Color.ToArgb() + ","
									+ CMTerminalView.CommandFGC.Color.ToArgb() + ","
									+ CMTerminalView.CommandBGC.Color.ToArgb();
			reg[SUB + "FontName"] = CMTerminalView.Font_Name;
			reg[SUB + "FontSize"] = CMTerminalView.Font_Size;
			reg[SUB + "XManagerPath"] = CMSystem.SYSTEM_XMANGER_PATH;
			reg[SUB + "RemoteAccessPath"] = CMSystem.SYSTEM_REMOTE_ACCESS_PATH;
			reg[SUB + "UseExternalTerminal"] = CMSystem.SYSTEM_USE_EXTERNAL_TERMINAL.ToString();
			reg[SUB + "ExternalTerminalPath"] = CMSystem.SYSTEM_EXTERNAL_TERMINAL_PATH;
			reg[SUB + "ExternalTerminalOption"] = CMSystem.SYSTEM_EXTERNAL_TERMINAL_OPTION;
			reg[SUB + "DefaultTelnet"] = CMSystem.SYSTEM_DEFAULT_TELNET;
			reg[SUB + "UseXStart"] = CMSystem.SYSTEM_USE_XSTART;
			reg[SUB + "SyslogAutoStart"] = CMSystem.SYSTEM_SYSLOG_AUTO_START;
			reg[SUB + "UsePatternDlg"] = CMSystem.SYSTEM_USE_PATTERN_DLG;
			reg[SUB + "ClusterPrimary"] = CMSystem.SYSTEM_CLUSTER_PRIMARY;
			reg[SUB + "ProbeAddress"] = CMSystem.SYSTEM_PROBE_ADDRESS;
			reg[SUB + "CheckDevice"] = CMSystem.SYSTEM_CHECK_DEVICE.ToString();
			reg[SUB + "CheckInterval"] = CMSystem.SYSTEM_CHECK_INTERVAL.ToString();
			// InitSystem reads this value back by splitting it on '|'.
			reg[SUB + "PatternList"] = CMSystem.ArrayListToString(CMSystem.PatternList);
			reg[SUB + "PosX"] = CMSystem.SYSTEM_WINDOW_POS_X.ToString();
			reg[SUB + "PosY"] = CMSystem.SYSTEM_WINDOW_POS_Y.ToString();
			reg[SUB + "Width"] = CMSystem.SYSTEM_WINDOW_SIZE_WIDTH.ToString();
			reg[SUB + "Height"] = CMSystem.SYSTEM_WNIDOW_SIZE_HEIGHT.ToString();
			reg[SUB + "Maximize"] = CMSystem.SYSTEM_WINDOW_MAXIMIZE.ToString();
			reg[SUB + "HSpliter"] = CMSystem.SYSTEM_HSPLITER_POS.X + "," + CMSystem.SYSTEM_HSPLITER_POS.Y;
			reg[SUB + "VHSpliter"] = CMSystem.SYSTEM_VHSPLITER_POS.X + "," + CMSystem.SYSTEM_VHSPLITER_POS.Y;
			reg[SUB + "VHHSpliter"] = CMSystem.SYSTEM_VHHSPLITER_POS.X + "," + CMSystem.SYSTEM_VHHSPLITER_POS.Y;
		}

		#endregion

		#region " Login "

		/// <summary>
		/// The login state lives in the device view; this form keeps none of its own.
		/// </summary>
		public bool IsLogin()
		{
			return DeviceView.IsLogin;
		}

		/// <summary>
		/// Checks the password against the manager password and opens the session; the login prompt
		/// calls this with what was typed.
		/// </summary>
		internal bool Login(string password)
		{
			// A wrong password changes nothing and returns false; the caller shows the error.
			if (!password.Equals(CMSystem.GetInstance().GetSystemPassword()))
				return false;

			// The prompt closes only on success; its FormClosed handler then sets LoginDlg back to
			// null.
			if (LoginDlg != null)
				LoginDlg.Close();
			DeviceView.InitDeviceTreeView();
			// The status text is set to Start right after StartThread; a later socket-close event
			// sets it back to Stop.
			if (CMSystem.SYSTEM_SYSLOG_AUTO_START.Equals("YES"))
			{
				CMSyslogManager.GetInstance().StartThread();
				StatusMain.Text = "Syslog : Start";
			}
			CMLogManager.GetInstance().SetLog("Login");
			SetMenuState();
			return true;
		}

		/// <summary>
		/// Ends the session (when there is one) and saves the settings and geometry.
		/// </summary>
		internal void Logout()
		{
			Logout(true);
		}

		/// <summary>
		/// saveTree is false only when the program is closing through Application.Exit. Settings
		/// and menu state are saved and reset even when there is no session.
		/// </summary>
		private void Logout(bool saveTree)
		{
			if (IsLogin())
			{
				// This save runs before DestoryTreeView empties the tree a few steps below.
				if (saveTree)
					DeviceView.SaveDeviceInfo();
				TerminalView.ConsoleClear();
				CMSyslogManager.GetInstance().StopThread();
				DeviceView.DestoryTreeView();
				PortView.SetClear();
				MemoView.SetMemo("", false);
				CMLogManager.GetInstance().SetLog("Logout");
			}
			SaveSettings();
			SetMenuState();
		}

		private void SetMenuState()
		{
			MnuLogin.Enabled = !IsLogin();
			MnuLogout.Enabled = IsLogin();
			MnuPreference.Enabled = IsLogin();
			MnuChangePassword.Enabled = IsLogin();
		}

		/// <summary>
		/// Only one prompt exists at a time; a second request just brings the open one to the
		/// front.
		/// </summary>
		private void ShowLogin()
		{
			if (LoginDlg == null)
			{
				LoginDlg = MakePasswordDlg("Login", new System.EventHandler(this.BtnLogin_Click));
				LoginDlg.FormClosed += new FormClosedEventHandler(this.LoginDlg_FormClosed);
				LoginDlg.Show(this);
			}
			LoginDlg.Activate();
		}

		private void LoginDlg_FormClosed(object sender, FormClosedEventArgs e)
		{
			LoginDlg = null;
		}

		/// <summary>
		/// Finds the password box through the button's parent, which works because MakePasswordDlg
		/// adds the box first.
		/// </summary>
		private void BtnLogin_Click(object sender, EventArgs e)
		{
			Control txt = ((Control)sender).Parent.Controls[0];
			if (!Login(txt.Text))
			{
				MessageBox.Show("비밀번호가 올바르지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				txt.Text = "";
			}
		}

		/// <summary>
		/// A small password prompt: Controls[0] is the password box, Controls[1] the OK button.
		/// </summary>
		private Form MakePasswordDlg(string title, System.EventHandler ok)
		{
			Form dlg = new Form();
			TextBox txt = new TextBox();
			Button btn = new Button();
			txt.PasswordChar = '*';
			txt.SetBounds(12, 12, 180, 21);
			btn.SetBounds(200, 11, 75, 23);
			btn.Text = "&OK";
			btn.Click += ok;
			dlg.Controls.Add(txt);
			dlg.Controls.Add(btn);
			// AcceptButton lets Enter in the password box act as a click on OK.
			dlg.AcceptButton = btn;
			dlg.ClientSize = new Size(287, 46);
			dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
			dlg.MaximizeBox = false;
			dlg.MinimizeBox = false;
			dlg.ShowInTaskbar = false;
			dlg.StartPosition = FormStartPosition.CenterScreen;
			dlg.Text = title;
			return dlg;
		}

		#endregion

		#region " Form Events "

		private void ConsoleManager_Shown(object sender, EventArgs e)
		{
			ShowLogin();
		}

		private void ConsoleManager_FormClosing(object sender, FormClosingEventArgs e)
		{
			// An import ends the program with Application.Exit: the data file is then the imported
			// one, and the tree read from the old file is not written into it.
			Logout(e.CloseReason != CloseReason.ApplicationExitCall);
			CMLogManager.GetInstance().SetLog("VTS Manager Exit");
		}

		/// <summary>
		/// Raised by CMConnection, possibly off the UI thread. BeginInvoke posts the call, so the
		/// thread that raised it does not wait for the message box.
		/// </summary>
		private void Connection_DeadDB()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new CantDBEventHandler(Connection_DeadDB));
				return;
			}
			MessageBox.Show("데이타 베이스에 연결할 수 없습니다.\n" + CMSystem.SYSTEM_PATH + "data\\CM_DATA.vme", "VTS Manager",
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion

		#region " View Events "

		private void DeviceView_SelectDeviceChange(object sender, SelectDeviceChangeEventArgs e)
		{
			// Also raised by the online check thread.
			if (this.InvokeRequired)
			{
				// Invoke, not BeginInvoke, so the raising thread blocks until the port list and
				// the memo are updated.
				this.Invoke(new CMDeviceView.SelectDeviceChangeEventHandler(DeviceView_SelectDeviceChange), new object[] { sender, e });
				return;
			}
			// A null node means no device is selected, so both dependent views are emptied.
			if (e.Node == null)
			{
				PortView.SetClear();
				MemoView.SetMemo("", false);
				return;
			}
			// The node's Tag is expected to be a DEVICE_INFO; any other tag makes the cast throw.
			PortView.SetDevice((DEVICE_INFO)e.Node.Tag);
			MemoView.SetMemo(e.Memo, false);
		}

		private void View_ConsoleConnect(object sender, ConsoleConnectEventArgs e)
		{
			TerminalView.ConsoleConnect(e, TerminalRegion());
		}

		private void PortView_PortChange(object sender, PortChangeEventArgs e)
		{
			MemoView.SetMemo(e.Memo, false);
		}

		private void PortView_PortSetting(object sender, PortSettingEventArgs e)
		{
			CMConfigureDlg dlg = new CMConfigureDlg(DeviceView);
			// InitMenu chooses the page and the port before the dialog is shown modally.
			dlg.InitMenu(2, e.PORT);
			dlg.ShowDialog(this);
		}

		private void DeviceView_TermColorChange(object sender, EventArgs e)
		{
			TerminalView.ConsoleSetConf();
		}

		private void DeviceView_SaveRegistry(object sender)
		{
			SaveSettings();
			// Preference's Syslog page starts or stops the listener before it saves.
			StatusMain.Text = CMSyslogManager.GetInstance().isAlive() ? "Syslog : Start" : "Syslog : Stop";
		}

		private void Syslog_PatternDect(object sender, SyslogPatternDectEventArgs e)
		{
			// Raised on the syslog listener thread.
			if (this.InvokeRequired)
			{
				// BeginInvoke keeps the listener thread from blocking while a dialog is open.
				this.BeginInvoke(new SyslogPatternDectEventHandler(Syslog_PatternDect), new object[] { sender, e });
				return;
			}
			// The flag is read when a pattern arrives, so a change applied on the Syslog page
			// affects the next detection.
			if (CMSystem.SYSTEM_USE_PATTERN_DLG.Equals("YES"))
			{
				// A modeless dialog is opened for each detection, so several can be open at once.
				CMPatternDectDlg dlg = new CMPatternDectDlg();
				dlg.SetData(new string[] { e.DeviceName, e.PortName, e.PatternString, e.DectDate, e.SysDirectory, e.SysFile });
				dlg.Show();
			}
		}

		private void Syslog_SocketClose(object sender, SyslogSocketCloseEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new SyslogSocketCloseEventHandler(Syslog_SocketClose), new object[] { sender, e });
				return;
			}
			StatusMain.Text = "Syslog : Stop";
		}

		#endregion

		#region " Menu "

		/// <summary>
		/// The screen area of the terminal view, where the consoles are placed.
		/// </summary>
		private Rectangle TerminalRegion()
		{
			return TerminalView.RectangleToScreen(TerminalView.ClientRectangle);
		}

		private void MnuDevice_Click(object sender, EventArgs e)
		{
			DeviceView.ExecMenuItem((MenuItem)sender);
		}

		private void MnuPort_Click(object sender, EventArgs e)
		{
			PortView.ExecMenuItem((MenuItem)sender);
		}

		private void MnuWindow_Click(object sender, EventArgs e)
		{
			TerminalView.ExecMenuItem((MenuItem)sender, TerminalRegion());
		}

		/// <summary>
		/// The items take the state the device view gave the same items of its context menu.
		/// </summary>
		private void MnuDevice_Popup(object sender, EventArgs e)
		{
			// Before login there is no context menu to copy from, so every item takes the fallback
			// value false and is disabled.
			SetMenuEnabled(MnuDevice, IsLogin() ? DeviceView.Controls["DeviceTree"].ContextMenu : null, false);
		}

		/// <summary>
		/// The same from the port list's context menu; items it lacks follow whether a port is
		/// selected (its first item, Connect).
		/// </summary>
		private void MnuPort_Popup(object sender, EventArgs e)
		{
			// PortCtxMenu is read only after login; before that, every item is disabled.
			SetMenuEnabled(MnuPort, IsLogin() ? PortView.PortCtxMenu : null, IsLogin() && PortView.PortCtxMenu.MenuItems[0].Enabled);
		}

		/// <summary>
		/// Recurses into submenus. Each leaf is looked up in the context menu by its caption,
		/// uppercased with '&amp;' removed, so "&amp;Probe..." matches "Probe..." or "PROBE...".
		/// Separators are left unchanged.
		/// </summary>
		private void SetMenuEnabled(Menu main, Menu ctx, bool fallback)
		{
			foreach (MenuItem item in main.MenuItems)
			{
				if (item.MenuItems.Count > 0)
				{
					SetMenuEnabled(item, ctx, fallback);
				}
				else if (!item.Text.Equals("-"))
				{
					MenuItem src = (ctx == null) ? null : FindMenuItem(ctx, item.Text.ToUpper().Replace("&", ""));
					item.Enabled = (src == null) ? fallback : src.Enabled;
				}
			}
		}

		/// <summary>
		/// Searches depth first through all levels and returns the first caption that matches, so a
		/// caption used twice in the context menu resolves to the earlier item.
		/// </summary>
		private MenuItem FindMenuItem(Menu menu, string text)
		{
			foreach (MenuItem item in menu.MenuItems)
			{
				if (item.Text.ToUpper().Replace("&", "").Equals(text))
					return item;
				MenuItem sub = FindMenuItem(item, text);
				if (sub != null)
					return sub;
			}
			return null;
		}

		private void MnuLogin_Click(object sender, EventArgs e)
		{
			ShowLogin();
		}

		private void MnuLogout_Click(object sender, EventArgs e)
		{
			Logout();
		}

		private void MnuExit_Click(object sender, EventArgs e)
		{
			// Close goes through FormClosing, which logs out and saves the settings.
			this.Close();
		}

		private void MnuPreference_Click(object sender, EventArgs e)
		{
			CMConfigureDlg dlg = new CMConfigureDlg(DeviceView);
			dlg.ShowDialog(this);
		}

		private void MnuImportExport_Click(object sender, EventArgs e)
		{
			// Not modal: an import ends the program with Application.Exit. Under Mono that call, made in a
			// modal dialog, ends only the dialog's loop; the program's loop, its window gone, runs on.
			CMImportExportDlg dlg = new CMImportExportDlg();
			dlg.Show(this);
		}

		private void MnuSyslogView_Click(object sender, EventArgs e)
		{
			CMSyslogViewDlg dlg = new CMSyslogViewDlg();
			dlg.ShowDialog(this);
		}

		private void MnuViewLog_Click(object sender, EventArgs e)
		{
			CMManagerLogDlg dlg = new CMManagerLogDlg();
			dlg.ShowDialog(this);
		}

		private void MnuChangePassword_Click(object sender, EventArgs e)
		{
			// The same prompt shape as the login prompt, shown modally; its OK handler stores
			// whatever was typed as the new password.
			Form dlg = MakePasswordDlg("Change Password", new System.EventHandler(this.BtnChangePassword_Click));
			dlg.ShowDialog(this);
		}

		private void BtnChangePassword_Click(object sender, EventArgs e)
		{
			// The OK button's parent is the prompt itself, and its Controls[0] is the password
			// box.
			Form dlg = (Form)((Control)sender).Parent;
			CMSystem.GetInstance().SetSystemPassword(dlg.Controls[0].Text);
			CMLogManager.GetInstance().SetLog("Change Manager Password");
			MessageBox.Show("비밀번호가 변경되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
			dlg.Close();
		}

		private void MnuAbout_Click(object sender, EventArgs e)
		{
			CMAboutDlg dlg = new CMAboutDlg();
			dlg.ShowDialog(this);
		}

		#endregion
	}
}
