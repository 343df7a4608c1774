/*
 * Each test adds devices and ports through the shared CMConnection, then reads them back with
 * GetDeviceList or GetDevicePort and compares the fields or a flattened string. The constructor
 * makes a new program folder and takes the instance, and Dispose deletes that folder, so no test
 * sees another's rows. Numbers are checked as exact strings because the tests rely on fresh
 * numbering in every folder. The last test breaks the path on purpose and restores it in its
 * finally block.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using CMControl;
using Xunit;

namespace ConsoleManager.Tests
{
	/// <summary>
	/// The data jobs through CMConnection, each on a new data file built from data/CM_DATA.sql.
	/// CMConnection is one static instance: every test points it at its own folder as the program
	/// does at login (SYSTEM_PATH, ReConnection, InitClusterInfo).
	/// </summary>
	public class DatabaseTests : IDisposable
	{
		private string root;
		private CMConnection db;

		public DatabaseTests()
		{
			root = TestHelpers.NewProgramFolder("cmdb-");
			db = CMConnection.GetInstance();
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		/// <summary>
		/// Sets only the number and type, which is all AddDevice and UpdateDeviceInfo read from a
		/// parent here.
		/// </summary>
		private static DEVICE_INFO Node(string no, string type)
		{
			DEVICE_INFO d = new DEVICE_INFO();
			d.DeviceNo = no;
			d.DeviceType = type;
			return d;
		}

		/// <summary>
		/// DeviceType is set equal to PortType, and LocalIP and LocalPort are fixed, so callers
		/// vary only the id, owner and name.
		/// </summary>
		private static PORT_INFO Port(string id, string type, string device, string name)
		{
			PORT_INFO p = new PORT_INFO();
			p.PortID = id;
			p.PortType = type;
			p.DeviceID = device;
			p.DeviceType = type;
			p.PortName = name;
			p.LocalIP = "127.0.0.1";
			p.LocalPort = "7001";
			return p;
		}

		/// <summary>
		/// Flattens a list to "no:name:parent;" per entry in list order, so one compare checks
		/// numbering, naming, parent links and sort order together.
		/// </summary>
		private static string Names(ArrayList list)
		{
			string s = "";
			foreach (DEVICE_INFO d in list)
				s += d.DeviceNo + ":" + d.DeviceName + ":" + d.DeviceParentNo + ";";
			return s;
		}

		[Fact]
		public void GroupsAndDevicesAreAddedRenamedMovedAndRemoved()
		{
			// Trace: the group gets 100001 under 10000, and the two devices get 100002 and 100003
			// under it; the second "New Device" takes " (1)".
			DEVICE_INFO group = db.AddDevice(false, Node("10000", "REAL"));
			DEVICE_INFO dev = db.AddDevice(true, group);
			DEVICE_INFO dev2 = db.AddDevice(true, group);
			Assert.Equal("REAL_GRP", group.DeviceType);
			Assert.Equal("root", dev.DeviceLoginID);
			Assert.Equal("100001:New Group:10000;100002:New Device:100001;100003:New Device (1):100001;",
				Names(db.GetDeviceList("REAL")));

			dev2.DeviceName = "a'switch";
			db.RenameDeviceName(dev2);
			// Giving parent 10000 moves dev out of the group; the next assert shows 100002's
			// parent as 10000.
			db.UpdateDeviceInfo(Node("10000", "REAL"), dev);
			db.AddPort(Port("10000001", "REAL", dev.DeviceNo, "p1"));
			PORT_INFO copy = Port("50000001", "VTAL", "500001", "p1");
			copy.DeviceParentID = dev.DeviceNo;
			db.AddPort(copy);
			// Text sorts without regard to case, as in Jet.
			Assert.Equal("100001:New Group:10000;100003:a'switch:100001;100002:New Device:10000;",
				Names(db.GetDeviceList("REAL")));

			// Two devices remain (the group and dev2); dev's own port and the VTAL copy whose
			// DeviceParentID is dev are both gone.
			db.RemoveDevice(dev.DeviceNo);
			Assert.Equal(2, db.GetDeviceList("REAL").Count);
			Assert.Empty(db.GetDevicePort(dev.DeviceNo));
			Assert.Empty(db.GetDevicePort("500001"));
		}

		[Fact]
		public void ProbedDeviceIsSavedOnceByIP()
		{
			// Subitems are name, IP, version and MAC; the Tag "2" comes back as DeviceEx5.
			ListViewItem item = new ListViewItem(new string[] { "VTS-16", "127.0.0.5", "2.1", "00:40:9d:01:02:03" });
			item.Tag = "2";
			DEVICE_INFO dev = db.AddProbeDevice(item);
			db.AddDevice(dev);

			DEVICE_INFO saved = (DEVICE_INFO)db.GetDeviceList("REAL")[0];
			Assert.Equal("100001", saved.DeviceNo);
			Assert.Equal("127.0.0.5", saved.DeviceIP);
			Assert.Equal("2", saved.DeviceEx5);
			Assert.False(saved.IsCluster);
			// A second probe of the same IP yields a device with a null number, the sign that the
			// IP is already saved.
			Assert.Null(db.AddProbeDevice(item).DeviceNo);
		}

		[Fact]
		public void WindowsAndGroupPortsAreSavedAndListed()
		{
			// The first NT port gets 30000001, the number GetMaxPortNo("NTXP") starts from.
			db.AddNTPort("300001", "web", "127.0.0.9");
			db.AddNTPort("300001", "mail", "127.0.0.10");
			ArrayList nt = db.GetDevicePort("300001");
			Assert.Equal(2, nt.Count);
			PORT_INFO web = (PORT_INFO)nt[0];
			Assert.Equal("30000001", web.PortID);
			Assert.Equal("NTXP", web.PortType);
			Assert.Equal("127.0.0.9", web.DestIP);

			// The group dialog's save: remove all, then new rows through AddVtalPort, kept rows through AddPort.
			PORT_INFO kept = Port("50000009", "VTAL", "500001", "kept");
			db.AddPort(kept);
			db.RemoveDevicePort("500001");
			// With the old id moved to PortParentID and PortID blanked, AddVtalPort gives the row
			// 50000001 and keeps its link to 30000001.
			web.PortParentID = web.PortID;
			web.PortID = "";
			db.AddVtalPort("500001", web);
			db.AddPort(kept);
			ArrayList group = db.GetDevicePort("500001");
			Assert.Equal(2, group.Count);
			PORT_INFO vtal = (PORT_INFO)group[0];
			Assert.Equal("50000001", vtal.PortID);
			Assert.Equal("VTAL", vtal.PortType);
			Assert.Equal("30000001", vtal.PortParentID);
			Assert.Equal("300001", vtal.DeviceParentID);
			Assert.Equal("kept", ((PORT_INFO)group[1]).PortName);
		}

		[Fact]
		public void PortChangeReachesItsGroupCopies()
		{
			// Here the copy is linked by PortParentID, not by DeviceParentID as in the other
			// tests.
			db.AddPort(Port("10000001", "REAL", "100001", "p1"));
			PORT_INFO copy = Port("50000001", "VTAL", "500001", "p1");
			copy.PortParentID = "10000001";
			db.AddPort(copy);

			PORT_INFO real = (PORT_INFO)db.GetDevicePort("100001")[0];
			real.PortName = "db1";
			real.PortMemo = "rack 4";
			// The copy must take the new name and memo but keep its VTAL type.
			db.ChangePortInfo(real);
			PORT_INFO changed = (PORT_INFO)db.GetDevicePort("500001")[0];
			Assert.Equal("db1", changed.PortName);
			Assert.Equal("rack 4", changed.PortMemo);
			Assert.Equal("VTAL", changed.PortType);
		}

		[Fact]
		public void DeviceChangesReachTheDeviceAndItsPorts()
		{
			DEVICE_INFO dev = db.AddDevice(true, Node("10000", "REAL"));
			db.AddPort(Port("10000001", "REAL", dev.DeviceNo, "p1"));
			PORT_INFO copy = Port("50000001", "VTAL", "500001", "p1");
			copy.DeviceParentID = dev.DeviceNo;
			db.AddPort(copy);

			// The expected 3 matches the three rows the asserts below find changed: the device and
			// both ports.
			Assert.Equal(3, db.ReplaceDeviceIP(dev.DeviceNo, "127.0.0.7"));
			dev.DeviceLoginID = "admin";
			dev.DevicePasswd = "pw";
			dev.DeviceMemo = "lab";
			db.ReplaceDeviceInfo(dev);
			// Protocol "3" and port "22" are read back as DeviceEx2 and DeviceEx4.
			db.ReplaceDeviceProtocol(dev.DeviceNo, "3", "22", false);

			DEVICE_INFO read = (DEVICE_INFO)db.GetDeviceList("REAL")[0];
			Assert.Equal("127.0.0.7", read.DeviceIP);
			Assert.Equal("admin", read.DeviceLoginID);
			Assert.Equal("pw", read.DevicePasswd);
			Assert.Equal("lab", read.DeviceMemo);
			Assert.Equal("3", read.DeviceEx2);
			Assert.Equal("22", read.DeviceEx4);
			Assert.Equal("127.0.0.7", ((PORT_INFO)db.GetDevicePort(dev.DeviceNo)[0]).LocalIP);
			Assert.Equal("127.0.0.7", ((PORT_INFO)db.GetDevicePort("500001")[0]).LocalIP);
		}

		[Fact]
		public void ClusterSettingsAreReadBack()
		{
			DEVICE_INFO dev = db.AddDevice(true, Node("10000", "REAL"));
			// InitClusterInfo runs before SetClustering; fields left unset read back as "", as
			// ClusterVTS_B shows.
			db.InitClusterInfo();
			CLUSTER_INFO c = new CLUSTER_INFO();
			c.ClusterVTS_Ip = "127.0.0.3";
			c.ClusterVTS_PORT_A = "3";
			c.ClusterVTS_IsOn = "A";
			db.SetClustering(dev.DeviceNo, c);

			DEVICE_INFO read = (DEVICE_INFO)db.GetDeviceList("REAL")[0];
			Assert.True(read.IsCluster);
			Assert.Equal("127.0.0.3", read.DeviceCluster.ClusterVTS_Ip);
			Assert.Equal("3", read.DeviceCluster.ClusterVTS_PORT_A);
			Assert.Equal("A", read.DeviceCluster.ClusterVTS_IsOn);
			Assert.Equal("", read.DeviceCluster.ClusterVTS_B);
		}

		[Fact]
		public void NumbersStartAtTheDefaultsAndManualPortsAreNumbered()
		{
			// On a new file, numbering starts at 30000001 for NTXP and 10000001 for REAL.
			Assert.Equal("30000001", db.GetMaxPortNo("NTXP"));
			Assert.Equal("10000001", db.GetMaxPortNo("REAL"));
			DEVICE_INFO dev = db.AddDevice(true, Node("10000", "REAL"));
			Assert.Equal("100001", dev.DeviceNo);
			dev.DeviceIP = "127.0.0.4";

			// Trace: from port 7001, two ports with protocol 3 become 10000001 and 10000002 on
			// 7001 and 7002, named "#1" and "#2"; the next free number is then 10000003.
			ArrayList skipped = db.Add_GetParameterByManual(dev, 7001, 2, 3, false);
			Assert.Empty(skipped);
			ArrayList ports = db.GetDevicePort(dev.DeviceNo);
			Assert.Equal(2, ports.Count);
			PORT_INFO second = (PORT_INFO)ports[1];
			Assert.Equal("10000002", second.PortID);
			Assert.Equal("New Device#2", second.PortName);
			Assert.Equal("7002", second.LocalPort);
			Assert.Equal("3", second.LocalProtocol);
			Assert.Equal("10000003", db.GetMaxPortNo("REAL"));
			// A taken name gets the next free number, whatever order the numbered names are listed in.
			db.AddPort(Port("10000003", "REAL", dev.DeviceNo, "New Device#1 (2)"));
			db.AddPort(Port("10000004", "REAL", dev.DeviceNo, "New Device#1 (1)"));
			// Index 4 is the fifth port; it gets "(3)" even though "(2)" was added before "(1)".
			db.Add_GetParameterByManual(dev, 7005, 1, 3, true);
			Assert.Equal("New Device#1 (3)", ((PORT_INFO)db.GetDevicePort(dev.DeviceNo)[4]).PortName);
		}

		[Fact]
		public void ManagerPasswordDefaultsToConsoleAndCanBeChanged()
		{
			// A new folder starts with the password "console".
			Assert.Equal("console", CMSystem.GetInstance().GetSystemPassword());
			CMSystem.GetInstance().SetSystemPassword("x1");
			Assert.Equal("x1", CMSystem.GetInstance().GetSystemPassword());
		}

		[Fact]
		public void DeadDBIsRaisedOnceWhenTheFileCannotBeOpened()
		{
			int raised = 0;
			CantDBEventHandler handler = delegate { raised++; };
			CMConnection.DeadDB += handler;
			try
			{
				// Pointing at a missing folder makes ReConnection fail; the two further
				// GetInstance calls must not raise DeadDB again.
				CMSystem.SYSTEM_PATH = Path.Combine(root, "missing");
				db.ReConnection();
				CMConnection.GetInstance();
				CMConnection.GetInstance();
				Assert.Equal(1, raised);
				Assert.False(CMSystem.DB_ALIVE);
			}
			finally
			{
				CMConnection.DeadDB -= handler;
				// Points the shared instance back at the test's working folder and reconnects, so
				// the instance is left usable after this test.
				CMSystem.SYSTEM_PATH = Path.Combine(root, "vts");
				CMConnection.GetInstance().ReConnection();
				CMConnection.GetInstance();
			}
		}
	}
}
