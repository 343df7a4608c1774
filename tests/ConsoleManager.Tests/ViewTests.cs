/*
 * Drives the console manager's views on a shown form and checks each result both in the controls
 * and in the data file, which is read back through CMConnection. Every test starts from the
 * fixture's new program folder holding what AddData stores. Menu captions are sent through
 * ExecMenuItem, and protected event methods such as OnAfterLabelEdit, OnDragDrop and OnKeyDown are
 * invoked by reflection. Dialog handlers are called by name. The fixture's timer presses message
 * boxes with the current Reply, and AssertBox reads their texts from Boxes. Modal dialogs are
 * worked through Modal, while Preference dialogs are shown modeless and driven directly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CMControl;
using CMControl.Dialog;
using CMControl.Library;
using Xunit;
using static ConsoleManager.Tests.TestHelpers;

namespace ConsoleManager.Tests
{
	/// <summary>
	/// The device tree, the port list, their dialogs and the Preference panels, driven through their own
	/// menu dispatch and handlers on a shown form, each test on a new data file.
	/// </summary>
	public class ViewTests : ViewFixture
	{
		public ViewTests() : base("cmview-")
		{
		}

		protected override void AddData()
		{
			// Both settings start at NO in every test. The tools test expects SYSTEM_USE_XSTART
			// still to read NO after its save.
			CMSystem.SYSTEM_DEFAULT_TELNET = "NO";
			CMSystem.SYSTEM_USE_XSTART = "NO";
			// The parent numbers tie each device to a family root. Later assertions confirm 10000
			// for REAL, 30000 for NTXP and 50000 for VTAL.
			db.AddDevice(Dev("100001", "10000", "REAL_DEV", "vts1", "127.0.0.1"));
			db.AddDevice(Dev("100002", "10000", "REAL_DEV", "vts2", "127.0.0.2"));
			db.AddDevice(Dev("300001", "30000", "NTXP_DEV", "nt1", ""));
			db.AddDevice(Dev("500001", "50000", "VTAL_DEV", "grp1", ""));
			// Port takes the port number from the ID's eighth character on, so "10000001" gives
			// "1" and "10000002" gives "2". Both ports belong to vts1, so vts2 has none.
			db.AddPort(Port("10000001", "100001", "p1", "127.0.0.1", "7001"));
			db.AddPort(Port("10000002", "100001", "p2", "127.0.0.1", "7002"));
		}

		#region helpers
		private static void MouseDownOn(Control c, Rectangle r)
		{
			// The point lies 2 px inside the row's left edge, at half its height, so it falls on
			// the row's first cell. Calling OnMouseDown runs the control's own mouse-down
			// handling, which selects that row.
			Call(c, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, r.X + 2, r.Y + r.Height / 2, 0));
		}

		private PORT_INFO StoredPort(string device, int i)
		{
			// The index follows the order GetDevicePort returns, which the tests take to be the
			// order the ports were added.
			return (PORT_INFO)db.GetDevicePort(device)[i];
		}

		private void AssertBox(string text)
		{
			// Boxes alternates forms and texts, so Contains matches the text entries. Clearing it
			// makes the next AssertBox see only boxes shown after this one.
			Assert.Contains(text, Boxes.ToArray());
			Boxes.Clear();
		}

		private DEVICE_INFO StoredNo(string no)
		{
			// The lookup goes by number rather than name, because after SameNames two REAL devices
			// answer to "vts1".
			foreach (DEVICE_INFO d in db.GetDeviceList("REAL"))
				if (d.DeviceNo.Equals(no)) return d;
			// A blank record has a null DeviceNo, so a missing device fails assertions on its
			// fields rather than throwing.
			return new DEVICE_INFO();
		}

		/// <summary>Gives vts2 the name vts1 has.</summary>
		private void SameNames()
		{
			// RenameDeviceName stores the new name, after which Stored("REAL", "vts1") returns
			// whichever match GetDeviceList lists first.
			DEVICE_INFO two = Stored("REAL", "vts2");
			two.DeviceName = "vts1";
			db.RenameDeviceName(two);
		}
		#endregion

		[Fact]
		public void DeviceTreeNewGroupRenameRemoveAndNewDevices()
		{
			Select("Devices");
			// Menu builds a MenuItem from the caption, so the text must match the view's caption
			// exactly, including the '&' mnemonic.
			Menu(dv, "&New Group");
			TreeNode group = tree.SelectedNode;
			Assert.Equal("New Group", group.Text);
			Assert.Equal("REAL_GRP", Stored("REAL", "New Group").DeviceType);

			Menu(dv, "R&ename");
			// Menu "R&ename" starts the edit. Invoking OnAfterLabelEdit with a new label ends it
			// as the user would, and that is where the view validates and stores the name.
			Call(tree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(group, "racks"));
			Assert.Equal("racks", group.Text);
			Assert.Equal("10000", Stored("REAL", "racks").DeviceParentNo);
			// A name another device of the family holds is refused.
			Call(tree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(group, "vts1"));
			AssertBox("vts1 해당 장비명을 사용하는 장비가 이미 등록되어있습니다.");
			Assert.Equal("racks", group.Text);
			// The refused rename must leave the real vts1 record untouched, not just the group.
			Assert.Equal("100001", Stored("REAL", "vts1").DeviceNo);

			Select("Groups");
			Menu(dv, "Add Group Device");
			Assert.Equal("New Device", tree.SelectedNode.Text);
			Assert.Equal("50000", Stored("VTAL", "New Device").DeviceParentNo);
			Assert.Equal("VTAL_DEV", Stored("VTAL", "New Device").DeviceType);
			Select("Windows");
			Menu(dv, "Add Device");
			Assert.Equal("30000", Stored("NTXP", "New Device").DeviceParentNo);
			Assert.Equal("NTXP_DEV", Stored("NTXP", "New Device").DeviceType);

			// Remove asks first; Cancel keeps the group, OK deletes it.
			tree.SelectedNode = group;
			// Reply changes the answer the fixture's timer presses. With Cancel, the remove prompt
			// is dismissed and the node stays.
			Reply = "Cancel";
			Menu(dv, "Re&move");
			Assert.Equal(group, Node("racks"));
			Reply = "OK";
			Menu(dv, "Re&move");
			Assert.Null(Node("racks"));
			// A null DeviceNo means no stored record named racks remains.
			Assert.Null(Stored("REAL", "racks").DeviceNo);
			Assert.NotNull(Stored("REAL", "vts1").DeviceNo);

			// While another program holds the data file for writing, the insert fails (after the
			// engine's wait): no group is added, and the user is told.
			// (the data engine's connection, by reflection: the test project also sees System.Data's type of that name)
			object other = Activator.CreateInstance(System.Reflection.Assembly.Load("OleDb").GetType("System.Data.OleDb.OleDbConnection"));
			// The connection opens the same data file the program uses, found by searching the
			// program folder.
			other.GetType().GetProperty("ConnectionString").SetValue(other, "Data Source=" + System.IO.Directory.GetFiles(root, "CM_DATA.vme", System.IO.SearchOption.AllDirectories)[0]);
			Call(other, "Open");
			// The open transaction keeps the file held for writing until the rollback in the
			// finally block, so a failed assertion still releases it.
			object hold = Call(other, "BeginTransaction");
			try
			{
				Select("Devices");
				// The child count is taken before the attempt so the assertion can show no group
				// was added.
				int count = tree.SelectedNode.Nodes.Count;
				Menu(dv, "&New Group");
				Assert.Equal(count, Node("Devices").Nodes.Count);
				AssertBox("추가 작업도중 오류가 발생하였습니다.");
			}
			finally
			{
				Call(hold, "Rollback");
				Call(other, "Close");
			}
		}

		[Fact]
		public void DragDeviceIntoGroupIsSavedBySaveDeviceInfo()
		{
			Select("Devices");
			Menu(dv, "&New Group");
			TreeNode group = tree.SelectedNode;
			TreeNode vts1 = Node("vts1");
			Rectangle r = group.Bounds;
			// DragEventArgs carries screen coordinates, so the middle of the group's row is
			// converted from tree coordinates.
			Point at = tree.PointToScreen(new Point(r.X + 4, r.Y + r.Height / 2));
			DataObject data = new DataObject(new Bitmap(4, 4));
			// A Windows device may not go into a group of real devices.
			typeof(CMDeviceView).GetField("dragNode", All).SetValue(dv, Node("nt1"));
			Call(tree, "OnDragEnter", new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.None));
			// Entering the tree starts TreeTimer, which the refused drop must stop again.
			Assert.True(Ctl<Timer>(dv, "TreeTimer").Enabled);
			Call(tree, "OnDragDrop", new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
			Assert.Equal("Windows", Node("nt1").Parent.Text);
			// The refused drop ends the drag's edge scrolling too.
			Assert.False(Ctl<Timer>(dv, "TreeTimer").Enabled);

			// A drag image is begun before the drag-over and ended after the drop, pairing
			// BeginDrag with EndDrag.
			Assert.True(CMDragHelper.ImageList_BeginDrag(((ImageList)Get(dv, "DeviceImageLstDrag")).Handle, 0, 0, 0));
			typeof(CMDeviceView).GetField("dragNode", All).SetValue(dv, vts1);
			Call(tree, "OnDragEnter", new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.None));
			DragEventArgs over = new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.None);
			Call(tree, "OnDragOver", over);
			// A Move effect from OnDragOver means the view accepts the group as a target for vts1.
			Assert.Equal(DragDropEffects.Move, over.Effect);
			Call(tree, "OnDragDrop", new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
			CMDragHelper.ImageList_EndDrag();
			Assert.Equal(group, vts1.Parent);
			// The move reaches the database only when the tree is saved.
			Assert.Equal("10000", Stored("REAL", "vts1").DeviceParentNo);
			dv.SaveDeviceInfo();
			Assert.Equal(Stored("REAL", "New Group").DeviceNo, Stored("REAL", "vts1").DeviceParentNo);
			// Rebuilding the tree from the data file shows the saved parent survives a reload.
			dv.InitDeviceTreeView();
			Assert.Equal("New Group", Node("vts1").Parent.Text);
		}

		[Fact]
		public void PortListRenamesInPlaceAndKeepsMemo()
		{
			Select("vts1");
			ListView list = Ctl<ListView>(pv, "PortList");
			// SubItems[3] of the second row is p2's local port, stored as "7002" in AddData.
			Assert.Equal(2, list.Items.Count);
			Assert.Equal("7002", list.Items[1].SubItems[3].Text);

			TextBox editor = Ctl<TextBox>(pv, "TxtCtrl");
			// Rename acts on the selected row, so row 0 (p1) is selected first.
			MouseDownOn(list, list.Items[0].Bounds);
			Menu(pv, "Rename");
			Assert.True(editor.Visible);
			Assert.Equal("p1", editor.Text);
			// The editor belongs to pv, so the name cell's position is taken from list coordinates
			// to screen and then to pv coordinates. The editor must sit exactly over that cell.
			Assert.Equal(pv.PointToClient(list.PointToScreen(list.Items[0].SubItems[1].Bounds.Location)), editor.Location);
			// Esc leaves the cell and the database as they were.
			editor.Text = "console";
			Call(editor, "OnKeyDown", new KeyEventArgs(Keys.Escape));
			Assert.False(editor.Visible);
			Assert.Equal("p1", list.Items[0].SubItems[1].Text);
			Assert.Equal("p1", StoredPort("100001", 0).PortName);
			// Enter saves; a name the other port has gets a number.
			Menu(pv, "Rename");
			editor.Text = "p2";
			Call(editor, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			// Entering "p2", which the other port already uses, stores "p2 (1)" in both the cell
			// and the database.
			Assert.Equal("p2 (1)", list.Items[0].SubItems[1].Text);
			Assert.Equal("p2 (1)", StoredPort("100001", 0).PortName);

			// Modal returns only after the dialog's OK handler has run and the dialog has closed.
			// The fixture's second timer does the work while the menu call is blocked inside the
			// modal dialog.
			Modal<CMMemoDlg>(delegate { Menu(pv, "Memo..."); }, delegate(CMMemoDlg d)
			{
				Ctl<TextBox>(d, "TxtMemo").Text = "rack 4";
				Click(d, "BtnOK_Click");
			});
			Assert.Equal("rack 4", StoredPort("100001", 0).PortMemo);
		}

		[Fact]
		public void PortMenuDirectConnectOpensTheServer()
		{
			Select("vts1");
			ListView list = Ctl<ListView>(pv, "PortList");
			MouseDownOn(list, list.Items[0].Bounds);
			// The row's port record gets a destination, and the edited record is put back into the
			// row's Tag, which the menu action is expected to read.
			PORT_INFO p = (PORT_INFO)list.Items[0].Tag;
			p.DestIP = "127.0.0.5";
			p.DestPort = "2323";
			list.Items[0].Tag = p;
			ConsoleConnectEventArgs opened = null;
			pv.ConsoleConnect += delegate(object s, ConsoleConnectEventArgs e) { opened = e; };
			// The port list's own menu item, dispatched by its caption.
			pv.ExecMenuItem(Ctl<MenuItem>(pv, "Mnu_PortConnectDirect"));
			Assert.NotNull(opened);
			// The event must carry DestIP as HostName, DestPort as Port and "EXTERNAL" as Console.
			Assert.Equal("127.0.0.5 2323 EXTERNAL", opened.HostName + " " + opened.Port + " " + opened.Console);
		}

		[Fact]
		public void GroupPortDialogCopiesPortsIntoGroup()
		{
			Select("grp1");
			Modal<CMGroupPortDlg>(delegate { Menu(dv, "Add Port"); }, delegate(CMGroupPortDlg d)
			{
				Assert.Equal("grp1", Ctl<ComboBox>(d, "CmbGroup").Text);
				// The device combo is set to vts1, and every listed port is checked before they
				// are added to the group list.
				Ctl<ComboBox>(d, "CmbDevice").SelectedIndex = Ctl<ComboBox>(d, "CmbDevice").Items.IndexOf("vts1");
				foreach (ListViewItem i in Ctl<ListView>(d, "ListDevice").Items) i.Checked = true;
				Click(d, "BtnAdd_Click");
				// The same ports again are refused, one message each.
				Click(d, "BtnAdd_Click");
				Click(d, "BtnSave_Click");
				// Two rows rather than four show that the second add refused both ports already
				// listed.
				Assert.Equal(2, Ctl<ListView>(d, "LstGroup").Items.Count);
			});
			AssertBox("저장이 완료되었습니다.");
			Assert.Equal(2, db.GetDevicePort("500001").Count);
			PORT_INFO p = StoredPort("500001", 0);
			// The copy is a VTAL port. Its PortParentID keeps the source port's ID and its
			// DeviceParentID the source device number.
			Assert.Equal("VTAL p1 10000001 100001", p.PortType + " " + p.PortName + " " + p.PortParentID + " " + p.DeviceParentID);
			Assert.Equal("p2", StoredPort("500001", 1).PortName);
			// Selecting another device and then grp1 again makes the port list reload from the
			// database.
			Select("vts1");
			Select("grp1");
			Assert.Equal(2, Ctl<ListView>(pv, "PortList").Items.Count);
		}

		[Fact]
		public void WindowServerDialogAddsServersAndRefusesBadAddress()
		{
			Select("nt1");
			Modal<CMWindowServerDlg>(delegate { Menu(dv, "Add Server"); }, delegate(CMWindowServerDlg d)
			{
				TextBox title = Ctl<TextBox>(d, "TxtTitle");
				CMControlEx.IPAddressControl ip = Ctl<CMControlEx.IPAddressControl>(d, "TxtServerIP");
				title.Text = "web";
				ip.Text = "127.0.0.5";
				Click(d, "BtnAdd_Click");
				// A successful add empties the address control, whose empty text reads "...".
				Assert.Equal("...", ip.Text);
				title.Text = "db";
				// "127.0.0" has only three parts, so this add is expected to be refused.
				ip.Text = "127.0.0";
				Click(d, "BtnAdd_Click");
				title.Text = "mail";
				ip.Text = "127.0.0.6";
				Click(d, "BtnAdd_Click");
				Click(d, "BtnSave_Click");
			});
			// Boxes holds form and text pairs, so indexes 1 and 3 are the texts of the first two
			// boxes: the refusal, then the save confirmation.
			Assert.Equal(new object[] {"장비명이 이미 등록되어있습니다. ", "저장이 완료되었습니다."},
				new object[] {Boxes[1], Boxes[3]});
			ArrayList ports = db.GetDevicePort("300001");
			Assert.Equal(2, ports.Count);
			Assert.Equal("web 127.0.0.5 NTXP", ((PORT_INFO)ports[0]).PortName + " " + ((PORT_INFO)ports[0]).DestIP + " " + ((PORT_INFO)ports[0]).PortType);
			Assert.Equal("mail 127.0.0.6", ((PORT_INFO)ports[1]).PortName + " " + ((PORT_INFO)ports[1]).DestIP);
			// Remote Desktop to a listed server hands the client its "/v:" address.
			CMSystem.SYSTEM_REMOTE_ACCESS_PATH = Recorder(root);
			// Selecting away and back reloads nt1's port list with the servers just saved.
			Select("vts1");
			Select("nt1");
			ListView list = Ctl<ListView>(pv, "PortList");
			MouseDownOn(list, list.Items[1].Bounds);
			Menu(pv, "Remote Desktop");
			// printf writes each argument on its own line, so one "/v:" argument and a newline
			// show the client got exactly that address.
			Assert.Equal("/v:127.0.0.6\n", Recorded(CMSystem.SYSTEM_REMOTE_ACCESS_PATH));
			// The path is a static setting, so it is reset for the tests that follow.
			CMSystem.SYSTEM_REMOTE_ACCESS_PATH = "";
		}

		private CMConfigureDlg Preferences()
		{
			// Show rather than ShowDialog keeps the call from blocking, so the pages can be driven
			// directly without Modal.
			CMConfigureDlg dlg = new CMConfigureDlg(dv);
			dlg.Show();
			return dlg;
		}

		[Fact]
		public void PreferenceDeviceLoginAndAddress()
		{
			CMConfigureDlg dlg = Preferences();
			UserControl auth = Ctl<UserControl>(dlg, "ChgDeviceAuth");
			Ctl<ComboBox>(auth, "CmbDevice").SelectedIndex = 0;
			Ctl<TextBox>(auth, "TxtLoginID").Text = "admin";
			Ctl<TextBox>(auth, "TxtPasswd_A").Text = "s3cret";
			// The two password fields differ by one character, which must be refused.
			Ctl<TextBox>(auth, "TxtPasswd_B").Text = "s3cre";
			Click(auth, "BtnApply_Click");
			AssertBox("입력한 암호가 일치하지 않습니다. 두 입력란에 새 암호를 다시 입력하십시오.");
			// The fields are now empty: one message, for the first.
			Click(auth, "BtnApply_Click");
			Assert.DoesNotContain("재입력 암호를 입력해주세요.", Boxes.ToArray());
			AssertBox("새로운 암호를 입력해주세요.");
			Ctl<TextBox>(auth, "TxtPasswd_A").Text = "s3cret";
			Ctl<TextBox>(auth, "TxtPasswd_B").Text = "s3cret";
			Click(auth, "BtnApply_Click");
			// Index 0 of the device combo is vts1, whose login and password are now stored.
			Assert.Equal("admin/s3cret", Stored("REAL", "vts1").DeviceLoginID + "/" + Stored("REAL", "vts1").DevicePasswd);

			Click(dlg, "TabChgInfo_Click");
			UserControl info = Ctl<UserControl>(dlg, "ChgDeviceInfo");
			Ctl<ComboBox>(info, "CmbDevice").SelectedIndex = 0;
			CMControlEx.IPAddressControl ip = Ctl<CMControlEx.IPAddressControl>(info, "TxtNewIP");
			Assert.Equal("127.0.0.1", ip.Text);
			// An address another device has is refused.
			ip.Text = "127.0.0.2";
			Click(info, "BtnApply_Click");
			AssertBox("IP 주소가 이미 등록되어있습니다.");
			ip.Text = "127.0.0.9";
			// With protocol index 1, the stored DeviceEx2 becomes "3" and DeviceEx4 becomes "22",
			// replacing the "0" and "23" set by Dev.
			Ctl<ComboBox>(info, "CmbProtocol").SelectedIndex = 1;
			Click(info, "BtnApply_Click");
			DEVICE_INFO d = Stored("REAL", "vts1");
			Assert.Equal("127.0.0.9 3 22", d.DeviceIP + " " + d.DeviceEx2 + " " + d.DeviceEx4);
			// Changing the device's address also rewrites the LocalIP of its serial ports and the
			// Tag of its tree node.
			Assert.Equal("127.0.0.9", StoredPort("100001", 0).LocalIP);
			Assert.Equal("127.0.0.9", ((DEVICE_INFO)Node("vts1").Tag).DeviceIP);
			dlg.Close();

			// Two devices of one name: the one chosen is loaded and changed, the other kept.
			SameNames();
			dlg = Preferences();
			Click(dlg, "TabChgInfo_Click");
			info = Ctl<UserControl>(dlg, "ChgDeviceInfo");
			// The test relies on combo index 1 matching entry 1 of the page's DeviceList, which it
			// reads back to know which device is the later one.
			Ctl<ComboBox>(info, "CmbDevice").SelectedIndex = 1;
			DEVICE_INFO later = (DEVICE_INFO)((ArrayList)Get(info, "DeviceList"))[1];
			DEVICE_INFO first = (DEVICE_INFO)((ArrayList)Get(info, "DeviceList"))[0];
			ip = Ctl<CMControlEx.IPAddressControl>(info, "TxtNewIP");
			Assert.Equal(later.DeviceIP, ip.Text);
			ip.Text = "127.0.0.8";
			Click(info, "BtnApply_Click");
			// Only the chosen device's address changes, and the other keeps the address it had
			// when the page loaded.
			Assert.Equal("127.0.0.8 " + first.DeviceIP, StoredNo(later.DeviceNo).DeviceIP + " " + StoredNo(first.DeviceNo).DeviceIP);
			Click(dlg, "TabChgPw_Click");
			auth = Ctl<UserControl>(dlg, "ChgDeviceAuth");
			Ctl<ComboBox>(auth, "CmbDevice").SelectedIndex = 1;
			Ctl<TextBox>(auth, "TxtLoginID").Text = "later";
			Ctl<TextBox>(auth, "TxtPasswd_A").Text = "pw2";
			Ctl<TextBox>(auth, "TxtPasswd_B").Text = "pw2";
			Click(auth, "BtnApply_Click");
			// The first vts1 keeps "admin" from the start of this test, while the chosen one gets
			// "later".
			Assert.Equal("later admin", StoredNo(later.DeviceNo).DeviceLoginID + " " + StoredNo(first.DeviceNo).DeviceLoginID);
			dlg.Close();
		}

		[Fact]
		public void PreferenceOnlineCheckIntervalBelow180SecondsRefused()
		{
			// 600000 ms is 10 minutes, which the page must show as 10 in the minute field.
			CMSystem.SYSTEM_CHECK_INTERVAL = 600000;
			CMConfigureDlg dlg = Preferences();
			Click(dlg, "TabOnCheck_Click");
			UserControl check = Ctl<UserControl>(dlg, "OnlineCheck");
			Assert.Equal(10m, Ctl<NumericUpDown>(check, "TxtMinute").Value);
			Ctl<CheckBox>(check, "BtnOnlineCheck").Checked = true;
			// 2 minutes 59 seconds is 179 s, one second below the allowed minimum.
			Ctl<NumericUpDown>(check, "TxtMinute").Value = 2;
			Ctl<NumericUpDown>(check, "TxtSecond").Value = 59;
			Click(check, "BtnApply_Click");
			AssertBox("Device 상태체크 주기는 3분 이상의 값이어야 합니다.");
			// The refused value leaves checking off, as the fixture set it.
			Assert.False(CMSystem.SYSTEM_CHECK_DEVICE);
			Ctl<NumericUpDown>(check, "TxtMinute").Value = 3;
			Ctl<NumericUpDown>(check, "TxtSecond").Value = 0;
			Click(check, "BtnApply_Click");
			Assert.True(CMSystem.SYSTEM_CHECK_DEVICE);
			// 3 minutes 0 seconds is stored as 180000 ms and handed to the device view's
			// PingTimer.
			Assert.Equal(180000, CMSystem.SYSTEM_CHECK_INTERVAL);
			Timer ping = Ctl<Timer>(dv, "PingTimer");
			Assert.True(ping.Enabled);
			Assert.Equal(180000, ping.Interval);
			// Checking is switched off again so PingTimer stops before Dispose and before other
			// tests.
			CMSystem.SYSTEM_CHECK_DEVICE = false;
			dv.SetCheckDevice();
			dlg.Close();
		}

		[Fact]
		public void PreferenceServerPerPortAndSerialProtocol()
		{
			CMConfigureDlg dlg = new CMConfigureDlg(dv);
			// InitMenu gets 2 and vts1's second port, so the page opens with vts1 chosen in the
			// device combo.
			dlg.InitMenu(2, StoredPort("100001", 1));
			dlg.Show();
			UserControl server = Ctl<UserControl>(dlg, "SetDevice");
			ListView ports = Ctl<ListView>(server, "ListPort");
			Assert.Equal("vts1", Ctl<ComboBox>(server, "CmbDevice").Text);
			MouseDownOn(ports, ports.Items[1].Bounds);
			Ctl<CMControlEx.IPAddressControl>(server, "TxtRemote").Text = "127.0.0.7";
			Ctl<ComboBox>(server, "CmbProtocol").SelectedIndex = 1;
			Ctl<NumericUpDown>(server, "TxtPort").Value = 2222;
			// Modify applies the fields to the selected row, and Apply writes the rows to the
			// database.
			Click(server, "BtnModify_Click");
			Click(server, "BtnApply_Click");
			PORT_INFO p = StoredPort("100001", 1);
			// Protocol index 1 is stored as DestProtocol "3".
			Assert.Equal("127.0.0.7 2222 3", p.DestIP + " " + p.DestPort + " " + p.DestProtocol);
			// A row after one of another protocol shows its own port.
			MouseDownOn(ports, ports.Items[0].Bounds);
			MouseDownOn(ports, ports.Items[1].Bounds);
			Assert.Equal(2222m, Ctl<NumericUpDown>(server, "TxtPort").Value);

			Click(dlg, "TabSerialPort_Click");
			UserControl serial = Ctl<UserControl>(dlg, "SerialPort");
			Ctl<ComboBox>(serial, "CmbDevice").SelectedIndex = 0;
			Ctl<ListView>(serial, "LstSerial").Items[0].Checked = true;
			Ctl<ComboBox>(serial, "CmbLocalProtocol").SelectedIndex = 2;
			// Apply alone leaves the stored LocalProtocol at "0"; only Save writes it.
			Click(serial, "BtnApply_Click");
			Assert.Equal("0", StoredPort("100001", 0).LocalProtocol);
			Click(serial, "BtnSave_Click");
			// Only the checked first port gets "4" from protocol index 2, and the unchecked port
			// stays at "0".
			Assert.Equal("4 0", StoredPort("100001", 0).LocalProtocol + " " + StoredPort("100001", 1).LocalProtocol);
			dlg.Close();

			// Two devices of one name (vts1 has two ports, vts2 none): the one chosen shows its own.
			SameNames();
			dlg = new CMConfigureDlg(dv);
			// A blank port record gives no preselection, so the device is chosen through the combo
			// below.
			dlg.InitMenu(2, new PORT_INFO());
			dlg.Show();
			server = Ctl<UserControl>(dlg, "SetDevice");
			Ctl<ComboBox>(server, "CmbDevice").SelectedIndex = 1;
			DEVICE_INFO later = (DEVICE_INFO)((ArrayList)Get(server, "DeviceList"))[1];
			// The port list must have as many rows as the chosen device has stored ports.
			Assert.Equal(db.GetDevicePort(later.DeviceNo).Count, Ctl<ListView>(server, "ListPort").Items.Count);
			Click(dlg, "TabSerialPort_Click");
			serial = Ctl<UserControl>(dlg, "SerialPort");
			Ctl<ComboBox>(serial, "CmbDevice").SelectedIndex = 1;
			Assert.Equal(db.GetDevicePort(later.DeviceNo).Count, Ctl<ListView>(serial, "LstSerial").Items.Count);
			dlg.Close();
		}

		[Fact]
		public void PreferenceClusteringMovesDeviceToSideA()
		{
			// ROOT selected, as after login: the device of the page is changed, not the selected node.
			Select("ROOT");
			CMConfigureDlg dlg = Preferences();
			Click(dlg, "TabClustering_Click");
			UserControl cls = Ctl<UserControl>(dlg, "SetClustering");
			// Index 1 of the device combo is vts2, the device checked afterwards.
			Ctl<ComboBox>(cls, "CmbDevice").SelectedIndex = 1;
			Ctl<CheckBox>(cls, "BtnUse").Checked = true;
			Ctl<CMControlEx.IPAddressControl>(cls, "TxtVTSIP").Text = "127.0.0.20";
			Ctl<CMControlEx.IPAddressControl>(cls, "TxtPrimaryVTS").Text = "127.0.0.21";
			Ctl<CMControlEx.IPAddressControl>(cls, "TxtSecondVTS").Text = "127.0.0.22";
			Ctl<NumericUpDown>(cls, "TxtVTSPort").Value = 7100;
			Ctl<NumericUpDown>(cls, "CmbPrimary").Value = 1;
			Ctl<NumericUpDown>(cls, "CmbSecond").Value = 2;
			Ctl<TextBox>(cls, "TxtLoginID").Text = "admin";
			Ctl<TextBox>(cls, "TxtLoginPwd").Text = "pw";
			Ctl<TextBox>(cls, "TxtLoginRePwd").Text = "pw";
			Click(cls, "BtnApply_Click");
			DEVICE_INFO d = Stored("REAL", "vts2");
			Assert.Equal("127.0.0.21 A 127.0.0.20 7100 1 2", d.DeviceIP + " " + d.DeviceCluster.ClusterVTS_IsOn + " "
				+ d.DeviceCluster.ClusterVTS_Ip + " " + d.DeviceCluster.ClusterVTS_Port + " "
				+ d.DeviceCluster.ClusterVTS_PORT_A + " " + d.DeviceCluster.ClusterVTS_PORT_B);
			// The vts2 node's image changes to index 11 without reloading the tree.
			Assert.Equal(11, Node("vts2").ImageIndex);
			// ROOT's Tag still has DeviceNo "0", so the page changed vts2 rather than the selected
			// node.
			Assert.Equal("0", ((DEVICE_INFO)Node("ROOT").Tag).DeviceNo);
			dlg.Close();

			// Another visit that changes only a port keeps the stored login.
			dlg = Preferences();
			Click(dlg, "TabClustering_Click");
			cls = Ctl<UserControl>(dlg, "SetClustering");
			Ctl<ComboBox>(cls, "CmbDevice").SelectedIndex = 1;
			// Only CmbSecond is changed, and the login fields stay empty on this visit.
			Ctl<NumericUpDown>(cls, "CmbSecond").Value = 3;
			Click(cls, "BtnApply_Click");
			d = Stored("REAL", "vts2");
			Assert.Equal("admin pw 3", d.DeviceCluster.ClusterVTS_ID + " " + d.DeviceCluster.ClusterVTS_PWD + " " + d.DeviceCluster.ClusterVTS_PORT_B);
			dlg.Close();

			// Two devices of one name, one clustered: the one chosen is shown.
			SameNames();
			dlg = Preferences();
			Click(dlg, "TabClustering_Click");
			cls = Ctl<UserControl>(dlg, "SetClustering");
			Ctl<ComboBox>(cls, "CmbDevice").SelectedIndex = 1;
			DEVICE_INFO later = (DEVICE_INFO)((ArrayList)Get(cls, "DeviceList"))[1];
			// The check box must show whether the chosen device, looked up by number, is
			// clustered.
			Assert.Equal(StoredNo(later.DeviceNo).IsCluster, Ctl<CheckBox>(cls, "BtnUse").Checked);
			dlg.Close();
		}

		[Fact]
		public void PreferenceTerminalColoursAndTools()
		{
			// The stored colour value and the terminal statics are saved first, because the test
			// changes both and restores them below.
			CMRegistry reg = new CMRegistry("SELNONOR");
			object old = reg["VTSManager\\TermColor"];
			string font = CMTerminalView.Font_Name;
			Color[] colours = {CMTerminalView.NormalFGC.Color, CMTerminalView.NormalBGC.Color, CMTerminalView.CommandFGC.Color, CMTerminalView.CommandBGC.Color};
			// Font_Name is set to the first installed family before the page opens, and it is
			// restored with the colours.
			CMTerminalView.Font_Name = FontFamily.Families[0].Name;
			int changes = 0;
			dv.TermColorChange += delegate { changes++; };
			CMConfigureDlg dlg = Preferences();
			Click(dlg, "TabTerminal_Click");
			UserControl term = Ctl<UserControl>(dlg, "SetTerminal");
			Click(term, "BtnDefault_Click");
			Click(term, "BtnSave_Click");
			// The last value, -6291396, equals Color.FromArgb(0xA0, 0x00, 0x3C).ToArgb(), the
			// command background asserted next.
			Assert.Equal("-4473925,-16777216,-1,-6291396", reg["VTSManager\\TermColor"]);
			Assert.Equal(Color.FromArgb(0xA0, 0x00, 0x3C).ToArgb(), CMTerminalView.CommandBGC.Color.ToArgb());
			// One save raises TermColorChange exactly once on the device view.
			Assert.Equal(1, changes);
			// A null old value is written back as an empty string.
			reg["VTSManager\\TermColor"] = old == null ? "" : old;
			CMTerminalView.Font_Name = font;
			CMTerminalView.NormalFGC.Color = colours[0];
			CMTerminalView.NormalBGC.Color = colours[1];
			CMTerminalView.CommandFGC.Color = colours[2];
			CMTerminalView.CommandBGC.Color = colours[3];

			Click(dlg, "TabSetExternal_Click");
			UserControl tools = Ctl<UserControl>(dlg, "SetTools");
			Ctl<TextBox>(tools, "TxtXManager").Text = "/usr/bin/xmanager";
			Ctl<TextBox>(tools, "TxtRemote").Text = "/usr/bin/rdesktop";
			Ctl<CheckBox>(tools, "BtnDefaultTelnet").Checked = true;
			Click(tools, "BtnOK_Click");
			// The default telnet box turns SYSTEM_DEFAULT_TELNET to YES, and SYSTEM_USE_XSTART
			// keeps the NO set in AddData.
			Assert.Equal("/usr/bin/xmanager /usr/bin/rdesktop YES NO", CMSystem.SYSTEM_XMANGER_PATH + " "
				+ CMSystem.SYSTEM_REMOTE_ACCESS_PATH + " " + CMSystem.SYSTEM_DEFAULT_TELNET + " " + CMSystem.SYSTEM_USE_XSTART);
			dlg.Close();
		}

		[Fact]
		public void OnlineCheckShowsReachableAndUnreachableDevices()
		{
			db.ReplaceDeviceIP("100002", "nohost.invalid");
			dv.InitDeviceTreeView();
			CMSystem.SYSTEM_CHECK_DEVICE = true;
			// A 200 ms interval makes check passes start quickly.
			CMSystem.SYSTEM_CHECK_INTERVAL = 200;
			dv.SetCheckDevice();
			// Until's result is not checked here, because the image is asserted after the check
			// thread has finished.
			Until(delegate { return Node("vts2").ImageIndex == 10; }, 20000);
			// The pass under way runs to its end (no new tick aborts it) before the check is switched off.
			Ctl<Timer>(dv, "PingTimer").Stop();
			// Join waits up to 10 s for CheckThread, so the images read afterwards come from a
			// completed pass.
			Ctl<System.Threading.Thread>(dv, "CheckThread").Join(10000);
			CMSystem.SYSTEM_CHECK_DEVICE = false;
			dv.SetCheckDevice();
			// The unreachable vts2 ends with image index 10 and the reachable vts1 with index 3.
			Assert.Equal(10, Node("vts2").ImageIndex);
			Assert.Equal(3, Node("vts1").ImageIndex);
			// A failed check leaves the device's console port as it was.
			Assert.Equal("23", ((DEVICE_INFO)Node("vts2").Tag).DeviceEx4);
		}
	}
}
