/*
 * Shows the ports of one device in a details list and turns user actions on them into events,
 * external processes and database changes. SetDevice fills the list from CMConnection and stores
 * each PORT_INFO in its item's Tag. Mouse and selection handlers keep mSelectedItem current and
 * raise PortChange through ExecPortChange or ExecPortChanges, which also set which context-menu
 * entries are enabled or visible through PortView_SelectPort. Connect actions either raise
 * ConsoleConnect for a listener to open a console, or start a remote desktop, X-window or plink
 * process using paths from CMSystem. In-place edits come back through SubItemEndEditing, are
 * written into the port, saved with ChangePortInfo and redrawn with a new icon.
 */
#region Using directives
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Collections;
using System.Data.OleDb;
using System.ComponentModel;
using System.Windows.Forms;

using CMControl.Library;
#endregion

namespace CMControl
{
	/// <summary>
	/// Port 정보를 리스트업 하여 처리하는 기능
	/// </summary>
	public class CMPortView : UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader Col_No0;
		private System.Windows.Forms.ColumnHeader Col_No1;
		private System.Windows.Forms.ColumnHeader Col_No2;
		private System.Windows.Forms.ColumnHeader Col_No3;
		private System.Windows.Forms.ColumnHeader Col_No4;
		private System.Windows.Forms.ColumnHeader Col_No5;
		public System.Windows.Forms.ContextMenu PortCtxMenu;
		private System.Windows.Forms.MenuItem Mnu_PortConnect;
		private System.Windows.Forms.MenuItem Mnu_PortConnectVTS;
		private System.Windows.Forms.MenuItem Mnu_PortConnectRemote;
		private System.Windows.Forms.MenuItem Mnu_PortConnectXwindow;
		private System.Windows.Forms.MenuItem Mnu_PortConnectDirect;
		private System.Windows.Forms.MenuItem Mnu_Serparator20;
		private System.Windows.Forms.MenuItem Mnu_PortRename;
		private System.Windows.Forms.MenuItem Mnu_PortRemove;
		private System.Windows.Forms.MenuItem Mnu_Serparator21;
		private System.Windows.Forms.MenuItem Mnu_PortMemo;
		private System.Windows.Forms.ImageList PortImageList;
		private System.Windows.Forms.TextBox TxtCtrl;
		private CMControl.Library.CMListViewEx PortList;
		/// <summary>
		/// Editor control for each editable column, indexed by column number. It is built in
		/// CMPortView_Load, so the StartEditing calls that index it need the Load event to have
		/// run.
		/// </summary>
		private System.Windows.Forms.Control[] Editors;
		/// <summary>
		/// The single row that menu actions work on. Mouse-down and selection changes set it, and
		/// only SetDevice clears it. An empty selection or a multi-row selection leaves the
		/// previous row in place.
		/// </summary>
		private System.Windows.Forms.ListViewItem mSelectedItem;
		private System.Windows.Forms.ComboBox CmbProtocol;
		private System.Windows.Forms.ColumnHeader Col_No6;
		private System.Windows.Forms.MenuItem Mnu_PortCommandReset;
		private System.Windows.Forms.MenuItem menuItem3;
		/// <summary>
		/// The device whose ports are listed. It supplies DeviceNo to GetSelectedDevice and is
		/// reloaded after a remove. It also provides the login, password, IP and DeviceEx5 values
		/// used by port reset.
		/// </summary>
		private DEVICE_INFO SelectedDevice;

