/*
 * Shows devices in a tree under fixed category nodes, fills it from lists read through
 * CMConnection, and fits the context menu to the DeviceType held in the selected node's
 * DEVICE_INFO tag. A selection change updates mSelectedDevice, rebuilds the menu and raises
 * SelectDeviceChange. Menu actions open dialogs, start outside programs, or raise ConsoleConnect
 * so the host opens a session. Nodes can be moved by dragging, with a drag image drawn through
 * CMDragHelper and a 200 ms timer that scrolls near the edges. A ping timer starts a background
 * pass that checks each device, switches cluster members and posts node updates back to the UI
 * thread. Call InitDeviceTreeView first: it builds the category nodes and sets mSelectedDevice,
 * and the handlers and the check pass read both.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CMControl.Dialog;
using CMControl.Library;

namespace CMControl
{
	/// <summary>
	/// CMDeviceView에 대한 요약 설명입니다.
	/// </summary>
	public class CMDeviceView : System.Windows.Forms.UserControl
	{
		#region " Components "

		private System.Windows.Forms.TreeView DeviceTree;
		private System.Windows.Forms.ContextMenu DeviceCtxMenu;
		private System.Windows.Forms.MenuItem Mnu_DeviceConnectAll;
		private System.Windows.Forms.MenuItem Mnu_DeviceConnect;
		private System.Windows.Forms.MenuItem Mnu_Separator10;
		private System.Windows.Forms.MenuItem Mnu_DeviceProbe;
		private System.Windows.Forms.MenuItem Mnu_DeviceGetParameter;
		private System.Windows.Forms.MenuItem Mnu_Separator12;
		private System.Windows.Forms.MenuItem Mnu_DeviceCommand;
		private System.Windows.Forms.MenuItem Mnu_DeviceCommandReboot;
		private System.Windows.Forms.MenuItem Mnu_Separator17;
		private System.Windows.Forms.MenuItem Mnu_DeviceConnectHTTP;
		private System.Windows.Forms.MenuItem Mnu_DeviceConnectHTTPS;
		private System.Windows.Forms.MenuItem Mnu_DeviceConnectDevice;
		private System.Windows.Forms.MenuItem Mnu_DeviceNewGroup;
		private System.Windows.Forms.MenuItem Mnu_DeviceRename;
		private System.Windows.Forms.MenuItem Mnu_DeviceRemove;
		private System.Windows.Forms.MenuItem Mnu_Separator14;
		private System.Windows.Forms.MenuItem Mnu_DeviceGroups;
		private System.Windows.Forms.MenuItem Mnu_DeviceAddGroupDevice;
		private System.Windows.Forms.MenuItem Mnu_DeviceAddGroupPort;
		private System.Windows.Forms.MenuItem Mnu_Separator15;
		private System.Windows.Forms.MenuItem Mnu_DeviceNT;
		private System.Windows.Forms.MenuItem Mnu_DeviceAddNTDevice;
		private System.Windows.Forms.MenuItem Mnu_DeviceAddNTServer;
		private System.Windows.Forms.MenuItem Mnu_Separator16;
		private System.Windows.Forms.MenuItem Mnu_DeviceMemo;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList DeviceImageLst;
		private System.Windows.Forms.ImageList DeviceImageLstDrag;
		/// <summary>
		/// The four category nodes made by InitDeviceTree. Each rebuild makes new ones, and
		/// DestoryTreeView clears the tree but leaves these fields pointing at the removed nodes.
		/// </summary>
		internal TreeNode VTS_ROOT;
		internal TreeNode REAL_DEVICE;
		internal TreeNode GROUP_DEVICE;
		internal TreeNode NT_DEVICE;
		/// <summary>
		/// The node that menu actions work on. Mouse-down, AfterSelect, the add actions and
		/// ChangeDeviceInfo set it, and DestoryTreeView clears it. Most handlers read its Tag
		/// directly, so a node must be selected before any action runs.
		/// </summary>
		internal TreeNode mSelectedDevice;
		/// <summary>
		/// The designer sets a 10000 ms interval. InitDeviceTreeView and SetCheckDevice replace it
		/// with CMSystem.SYSTEM_CHECK_INTERVAL whenever checking is turned on.
		/// </summary>
		private System.Windows.Forms.Timer PingTimer;
		private System.Windows.Forms.ToolTip TipDevice;
		private System.Windows.Forms.MenuItem Mnu_DeviceFirmware;

		#endregion	

		#region " Field & Constructor "
		
		/// <summary>
		/// Set by ItemDrag. DragOver checks the ancestors of the hovered node against it, and
		/// DragDrop clears it only after a node has actually moved.
		/// </summary>
		TreeNode dragNode = null;
		/// <summary>
		/// The node last highlighted during a drag. The selection changes, with the drag image
		/// hidden, only when the pointer reaches a different node, not on every DragOver.
		/// </summary>
		TreeNode tempDropNode = null;
		/// <summary>
		/// Edge auto-scroll timer. It runs only while a drag is inside the tree and ticks every 200
		/// ms.
		/// </summary>
		Timer TreeTimer = new Timer();
		/// <summary>
		/// The thread of the running check pass. At most one pass runs at a time, because each new
		/// tick and DestoryTreeView abort the previous thread before going on.
		/// </summary>
		System.Threading.Thread CheckThread = null;
		/// <summary>
		/// InitDeviceTreeView sets it to true and DestoryTreeView sets it to false. While it is
		/// false, a mouse-down first raises SelectDeviceChange with empty arguments.
		/// </summary>
		internal bool IsLogin
		{
			get
			{
				return _isLogin;
			}
			set
			{
				_isLogin = value;
			}
		}
		private bool _isLogin = false;

		/// <summary>
		/// A type's position in this array is also its image index in DeviceImageLst, as
		/// SelectImageIndex uses it. For example, "REAL_DEV" is at 3 and gets image 3, the same
		/// image CheckNode sets for a reachable non-cluster device. Each family shares its first
		/// four characters, which DragDrop and ExistNodeName compare.
		/// </summary>
		string[] NodeList = {"ROOT", "REAL", "REAL_GRP", "REAL_DEV", 
								"VTAL", "VTAL_GRP", "VTAL_DEV", 
								"NTXP", "NTXP_GRP", "NTXP_DEV"};
		
		public CMDeviceView()
		{
			//
			// Windows Form 디자이너 지원에 필요합니다.
			//
			InitializeComponent();

			// Sets the edge-scroll step rate: at most one node is revealed per tick while dragging
			// near an edge.
			TreeTimer.Interval = 200;
			TreeTimer.Tick +=new EventHandler(TreeTimer_Tick);
		}

		#endregion		

		#region " 사용중인 모든 리소스를 정리합니다. "
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}		

		#endregion

		#region " Component 디자이너 생성 코드 "
		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다.
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMDeviceView));
            this.DeviceTree = new System.Windows.Forms.TreeView();
            this.DeviceCtxMenu = new System.Windows.Forms.ContextMenu();
            this.Mnu_DeviceConnect = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceConnectAll = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceConnectHTTP = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceConnectHTTPS = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceConnectDevice = new System.Windows.Forms.MenuItem();
            this.Mnu_Separator10 = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceProbe = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceGetParameter = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceFirmware = new System.Windows.Forms.MenuItem();
            this.Mnu_Separator12 = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceCommand = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceCommandReboot = new System.Windows.Forms.MenuItem();
            this.Mnu_Separator17 = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceNewGroup = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceRename = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceRemove = new System.Windows.Forms.MenuItem();
            this.Mnu_Separator14 = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceGroups = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceAddGroupDevice = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceAddGroupPort = new System.Windows.Forms.MenuItem();
            this.Mnu_Separator15 = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceNT = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceAddNTDevice = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceAddNTServer = new System.Windows.Forms.MenuItem();
            this.Mnu_Separator16 = new System.Windows.Forms.MenuItem();
            this.Mnu_DeviceMemo = new System.Windows.Forms.MenuItem();
            this.DeviceImageLst = new System.Windows.Forms.ImageList(this.components);
            this.DeviceImageLstDrag = new System.Windows.Forms.ImageList(this.components);
            this.PingTimer = new System.Windows.Forms.Timer(this.components);
            this.TipDevice = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // DeviceTree
            // 
            this.DeviceTree.AllowDrop = true;
            this.DeviceTree.ContextMenu = this.DeviceCtxMenu;
            this.DeviceTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DeviceTree.HideSelection = false;
            this.DeviceTree.ImageIndex = 0;
            this.DeviceTree.ImageList = this.DeviceImageLst;
            this.DeviceTree.Location = new System.Drawing.Point(0, 0);
            this.DeviceTree.Name = "DeviceTree";
            this.DeviceTree.SelectedImageIndex = 0;
            this.DeviceTree.Size = new System.Drawing.Size(304, 272);
            this.DeviceTree.TabIndex = 0;
            this.DeviceTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.DeviceTree_DragDrop);
            this.DeviceTree.DragOver += new System.Windows.Forms.DragEventHandler(this.DeviceTree_DragOver);
            this.DeviceTree.DoubleClick += new System.EventHandler(this.DeviceTree_DoubleClick);
            this.DeviceTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.DeviceTree_AfterLabelEdit);
            this.DeviceTree.DragLeave += new System.EventHandler(this.DeviceTree_DragLeave);
            this.DeviceTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DeviceTree_AfterSelect);
            this.DeviceTree.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.DeviceTree_GiveFeedback);
            this.DeviceTree.DragEnter += new System.Windows.Forms.DragEventHandler(this.DeviceTree_DragEnter);
            this.DeviceTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.DeviceTree_ItemDrag);
            this.DeviceTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DeviceTree_MouseDown);
            // 
            // DeviceCtxMenu
            // 
            this.DeviceCtxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                          this.Mnu_DeviceConnect,
                                                                                          this.Mnu_Separator10,
                                                                                          this.Mnu_DeviceProbe,
                                                                                          this.Mnu_DeviceGetParameter,
                                                                                          this.Mnu_DeviceFirmware,
                                                                                          this.Mnu_Separator12,
                                                                                          this.Mnu_DeviceCommand,
                                                                                          this.Mnu_Separator17,
                                                                                          this.Mnu_DeviceNewGroup,
                                                                                          this.Mnu_DeviceRename,
                                                                                          this.Mnu_DeviceRemove,
                                                                                          this.Mnu_Separator14,
                                                                                          this.Mnu_DeviceGroups,
                                                                                          this.Mnu_Separator15,
                                                                                          this.Mnu_DeviceNT,
                                                                                          this.Mnu_Separator16,
                                                                                          this.Mnu_DeviceMemo});
            // 
            // Mnu_DeviceConnect
            // 
            this.Mnu_DeviceConnect.Index = 0;
            this.Mnu_DeviceConnect.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                              this.Mnu_DeviceConnectAll,
                                                                                              this.Mnu_DeviceConnectHTTP,
                                                                                              this.Mnu_DeviceConnectHTTPS,
                                                                                              this.Mnu_DeviceConnectDevice});
            this.Mnu_DeviceConnect.Text = "&Connect";
            this.Mnu_DeviceConnect.Click += new System.EventHandler(this.Mnu_DeviceConnectAll_Click);
            // 
            // Mnu_DeviceConnectAll
            // 
            this.Mnu_DeviceConnectAll.Index = 0;
            this.Mnu_DeviceConnectAll.Text = "Connect &All";
            this.Mnu_DeviceConnectAll.Click += new System.EventHandler(this.Mnu_DeviceConnectAll_Click);
            // 
            // Mnu_DeviceConnectHTTP
            // 
            this.Mnu_DeviceConnectHTTP.Index = 1;
            this.Mnu_DeviceConnectHTTP.Text = "Web Interface HTTP";
            this.Mnu_DeviceConnectHTTP.Click += new System.EventHandler(this.Mnu_DeviceConnectHTTP_Click);
            // 
            // Mnu_DeviceConnectHTTPS
            // 
            this.Mnu_DeviceConnectHTTPS.Index = 2;
            this.Mnu_DeviceConnectHTTPS.Text = "Web Interface HTTPS";
            this.Mnu_DeviceConnectHTTPS.Click += new System.EventHandler(this.Mnu_DeviceConnectHTTPS_Click);
            // 
            // Mnu_DeviceConnectDevice
            // 
            this.Mnu_DeviceConnectDevice.Index = 3;
            this.Mnu_DeviceConnectDevice.Text = "Telnet/SSH/Raw";
            this.Mnu_DeviceConnectDevice.Click += new System.EventHandler(this.Mnu_DeviceConnectTelnet_Click);
            // 
            // Mnu_Separator10
            // 
            this.Mnu_Separator10.Index = 1;
            this.Mnu_Separator10.Text = "-";
            // 
            // Mnu_DeviceProbe
            // 
            this.Mnu_DeviceProbe.Index = 2;
            this.Mnu_DeviceProbe.Text = "&Probe...";
            this.Mnu_DeviceProbe.Click += new System.EventHandler(this.Mnu_DeviceProbe_Click);
            // 
            // Mnu_DeviceGetParameter
            // 
            this.Mnu_DeviceGetParameter.Index = 3;
            this.Mnu_DeviceGetParameter.Text = "&Get Parameters...";
            this.Mnu_DeviceGetParameter.Click += new System.EventHandler(this.Mnu_DeviceGetParameter_Click);
            // 
            // Mnu_DeviceFirmware
            // 
            this.Mnu_DeviceFirmware.Index = 4;
            this.Mnu_DeviceFirmware.Text = "Upgrade Firmware...";
            this.Mnu_DeviceFirmware.Click += new System.EventHandler(this.Mnu_DeviceFirmware_Click);
            // 
            // Mnu_Separator12
            // 
            this.Mnu_Separator12.Index = 5;
            this.Mnu_Separator12.Text = "-";
            // 
            // Mnu_DeviceCommand
            // 
            this.Mnu_DeviceCommand.Index = 6;
            this.Mnu_DeviceCommand.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                               this.Mnu_DeviceCommandReboot});
            this.Mnu_DeviceCommand.Text = "Command";
            // 
            // Mnu_DeviceCommandReboot
            // 
            this.Mnu_DeviceCommandReboot.Index = 0;
            this.Mnu_DeviceCommandReboot.Text = "Reboot";
            this.Mnu_DeviceCommandReboot.Click += new System.EventHandler(this.Mnu_DeviceCommandReboot_Click);
            // 
            // Mnu_Separator17
            // 
            this.Mnu_Separator17.Index = 7;
            this.Mnu_Separator17.Text = "-";
            // 
            // Mnu_DeviceNewGroup
            // 
            this.Mnu_DeviceNewGroup.Index = 8;
            this.Mnu_DeviceNewGroup.Text = "&New Group";
            this.Mnu_DeviceNewGroup.Click += new System.EventHandler(this.Mnu_DeviceNewGroup_Click);
            // 
            // Mnu_DeviceRename
            // 
            this.Mnu_DeviceRename.Index = 9;
            this.Mnu_DeviceRename.Shortcut = System.Windows.Forms.Shortcut.F2;
            this.Mnu_DeviceRename.Text = "R&ename";
            this.Mnu_DeviceRename.Click += new System.EventHandler(this.Mnu_DeviceRename_Click);
            // 
            // Mnu_DeviceRemove
            // 
            this.Mnu_DeviceRemove.Index = 10;
            this.Mnu_DeviceRemove.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.Mnu_DeviceRemove.Text = "Re&move";
            this.Mnu_DeviceRemove.Click += new System.EventHandler(this.Mnu_DeviceRemove_Click);
            // 
            // Mnu_Separator14
            // 
            this.Mnu_Separator14.Index = 11;
            this.Mnu_Separator14.Text = "-";
            // 
            // Mnu_DeviceGroups
            // 
            this.Mnu_DeviceGroups.Index = 12;
            this.Mnu_DeviceGroups.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                              this.Mnu_DeviceAddGroupDevice,
                                                                                              this.Mnu_DeviceAddGroupPort});
            this.Mnu_DeviceGroups.Text = "Gro&ups...";
            // 
            // Mnu_DeviceAddGroupDevice
            // 
            this.Mnu_DeviceAddGroupDevice.Index = 0;
            this.Mnu_DeviceAddGroupDevice.Text = "Add Group Device";
            this.Mnu_DeviceAddGroupDevice.Click += new System.EventHandler(this.Mnu_DeviceAddGroupDevice_Click);
            // 
            // Mnu_DeviceAddGroupPort
            // 
            this.Mnu_DeviceAddGroupPort.Index = 1;
            this.Mnu_DeviceAddGroupPort.Text = "Add Port";
            this.Mnu_DeviceAddGroupPort.Click += new System.EventHandler(this.Mnu_DeviceAddGroupPort_Click);
            // 
            // Mnu_Separator15
            // 
            this.Mnu_Separator15.Index = 13;
            this.Mnu_Separator15.Text = "-";
            // 
            // Mnu_DeviceNT
            // 
            this.Mnu_DeviceNT.Index = 14;
            this.Mnu_DeviceNT.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.Mnu_DeviceAddNTDevice,
                                                                                         this.Mnu_DeviceAddNTServer});
            this.Mnu_DeviceNT.Text = "&Windows...";
            // 
            // Mnu_DeviceAddNTDevice
            // 
            this.Mnu_DeviceAddNTDevice.Index = 0;
            this.Mnu_DeviceAddNTDevice.Text = "Add Device";
            this.Mnu_DeviceAddNTDevice.Click += new System.EventHandler(this.Mnu_DeviceAddNTDevice_Click);
            // 
            // Mnu_DeviceAddNTServer
            // 
            this.Mnu_DeviceAddNTServer.Index = 1;
            this.Mnu_DeviceAddNTServer.Text = "Add Server";
            this.Mnu_DeviceAddNTServer.Click += new System.EventHandler(this.Mnu_DeviceAddNTServer_Click);
            // 
            // Mnu_Separator16
            // 
            this.Mnu_Separator16.Index = 15;
            this.Mnu_Separator16.Text = "-";
            // 
            // Mnu_DeviceMemo
            // 
            this.Mnu_DeviceMemo.Index = 16;
            this.Mnu_DeviceMemo.Text = "&Memo...";
            this.Mnu_DeviceMemo.Click += new System.EventHandler(this.Mnu_DeviceMemo_Click);
            // 
            // DeviceImageLst
            // 
            this.DeviceImageLst.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("DeviceImageLst.ImageStream")));
            this.DeviceImageLst.TransparentColor = System.Drawing.Color.Magenta;
            this.DeviceImageLst.Images.SetKeyName(0, "tree_ico_01.gif");
            this.DeviceImageLst.Images.SetKeyName(1, "tree_ico_02.gif");
            this.DeviceImageLst.Images.SetKeyName(2, "tree_ico_03.gif");
            this.DeviceImageLst.Images.SetKeyName(3, "tree_ico_04.gif");
            this.DeviceImageLst.Images.SetKeyName(4, "tree_ico_05.gif");
            this.DeviceImageLst.Images.SetKeyName(5, "tree_ico_06.gif");
            this.DeviceImageLst.Images.SetKeyName(6, "tree_ico_07.gif");
            this.DeviceImageLst.Images.SetKeyName(7, "tree_ico_08.gif");
            this.DeviceImageLst.Images.SetKeyName(8, "tree_ico_09.gif");
            this.DeviceImageLst.Images.SetKeyName(9, "tree_ico_10.gif");
            this.DeviceImageLst.Images.SetKeyName(10, "tree_ico_11.gif");
            this.DeviceImageLst.Images.SetKeyName(11, "ico_cluster01.gif");
            this.DeviceImageLst.Images.SetKeyName(12, "ico_cluster02.gif");
            // 
            // DeviceImageLstDrag
            // 
            this.DeviceImageLstDrag.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("DeviceImageLstDrag.ImageStream")));
            this.DeviceImageLstDrag.TransparentColor = System.Drawing.Color.Magenta;
            this.DeviceImageLstDrag.Images.SetKeyName(0, "tree_ico_01.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(1, "tree_ico_02.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(2, "tree_ico_03.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(3, "tree_ico_04.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(4, "tree_ico_05.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(5, "tree_ico_06.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(6, "tree_ico_07.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(7, "tree_ico_08.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(8, "tree_ico_09.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(9, "tree_ico_10.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(10, "tree_ico_11.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(11, "ico_cluster01.gif");
            this.DeviceImageLstDrag.Images.SetKeyName(12, "ico_cluster02.gif");
            // 
            // PingTimer
            // 
            this.PingTimer.Interval = 10000;
            this.PingTimer.Tick += new System.EventHandler(this.PingTimer_Tick);
            // 
            // CMDeviceView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.DeviceTree);
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.Name = "CMDeviceView";
            this.Size = new System.Drawing.Size(304, 272);
            this.ResumeLayout(false);

        }
        #endregion

		#region " Device View 컨트롤 함수 "

		/// <summary>
		/// Rebuilds the menu in three steps: it disables every action item, enables the items that
		/// fit the node type, then re-lays the menu for the type's family. An empty or unknown
		/// type, as passed by ExecSelectedNonChange, leaves everything disabled and empties the
		/// menu. For example, "VTAL_DEV" enables Connect All, Remove, Rename, Add Port and Memo.
		/// </summary>
		private void DeviceView_SelectDeviceChange(string NodeType, bool isCluster)
		{
			// Garbage Collection
			GC.Collect();

			Mnu_DeviceConnectHTTP.Enabled = false;
			Mnu_DeviceConnectHTTPS.Enabled = false;
			Mnu_DeviceConnectAll.Enabled = false;
			Mnu_DeviceConnectDevice.Enabled = false;
			Mnu_DeviceProbe.Enabled = false;
			Mnu_DeviceGetParameter.Enabled = false;
			Mnu_DeviceFirmware.Enabled = false;
			Mnu_DeviceCommandReboot.Enabled = false;
			Mnu_DeviceNewGroup.Enabled = false;
			Mnu_DeviceRemove.Enabled = false;
			Mnu_DeviceRename.Enabled = false;
			Mnu_DeviceAddGroupDevice.Enabled = false;
			Mnu_DeviceAddGroupPort.Enabled = false;
			Mnu_DeviceAddNTDevice.Enabled = false;
			Mnu_DeviceAddNTServer.Enabled = false;
			Mnu_DeviceMemo.Enabled = false;

			// Only items named in the matching case become usable. Items the layout below leaves
			// out can still be enabled here, but they cannot be clicked.
			switch(NodeType)
			{
				case "ROOT":
					Mnu_DeviceProbe.Enabled = true;
					Mnu_DeviceGetParameter.Enabled = true;
					Mnu_DeviceFirmware.Enabled = true;
					break;
				case "REAL":
					Mnu_DeviceProbe.Enabled = true;
					Mnu_DeviceGetParameter.Enabled = true;		
					Mnu_DeviceFirmware.Enabled = true;
					Mnu_DeviceNewGroup.Enabled = true;
					break;
				case "REAL_GRP":
					Mnu_DeviceProbe.Enabled = true;
					Mnu_DeviceGetParameter.Enabled = true;		
					Mnu_DeviceFirmware.Enabled = true;
					Mnu_DeviceNewGroup.Enabled = true;
					Mnu_DeviceRemove.Enabled = true;
					Mnu_DeviceRename.Enabled = true;
					Mnu_DeviceMemo.Enabled = true;
					break;
				case "REAL_DEV":
					Mnu_DeviceConnectHTTP.Enabled = true;
					Mnu_DeviceConnectHTTPS.Enabled = true;
					Mnu_DeviceConnectAll.Enabled = true;
					Mnu_DeviceConnectDevice.Enabled = true;
					Mnu_DeviceProbe.Enabled = true;
					Mnu_DeviceGetParameter.Enabled = true;		
					Mnu_DeviceFirmware.Enabled = true;
					Mnu_DeviceCommandReboot.Enabled = true;
					Mnu_DeviceRemove.Enabled = true;
					Mnu_DeviceRename.Enabled = true;
					Mnu_DeviceMemo.Enabled = true;
					break;
				case "VTAL":
					Mnu_DeviceNewGroup.Enabled = true;
					Mnu_DeviceAddGroupDevice.Enabled = true;
					break;
				case "VTAL_GRP":
					Mnu_DeviceNewGroup.Enabled = true;
					Mnu_DeviceRemove.Enabled = true;
					Mnu_DeviceRename.Enabled = true;
					Mnu_DeviceAddGroupDevice.Enabled = true;
					Mnu_DeviceMemo.Enabled = true;
					break;
				case "VTAL_DEV":
					Mnu_DeviceConnectAll.Enabled = true;
					Mnu_DeviceRemove.Enabled = true;
					Mnu_DeviceRename.Enabled = true;
					Mnu_DeviceAddGroupPort.Enabled = true;
					Mnu_DeviceMemo.Enabled = true;
					break;
				case "NTXP":
					Mnu_DeviceNewGroup.Enabled = true;
					Mnu_DeviceAddNTDevice.Enabled = true;
					break;
				case "NTXP_GRP":
					Mnu_DeviceNewGroup.Enabled = true;
					Mnu_DeviceRemove.Enabled = true;
					Mnu_DeviceRename.Enabled = true;
					Mnu_DeviceAddNTDevice.Enabled = true;
					Mnu_DeviceMemo.Enabled = true;
					break;
				case "NTXP_DEV":
					Mnu_DeviceConnectAll.Enabled = true;
					Mnu_DeviceRemove.Enabled = true;
					Mnu_DeviceRename.Enabled = true;
					Mnu_DeviceAddNTServer.Enabled = true;
					Mnu_DeviceMemo.Enabled = true;
					break;
			}

			// The same MenuItem objects are cleared and added again in a new order, so handlers
			// and enabled states carry over from the step above.
			switch(NodeType)
			{
				case "ROOT":
					MakeBaseCtxMenu();
					break;
				case "REAL":
				case "REAL_GRP":
				case "REAL_DEV":
					MakeRealCtxMenu();
					break;
				case "VTAL":
				case "VTAL_GRP":
				case "VTAL_DEV":
					MakeVtalCtxMenu();
					break;
				case "NTXP":
				case "NTXP_GRP":
				case "NTXP_DEV":
					MakeNtxpCtxMenu();
					break;
				default:
					DeviceCtxMenu.MenuItems.Clear();
					break;
			}
		}

		/// <summary>
		/// Same layout as MakeRealCtxMenu. Reboot sits on the top level here instead of under the
		/// Command submenu the designer built, and the Groups and Windows submenus are left out.
		/// </summary>
		private void MakeBaseCtxMenu()
		{
			DeviceCtxMenu.MenuItems.Clear();
			DeviceCtxMenu.MenuItems.AddRange(
															new MenuItem[] {
																Mnu_DeviceConnect, Mnu_Separator10, 
																Mnu_DeviceProbe, Mnu_DeviceGetParameter, Mnu_DeviceFirmware, Mnu_Separator12, 
																Mnu_DeviceCommandReboot, Mnu_Separator17,
																Mnu_DeviceNewGroup, Mnu_DeviceRename, Mnu_DeviceRemove, Mnu_Separator16,
																Mnu_DeviceMemo
															}
														);		
		}

		private void MakeRealCtxMenu()
		{
			DeviceCtxMenu.MenuItems.Clear();
			DeviceCtxMenu.MenuItems.AddRange(
															new MenuItem[] {
																Mnu_DeviceConnect, Mnu_Separator10, 
																Mnu_DeviceProbe, Mnu_DeviceGetParameter, Mnu_DeviceFirmware, Mnu_Separator12,  
																Mnu_DeviceCommandReboot, Mnu_Separator17,
																Mnu_DeviceNewGroup, Mnu_DeviceRename, Mnu_DeviceRemove, Mnu_Separator16,
																Mnu_DeviceMemo
															}
														);		
		}

		/// <summary>
		/// Puts Add Group Device and Add Port on the top level, and drops the probe, parameter,
		/// firmware and reboot entries.
		/// </summary>
		private void MakeVtalCtxMenu()
		{
			DeviceCtxMenu.MenuItems.Clear();
			DeviceCtxMenu.MenuItems.AddRange(
				new MenuItem[] {
								   Mnu_DeviceConnect, Mnu_Separator10, 
								Mnu_DeviceAddGroupDevice, Mnu_DeviceAddGroupPort, Mnu_Separator12, 
								Mnu_DeviceNewGroup, Mnu_DeviceRename, Mnu_DeviceRemove, Mnu_Separator16,
								Mnu_DeviceMemo
							}
				);		
		}

		/// <summary>
		/// Puts Add Device and Add Server on the top level in place of the group entries.
		/// </summary>
		private void MakeNtxpCtxMenu()
		{
			DeviceCtxMenu.MenuItems.Clear();
			DeviceCtxMenu.MenuItems.AddRange(
				new MenuItem[] {
								   Mnu_DeviceConnect, Mnu_Separator10, 
								Mnu_DeviceAddNTDevice, Mnu_DeviceAddNTServer, Mnu_Separator12, 
								Mnu_DeviceNewGroup, Mnu_DeviceRename, Mnu_DeviceRemove, Mnu_Separator16,
								Mnu_DeviceMemo
							}
				);		
		}
		

		#endregion

		#region " 트리뷰 Drag and Drop 함수"

		/// <summary>
		/// Draws the node's icon and label into a bitmap the size of the node plus one indent, and
		/// stores it as image 0 of the drag list. It then sets the hotspot so the image keeps the
		/// pointer where the node was grabbed. For example, a pointer at x=60 over a node with Left
		/// 40 and Indent 19 gives dx = 60+19-40 = 39.
		/// </summary>
		private void DeviceTree_ItemDrag( object sender, System.Windows.Forms.ItemDragEventArgs e ) 
		{
			dragNode = ( TreeNode )e.Item;
			DeviceTree.SelectedNode = dragNode;
			DeviceImageLstDrag.Images.Clear();
			// The list's image size must match the bitmap, or the drag image would be scaled.
			DeviceImageLstDrag.ImageSize = new Size(dragNode.Bounds.Size.Width + DeviceTree.Indent, dragNode.Bounds.Height);
			Bitmap bitmap = new Bitmap( dragNode.Bounds.Width + DeviceTree.Indent, dragNode.Bounds.Height );
			Graphics gfx = Graphics.FromImage( bitmap );
			gfx.DrawImage( DeviceImageLst.Images[dragNode.ImageIndex], 0, 0 );
			// The label starts Indent pixels in, to the right of the icon drawn at the origin.
			gfx.DrawString( dragNode.Text, DeviceTree.Font, new SolidBrush( DeviceTree.ForeColor ), ( float )DeviceTree.Indent, 1.0f );

			DeviceImageLstDrag.Images.Add( bitmap );
			
			Point p = DeviceTree.PointToClient( Control.MousePosition );
			// Indent is added because the bitmap starts one indent to the left of the node's label
			// bounds, where the icon is drawn.
			int dx = p.X + DeviceTree.Indent - dragNode.Bounds.Left;
			int dy = p.Y - dragNode.Bounds.Top;
			if (CMDragHelper.ImageList_BeginDrag(DeviceImageLstDrag.Handle, 0, dx, dy)) 
			{
				// DoDragDrop returns only after the drop or cancel, so EndDrag runs once the whole
				// drag is over.
				DeviceTree.DoDragDrop( bitmap, DragDropEffects.Move );
				CMDragHelper.ImageList_EndDrag();
			}
		}
		
		private void DeviceTree_DragOver( object sender, System.Windows.Forms.DragEventArgs e ) 
		{

			// Drag한 Image Display
			Point formP = this.PointToClient( new Point( e.X, e.Y ) );
			// The drag image is placed in tree coordinates: the screen point is turned into this
			// control's coordinates, then moved by the tree's offset inside it.
			CMDragHelper.ImageList_DragMove(formP.X - DeviceTree.Left, formP.Y - DeviceTree.Top);
	        
			// 특정 위치의 Node와 마우스 포인터의 위치 정보 취득
			TreeNode NodeOver = DeviceTree.GetNodeAt( DeviceTree.PointToClient( new Point( e.X, e.Y ) ) );

			if ( NodeOver == null ) 
			{
				e.Effect = DragDropEffects.None;
			} 
			else 
			{
				e.Effect = DragDropEffects.Move;

				// The image is hidden while the selection changes, so the repaint of the old and
				// new nodes does not clash with the image's saved background.
				if ( tempDropNode != NodeOver ) 
				{
					CMDragHelper.ImageList_DragShowNolock(false);
					DeviceTree.SelectedNode = NodeOver;
					CMDragHelper.ImageList_DragShowNolock(true);

					tempDropNode = NodeOver;
				}

				// Cannot recursive!!
				for (TreeNode Node = NodeOver; Node.Parent != null; Node = Node.Parent) 
					if (Node.Parent == dragNode) e.Effect = DragDropEffects.None;
			}
		}
		
		/// <summary>
		/// The drop is allowed only when both nodes are in the same family (the same first four
		/// characters) and the target is a category (length 4) or not a "DEV". For example, a
		/// REAL_DEV moves onto a REAL_GRP, but not onto another REAL_DEV or onto a VTAL_GRP. Only
		/// the tree changes here; SaveDeviceInfo later stores the new parent, because it passes
		/// each node's current parent tag.
		/// </summary>
		private void DeviceTree_DragDrop( object sender, System.Windows.Forms.DragEventArgs e) 
		{

			CMDragHelper.ImageList_DragLeave( DeviceTree.Handle );

			TreeNode NodeOver = DeviceTree.GetNodeAt( DeviceTree.PointToClient( new Point( e.X, e.Y ) ) );
			
			DEVICE_INFO tDevice = (DEVICE_INFO) NodeOver.Tag;
			DEVICE_INFO dDevice = (DEVICE_INFO) dragNode.Tag;
			bool dragFlag = false;

			if ( dDevice.DeviceType.Substring(0, 4).Equals(tDevice.DeviceType.Substring(0, 4)) 
				&& (tDevice.DeviceType.Length == 4 
				|| !tDevice.DeviceType.Substring(5).Equals("DEV"))) 
				dragFlag = true;

			// Dropping a node onto itself leaves the tree as it is.
			if ( dragNode != NodeOver && dragFlag == true)
			{
				// A node must leave its old collection before it can be added to the target.
				if (dragNode.Parent == null) 
				{
					DeviceTree.Nodes.Remove( dragNode );
				} 
				else 
				{
					dragNode.Parent.Nodes.Remove( dragNode );
				}

				NodeOver.Nodes.Add( dragNode );
				NodeOver.Expand();

				dragNode = null;	
			}
			// Stops edge auto-scrolling once the drop is done, taken or refused. DragEnter starts
			// it and DragLeave also stops it.
			TreeTimer.Enabled = false;

		}

		/// <summary>
		/// Starts showing the drag image inside the tree and turns on edge scrolling.
		/// </summary>
		private void DeviceTree_DragEnter( object sender, System.Windows.Forms.DragEventArgs e ) 
		{
			CMDragHelper.ImageList_DragEnter(DeviceTree.Handle, e.X - DeviceTree.Left, e.Y - DeviceTree.Top);
			TreeTimer.Enabled = true;
		}
		
		private void DeviceTree_DragLeave( object sender, System.EventArgs e ) 
		{
			CMDragHelper.ImageList_DragLeave( DeviceTree.Handle );
			TreeTimer.Enabled = false;
		}

		/// <summary>
		/// During a move, the tree cursor is set to the plain arrow instead of the system drag
		/// cursor. Any other effect keeps the default cursors.
		/// </summary>
		private void DeviceTree_GiveFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
		{
			if (e.Effect == DragDropEffects.Move)
			{
				e.UseDefaultCursors = false;
				DeviceTree.Cursor = Cursors.Default;
			}
			else
				e.UseDefaultCursors = true;
		}
		
		/// <summary>
		/// Within 30 px of the top, the node above the pointer is brought into view; within 30 px
		/// of the bottom, the node below is. That moves one node per tick. The point is taken
		/// relative to this control, which the tree fills (Dock Fill). Nothing happens when the
		/// pointer is not over a node.
		/// </summary>
		private void TreeTimer_Tick(object sender, EventArgs e)
		{
			Point formP = this.PointToClient(Control.MousePosition);
			TreeNode tempNode = DeviceTree.GetNodeAt(formP);

			if (tempNode == null) return;
			if (formP.Y < 30)
			{
				if (tempNode.PrevVisibleNode != null)
				{
					tempNode = tempNode.PrevVisibleNode;
					CMDragHelper.ImageList_DragShowNolock(false);
					tempNode.EnsureVisible();

					// The refresh runs while the image is hidden, so the scrolled content paints
					// under it without leaving marks.
					DeviceTree.Refresh();
					CMDragHelper.ImageList_DragShowNolock(true);
				}
			}
			else if (formP.Y > DeviceTree.Size.Height - 30)
			{
				if (tempNode.NextVisibleNode != null)
				{
					tempNode = tempNode.NextVisibleNode;
					CMDragHelper.ImageList_DragShowNolock(false);
					tempNode.EnsureVisible();
					
					DeviceTree.Refresh();
					CMDragHelper.ImageList_DragShowNolock(true);
				}
			}
		}

		#endregion
	
		#region " XML 트리노드 관리 함수 "

		#region " TreeView 구성 "

		/// <summary>
		/// Ends a running check pass, empties the tree, drops the selection, turns IsLogin off and
		/// stops the ping timer. Until the next InitDeviceTreeView, the category fields still point
		/// at the removed nodes.
		/// </summary>
		public void DestoryTreeView()
		{
			if(CheckThread != null)
			{
				if(CheckThread.IsAlive)
				{
					CheckThread.Abort();
				}
				CheckThread = null;
			}

			DeviceTree.Nodes.Clear();
			mSelectedDevice = null;
			IsLogin = false;
			PingTimer.Stop();
		}

		/// <summary>
		/// Rebuilds everything in order. It reconnects, makes the category nodes, prepares cluster
		/// info, then attaches each list under its category: REAL under Devices, NTXP under
		/// Windows, VTAL under Groups. The ping timer starts last, and only when checking is turned
		/// on.
		/// </summary>
		public void InitDeviceTreeView()
		{
			IsLogin = true;
			CMConnection.GetInstance().ReConnection();

			InitDeviceTree();
			CMConnection.GetInstance().InitClusterInfo();

			ArrayList DeviceList = CMConnection.GetInstance().GetDeviceList("REAL");
			// Only items whose parent number matches a node already placed are shown. Top-level
			// REAL items must carry parent "10000", the number given to Devices.
			RecursiveTree(REAL_DEVICE, DeviceList);

			DeviceList = CMConnection.GetInstance().GetDeviceList("NTXP");
			RecursiveTree(NT_DEVICE, DeviceList);

			DeviceList = CMConnection.GetInstance().GetDeviceList("VTAL");
			RecursiveTree(GROUP_DEVICE, DeviceList);
			if(CMSystem.SYSTEM_CHECK_DEVICE)
			{
				PingTimer.Interval = CMSystem.SYSTEM_CHECK_INTERVAL;
				PingTimer.Start();
			}
		}

		/// <summary>
		/// Starts the timer with the current interval or stops it, following
		/// CMSystem.SYSTEM_CHECK_DEVICE.
		/// </summary>
		public void SetCheckDevice()
		{
			if(CMSystem.SYSTEM_CHECK_DEVICE)
			{
				PingTimer.Interval = CMSystem.SYSTEM_CHECK_INTERVAL;
				PingTimer.Start();
			}
			else
			{
				PingTimer.Stop();
			}
		}
		#endregion

		/// <summary>
		/// The category numbers are fixed: ROOT "0" with parent "*", then Devices "10000", Groups
		/// "50000" and Windows "30000", each with parent "0". Windows goes under Devices, not under
		/// ROOT. Because of that, every walk over REAL_DEVICE.Nodes (the check pass,
		/// SetDeviceInfoChange, FindDeviceNode, ChangeDeviceInfo) also visits the Windows branch.
		/// </summary>
		private void InitDeviceTree()
		{
			DeviceTree.Nodes.Clear();
			DEVICE_INFO roots = new DEVICE_INFO();
			DEVICE_INFO reals = new DEVICE_INFO();
			DEVICE_INFO groups = new DEVICE_INFO();
			DEVICE_INFO ntxs = new DEVICE_INFO();
			
			roots.DeviceName = "ROOT";
			reals.DeviceName = "Devices";
			groups.DeviceName = "Groups";
			ntxs.DeviceName = "Windows";

			roots.DeviceType = NodeList[0];
			reals.DeviceType = NodeList[1];
			groups.DeviceType = NodeList[4];
			ntxs.DeviceType = NodeList[7];

			roots.DeviceNo = "0";
			roots.DeviceParentNo = "*";
			
			reals.DeviceNo = "10000";
			reals.DeviceParentNo = "0";

			groups.DeviceNo = "50000";
			groups.DeviceParentNo = "0";

			ntxs.DeviceNo = "30000";
			ntxs.DeviceParentNo = "0";

			VTS_ROOT = new TreeNode("ROOT");
			REAL_DEVICE = new TreeNode("Devices");
			GROUP_DEVICE = new TreeNode("Groups");
			NT_DEVICE = new TreeNode("Windows");

			VTS_ROOT.Tag = roots;
			REAL_DEVICE.Tag = reals;
			GROUP_DEVICE.Tag = groups;
			NT_DEVICE.Tag = ntxs;

			SelectImageIndex(VTS_ROOT, roots.DeviceType);
			SelectImageIndex(REAL_DEVICE, reals.DeviceType);
			SelectImageIndex(GROUP_DEVICE, groups.DeviceType);
			SelectImageIndex(NT_DEVICE, ntxs.DeviceType);

			DeviceTree.Nodes.Add(VTS_ROOT);
			VTS_ROOT.Nodes.Add(REAL_DEVICE);
			VTS_ROOT.Nodes.Add(GROUP_DEVICE);
			// Insert at 0 keeps Windows above the devices that RecursiveTree adds later.
			REAL_DEVICE.Nodes.Insert(0, NT_DEVICE);

			// The view starts with ROOT selected, so the menu first shows the base layout.
			mSelectedDevice = VTS_ROOT;
			DeviceTree.SelectedNode = VTS_ROOT;

			VTS_ROOT.Expand();
			REAL_DEVICE.Expand();
		}

		/// <summary>
		/// For each list item whose parent number equals pNode's DeviceNo, adds a child node and
		/// recurses into it. The whole list is scanned again at each node. For example, items 10001
		/// (parent 10000) and 10002 (parent 10001) end up as Devices &gt; 10001 &gt; 10002.
		/// </summary>
		private void RecursiveTree(TreeNode pNode, ArrayList list)
		{
			for(int i=0; i<list.Count; i++)
			{
				DEVICE_INFO tDevice = (DEVICE_INFO) list[i];
				
				if(((DEVICE_INFO) pNode.Tag).DeviceNo.Equals(tDevice.DeviceParentNo))
				{
					TreeNode node = new TreeNode(tDevice.DeviceName);
					node.Tag = tDevice;
					SelectImageIndex(node, tDevice.DeviceType);
					pNode.Nodes.Add(node);
					RecursiveTree(node, list);
				}
					
			}
		}

		/// <summary>
		/// Reads the node's Tag, so it must be called after the Tag is set. The image is the type's
		/// position in NodeList. A cluster device whose active member is "A" gets image 11 and "B"
		/// gets image 12, and the tag's DeviceIP becomes that member's address. The tag is written
		/// back so the node holds the new address. An unknown type leaves the image unchanged.
		/// </summary>
		private void SelectImageIndex(TreeNode thisNode, string nodeType)
		{
			for(int i=0; i<this.NodeList.Length; i++)
			{
				if(nodeType.Equals(NodeList[i]))
				{
					DEVICE_INFO tempDevice = (DEVICE_INFO) thisNode.Tag;
					if(tempDevice.IsCluster)
					{
						if(tempDevice.DeviceCluster.ClusterVTS_IsOn.Equals("A"))
						{
							thisNode.ImageIndex = 11;
							thisNode.SelectedImageIndex = 11;
							tempDevice.DeviceIP = tempDevice.DeviceCluster.ClusterVTS_A;
							thisNode.Tag = tempDevice;
						}
						else if(tempDevice.DeviceCluster.ClusterVTS_IsOn.Equals("B"))
						{
							thisNode.ImageIndex = 12;
							thisNode.SelectedImageIndex = 12;
							tempDevice.DeviceIP = tempDevice.DeviceCluster.ClusterVTS_B;
							thisNode.Tag = tempDevice;
						}
						else
						{
							thisNode.ImageIndex = i;
							thisNode.SelectedImageIndex = i;
						}
					}
					else
					{
						thisNode.ImageIndex = i;
						thisNode.SelectedImageIndex = i;
					}
				}
			}
		}

		/// <summary>
		/// DeviceTree Event Handler
		/// </summary>

		private void DeviceTree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{

			// A click on the node already in mSelectedDevice does nothing. Otherwise the clicked
			// node is selected and the change is raised with reload false. If the tree's selection
			// changes, assigning SelectedNode also raises AfterSelect, which raises the event with
			// reload true first. Any exception, for example when mSelectedDevice is null after
			// DestoryTreeView, is caught and the click is ignored.
			try
			{
				if(!IsLogin) ExecSelectedNonChange();
				
				Point clickedPoint = new Point(e.X, e.Y);
				if(DeviceTree.GetNodeAt(clickedPoint) != null)
				{
					if (mSelectedDevice.Equals(DeviceTree.GetNodeAt(clickedPoint))) return;
					mSelectedDevice = DeviceTree.GetNodeAt(clickedPoint);

					DeviceTree.SelectedNode = mSelectedDevice;
					DEVICE_INFO tempDevice = (DEVICE_INFO)mSelectedDevice.Tag;
					ExecSelectDeviceChange(false);
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Raised with the selected node's type, memo, node, cluster flag and reload value. If
		/// nothing is selected, it is raised with empty arguments.
		/// </summary>
		public delegate void SelectDeviceChangeEventHandler(object sender, SelectDeviceChangeEventArgs e);
		public event SelectDeviceChangeEventHandler SelectDeviceChange;

		/// <summary>
		/// Stores the IP and the DeviceEx2/DeviceEx4 fields through CMConnection. It then puts
		/// Device into the tag of every node under Devices with the same DeviceNo, including nodes
		/// in the Windows branch. Last, it raises the change again for the current selection.
		/// </summary>
		public void SetDeviceInfoChange(DEVICE_INFO Device)
		{
			CMConnection.GetInstance().ReplaceDeviceIP(Device.DeviceNo, Device.DeviceIP);
			CMConnection.GetInstance().ReplaceDeviceProtocol(Device.DeviceNo, Device.DeviceEx2, Device.DeviceEx4, false);
			
			foreach(TreeNode Node in REAL_DEVICE.Nodes)
			{
				ReplaceNodeDevice(Node, Node, Device);
			}
			
			ExecSelectDeviceChange(false);

		}

		private void ReplaceNodeDevice(TreeNode CurrNode, TreeNode ParentNode, DEVICE_INFO Device)
		{
			try 
			{
				// If reading a tag throws, the error is ignored and the walk still goes on into
				// that node's children.
				if(((DEVICE_INFO) CurrNode.Tag).DeviceNo.Equals(Device.DeviceNo))
				{
					CurrNode.Tag = Device;
				}
			} 
			catch (Exception) 
			{
			}

			foreach(TreeNode Node in CurrNode.Nodes)
			{
				ReplaceNodeDevice(Node, CurrNode, Device);
			}
		}

		/// <summary>
		/// The node among Nodes and their children whose tag has the DeviceNo, or null.
		/// </summary>
		private TreeNode FindDeviceNode(TreeNodeCollection Nodes, string DeviceNo)
		{
			foreach(TreeNode Node in Nodes)
			{
				// Depth-first: each node is tested before its children, so the first match in tree
				// order wins.
				if(DeviceNo.Equals(((DEVICE_INFO) Node.Tag).DeviceNo))
					return Node;
				TreeNode Found = FindDeviceNode(Node.Nodes, DeviceNo);
				if(Found != null)
					return Found;
			}
			return null;
		}

		/// <summary>
		/// Public way to raise the change for the current selection. Posted work from the check
		/// pass calls it with reload true.
		/// </summary>
		public void SetDeviceChange(bool reload)
		{
			ExecSelectDeviceChange(reload);
		}


		/// <summary>
		/// Empties the menu and raises the event with default arguments. If nobody handles
		/// SelectDeviceChange, it does nothing, and the menu is not cleared either.
		/// </summary>
		private void ExecSelectedNonChange()
		{
			if (SelectDeviceChange != null)
			{
				CMControl.SelectDeviceChangeEventArgs e = new SelectDeviceChangeEventArgs();

				DeviceView_SelectDeviceChange("", false);
				// Event Handling will occur.
				SelectDeviceChange(this, e);
			}
		}

		/// <summary>
		/// The menu is updated before handlers run, so they see the new enabled states. If nobody
		/// handles SelectDeviceChange, the menu is emptied whatever is selected.
		/// </summary>
		private void ExecSelectDeviceChange(bool reload)
		{
			if (SelectDeviceChange != null)
			{
				CMControl.SelectDeviceChangeEventArgs e = new SelectDeviceChangeEventArgs();
				// Throws when mSelectedDevice is null. Callers reach this only after a node has
				// been selected.
				DEVICE_INFO tempDevice = (DEVICE_INFO)mSelectedDevice.Tag;

				// Make Argument For Event Handling
				e.NodeType = tempDevice.DeviceType;
				e.Memo = tempDevice.DeviceMemo;
				e.Node = mSelectedDevice;
				e.Reload = reload;
				e.IsCluster = tempDevice.IsCluster;

				DeviceView_SelectDeviceChange(tempDevice.DeviceType, tempDevice.IsCluster);
				// Event Handling will occur.
				SelectDeviceChange(this, e);
			}
			else
			{
				DeviceView_SelectDeviceChange("", false);
			}
		}

		/// <summary>
		/// Finds the handler by upper-cased text with '&amp;' removed, so "R&amp;ename" becomes
		/// "RENAME". Texts with no case, such as "CONNECT", "COMMAND" or separators, do nothing.
		/// The item's Enabled state is not checked, and any menu item with a matching text reaches
		/// these handlers; for example, "Add Device" goes to the Windows add.
		/// </summary>
		public void ExecMenuItem(MenuItem Item)
		{
			switch (Item.Text.ToUpper().Replace("&",""))
			{
				case "CONNECT ALL":
					Mnu_DeviceConnectAll_Click(Item, null);
					break;
				case "PROBE...":
					Mnu_DeviceProbe_Click(Item, null);
					break;
				case "GET PARAMETERS...":
					Mnu_DeviceGetParameter_Click(Item, null);
					break;
				case "UPGRADE FIRMWARE...":
					Mnu_DeviceFirmware_Click(Item, null);
					break;
				case "REBOOT":
					Mnu_DeviceCommandReboot_Click(Item, null);
					break;
				case "WEB INTERFACE HTTP":
					Mnu_DeviceConnectHTTP_Click(Item, null);
					break;
				case "WEB INTERFACE HTTPS":
					Mnu_DeviceConnectHTTPS_Click(Item, null);
					break;
				case "TELNET/SSH/RAW":
					Mnu_DeviceConnectTelnet_Click(Item, null);
					break;
				case "NEW GROUP":
					Mnu_DeviceNewGroup_Click(Item, null);
					break;
				case "RENAME":
					Mnu_DeviceRename_Click(Item, null);
					break;
				case "REMOVE":
					Mnu_DeviceRemove_Click(Item, null);
					break;
				case "ADD GROUP DEVICE":
					Mnu_DeviceAddGroupDevice_Click(Item, null);
					break;
				case "ADD PORT":
					Mnu_DeviceAddGroupPort_Click(Item, null);
					break;
				case "ADD DEVICE":
					Mnu_DeviceAddNTDevice_Click(Item, null);
					break;
				case "ADD SERVER":
					Mnu_DeviceAddNTServer_Click(Item, null);
					break;
				case "MEMO...":
					Mnu_DeviceMemo_Click(Item, null);
					break;
			}
		}

		/// <summary>
		/// Opens every port of the selected device. NTXP ports start the remote access program with
		/// "/v:&lt;DestIP&gt; /w:1024 /h:768". Other ports raise ConsoleConnect with their local
		/// address, port and protocol. The parent Connect item is also wired here.
		/// </summary>
		private void Mnu_DeviceConnectAll_Click(object sender, System.EventArgs e)
		{	
			if (mSelectedDevice == null) return;
			
			DEVICE_INFO tempDevice = (DEVICE_INFO) mSelectedDevice.Tag;

			ArrayList PortList = CMConnection.GetInstance().GetDevicePort(tempDevice.DeviceNo);
			for (int i=0; i<PortList.Count; i++)
			{
				PORT_INFO p_info = (PORT_INFO) PortList[i];
				// When the program path is empty, a message is shown and the loop stops, so the
				// remaining ports are not opened.
				if (p_info.DeviceType.Equals("NTXP"))
				{
					if (!CMSystem.SYSTEM_REMOTE_ACCESS_PATH.Equals(""))
					{
						string dargument = "/v:" + p_info.DestIP + " /w:1024 /h:768";

						ProcessStartInfo psInfo = new ProcessStartInfo(CMSystem.SYSTEM_REMOTE_ACCESS_PATH);
						psInfo.WindowStyle = ProcessWindowStyle.Normal;
						psInfo.Arguments = dargument;
						System.Diagnostics.Process.Start(psInfo);
					}
					else
					{
						MessageBox.Show("Remote Desktop 프로그램이 설정되어있지 않습니다.\n[Tools -> Preference -> X-Window/Remote Desktop -> Remote Access -> Path]", 
							"VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
				}
				else
				{
					try
					{
						// "0" is put in front so an empty protocol parses as 0; "3" becomes "03",
						// which is 3. A parse failure shows a message for that port, and the loop
						// goes on.
						ExecConsoleConnect(p_info.PortName, p_info.LocalIP, 
							int.Parse(p_info.LocalPort), 
							int.Parse("0" + p_info.LocalProtocol), null);
					}
					catch (Exception)
					{	MessageBox.Show("연결 정보가 정확하지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);	}
				}
			}
		}

		private void Mnu_DeviceProbe_Click(object sender, System.EventArgs e)
		{
			CMControl.Dialog.CMProbeDlg dlg = new CMControl.Dialog.CMProbeDlg(this);
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// The dialog gets a device name only when a REAL_DEV is selected; otherwise it gets an
		/// empty name. This reads the tree's SelectedNode rather than mSelectedDevice.
		/// </summary>
		private void Mnu_DeviceGetParameter_Click(object sender, System.EventArgs e)
		{
			CMControl.Dialog.CMPGetParamDlg dlg = new CMControl.Dialog.CMPGetParamDlg(this);
			
			if(DeviceTree.SelectedNode != null)
			{
				DEVICE_INFO Device = (DEVICE_INFO) DeviceTree.SelectedNode.Tag;
				if(Device.DeviceType.Equals("REAL_DEV"))
					dlg.strSelectDeviceName = Device.DeviceName;
				else
					dlg.strSelectDeviceName = "";
			}
			else
			{
				dlg.strSelectDeviceName = "";
			}
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Builds a plink call of the form ' -l "&lt;id&gt;" -pw "&lt;password&gt;" "&lt;ip&gt;"
		/// /sbin/reboot ', asks the user to confirm, then hands the call to CMSysCommander.
		/// SYSTEM_PATH is joined directly to "lib\\plink.exe", so it must end with a path
		/// separator.
		/// </summary>
		private void Mnu_DeviceCommandReboot_Click(object sender, System.EventArgs e)
		{
			string cmd = CMSystem.SYSTEM_PATH + "lib\\plink.exe";
			string param = "";

			DEVICE_INFO tDevice = (DEVICE_INFO) mSelectedDevice.Tag;

			param = " -l " + QuoteArgument(tDevice.DeviceLoginID)
				+ " -pw " + QuoteArgument(tDevice.DevicePasswd)
				+ " " + QuoteArgument(tDevice.DeviceIP) + " /sbin/reboot ";

			DialogResult dr = MessageBox.Show("Reboot 작업은 시간이 수분 걸릴 수 있습니다.\n계속 진행하시겠습니까?", "VTS Manager",
												MessageBoxButtons.YesNo, 
												MessageBoxIcon.Question);
			if(dr == DialogResult.No) return;

			try
			{	
				CMSysCommander sys = new CMSysCommander();
				sys.Command = cmd;
				sys.Parameter = param;
				sys.SetCommander();
			}
			catch (Exception)
			{
				MessageBox.Show(this, "Reboot 작업을 하는 도중 오류가 발생하였습니다.");
			}
		}

		/// <summary>
		/// Quotes one argument for the Windows command-line rules. Backslashes in front of a quote
		/// are doubled and the quote is escaped. Trailing backslashes are doubled because the
		/// closing quote follows them. Null becomes "". For example, ab"c gives "ab\"c", and x\
		/// gives "x\\".
		/// </summary>
		private static string QuoteArgument(string value)
		{
			if (value == null) value = "";
			string escaped = System.Text.RegularExpressions.Regex.Replace(value, @"(\\*)""", @"$1$1\""");
			escaped = System.Text.RegularExpressions.Regex.Replace(escaped, @"(\\+)$", @"$1$1");
			return "\"" + escaped + "\"";
		}

		/// <summary>
		/// Opens the selected device's address over http in IEXPLORE.EXE.
		/// </summary>
		private void Mnu_DeviceConnectHTTP_Click(object sender, System.EventArgs e)
		{
			DEVICE_INFO tempDevice = (DEVICE_INFO) mSelectedDevice.Tag;
			string dargument = "http://" + tempDevice.DeviceIP + "/";

			ProcessStartInfo psInfo = new ProcessStartInfo("IEXPLORE.EXE");
			psInfo.WindowStyle = ProcessWindowStyle.Normal;
			psInfo.Arguments = dargument;

			System.Diagnostics.Process.Start(psInfo);
		}

		/// <summary>
		/// Same as the HTTP action, but with an https address.
		/// </summary>
		private void Mnu_DeviceConnectHTTPS_Click(object sender, System.EventArgs e)
		{
			DEVICE_INFO tempDevice = (DEVICE_INFO) mSelectedDevice.Tag;
			string dargument = "https://" + tempDevice.DeviceIP + "/";

			ProcessStartInfo psInfo = new ProcessStartInfo("IEXPLORE.EXE");
			psInfo.WindowStyle = ProcessWindowStyle.Normal;
			psInfo.Arguments = dargument;

			System.Diagnostics.Process.Start(psInfo);
		}

		/// <summary>
		/// Protocol comes from DeviceEx2: "3" gives 3, "4" gives 4, anything else gives 0. The port
		/// is DeviceEx4 when it is set. Otherwise the default is 23, 22 or 80 for DeviceEx2 "0",
		/// "3" or "4", and any other value keeps 23. For example, DeviceEx2 "3" with an empty
		/// DeviceEx4 gives protocol 3 and port 22. A bad DeviceEx4 is dropped without a message; an
		/// error while raising the event shows one.
		/// </summary>
		private void Mnu_DeviceConnectTelnet_Click(object sender, System.EventArgs e)
		{
			DEVICE_INFO tDevice = (DEVICE_INFO) mSelectedDevice.Tag;
			string name = tDevice.DeviceName;
			int port = 23; int protocol = 0;
			try
			{
				if (tDevice.DeviceEx2.Equals("3")) protocol = 3;
				else if (tDevice.DeviceEx2.Equals("4")) protocol = 4;

				if (tDevice.DeviceEx4.Equals(""))
				{
					switch(tDevice.DeviceEx2)
					{
						case "0": port = 23; break;
						case "3": port = 22; break;
						case "4": port = 80; break;
					}
				}
				else
				{
					port = int.Parse(tDevice.DeviceEx4);
				}
				
				try
				{
					ExecConsoleConnect(name, tDevice.DeviceIP, port, 
																protocol, "DEVICE");
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.StackTrace);
					MessageBox.Show("연결 정보가 정확하지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);	
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same selection rule as Get Parameters, but this dialog is not given the view.
		/// </summary>
		private void Mnu_DeviceFirmware_Click(object sender, System.EventArgs e)
		{
			CMControl.Dialog.CMUpgradeFirmwareDlg dlg = new CMControl.Dialog.CMUpgradeFirmwareDlg();
			
			if(DeviceTree.SelectedNode != null)
			{
				DEVICE_INFO Device = (DEVICE_INFO) DeviceTree.SelectedNode.Tag;
				if(Device.DeviceType.Equals("REAL_DEV"))
					dlg.strSelectDeviceName = Device.DeviceName;
				else
					dlg.strSelectDeviceName = "";
			}
			else
			{
				dlg.strSelectDeviceName = "";
			}
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Passes false and the selected node's tag to AddDevice. The new node goes under the
		/// selected one and becomes the selection, which raises AfterSelect.
		/// </summary>
		private void Mnu_DeviceNewGroup_Click(object sender, System.EventArgs e)
		{
			DEVICE_INFO tempDevice = (DEVICE_INFO)mSelectedDevice.Tag;
			DEVICE_INFO newDevice =CMConnection.GetInstance().AddDevice(false, tempDevice);
			// A failed insert gives no device, and no node is added.
			if (newDevice.DeviceNo == null)
			{
				MessageBox.Show("추가 작업도중 오류가 발생하였습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			TreeNode newTreeNode = new TreeNode(newDevice.DeviceName);
			newTreeNode.Tag = newDevice;
			
			SelectImageIndex(newTreeNode, newDevice.DeviceType);

			mSelectedDevice.Nodes.Add(newTreeNode);
			mSelectedDevice.Expand();
			
			mSelectedDevice = newTreeNode;
			DeviceTree.SelectedNode = mSelectedDevice;

		}

		/// <summary>
		/// Stores the login ID and password in the selected node's tag and through
		/// ReplaceDeviceInfo. With no selection, it does nothing.
		/// </summary>
		internal void SetDeviceLoginInfo(string login_id, string pwd)
		{
			if (mSelectedDevice != null)
			{
				DEVICE_INFO tempDevice = (DEVICE_INFO)mSelectedDevice.Tag;
				tempDevice.DeviceLoginID = login_id;
				tempDevice.DevicePasswd = pwd;
				CMConnection.GetInstance().ReplaceDeviceInfo(tempDevice);
				mSelectedDevice.Tag = tempDevice;
			}			
		}

		/// <summary>
		/// Label editing stays on only until AfterLabelEdit turns it off, so this action is the
		/// only way to rename. If no node is selected, BeginEdit throws; the error is printed and
		/// nothing happens.
		/// </summary>
		private void Mnu_DeviceRename_Click(object sender, System.EventArgs e)
		{
			// Enable the TreeView label editing.
			DeviceTree.LabelEdit = true;
			// Init Begin Edit on the selected node.
			try 
			{
				mSelectedDevice.BeginEdit(); 
			} 
			catch (Exception tEx) 
			{
				Console.WriteLine(tEx.StackTrace);
			}
		}

		/// <summary>
		/// The list holds the node's own number, then all of its descendants in pre-order, so a
		/// count above 1 means it has children and brings the stronger warning. For example, a
		/// group with two devices gives 3 numbers. The change event is raised while the node is
		/// still selected. Each number is removed through CMConnection, then the node leaves the
		/// tree.
		/// </summary>
		private void Mnu_DeviceRemove_Click(object sender, System.EventArgs e)
		{	
			if (mSelectedDevice == null) return;

			DEVICE_INFO tempDevice = (DEVICE_INFO)mSelectedDevice.Tag;
			ArrayList ChildList = GetChildList(mSelectedDevice);
			string warningMsg = "정말로 삭제를 하시겠습니까?"; 
			if (ChildList.Count > 1) warningMsg = "삭제 하게되면 하위 포함된 항목들도 삭제됩니다.\n정말로 삭제를 하시겠습니까?";
			DialogResult result = MessageBox.Show(warningMsg, "VTS Manager", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
			if (result == DialogResult.Cancel) return;
			
			ExecSelectDeviceChange(false);
			for (int count=0; count<ChildList.Count; count++)
			{
				string deviceNo = (string) ChildList[count];
				CMConnection.GetInstance().RemoveDevice(deviceNo);
			}

			mSelectedDevice.Remove();
		}

		/// <summary>
		/// The list starts with the node itself, so it is never empty.
		/// </summary>
		private ArrayList GetChildList(TreeNode CurrNode)
		{
			TreeNodeCollection ChildNodes = CurrNode.Nodes;
			ArrayList ChildList = new ArrayList();

			DEVICE_INFO Device = (DEVICE_INFO) CurrNode.Tag;
			ChildList.Add(Device.DeviceNo);

			foreach(TreeNode Node in ChildNodes)
			{
				SearchRecursiveChild(ChildList, Node, Node);
			}

			return ChildList;
		}

		private void SearchRecursiveChild(ArrayList ChildList, TreeNode CurrNode, TreeNode ParentNode)
		{
			DEVICE_INFO Device = (DEVICE_INFO) CurrNode.Tag;
			ChildList.Add(Device.DeviceNo);
			foreach(TreeNode Node in CurrNode.Nodes)
			{
				SearchRecursiveChild(ChildList, Node, CurrNode);
			}
		}


		/// <summary>
		/// Same as New Group, except AddDevice gets true. The new node goes under the selected one
		/// and becomes the selection.
		/// </summary>
		private void Mnu_DeviceAddGroupDevice_Click(object sender, System.EventArgs e)
		{
			DEVICE_INFO tempDevice = (DEVICE_INFO)mSelectedDevice.Tag;
			DEVICE_INFO newDevice = 
				CMConnection.GetInstance().AddDevice(true, tempDevice);
			// A failed insert gives no device, and no node is added.
			if (newDevice.DeviceNo == null)
			{
				MessageBox.Show("추가 작업도중 오류가 발생하였습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			TreeNode newTreeNode = new TreeNode(newDevice.DeviceName);
			newTreeNode.Tag = newDevice;
			
			SelectImageIndex(newTreeNode, newDevice.DeviceType);

			mSelectedDevice.Nodes.Add(newTreeNode);
			mSelectedDevice.Expand();

			
			mSelectedDevice = newTreeNode;
			DeviceTree.SelectedNode = mSelectedDevice;
		}

		/// <summary>
		/// Opens the port dialog, which gets this view.
		/// </summary>
		private void Mnu_DeviceAddGroupPort_Click(object sender, System.EventArgs e)
		{
			CMGroupPortDlg dlg = new CMGroupPortDlg(this);
			dlg.ShowDialog(this);
			
		}

		private void Mnu_DeviceAddNTDevice_Click(object sender, System.EventArgs e)
		{
			DEVICE_INFO tempDevice = (DEVICE_INFO)mSelectedDevice.Tag;
			DEVICE_INFO newDevice = 
				CMConnection.GetInstance().AddDevice(true, tempDevice);
			// A failed insert gives no device, and no node is added.
			if (newDevice.DeviceNo == null)
			{
				MessageBox.Show("추가 작업도중 오류가 발생하였습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			TreeNode newTreeNode = new TreeNode(newDevice.DeviceName);
			newTreeNode.Tag = newDevice;
			
			SelectImageIndex(newTreeNode, newDevice.DeviceType);

			mSelectedDevice.Nodes.Add(newTreeNode);
			mSelectedDevice.Expand();

			
			mSelectedDevice = newTreeNode;
			DeviceTree.SelectedNode = mSelectedDevice;

		}

		private void Mnu_DeviceAddNTServer_Click(object sender, System.EventArgs e)
		{
			CMWindowServerDlg dlg = new CMWindowServerDlg(this);
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Opens the memo dialog with the selected node's current memo. SetMemo below stores a new
		/// memo for the selected node.
		/// </summary>
		private void Mnu_DeviceMemo_Click(object sender, System.EventArgs e)
		{
			CMMemoDlg dlg = new CMMemoDlg(this, "DEVICE");
			DEVICE_INFO tDevice = (DEVICE_INFO) mSelectedDevice.Tag;

			dlg.SetMemo(tDevice.DeviceMemo);
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Updates the tag, stores it through ReplaceDeviceInfo, then raises the change so
		/// listeners get the new text in e.Memo.
		/// </summary>
		public void SetMemo(string memo)
		{
			DEVICE_INFO tempDevice = (DEVICE_INFO)mSelectedDevice.Tag;
			tempDevice.DeviceMemo = memo;
			mSelectedDevice.Tag = tempDevice;
			CMConnection.GetInstance().ReplaceDeviceInfo(tempDevice);
			ExecSelectDeviceChange(false);
		}

		/// <summary>
		/// Adds the node directly under Devices, whatever parent number the device holds. Nothing
		/// is stored through CMConnection here.
		/// </summary>
		public void AddProbeDevice(DEVICE_INFO Device)
		{            
			TreeNode newTreeNode = new TreeNode(Device.DeviceName);
			newTreeNode.Tag = Device;

			SelectImageIndex(newTreeNode, Device.DeviceType);
			REAL_DEVICE.Nodes.Add(newTreeNode);
		}
		/// <summary>
		/// Walks the whole tree from its top nodes.
		/// </summary>
		public void SaveDeviceInfo()
		{
			SaveTree(DeviceTree);
		}

		
		private void SaveTree(TreeView DeviceCtrl)
		{
			TreeNodeCollection BaseNodes = DeviceCtrl.Nodes;
			
			foreach(TreeNode Node in BaseNodes)
			{
				SaveNodeRecursive(Node, Node);
			}

		}

		/// <summary>
		/// Every node that is not a category is stored with its current parent's tag, so moves made
		/// by dragging are saved. The top call passes ROOT as its own parent, and ROOT is skipped.
		/// </summary>
		private void SaveNodeRecursive(TreeNode CurrNode, TreeNode ParentNode)
		{
			DEVICE_INFO tempDevice = (DEVICE_INFO) CurrNode.Tag;
			if (!tempDevice.DeviceType.Equals("ROOT") && !tempDevice.DeviceType.Equals("REAL") 
				&& !tempDevice.DeviceType.Equals("NTXP") && !tempDevice.DeviceType.Equals("VTAL"))
			{
				CMConnection.GetInstance().
					UpdateDeviceInfo((DEVICE_INFO)ParentNode.Tag, (DEVICE_INFO)CurrNode.Tag);
			}

			foreach(TreeNode Node in CurrNode.Nodes)
			{
				SaveNodeRecursive(Node, CurrNode);
			}
		}

		
		/// <summary>
		/// The label is null when the edit is cancelled, and then nothing changes. A name that is
		/// already taken shows a message, and CancelEdit keeps the old text. Otherwise the tag, the
		/// node text and the stored name all change.
		/// </summary>
		private void DeviceTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// Disable the TreeView label editing.
			DeviceTree.LabelEdit = false;
			if (e.Label != null)
			{
				DEVICE_INFO Device = (DEVICE_INFO) e.Node.Tag;
				if (ExistNodeName(Device, e.Label))
				{
					System.Windows.Forms.MessageBox.Show(e.Label + " 해당 장비명을 사용하는 장비가 이미 등록되어있습니다.", "VTS Manager",
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					e.CancelEdit = true;
					return;
				}
				Device.DeviceName = e.Label;

				e.Node.Tag = Device;
				e.Node.Text = Device.DeviceName;

				CMConnection.GetInstance().RenameDeviceName(Device);
			}
		}

		/// <summary>
		/// Looks only at the list for the node's family, the first four characters of its type. The
		/// match is case-sensitive, and the device's own entry is skipped by DeviceNo, so keeping
		/// the same name passes.
		/// </summary>
		private bool ExistNodeName(DEVICE_INFO Device, string new_name)
		{
			ArrayList device_list = 
				CMConnection.GetInstance().GetDeviceList(Device.DeviceType.Substring(0, 4));
			for (int count=0; count<device_list.Count; count++)
			{
				DEVICE_INFO temp = (DEVICE_INFO)device_list[count];
				if (temp.DeviceName.Equals(new_name) && (!temp.DeviceNo.Equals(Device.DeviceNo)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The argument is compared with DeviceIP, not the name. The first match in the REAL list
		/// wins. When nothing matches, a new, empty DEVICE_INFO is returned instead of null.
		/// </summary>
		public DEVICE_INFO FindDevice(string devicename)
		{
			DEVICE_INFO tempDevice = new DEVICE_INFO();
			ArrayList DeviceList = CMConnection.GetInstance().GetDeviceList("REAL");
			for (int count=0; count<DeviceList.Count; count++)
			{
				DEVICE_INFO tDevice = (DEVICE_INFO)DeviceList[count];
				if (tDevice.DeviceIP.Equals(devicename))
				{
					tempDevice = tDevice;
					break;
				}
			}
			return tempDevice;
		}

		/// <summary>
		/// Throws when no node is selected.
		/// </summary>
		public DEVICE_INFO GetDevice()
		{
			return (DEVICE_INFO)mSelectedDevice.Tag;
		}

		#endregion

		#region " 장비 Console 접속 함수 "

		public delegate void ConsoleConnectEventHandler(object sender, ConsoleConnectEventArgs e);
		public event ConsoleConnectEventHandler ConsoleConnect;
		
		#endregion

		/// <summary>
		/// The address goes to HostName and the name to Title. type is "DEVICE" for the
		/// single-device connect and null for each port from Connect All. If nobody handles
		/// ConsoleConnect, nothing happens.
		/// </summary>
		public void ExecConsoleConnect(string name, string ip, int port, int protocol, string type)
		{
			if (ConsoleConnect != null)
			{
				CMControl.ConsoleConnectEventArgs e = new ConsoleConnectEventArgs();

				e.HostName = ip;
				e.Title = name;
				e.Port = port;
				e.Protocol = protocol;
				e.Console = type;
				
				ConsoleConnect(this, e);
			}
		}

		/// <summary>
		/// Aborts a pass that is still running, then starts a new one on a background thread, which
		/// does not keep the process alive on exit.
		/// </summary>
		private void PingTimer_Tick(object sender, System.EventArgs e)
		{
			if(CheckThread != null)
			{
				if(CheckThread.IsAlive)
				{
					CheckThread.Abort();
				}
				CheckThread = null;
			}
			
			CheckThread = new System.Threading.Thread(new System.Threading.ThreadStart(OnCheckDevice));
			CheckThread.IsBackground = true;
			CheckThread.Start();
		}

		/// <summary>
		/// Starts from the children of Devices, so the Windows branch is walked too. An abort ends
		/// the thread without error.
		/// </summary>
		private void OnCheckDevice()
		{
			try
			{
				foreach(TreeNode Node in REAL_DEVICE.Nodes)
				{
					CheckNode(Node, Node);
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Each REAL_DEV is pinged with a 5-second timeout, one after another. With the default
		/// 10000 ms interval, two unreachable devices already fill a whole period, and the next
		/// tick aborts the pass. Pings and switching run on the check thread; each change of a
		/// node, the tree save and the change event are handed to the UI thread, which owns the tree.
		/// </summary>
		private void CheckNode(TreeNode CurrNode, TreeNode ParentNode)
		{
			try
			{
				DEVICE_INFO Device = ((DEVICE_INFO) CurrNode.Tag);
				// Only REAL_DEV nodes are pinged; every other node is only recursed into.
				if(Device.DeviceType.Equals("REAL_DEV"))
				{
					CMControl.Library.CMPing ping = new Library.CMPing();
					ping.Open();
					bool PingOver = ping.Send(Device.DeviceIP, new TimeSpan(0,0,5));
					ping.Close();
					// Reachable cluster devices keep their current member: "A" stays on A, and
					// anything else goes to B. For example, an empty active flag becomes B.
					if(PingOver)
					{
						if(Device.IsCluster)
						{
							if(Device.DeviceCluster.ClusterVTS_IsOn.Equals("A"))
							{
								Device.DeviceIP = Device.DeviceCluster.ClusterVTS_A;
								CMConnection.GetInstance().ReplaceDeviceIP(Device.DeviceNo, Device.DeviceIP);
								Device.DeviceCluster.ClusterVTS_IsOn = "A";
								this.BeginInvoke(new MethodInvoker(delegate { CurrNode.ImageIndex = 11; CurrNode.SelectedImageIndex = 11; }));
							}
							else
							{
								Device.DeviceIP = Device.DeviceCluster.ClusterVTS_B;
								CMConnection.GetInstance().ReplaceDeviceIP(Device.DeviceNo, Device.DeviceIP);
								Device.DeviceCluster.ClusterVTS_IsOn = "B";
								this.BeginInvoke(new MethodInvoker(delegate { CurrNode.SelectedImageIndex = 12; CurrNode.ImageIndex = 12; }));
							}
							this.BeginInvoke(new MethodInvoker(delegate { SetDeviceChange(true); }));
							
						}
						else
						{
							// Image 3 is the REAL_DEV image from NodeList.
							this.BeginInvoke(new MethodInvoker(delegate { CurrNode.SelectedImageIndex = 3; CurrNode.ImageIndex = 3; }));
						}
					}
					else
					{
						if(Device.IsCluster)
						{

							CMLogManager.GetInstance().SetLog("Cluster Device : " + Device.DeviceIP + " unreachabled!");
							
							VMTerminal.VMClusterControl clusterControl = new VMTerminal.VMClusterControl(true);
							string offPort = "";
							string onPort = "";
							// The port pair follows the current member. If the flag is neither "A"
							// nor "B", both ports stay "".
							if(Device.DeviceCluster.ClusterVTS_IsOn.Equals("A"))
							{
								offPort = Device.DeviceCluster.ClusterVTS_PORT_B;
								onPort = Device.DeviceCluster.ClusterVTS_PORT_A;
							}
							else if(Device.DeviceCluster.ClusterVTS_IsOn.Equals("B"))
							{
								offPort = Device.DeviceCluster.ClusterVTS_PORT_A;
								onPort = Device.DeviceCluster.ClusterVTS_PORT_B;
							}
							
							
							bool isupOffLineStart = true;
							// With SYSTEM_CLUSTER_PRIMARY set to "YES", the controller is asked to
							// switch, and the member whose port it reports as on is adopted. If
							// that port matches neither member, the IP stays as it was. Otherwise
							// there is no switch call, and the member on the other side is
							// adopted: A goes to B, B goes to A, and an unknown flag goes to B.
							if(CMSystem.SYSTEM_CLUSTER_PRIMARY.Equals("YES"))
							{
								isupOffLineStart = false;
								// A port that does not parse throws here. Because the recursion is
								// inside the same try, that node's children are skipped in this
								// pass.
								clusterControl.Switch(Device.DeviceCluster.ClusterVTS_ID, Device.DeviceCluster.ClusterVTS_PWD, Device.DeviceCluster.ClusterVTS_Ip, int.Parse(Device.DeviceCluster.ClusterVTS_Port), offPort, onPort, isupOffLineStart);
								if(clusterControl.OnPort.Equals(Device.DeviceCluster.ClusterVTS_PORT_A))
								{
									Device.DeviceIP = Device.DeviceCluster.ClusterVTS_A;
									CMConnection.GetInstance().ReplaceDeviceIP(Device.DeviceNo, Device.DeviceIP);
									Device.DeviceCluster.ClusterVTS_IsOn = "A";
									this.BeginInvoke(new MethodInvoker(delegate { CurrNode.ImageIndex = 11; CurrNode.SelectedImageIndex = 11; }));
								}
								else if(clusterControl.OnPort.Equals(Device.DeviceCluster.ClusterVTS_PORT_B))
								{
									Device.DeviceIP = Device.DeviceCluster.ClusterVTS_B;
									CMConnection.GetInstance().ReplaceDeviceIP(Device.DeviceNo, Device.DeviceIP);
									Device.DeviceCluster.ClusterVTS_IsOn = "B";
									this.BeginInvoke(new MethodInvoker(delegate { CurrNode.ImageIndex = 12; CurrNode.SelectedImageIndex = 12; }));
								}
								CMLogManager.GetInstance().SetLog("Cluster Device : Device Switching Successfully!");
							}
							else
							{
								if(offPort.Equals(Device.DeviceCluster.ClusterVTS_PORT_A))
								{
									Device.DeviceIP = Device.DeviceCluster.ClusterVTS_A;
									CMConnection.GetInstance().ReplaceDeviceIP(Device.DeviceNo, Device.DeviceIP);
									Device.DeviceCluster.ClusterVTS_IsOn = "A";
									this.BeginInvoke(new MethodInvoker(delegate { CurrNode.ImageIndex = 11; CurrNode.SelectedImageIndex = 11; }));
								}
								else
								{
									Device.DeviceIP = Device.DeviceCluster.ClusterVTS_B;
									CMConnection.GetInstance().ReplaceDeviceIP(Device.DeviceNo, Device.DeviceIP);
									Device.DeviceCluster.ClusterVTS_IsOn = "B";
									this.BeginInvoke(new MethodInvoker(delegate { CurrNode.ImageIndex = 12; CurrNode.SelectedImageIndex = 12; }));
								}
								CMLogManager.GetInstance().SetLog("Cluster Device : Device Changed Successfully!");
							}
							
							// Posted updates run in the order they were posted. The image change
							// above lands before the tree is saved and the change is raised.
							this.BeginInvoke(new MethodInvoker(delegate {
							DeviceTree.Refresh();
							SaveDeviceInfo();
							SetDeviceChange(true);
							}));
						}
						else
						{
							// Image 10 is shown while a non-cluster device gives no reply.
							this.BeginInvoke(new MethodInvoker(delegate { CurrNode.SelectedImageIndex = 10; CurrNode.ImageIndex = 10; }));
							CMLogManager.GetInstance().SetLog(Device.DeviceName + "(" + Device.DeviceIP + ") Connection Refuse!");
							CMLogManager.GetInstance().SetLog(Device.DeviceIP + " unreachabled!");
						}
					}
					// The tag gets the changed device on the UI thread, after the image updates
					// posted above.
					this.BeginInvoke(new MethodInvoker(delegate { CurrNode.Tag = Device; }));
				}
				
				foreach(TreeNode Node in CurrNode.Nodes)
				{
					CheckNode(Node, CurrNode);
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
			}
			catch(Exception ex)
			{
				//접속예외: the cause is logged and the pass goes on with the next node.
				CMLogManager.GetInstance().SetLog(CurrNode.Text + " check failed : " + ex.Message);
			}
		}

		/// <summary>
		/// Runs for clicks, keys and selections made in code, always with reload true.
		/// </summary>
		private void DeviceTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			mSelectedDevice = e.Node;
			ExecSelectDeviceChange(true);
		}

		private void Mnu_DeviceConfSetServer_Click(object sender, System.EventArgs e)
		{
		
		}

		private void Mnu_ConfClustering_Click(object sender, System.EventArgs e)
		{
		
		}

		private void Mnu_CmdSwitch_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Finds the node by number under Devices, Windows branch included. It sets IsCluster, the
		/// IP and the image from the active flag: A gives image 11, B gives 12, and neither gives 3
		/// with no cluster. It then selects that node, saves the whole tree and raises the change
		/// with reload true. If checking is on, the ping timer starts again.
		/// </summary>
		internal void ChangeDeviceInfo(DEVICE_INFO Device)
		{
			// The node of the device given, whatever node is selected.
			mSelectedDevice = FindDeviceNode(REAL_DEVICE.Nodes, Device.DeviceNo);
			if(Device.DeviceCluster.ClusterVTS_IsOn.Equals("A"))
			{
				Device.IsCluster = true;
				Device.DeviceIP = Device.DeviceCluster.ClusterVTS_A;
				CMConnection.GetInstance().ReplaceDeviceIP(Device.DeviceNo, Device.DeviceIP);
				mSelectedDevice.ImageIndex = 11;
				mSelectedDevice.SelectedImageIndex = 11;
			}
			else if(Device.DeviceCluster.ClusterVTS_IsOn.Equals("B"))
			{
				Device.IsCluster = true;
				Device.DeviceIP = Device.DeviceCluster.ClusterVTS_B;
				CMConnection.GetInstance().ReplaceDeviceIP(Device.DeviceNo, Device.DeviceIP);
				mSelectedDevice.ImageIndex = 12;
				mSelectedDevice.SelectedImageIndex = 12;
			}
			else
			{
				Device.IsCluster = false;
				mSelectedDevice.ImageIndex = 3;
				mSelectedDevice.SelectedImageIndex = 3;
			}
			
			mSelectedDevice.Tag = Device;
			DeviceTree.SelectedNode = mSelectedDevice;
			DeviceTree.Refresh();
			SaveDeviceInfo();
			SetDeviceChange(true);
			if(CMSystem.SYSTEM_CHECK_DEVICE)
			{
				PingTimer.Start();
			}
		}
		public void RefreshTreeInformation(string type)
		{
			switch(type)
			{
				case "REAL":
					break;
				case "VTAL":
					break;
				case "NTXP":
					break;
			}			
		}

		/// <summary>
		/// Works for any selected node, group and category nodes included, through the
		/// Telnet/SSH/Raw action.
		/// </summary>
		private void DeviceTree_DoubleClick(object sender, System.EventArgs e)
		{
			if (mSelectedDevice != null)
			{
				Mnu_DeviceConnectTelnet_Click(this, new EventArgs());
			}
		}

		public delegate void TermColorChangeEventHandler(object sender, System.EventArgs e);
		public event TermColorChangeEventHandler TermColorChange;

		/// <summary>
		/// Raises TermColorChange. If nobody handles it, nothing happens.
		/// </summary>
		internal void SetTerminal()
		{
			if (TermColorChange != null)
				TermColorChange(this, new EventArgs());
		}

		public delegate void SaveRegistryEventHandler(object sender);
		public event SaveRegistryEventHandler SaveRegistry;
		/// <summary>
		/// Raises SaveRegistry. If nobody handles it, nothing happens.
		/// </summary>
		internal void SaveInformation()
		{
			if (SaveRegistry != null)
				SaveRegistry(this);
		}
	}
}