		public CMPortView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		/// <summary>
		/// 현재 선택된 DEVICE의 정보를 반환 한다.
		/// </summary>
		/// <returns>현재 선택된 DEVICE의 정보</returns>
		public string GetSelectedDevice()
		{
			// Reads from the device last passed to SetDevice.
			return SelectedDevice.DeviceNo;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The designer-owned components, such as the image list, are released only on an
			// explicit dispose; base.Dispose runs on both paths.
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPortView));
			this.PortCtxMenu = new System.Windows.Forms.ContextMenu();
			this.Mnu_PortConnect = new System.Windows.Forms.MenuItem();
			this.Mnu_PortConnectVTS = new System.Windows.Forms.MenuItem();
			this.Mnu_PortConnectRemote = new System.Windows.Forms.MenuItem();
			this.Mnu_PortConnectXwindow = new System.Windows.Forms.MenuItem();
			this.Mnu_PortConnectDirect = new System.Windows.Forms.MenuItem();
			this.Mnu_Serparator20 = new System.Windows.Forms.MenuItem();
			this.Mnu_PortCommandReset = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.Mnu_PortRename = new System.Windows.Forms.MenuItem();
			this.Mnu_PortRemove = new System.Windows.Forms.MenuItem();
			this.Mnu_Serparator21 = new System.Windows.Forms.MenuItem();
			this.Mnu_PortMemo = new System.Windows.Forms.MenuItem();
			this.PortImageList = new System.Windows.Forms.ImageList(this.components);
			this.TxtCtrl = new System.Windows.Forms.TextBox();
			this.CmbProtocol = new System.Windows.Forms.ComboBox();
			this.PortList = new CMControl.Library.CMListViewEx();
			this.Col_No0 = new System.Windows.Forms.ColumnHeader();
			this.Col_No1 = new System.Windows.Forms.ColumnHeader();
			this.Col_No2 = new System.Windows.Forms.ColumnHeader();
			this.Col_No3 = new System.Windows.Forms.ColumnHeader();
			this.Col_No4 = new System.Windows.Forms.ColumnHeader();
			this.Col_No5 = new System.Windows.Forms.ColumnHeader();
			this.Col_No6 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// PortCtxMenu
			// 
			this.PortCtxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.Mnu_PortConnect,
																						this.Mnu_Serparator20,
																						this.Mnu_PortCommandReset,
																						this.menuItem3,
																						this.Mnu_PortRename,
																						this.Mnu_PortRemove,
																						this.Mnu_Serparator21,
																						this.Mnu_PortMemo});
			// 
			// Mnu_PortConnect
			// 
			this.Mnu_PortConnect.Index = 0;
			this.Mnu_PortConnect.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.Mnu_PortConnectVTS,
																							this.Mnu_PortConnectRemote,
																							this.Mnu_PortConnectXwindow,
																							this.Mnu_PortConnectDirect});
			this.Mnu_PortConnect.Text = "Connect ...";
			// 
			// Mnu_PortConnectVTS
			// 
			this.Mnu_PortConnectVTS.Index = 0;
			this.Mnu_PortConnectVTS.Text = "VTS Port";
			this.Mnu_PortConnectVTS.Click += new System.EventHandler(this.Mnu_PortConnectVTS_Click);
			// 
			// Mnu_PortConnectRemote
			// 
			this.Mnu_PortConnectRemote.Index = 1;
			this.Mnu_PortConnectRemote.Text = "Remote DeskTop";
			this.Mnu_PortConnectRemote.Click += new System.EventHandler(this.Mnu_PortConnectRemote_Click);
			// 
			// Mnu_PortConnectXwindow
			// 
			this.Mnu_PortConnectXwindow.Index = 2;
			this.Mnu_PortConnectXwindow.Text = "X-Window Manager";
			this.Mnu_PortConnectXwindow.Click += new System.EventHandler(this.Mnu_PortConnectXwindow_Click);
			// 
			// Mnu_PortConnectDirect
			// 
			this.Mnu_PortConnectDirect.Index = 3;
			this.Mnu_PortConnectDirect.Text = "Direct Connect To Server";
			this.Mnu_PortConnectDirect.Click += new System.EventHandler(this.Mnu_PortConnectDirect_Click);
			// 
			// Mnu_Serparator20
			// 
			this.Mnu_Serparator20.Index = 1;
			this.Mnu_Serparator20.Text = "-";
			// 
			// Mnu_PortCommandReset
			// 
			this.Mnu_PortCommandReset.Index = 2;
			this.Mnu_PortCommandReset.Text = "Port Reset";
			this.Mnu_PortCommandReset.Click += new System.EventHandler(this.Mnu_PortCommandReset_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "-";
			// 
			// Mnu_PortRename
			// 
			this.Mnu_PortRename.Index = 4;
			this.Mnu_PortRename.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.Mnu_PortRename.Text = "Rename";
			this.Mnu_PortRename.Click += new System.EventHandler(this.Mnu_PortRename_Click);
			// 
			// Mnu_PortRemove
			// 
			this.Mnu_PortRemove.Index = 5;
			this.Mnu_PortRemove.Text = "Remove";
			this.Mnu_PortRemove.Click += new System.EventHandler(this.Mnu_PortRemove_Click);
			// 
			// Mnu_Serparator21
			// 
			this.Mnu_Serparator21.Index = 6;
			this.Mnu_Serparator21.Text = "-";
			// 
			// Mnu_PortMemo
			// 
			this.Mnu_PortMemo.Index = 7;
			this.Mnu_PortMemo.Text = "Memo...";
			this.Mnu_PortMemo.Click += new System.EventHandler(this.Mnu_PortMemo_Click);
			// 
			// PortImageList
			// 
			this.PortImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("PortImageList.ImageStream")));
			this.PortImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.PortImageList.Images.SetKeyName(0, "ico_s_off.bmp");
			this.PortImageList.Images.SetKeyName(1, "ico_s_on.ico");
			this.PortImageList.Images.SetKeyName(2, "ico_s_virtual.ico");
			this.PortImageList.Images.SetKeyName(3, "ico_s_dual.ico");
			this.PortImageList.Images.SetKeyName(4, "ico_s_xvirtual.ico");
			this.PortImageList.Images.SetKeyName(5, "ico_s_nt.ico");
			// 
			// TxtCtrl
			// 
			this.TxtCtrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.TxtCtrl.Location = new System.Drawing.Point(32, 48);
			this.TxtCtrl.Multiline = true;
			this.TxtCtrl.Name = "TxtCtrl";
			this.TxtCtrl.Size = new System.Drawing.Size(120, 21);
			this.TxtCtrl.TabIndex = 1;
			this.TxtCtrl.Visible = false;
			// 
			// CmbProtocol
			// 
			this.CmbProtocol.Items.AddRange(new object[] {
															 "Telnet",
															 "SSH",
															 "Raw"});
			this.CmbProtocol.Location = new System.Drawing.Point(32, 80);
			this.CmbProtocol.Name = "CmbProtocol";
			this.CmbProtocol.Size = new System.Drawing.Size(121, 20);
			this.CmbProtocol.TabIndex = 2;
			this.CmbProtocol.Visible = false;
			// 
			// PortList
			// 
			this.PortList.AllowColumnReorder = true;
			this.PortList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.Col_No0,
																					   this.Col_No1,
																					   this.Col_No2,
																					   this.Col_No3,
																					   this.Col_No4,
																					   this.Col_No5,
																					   this.Col_No6});
			this.PortList.ContextMenu = this.PortCtxMenu;
			this.PortList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PortList.DoubleClickActivation = false;
			this.PortList.FullRowSelect = true;
			this.PortList.Location = new System.Drawing.Point(0, 0);
			this.PortList.Name = "PortList";
			this.PortList.Size = new System.Drawing.Size(424, 291);
			this.PortList.SmallImageList = this.PortImageList;
			this.PortList.TabIndex = 0;
			this.PortList.UseCompatibleStateImageBehavior = false;
			this.PortList.View = System.Windows.Forms.View.Details;
			this.PortList.DoubleClick += new System.EventHandler(this.PortList_DoubleClick);
			this.PortList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.PortList_ItemSelectionChanged);
			this.PortList.SubItemEndEditing += new CMControl.Library.SubItemEndEditingEventHandler(this.PortList_SubItemEndEditing);
			this.PortList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PortList_MouseDown);
			// 
			// Col_No0
			// 
			this.Col_No0.Text = "No";
			this.Col_No0.Width = 45;
			// 
			// Col_No1
			// 
			this.Col_No1.Text = "Port Title";
			this.Col_No1.Width = 102;
			// 
			// Col_No2
			// 
			this.Col_No2.Text = "Device IP";
			this.Col_No2.Width = 83;
			// 
			// Col_No3
			// 
			this.Col_No3.Text = "Port";
			this.Col_No3.Width = 45;
			// 
			// Col_No4
			// 
			this.Col_No4.Text = "Server IP";
			this.Col_No4.Width = 90;
			// 
			// Col_No5
			// 
			this.Col_No5.Text = "Server Port";
			this.Col_No5.Width = 56;
			// 
			// Col_No6
			// 
			this.Col_No6.Text = "Protocol";
			// 
			// CMPortView
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.CmbProtocol);
			this.Controls.Add(this.TxtCtrl);
			this.Controls.Add(this.PortList);
			this.Font = new System.Drawing.Font("굴림", 9F);
			this.Name = "CMPortView";
			this.Size = new System.Drawing.Size(424, 291);
			this.Load += new System.EventHandler(this.CMPortView_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Port List를 초기화 한다.
		/// </summary>
		public void SetClear()
		{
			// Removes the rows only; unlike SetDevice, it keeps mSelectedItem and SelectedDevice.
			PortList.Items.Clear();
		}

		/// <summary>
		/// Picks the icon from the device type and the destination fields that are set. An NTXP
		/// device gives 5, and neither DestIP nor DestPort set gives 1. Both set gives 4, only
		/// DestPort gives 2, and only DestIP stays at 3. For example, an empty DestIP with DestPort
		/// "23" gives 2. ImageIndex and StateImageIndex are always kept equal.
		/// </summary>
		private void SelectedImageIndex(ListViewItem item, PORT_INFO Port)
		{
			if (Port.DeviceType.Equals("NTXP"))
			{
				item.ImageIndex = 5; // ico_s_nt.ico
				item.StateImageIndex = 5; // ico_s_nt.ico
			}
			else
			{
				// Starts from the dual icon when either destination field is set, then narrows to
				// a more specific icon in the two cases below.
				if (!Port.DestIP.Equals("") || !Port.DestPort.Equals(""))
				{
					item.ImageIndex = 3; // ico_s_dual.ico
					item.StateImageIndex = 3; // ico_s_dual.ico
					if (!Port.DestIP.Equals("") && !Port.DestPort.Equals(""))
					{
						item.ImageIndex = 4; // ico_s_xvirtual.ico
						item.StateImageIndex = 4; // ico_s_xvirtual.ico
					}
					else if (Port.DestIP.Equals("") && !Port.DestPort.Equals(""))
					{
						item.ImageIndex = 2; // ico_s_virtual.ico
						item.StateImageIndex = 2; // ico_s_virtual.ico
					}

				}
				else
				{
					// Normal Port
					item.ImageIndex = 1; // ico_s_on.ico
					item.StateImageIndex = 1; // ico_s_on.ico
				}
			}
		}
		/// <summary>
		/// Device 환경을 설정 한다.
		/// </summary>
		/// <param name="Device">Device 환경 정보</param>
		public void SetDevice(DEVICE_INFO Device)
		{
			// Clears the rows and the remembered selection before the new device is stored, so no
			// menu action can act on a row from the previous device.
			this.PortList.Items.Clear();
			this.mSelectedItem = null;
			this.SelectedDevice = Device;
			// Only these three device types have ports to load. Any other type leaves the list
			// empty but still reports the change at the end.
			if (Device.DeviceType.Equals("REAL_DEV") || Device.DeviceType.Equals("NTXP_DEV") || Device.DeviceType.Equals("VTAL_DEV"))
			{
				ArrayList List = CMConnection.GetInstance().GetDevicePort(Device.DeviceNo);
				for (int i=0; i<List.Count;i++)
				{
					PORT_INFO Port = (PORT_INFO) List[i];
					// The first column is the 1-based row position, so the third port shows "3";
					// it does not come from the port data.
					ListViewItem Item = new ListViewItem(String.Format("{0}{1}", i+1, ""));
					Item.SubItems.Add(Port.PortName);
					Item.SubItems.Add(Port.LocalIP);
					Item.SubItems.Add(Port.LocalPort);
					Item.SubItems.Add(Port.DestIP);
					Item.SubItems.Add(Port.DestPort);
					// Maps DestProtocol codes to the names offered in CmbProtocol, and any other
					// code shows a blank cell. PortList_SubItemEndEditing maps the names back to
					// the same codes.
					string strProtocol = "";
					if (Port.DestProtocol.Equals("3")) strProtocol = "SSH";
					else if (Port.DestProtocol.Equals("4")) strProtocol = "Raw";
					else if (Port.DestProtocol.Equals("0")) strProtocol = "Telnet";
					Item.SubItems.Add(strProtocol);
					// Every handler gets the port back by casting this Tag, so each row needs one.
					Item.Tag = Port;

					SelectedImageIndex(Item, Port);
					PortList.Items.Add(Item);
				}
			}
			// Runs after the rebuild while mSelectedItem is null, so listeners get the MULTI case
			// with an empty port and the menu state is reset.
			ExecPortChanges();
		}
		/// <summary>
		/// The event accessors combine and remove delegates on this private field by hand.
		/// ExecConsoleConnect is what invokes it.
		/// </summary>
		private ConsoleConnectEventHandler consoleConnectHandler;
		/// <summary>
		/// Console을 출력하는 이벤트 핸들러 이다.
		/// </summary>
		public event ConsoleConnectEventHandler ConsoleConnect
		{
			add
			{ 
				consoleConnectHandler = (ConsoleConnectEventHandler) System.Delegate.Combine(consoleConnectHandler, value); 
			}
			remove 
			{
				consoleConnectHandler = (ConsoleConnectEventHandler) System.Delegate.Remove(consoleConnectHandler, value); 
			}
		}
		/// <summary>
		/// ConsoleConnect 이벤트를 실행한다.
		/// </summary>
		/// <param name="name">Port명</param>
		/// <param name="ip">Server IP</param>
		/// <param name="port">Server Port</param>
		/// <param name="protocol">Protocol 종류</param>
		/// <param name="type">Console 창 종류</param>
		public void ExecConsoleConnect(string name, string ip, int port, int protocol, string type)
		{
			// Does nothing when there is no subscriber. The ip argument becomes HostName and name
			// becomes Title. In this class type is null for a VTS console and "EXTERNAL" for a
			// direct or default-telnet connection.
			if (this.consoleConnectHandler != null)
			{
				ConsoleConnectEventArgs e = new ConsoleConnectEventArgs();
				e.HostName = ip;
				e.Title = name;
				e.Port = port;
				e.Protocol = protocol;
				e.Console = type;
				consoleConnectHandler(this, e);
			}
		}

		private void CMPortView_Load(object sender, EventArgs e)
		{
			// The index matches the column passed to StartEditing: rename uses index 0 for column
			// 1, and protocol editing uses index 6. Only index 6, the combo box, differs from
			// TxtCtrl.
			this.Editors = new Control[] {TxtCtrl,	// Port Name
											 TxtCtrl,	// File System 
											 TxtCtrl,	// Memory
											 TxtCtrl,	// Password
											 TxtCtrl,	// IP
											 TxtCtrl,	// Port
											 CmbProtocol}; // Protocol
		}

		private void Mnu_PortConnectVTS_Click(object sender, EventArgs e)
		{
			// With more than one row selected, each selected non-NTXP port is connected to its own
			// local address. Otherwise only mSelectedItem is used.
			if (this.PortList.SelectedItems.Count > 1)
			{
				for (int i=0;i<this.PortList.SelectedItems.Count;i++)
				{
					PORT_INFO Port =(PORT_INFO) this.PortList.SelectedItems[i].Tag;
					if (!Port.DeviceType.Equals("NTXP"))
					{
						string PortName ="";
						PortName = Port.PortName;
						try
						{
							// Prefixing "0" lets an empty LocalProtocol parse as 0 and "3" as 3. A
							// non-numeric LocalPort or protocol throws and is reported for that
							// port alone, and the loop goes on with the rest.
							this.ExecConsoleConnect(PortName,
								Port.LocalIP,
								Int32.Parse(Port.LocalPort),
								Int32.Parse("0"+Port.LocalProtocol),
								null);
						}
						catch
						{
							MessageBox.Show("연결 정보가 정확하지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
			else
			{
				if (this.mSelectedItem != null)
				{
					PORT_INFO Port = (PORT_INFO) this.mSelectedItem.Tag;
					if (!Port.DeviceType.Equals("NTXP"))
					{
						string PortName ="";
						PortName = Port.PortName;
						try
						{
							this.ExecConsoleConnect(PortName,
								Port.LocalIP,
								Int32.Parse(Port.LocalPort),
								Int32.Parse("0"+Port.LocalProtocol),
								null);
						}
						catch (Exception)
						{
							MessageBox.Show("연결 정보가 정확하지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
		}

		private void Mnu_PortConnectRemote_Click(object sender, EventArgs e)
		{
			// Starts the configured remote-access program with "/v:" plus DestIP, so DestIP
			// "host1" gives the argument "/v:host1". An unset path or DestIP shows the setup
			// message instead.
			PORT_INFO Port = (PORT_INFO) this.mSelectedItem.Tag;
			if(CMSystem.SYSTEM_REMOTE_ACCESS_PATH != null && Port.DestIP != null)
			{
				if(!CMSystem.SYSTEM_REMOTE_ACCESS_PATH.Equals("") && !Port.DestIP.Equals(""))
				{
					ProcessStartInfo RdpInfo = new ProcessStartInfo(CMSystem.SYSTEM_REMOTE_ACCESS_PATH);
					RdpInfo.WindowStyle = ProcessWindowStyle.Normal;
					RdpInfo.Arguments =  "/v:" + Port.DestIP;
					Process.Start(RdpInfo);
				}
				else
				{
					MessageBox.Show(this, "Remote Desktop 프로그램이 설정되어있지 않습니다.\n[Tools -> Preference -> X-Window/Remote Desktop -> Remote Access -> Path]", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				MessageBox.Show(this, "Remote Desktop 프로그램이 설정되어있지 않습니다.\n[Tools -> Preference -> X-Window/Remote Desktop -> Remote Access -> Path]", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void Mnu_PortConnectXwindow_Click(object sender, EventArgs e)
		{
			// When SYSTEM_USE_XSTART is "YES", only the first saved XStart entry for this PortID
			// is used, and only after the user confirms. If no entry is saved, nothing starts and
			// no message appears. Otherwise the X-window program is launched with -query aimed at
			// DestIP.
			PORT_INFO Port = (PORT_INFO) this.mSelectedItem.Tag;
			if(CMSystem.SYSTEM_XMANGER_PATH != null && Port.DestIP != null)
			{
				if(!CMSystem.SYSTEM_XMANGER_PATH.Equals("") && !Port.DestIP.Equals(""))
				{
					if (CMSystem.SYSTEM_USE_XSTART.Equals("YES"))
					{
						ArrayList ExecList = CMConnection.GetInstance().GetXStartList(Port.PortID);
						if (ExecList.Count > 0)
						{
							DialogResult result = MessageBox.Show("저장된 정보가 있습니다.\n저장된 정보로 연결하시겠습니까?","VTS Manager",MessageBoxButtons.OKCancel,MessageBoxIcon.Information);
							XSTART_INFO Start = (XSTART_INFO) ExecList[0];
							if(result == DialogResult.OK)
							{
								ProcessStartInfo RdpInfo = new ProcessStartInfo(CMSystem.SYSTEM_XMANGER_PATH);
								RdpInfo.WindowStyle = ProcessWindowStyle.Normal;
								string Protocol = Start.Protocol.ToLower();
								// The protocol is lower-cased, and each value goes through
								// QuoteArgument so that spaces or quotes in the saved command stay
								// within one argument.
								RdpInfo.Arguments =  " -protocol " + QuoteArgument(Protocol) + " -host " + QuoteArgument(Port.DestIP) + "  -port " + QuoteArgument(Start.PortNum) + "  -command  " + QuoteArgument(Start.Command) + "";
								Process.Start(RdpInfo);
							}
						}
					}
					else
					{
						ProcessStartInfo RdpInfo = new ProcessStartInfo(CMSystem.SYSTEM_XMANGER_PATH);
						RdpInfo.WindowStyle = ProcessWindowStyle.Normal;
						RdpInfo.Arguments =  " :[0] -query " + QuoteArgument(Port.DestIP);
						Process.Start(RdpInfo);
					}
				}
				else
				{
					MessageBox.Show(this, "X-Window 프로그램이 설정되어있지 않습니다.\n[Tools -> Preference -> X-Window/Remote Desktop -> X-Window -> Path]", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				MessageBox.Show(this, "X-Window 프로그램이 설정되어있지 않습니다.\n[Tools -> Preference -> X-Window/Remote Desktop -> X-Window -> Path]", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void Mnu_PortConnectDirect_Click(object sender, EventArgs e)
		{
			// DestPort is checked before DestIP, so a port missing both shows the port message. It
			// connects to the destination address rather than the local one, with type "EXTERNAL".
			if (mSelectedItem == null) return;
			PORT_INFO Port = (PORT_INFO) mSelectedItem.Tag;
			if (Port.DestPort.Equals(""))
			{
				MessageBox.Show("포트 정보가 설정되어있지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if (Port.DestIP.Equals(""))
			{
				MessageBox.Show("IP 정보가 설정되어있지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				try
				{
					this.ExecConsoleConnect(Port.PortName,
						Port.DestIP,
						Int32.Parse(Port.DestPort),
						Int32.Parse("0" + Port.DestProtocol),
						"EXTERNAL");
				}
				catch (Exception)
				{
					MessageBox.Show("연결 작업도중 오류가 발생하였습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void Mnu_PortRename_Click(object sender, EventArgs e)
		{
			if (this.mSelectedItem != null)
			{
				// Starts in-place editing of column 1, Port Title; the result arrives in
				// PortList_SubItemEndEditing.
				PortList.StartEditing(this.Editors[0],this.mSelectedItem, 1);
			}
		}

		private void PortList_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
		{
			// Case numbers are column indexes: 1 is the title, 4 the server IP, 5 the server port
			// and 6 the protocol. A cancelled edit changes nothing and saves nothing.
			PORT_INFO Port = (PORT_INFO) e.Item.Tag;
			if (!e.Cancel)
			{
				switch(e.SubItem)
				{
					case 1: //Port Name
						Port.PortName = e.DisplayText;
						break;
					case 4: //IP
						Port.DestIP = e.DisplayText;
						break;
					case 5: //Port
						try
						{
							// Parse only checks the value. A non-numeric port clears both the
							// stored DestPort and the shown text, and the empty value is still
							// saved below.
							Int32.Parse(e.DisplayText);
							Port.DestPort = e.DisplayText;
						}
						catch (Exception)
						{
							Port.DestPort = "";
							e.DisplayText = "";
							MessageBox.Show("Port 번호가 잘못되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						break;
					case 6: //connection type
						// Text that is not one of the three names stores an empty code, which
						// SetDevice later shows as a blank cell.
						string strProtocol = "";
						if (e.DisplayText.Equals("Telnet")) strProtocol = "0";
						else if (e.DisplayText.Equals("SSH")) strProtocol = "3";
						else if (e.DisplayText.Equals("Raw")) strProtocol = "4";

						Port.DestProtocol = strProtocol;
						break;
				}

				// A title that clashes with another row gets a numeric suffix, and the shown text
				// is replaced to match.
				if (e.SubItem == 1)
				{
					Port.PortName = ReplacePortName(Port);
					e.DisplayText = Port.PortName;
				}

				e.Item.Tag = Port;

				// Each accepted edit is saved right away. The icon is then recomputed because IP
				// and port edits change which icon applies.
				CMConnection.GetInstance().ChangePortInfo(Port);

				SelectedImageIndex(e.Item, Port);
			}
		}

		/// <summary>
		/// Compares the name against every row with a different PortID. On a clash it appends "
		/// (n)" using the first n not already taken. For example, renaming to "A" when "A" and "A
		/// (1)" exist gives "A (2)". The loop then goes on with the new name, so later rows are
		/// checked against it too.
		/// </summary>
		private string ReplacePortName(PORT_INFO Port)
		{
			for (int i=0;i<PortList.Items.Count;i++)
			{
				PORT_INFO port = (PORT_INFO) PortList.Items[i].Tag;
				if (!Port.PortID.Equals(port.PortID) && Port.PortName.Equals(port.PortName))
				{
					int index = 1;
					index = RecursivePortName(Port.PortName, index);
					Port.PortName = Port.PortName + " (" + index + ")";
				}
			}
			return Port.PortName;
		}

		/// <summary>
		/// Returns the smallest index, counting up from the given start, for which BaseName + "
		/// (index)" is not a title in the list. Each hit restarts the scan with index + 1, so the
		/// recursion depth grows with the number of consecutive taken suffixes.
		/// </summary>
		private int RecursivePortName(string BaseName, int index)
		{
			for (int i=0;i<PortList.Items.Count;i++)
			{
				PORT_INFO port = (PORT_INFO) PortList.Items[i].Tag;
				string numberedName = BaseName + " (" + index + ")";
				if (port.PortName.Equals(numberedName))
				{
					index++;
					return RecursivePortName(BaseName, index);
				}
			}
			return index;
		}

		private void Mnu_PortRemove_Click(object sender, EventArgs e)
		{
			if (mSelectedItem != null)
			{
				PORT_INFO Port = (PORT_INFO) mSelectedItem.Tag;
				// After the port is deleted through CMConnection, the whole list is reloaded for
				// the same device; SetDevice clears mSelectedItem and raises the change itself.
				CMConnection.GetInstance().RemovePort(Port.PortID);
				this.SetDevice(this.SelectedDevice);
				this.ExecPortChange(true);
			}
		}

		/// <summary>
		/// These helpers start editing column 4, 5 or 6. Columns 4 and 5 share the text box at
		/// index 0, and column 6 uses the protocol combo at index 6.
		/// </summary>
		private void Mnu_PortSetIP_Click(object sender, EventArgs e)
		{
			if (this.mSelectedItem != null)
			{
				PortList.StartEditing(this.Editors[0],this.mSelectedItem, 4);
			}
		}

		private void Mnu_PortSetPort_Click(object sender, EventArgs e)
		{
			if (this.mSelectedItem != null)
			{
				PortList.StartEditing(this.Editors[0],this.mSelectedItem, 5);
			}
		}

		private void Mnu_PortSetProtocol_Click(object sender, EventArgs e)
		{
			if (this.mSelectedItem != null)
			{
				PortList.StartEditing(this.Editors[6],this.mSelectedItem, 6);
			}
		}

		/// <summary>
		/// Uses the same hand-written accessor pattern as ConsoleConnect; ExecPortSetting raises
		/// it.
		/// </summary>
		private PortSettingEventHandler portSettingHandler;
		/// <summary>
		/// Port 환경을 변경하는 이벤트 핸들러 이다.
		/// </summary>
		public event PortSettingEventHandler PortSetting
		{
			add
			{ 
				portSettingHandler = (PortSettingEventHandler) System.Delegate.Combine(portSettingHandler, value); 
			}
			remove 
			{
				portSettingHandler = (PortSettingEventHandler) System.Delegate.Remove(portSettingHandler, value); 
			}
		}

		private void Mnu_PortSetting_Click(object sender, EventArgs e)
		{
			ExecPortSetting();
		}
		/// <summary>
		/// Port 환경을 변경하는 이벤트를 실행한다.
		/// </summary>
		public void ExecPortSetting()
		{
			// Does nothing without a listener. With no remembered row, listeners receive a new
			// PORT_INFO instead of null.
			if(this.portSettingHandler != null)
			{
				PortSettingEventArgs e = new PortSettingEventArgs();
				if (this.mSelectedItem != null)
				{
					e.PORT = (PORT_INFO) this.mSelectedItem.Tag;
				}
				else
				{
					e.PORT = new PORT_INFO();
				}
				portSettingHandler(this, e);
			}
		}

		private void Mnu_PortMemo_Click(object sender, System.EventArgs e)
		{
			// Shows the port's current memo in a modal dialog that is given this control. SetMemo
			// below is the public method that stores a new memo for mSelectedItem.
			CMControl.Dialog.CMMemoDlg dialog = new CMControl.Dialog.CMMemoDlg(this, "PORT");
			PORT_INFO Port = (PORT_INFO) mSelectedItem.Tag;
			dialog.SetMemo(Port.PortMemo);
			dialog.ShowDialog(this);
		}
		/// <summary>
		/// Memo 정보를 설정한다.
		/// </summary>
		/// <param name="memo">Memo 정보</param>
		public void SetMemo(string memo)
		{
			// Writes the memo into the selected port and saves it. It then raises PortChange
			// without reload, and e.Memo carries the new text.
			PORT_INFO Port = (PORT_INFO) mSelectedItem.Tag;
			Port.PortMemo = memo;
			mSelectedItem.Tag = Port;
			CMConnection.GetInstance().ChangePortInfo(Port);
			ExecPortChange(false);
		}

		/// <summary>
		/// A click on a row makes it mSelectedItem, so the context menu acts on the row under the
		/// pointer. A click on empty space, or with several rows selected, reports the MULTI case.
		/// Exceptions from listeners are swallowed here.
		/// </summary>
		private void PortList_MouseDown(object sender, MouseEventArgs e)
		{
			try 
			{ 
				if (PortList.SelectedItems.Count > 1)
				{
					ExecPortChanges();
				}
				else
				{
					if (PortList.GetItemAt(e.X, e.Y) != null)
					{
						mSelectedItem = PortList.GetItemAt(e.X, e.Y);
						ExecPortChange(false);
					}
					else //Blank Panel
					{
						ExecPortChanges();
					}
				}
			}
			catch (Exception) 
			{}
		}

		private PortChangeEventHandler portChangeHandler;
		/// <summary>
		/// Port 정보가 변경된 경우 호출되는 이벤트 핸들러 이다.
		/// </summary>
		public event PortChangeEventHandler PortChange
		{
			add
			{ 
				portChangeHandler = (PortChangeEventHandler) System.Delegate.Combine(portChangeHandler, value); 
			}
			remove 
			{
				portChangeHandler = (PortChangeEventHandler) System.Delegate.Remove(portChangeHandler, value); 
			}
		}

		/// <summary>
		/// Reports a multi-row or empty selection, and ItemType is "MULTI" in both branches. With a
		/// remembered row, only Memo, ItemType and PORT are set, and PORT is that row's port.
		/// Afterwards the menu state is rebuilt from a new PORT_INFO rather than the remembered
		/// port.
		/// </summary>
		private void ExecPortChanges()
		{
			if (this.portChangeHandler != null)
			{
				PortChangeEventArgs e = new PortChangeEventArgs();
				if (this.mSelectedItem == null)
				{
					e.DeviceType = "";
					e.isReload = false;
					e.Item = null;
					e.ItemType = "MULTI";
					e.Memo = "";
					e.PORT = new PORT_INFO();
				}
				else
				{
					e.Memo = "";
					e.ItemType = "MULTI";
					e.PORT = (PORT_INFO) this.mSelectedItem.Tag;
				}
				portChangeHandler(this, e);

				PortView_SelectPort(new PORT_INFO());
			}
		}
		/// <summary>
		/// Port 정보가 변경된 경우 호출되는 이벤트 핸들러를 실행한다.
		/// </summary>
		/// <param name="reload">Refresh 실행 여부 서정</param>
		public void ExecPortChange(bool reload)
		{
			// Needs both a listener and a remembered row. The event carries the row, its memo,
			// port type and device type, and reload tells listeners whether to refresh.
			if (portChangeHandler != null && mSelectedItem != null)
			{
				PortChangeEventArgs e = new PortChangeEventArgs();
				e.Item = mSelectedItem;
				PORT_INFO Port = (PORT_INFO) mSelectedItem.Tag;
				e.Memo = Port.PortMemo;
				e.ItemType = Port.PortType;
				e.DeviceType = Port.DeviceType;
				e.isReload = reload;
				e.PORT =	(PORT_INFO) mSelectedItem.Tag;
				portChangeHandler(this, e);
				PortView_SelectPort(Port);
			}
		}
		/// <summary>
		/// 선택된 Port에 대한 Popup Menu의 활성화를 설정한다.
		/// </summary>
		/// <param name="Port">선택된 Port 정보</param>
		private void PortView_SelectPort(PORT_INFO Port)
		{
			// Starts with every entry disabled and every connect sub-entry visible, then enables
			// entries case by case. A multi-row selection enables only Connect and VTS Port. REAL
			// enables VTS, rename, memo and reset, adds X-window when DestIP is set, adds direct
			// when LocalPort is also set, and hides Remote. NTXP enables Remote, rename, remove
			// and memo, and hides the other connect entries. VTAL enables remove and picks connect
			// entries by DeviceType. Any other PortType leaves everything disabled.
			GC.Collect();
			Mnu_PortConnect.Enabled = false;
			Mnu_PortConnectVTS.Enabled = false;
			Mnu_PortConnectRemote.Enabled = false;
			Mnu_PortConnectXwindow.Enabled = false;
			Mnu_PortConnectDirect.Enabled = false;
			Mnu_PortRename.Enabled = false;
			Mnu_PortRemove.Enabled = false;
			Mnu_PortMemo.Enabled = false;
			Mnu_PortCommandReset.Enabled = false;

			Mnu_PortConnectVTS.Visible = true;
			Mnu_PortConnectRemote.Visible = true;
			Mnu_PortConnectXwindow.Visible = true;
			Mnu_PortConnectDirect.Visible = true;

			if (PortList.SelectedItems.Count > 1)
			{
				Mnu_PortConnect.Enabled = true;
				Mnu_PortConnectVTS.Enabled = true;
			}
			else
			{
				switch(Port.PortType)
				{
					case "REAL":
						Mnu_PortConnect.Enabled = true;
						Mnu_PortConnectVTS.Enabled = true;
						Mnu_PortRename.Enabled = true;
						Mnu_PortMemo.Enabled = true;
						Mnu_PortCommandReset.Enabled = true;
						if (!Port.DestIP.Equals(""))
						{
							Mnu_PortConnectXwindow.Enabled = true;
							if (!Port.LocalPort.Equals(""))
								Mnu_PortConnectDirect.Enabled = true;
						}
						Mnu_PortConnectRemote.Visible = false;
						break;

					case "NTXP":
						Mnu_PortConnect.Enabled = true;
						Mnu_PortConnectRemote.Enabled = true;
						Mnu_PortRename.Enabled = true;
						Mnu_PortRemove.Enabled = true;
						Mnu_PortMemo.Enabled = true;

						Mnu_PortConnectVTS.Visible = false;
						Mnu_PortConnectXwindow.Visible = false;
						Mnu_PortConnectDirect.Visible = false;
						break;

					case "VTAL":
						Mnu_PortConnect.Enabled = true;
						if (Port.DeviceType.Equals("NTXP"))
						{
							Mnu_PortConnectRemote.Enabled = true;
						}
						else
						{
							if (Port.DeviceType.Equals("REAL"))
							{
								Mnu_PortConnectVTS.Enabled = true;
								if (!Port.DestIP.Equals(""))
								{
									Mnu_PortConnectXwindow.Enabled = true;
									if (!Port.LocalPort.Equals(""))
										Mnu_PortConnectDirect.Enabled = true;
								}
							}
						}
						Mnu_PortRemove.Enabled = true;
						Mnu_PortConnectRemote.Visible = false;
						break;
				}
			}
		}
		/// <summary>
		/// 메뉴 Item을 실행한다
		/// </summary>
		/// <param name="Item">실행 대상 Menu Item</param>
		public void ExecMenuItem(MenuItem Item)
		{
			// Dispatches on the item's caption, upper-cased and with '&' removed, so a caption
			// such as "&Rename" runs the same handler as this control's own menu. Captions with no
			// matching case do nothing, and handlers receive null EventArgs.
			switch (Item.Text.ToUpper().Replace("&", ""))
			{
				case "VTS PORT":
					this.Mnu_PortConnectVTS_Click(this,null);
					break;
				case "REMOTE DESKTOP":
					this.Mnu_PortConnectRemote_Click(this,null);
					break;
				case "X-WINDOW MANAGER":
					this.Mnu_PortConnectXwindow_Click(this,null);
					break;
				case "DIRECT CONNECT TO SERVER":
					this.Mnu_PortConnectDirect_Click(this,null);
					break;
				case "RENAME":
					this.Mnu_PortRename_Click(this,null);
					break;
				case "REMOVE":
					this.Mnu_PortRemove_Click(this,null);
					break;
				case "SETTING":
					this.Mnu_PortSetting_Click(this,null);
					break;
				case "MEMO...":
					this.Mnu_PortMemo_Click(this,null);
					break;
				case "PORT RESET":
					this.Mnu_PortCommandReset_Click(this, null);
					break;
			}
		}

		/// <summary>
		/// NTXP devices open remote desktop. Otherwise, SYSTEM_DEFAULT_TELNET "YES" connects to the
		/// destination and needs DestIP, DestPort and DestProtocol all set. Any other value
		/// connects to the local address, as the VTS menu does.
		/// </summary>
		private void PortList_DoubleClick(object sender, EventArgs e)
		{
			if (mSelectedItem != null)
			{
				PORT_INFO Port = (PORT_INFO) mSelectedItem.Tag;
				string PortName = Port.PortName;
				if (Port.DeviceType.Equals("NTXP"))
				{
					this.Mnu_PortConnectRemote_Click(this, new EventArgs());
				}
				else
				{
					if (CMSystem.SYSTEM_DEFAULT_TELNET.Equals("YES"))
					{
						if (Port.DestIP.Equals("") || Port.DestPort.Equals("") || Port.DestProtocol.Equals(""))
						{
							MessageBox.Show("연결 정보가 존재하지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
						try
						{
							this.ExecConsoleConnect(Port.PortName, Port.DestIP, Int32.Parse(Port.DestPort), Int32.Parse("0" + Port.DestProtocol), "EXTERNAL");
						}
						catch (Exception ex)
						{
							MessageBox.Show("연결 작업도중 오류가 발생하였습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					else
					{
						try
						{
							this.ExecConsoleConnect(PortName, Port.LocalIP, Int32.Parse(Port.LocalPort), Int32.Parse("0" + Port.LocalProtocol), null);
						}
						catch (Exception ex)
						{
							MessageBox.Show("연결 작업도중 오류가 발생하였습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks up the device's ports from CMConnection by PortOrgName, not by the editable
		/// PortName. It returns the first match, or a new PORT_INFO when deviceno is null, portname
		/// is empty or nothing matches.
		/// </summary>
		public PORT_INFO FindPort(string deviceno, string portname)
		{
			PORT_INFO Port = new PORT_INFO();
			if (deviceno==null || portname.Equals("")) return Port;
			ArrayList List = CMConnection.GetInstance().GetDevicePort(deviceno);
			for (int i=0; i<List.Count;i++)
			{
				PORT_INFO port= (PORT_INFO) List[i];
				if(port.PortOrgName.Equals(portname))
				{
					Port = port;
					break;
				}
			}
			return Port;
		}

		private void Mnu_PortCommandReset_Click(object sender, System.EventArgs e)
		{
			// The path is built by plain concatenation, so SYSTEM_PATH needs a trailing separator:
			// "C:\App\" gives "C:\App\lib\plink.exe".
			string Command = CMSystem.SYSTEM_PATH + @"lib\plink.exe";
			string Parameter = "";
			PORT_INFO Port = (PORT_INFO) this.mSelectedItem.Tag;

			// DeviceEx5 chooses the remote reset command. Null is treated as "1", and any value
			// but "2" uses /bin/portreset.
			String ConnMethod = this.SelectedDevice.DeviceEx5;
			if(ConnMethod == null) ConnMethod = "1";
			// The reset number is the last two characters of LocalPort, parsed as an integer.
			// Example: "7005" gives "05", which gives 5. A LocalPort shorter than two characters
			// or not ending in a number is reported, and nothing is run.
			int ResetNo;
			if (Port.LocalPort.Length < 2 || !int.TryParse(Port.LocalPort.Substring(Port.LocalPort.Length - 2), out ResetNo))
			{
				MessageBox.Show("Port 번호가 잘못되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if(ConnMethod.Equals("2")) //solaris 11 일경우
			{
				// The login ID, password and device IP are each quoted with QuoteArgument. ResetNo
				// is appended as a plain integer, so a value of 5 ends the remote command with
				// "reset 5".
				Parameter = " -l "+ QuoteArgument(this.SelectedDevice.DeviceLoginID) +" -pw "+ QuoteArgument(this.SelectedDevice.DevicePasswd) +" "+ QuoteArgument(this.SelectedDevice.DeviceIP) + " /bin/portset reset "+ ResetNo;
			}
			else
			{
				Parameter = " -l "+ QuoteArgument(this.SelectedDevice.DeviceLoginID) +" -pw "+ QuoteArgument(this.SelectedDevice.DevicePasswd) +" "+ QuoteArgument(this.SelectedDevice.DeviceIP) + " /bin/portreset "+ ResetNo;
			}

			// Validation runs before this prompt, so a bad LocalPort never reaches it. Answering
			// No returns before any process is created.
			DialogResult result = MessageBox.Show("Port 리셋 작업은 수분이 걸릴 수 있습니다.\n계속 진행 하시겠습니까?","VTS Manager",MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if (result == DialogResult.No)
			{
				
				return;
			}

			try
			{
				// The built command and parameters are handed to CMSysCommander, and any exception
				// it throws is reported in a plain message box.
				CMSysCommander Commander = new CMSysCommander();
				Commander.Command = Command;
				Commander.Parameter = Parameter;
				Commander.SetCommander();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Port 리셋 작업도중 오류가 발생하였습니다.");
				return;
			}
		}

		/// <summary>
		/// Wraps a value in double quotes using the Windows command-line parsing rules, and null
		/// becomes "". Backslashes are counted and written as they are, unless they come before a
		/// quote. Before a quote they are doubled and one more is added to escape the quote.
		/// Trailing backslashes are doubled so they cannot escape the closing quote. So a"b becomes
		/// "a\"b", and C:\dir\ becomes "C:\dir\\".
		/// </summary>
		private static string QuoteArgument(string value)
		{
			if (value == null) value = "";
			System.Text.StringBuilder sb = new System.Text.StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
				}
				else if (c == '"')
				{
					sb.Append('\\', backslashes * 2 + 1);
					sb.Append('"');
					backslashes = 0;
				}
				else
				{
					sb.Append('\\', backslashes);
					sb.Append(c);
					backslashes = 0;
				}
			}
			sb.Append('\\', backslashes * 2);
			sb.Append('"');
			return sb.ToString();
		}

		/// <summary>
		/// Reads SelectedIndices rather than e.Item, so the first selected row becomes
		/// mSelectedItem. Several rows or none report the MULTI case, and an empty selection keeps
		/// the previous mSelectedItem.
		/// </summary>
		private void PortList_ItemSelectionChanged(object sender, System.Windows.Forms.ListViewItemSelectionChangedEventArgs e)
		{
			if (PortList.SelectedItems.Count > 1)
			{
				ExecPortChanges();
			}
			else
			{
				System.Windows.Forms.ListView.SelectedIndexCollection indices =
					this.PortList.SelectedIndices;
				if(indices.Count > 0)
				{
					mSelectedItem = PortList.Items[indices[0]];
					ExecPortChange(false);
				}
				else 
				{ 
					ExecPortChanges();
				}
			}
		}
	}
}
