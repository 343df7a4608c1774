using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CMControl;
using CMControl.Dialog;
using CMControl.Panel;
using Garmeto.Console;
using Xunit;

namespace ConsoleManager.Tests
{
	/// <summary>
	/// The jobs that talk to a device, through the device tree, the port list and their dialogs, against
	/// the stand-in VTS device in its network namespace (stubs/vts-device/netns.sh start; .ci/run does it).
	/// What the stand-in served is read back from its log.
	/// </summary>
	public class DeviceTests : IDisposable
	{
		private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private static readonly string DeviceIp = Environment.GetEnvironmentVariable("VTS_DEVICE_IP") ?? "10.77.1.2";
		private static readonly string DeviceLog = Environment.GetEnvironmentVariable("VTS_DEVICE_LOG") ?? "/tmp/vts-device.log";
		private string root;
		private long logStart;
		private CMConnection db;
		private Form host;
		private CMDeviceView dv;
		private CMPortView pv;
		private TreeView tree;
		private System.Windows.Forms.Timer pump, dialogPump;
		private ArrayList Boxes = new ArrayList();
		private string Answer = "OK";
		private Type dialogType;
		private Action<Form> dialogWork;

		public DeviceTests()
		{
			Assert.True(File.Exists(DeviceLog), "the stand-in device is not running: stubs/vts-device/netns.sh start");
			logStart = new FileInfo(DeviceLog).Length;
			root = Path.Combine(Path.GetTempPath(), "cmdevice-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "vts/data"));
			CMSystem.SYSTEM_PATH = Path.Combine(root, "vts");
			CMSystem.SYSTEM_LOG_PATH = Path.Combine(root, "log") + "/";
			CMSystem.SYSTEM_CHECK_DEVICE = false;
			CMSystem.SYSTEM_CLUSTER_PRIMARY = "NO";
			db = CMConnection.GetInstance();
			db.ReConnection();
			db.InitClusterInfo();

			host = new Form();
			host.Size = new Size(800, 600);
			dv = new CMDeviceView();
			dv.Dock = DockStyle.Left;
			dv.Width = 300;
			pv = new CMPortView();
			pv.Dock = DockStyle.Fill;
			host.Controls.Add(pv);
			host.Controls.Add(dv);
			dv.SelectDeviceChange += delegate(object s, SelectDeviceChangeEventArgs e) { if (e.Node != null) pv.SetDevice((DEVICE_INFO)e.Node.Tag); };
			host.Show();
			tree = (TreeView)Get(dv, "DeviceTree");
			dv.InitDeviceTreeView();
			pump = new System.Windows.Forms.Timer();
			pump.Interval = 50;
			pump.Tick += AnswerBoxes;
			pump.Start();
			dialogPump = new System.Windows.Forms.Timer();
			dialogPump.Interval = 50;
			dialogPump.Tick += WorkDialog;
			dialogPump.Start();
		}

		public void Dispose()
		{
			pump.Stop();
			dialogPump.Stop();
			CMSystem.SYSTEM_CHECK_DEVICE = false;
			dv.SetCheckDevice();
			dv.DestoryTreeView();
			host.Dispose();
			Directory.Delete(root, true);
		}

		#region helpers
		/// <summary>The stand-in as a registered device, its serial port 3 (TCP 7003) in the port list.</summary>
		private void AddStandIn(string no, string name, string ex5)
		{
			DEVICE_INFO d = new DEVICE_INFO();
			d.DeviceNo = no;
			d.DeviceParentNo = "10000";
			d.DeviceType = "REAL_DEV";
			d.DeviceName = name;
			d.DeviceIP = DeviceIp;
			d.DeviceLoginID = "root";
			d.DevicePasswd = "root";
			d.DeviceEx2 = "0";
			d.DeviceEx4 = "23";
			d.DeviceEx5 = ex5;
			db.AddDevice(d);
			PORT_INFO p = new PORT_INFO();
			p.PortID = no + "03";
			p.PortType = "REAL";
			p.PortNo = "03";
			p.DeviceID = no;
			p.DeviceType = "REAL";
			p.DeviceParentID = "10000";
			p.PortName = "console3";
			p.LocalIP = DeviceIp;
			p.LocalPort = "7003";
			p.LocalProtocol = "0";
			p.DestProtocol = "0";
			db.AddPort(p);
		}

		private static object Get(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
				if (f != null) return f.GetValue(o);
			}
			throw new MissingFieldException(name);
		}

		private static T Ctl<T>(object o, string name)
		{
			return (T)Get(o, name);
		}

		private static void Click(object o, string handler)
		{
			o.GetType().GetMethod(handler, All).Invoke(o, new object[] { o, EventArgs.Empty });
		}

		private static void Menu(object view, string text)
		{
			view.GetType().GetMethod("ExecMenuItem", All, null, new Type[] { typeof(MenuItem) }, null).Invoke(view, new object[] { new MenuItem(text) });
		}

		private static bool Until(Func<bool> cond, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!cond())
			{
				if (DateTime.Now > end) return false;
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		/// <summary>What the stand-in printed since the test began.</summary>
		private string Served()
		{
			using (FileStream f = new FileStream(DeviceLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				f.Seek(logStart, SeekOrigin.Begin);
				return new StreamReader(f).ReadToEnd();
			}
		}

		private void AssertServed(string text)
		{
			Assert.True(Until(delegate { return Served().Contains(text); }, 15), "stand-in did not see: " + text + "\n" + Served());
		}

		private void Select(string text)
		{
			tree.SelectedNode = Find(tree.Nodes, text);
		}

		private static TreeNode Find(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode n in nodes)
			{
				if (n.Text == text) return n;
				TreeNode c = Find(n.Nodes, text);
				if (c != null) return c;
			}
			return null;
		}

		private DEVICE_INFO Stored(string name)
		{
			foreach (DEVICE_INFO d in db.GetDeviceList("REAL"))
				if (d.DeviceName == name) return d;
			return new DEVICE_INFO();
		}

		private void Modal<T>(Action open, Action<T> work) where T : Form
		{
			dialogType = typeof(T);
			dialogWork = delegate(Form f) { work((T)f); f.Close(); };
			open();
			Assert.Null(dialogWork);
		}

		private void AnswerBoxes(object sender, EventArgs e)
		{
			foreach (Form f in new ArrayList(Application.OpenForms))
			{
				if (f.GetType().Name != "MessageBoxForm" || !f.Visible || Boxes.Contains(f)) continue;
				Boxes.Add(f);
				Boxes.Add(Get(f, "msgbox_text"));
				foreach (Control b in f.Controls)
					if (b.Text.Replace("&", "") == Answer) ((Button)b).PerformClick();
			}
		}

		private void WorkDialog(object sender, EventArgs e)
		{
			foreach (Form f in new ArrayList(Application.OpenForms))
			{
				if (dialogWork != null && f.GetType() == dialogType && f.Visible)
				{
					Action<Form> work = dialogWork;
					dialogWork = null;
					work(f);
				}
			}
		}

		/// <summary>The row a probe panel lists: name, address, version, MAC.</summary>
		private static string Row(ListView list)
		{
			Assert.Equal(1, list.Items.Count);
			ListViewItem i = list.Items[0];
			return i.Text + " " + i.SubItems[1].Text + " " + i.SubItems[2].Text + " " + i.SubItems[3].Text;
		}
		#endregion

		[Fact]
		public void AutoProbeListsTheDeviceAndAddSavesIt()
		{
			CMSystem.SYSTEM_PROBE_ADDRESS = DeviceIp;
			Modal<CMProbeDlg>(delegate { Menu(dv, "&Probe..."); }, delegate(CMProbeDlg dlg)
			{
				CMPProbeAuto p = Ctl<CMPProbeAuto>(dlg, "ProbeAuto");
				Click(p, "BtnStart_Click");
				Control start = Ctl<Control>(p, "BtnStart");
				Assert.True(Until(delegate { return start.Enabled; }, 20));
				ListView list = Ctl<ListView>(p, "ProbePortList");
				Assert.Equal("VTS-STANDIN " + DeviceIp + " 2.1 00-40-9D-5A-11-02", Row(list));
				list.Items[0].Checked = true;
				Click(p, "BtnAdd_Click");
			});
			DEVICE_INFO d = Stored("VTS-STANDIN");
			Assert.Equal(DeviceIp + " 2.1 00-40-9D-5A-11-02 1", d.DeviceIP + " " + d.DeviceVer + " " + d.DeviceMac + " " + d.DeviceEx5);
			AssertServed("probe ");
		}

		[Fact]
		public void RegionProbeListsTheDeviceAndAddSavesIt()
		{
			Modal<CMProbeDlg>(delegate { Menu(dv, "&Probe..."); }, delegate(CMProbeDlg dlg)
			{
				Click(dlg, "TabProbeRegion_Click");
				CMPProbeRegion p = Ctl<CMPProbeRegion>(dlg, "ProbeRegion");
				Ctl<CMControlEx.IPAddressControl>(p, "TxtAddress").Text = DeviceIp;
				Ctl<NumericUpDown>(p, "EndAddress").Value = int.Parse(DeviceIp.Substring(DeviceIp.LastIndexOf('.') + 1));
				Click(p, "BtnStart_Click");
				Control start = Ctl<Control>(p, "BtnStart");
				Thread.Sleep(200);
				Assert.True(Until(delegate { return start.Enabled; }, 20));
				ListView list = Ctl<ListView>(p, "ProbePortList");
				Assert.Equal("VTS-STANDIN " + DeviceIp + " 2.1 00-40-9D-5A-11-02", Row(list));
				list.Items[0].Checked = true;
				Click(p, "BtnAdd_Click");
				// the socket on UDP 2002 is closed at the 21st tick
				Until(delegate { return false; }, 4);
			});
			Assert.Equal(DeviceIp, Stored("VTS-STANDIN").DeviceIP);
		}

		[Fact]
		public void ManualProbeLooksTheDeviceUpAndAddsItWithItsPort()
		{
			Modal<CMProbeDlg>(delegate { Menu(dv, "&Probe..."); }, delegate(CMProbeDlg dlg)
			{
				Click(dlg, "TabProbeManual_Click");
				CMPProbeManual p = Ctl<CMPProbeManual>(dlg, "ProbeManual");
				Click(p, "BtnAdd_Click");
				Assert.Contains("장비명을 입력하여주세요.", Boxes.ToArray());
				// the hidden ADDP lookup fills the fields from the device's reply
				Ctl<CMControlEx.IPAddressControl>(p, "TxtAddress").Text = DeviceIp;
				Click(p, "BtnStart_Click");
				Control start = Ctl<Control>(p, "BtnStart");
				Assert.True(Until(delegate { return start.Enabled; }, 10));
				Assert.Equal("VTS-STANDIN 00-40-9D-5A-11-02 2.1 " + DeviceIp, Ctl<TextBox>(p, "TxtDevice").Text + " "
					+ Ctl<TextBox>(p, "TxtMac").Text + " " + Ctl<TextBox>(p, "TxtVersion").Text + " "
					+ Ctl<CMControlEx.IPAddressControl>(p, "TxtDeviceIP").Text);
				Ctl<NumericUpDown>(p, "TxtPortNo").Value = 2323;
				Click(p, "BtnAdd_Click");
				Assert.Contains("Device 등록이 완료되었습니다.", Boxes.ToArray());
			});
			Assert.Equal(DeviceIp + " 2323", Stored("VTS-STANDIN").DeviceIP + " " + Stored("VTS-STANDIN").DeviceEx4);
			AssertServed("addp ");
		}

		[Fact]
		public void UpgradeFirmwareSendsServerAndHashFileAndLogsTheOkCode()
		{
			AddStandIn("100001", "sd1", "1");
			dv.InitDeviceTreeView();
			Select("sd1");
			string hash = "fw-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".hash";
			string log = "";
			Modal<CMUpgradeFirmwareDlg>(delegate { Menu(dv, "Upgrade Firmware..."); }, delegate(CMUpgradeFirmwareDlg dlg)
			{
				ListView list = Ctl<ListView>(dlg, "DeviceList");
				foreach (ListViewItem i in list.Items)
					i.Checked = i.Text == "sd1";
				Ctl<TextBox>(dlg, "TxtHashFile").Text = hash;
				Ctl<CMControlEx.IPAddressControl>(dlg, "TxtAddress").Text = "10.77.1.1";
				Click(dlg, "BtnStart_Click");
				TextBox view = Ctl<TextBox>(dlg, "TxtLogView");
				Assert.True(Until(delegate { return view.Text.Contains("End Firware Upgrade!!"); }, 15));
				log = view.Text;
			});
			Assert.Contains("[" + DeviceIp + "] OK-Code received!", log);
			AssertServed("tftp server 10.77.1.1 hash file " + hash + ", answered OK");
		}

		[Fact]
		public void RebootAndPortResetRunPlinkWithTheDeviceCommands()
		{
			AddStandIn("100001", "sd1", "1");
			AddStandIn("100002", "sd2", "2");
			dv.InitDeviceTreeView();
			// lib\plink.exe is beside the program (here, the tests' copy of it)
			CMSystem.SYSTEM_PATH = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
			Answer = "Yes";
			Select("sd1");
			Menu(dv, "Reboot");
			AssertServed("command: /sbin/reboot");

			ListView ports = Ctl<ListView>(pv, "PortList");
			ports.Items[0].Selected = true;
			typeof(CMPortView).GetField("mSelectedItem", All).SetValue(pv, ports.Items[0]);
			Menu(pv, "Port Reset");
			AssertServed("command: /bin/portreset 3");

			Select("sd2");
			ports.Items[0].Selected = true;
			typeof(CMPortView).GetField("mSelectedItem", All).SetValue(pv, ports.Items[0]);
			Menu(pv, "Port Reset");
			AssertServed("command: /bin/portset reset 3");
		}

		[Fact]
		public void ConsoleToASerialPortEchoes()
		{
			AddStandIn("100001", "sd1", "1");
			dv.InitDeviceTreeView();
			CMTerminalView view = new CMTerminalView();
			host.Controls.Add(view);
			// as the main window hands the port list's connect on to the terminal area
			pv.ConsoleConnect += delegate(object s, ConsoleConnectEventArgs e) { view.ConsoleConnect(e, new Rectangle(10, 10, 800, 600)); };
			Select("sd1");
			ListView ports = Ctl<ListView>(pv, "PortList");
			ports.Items[0].Selected = true;
			Menu(pv, "VTS Port");
			CConsole c = null;
			Assert.True(Until(delegate
			{
				foreach (Form f in host.OwnedForms)
					if (f is CConsole) c = (CConsole)f;
				return c != null && TerminalTests.Screen(c).Contains("port3>");
			}, 15));
			foreach (char k in "hello\r")
				c.SetKey(k);
			Assert.True(Until(delegate { return TerminalTests.Screen(c).Contains("port3> hello"); }, 10), TerminalTests.Screen(c));
			AssertServed(": hello");
			c.Close();
		}

		[Fact]
		public void WebInterfaceOpensTheDeviceAddressInTheBrowser()
		{
			AddStandIn("100001", "sd1", "1");
			dv.InitDeviceTreeView();
			// the browser stand-in on PATH, as the README's start command puts it
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs/browser")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "stubs/browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
			string log = Path.Combine(root, "IEXPLORE.log");
			Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);
			Select("sd1");
			Menu(dv, "Web Interface HTTP");
			Assert.True(Until(delegate { return File.Exists(log) && File.ReadAllLines(log).Length == 1; }, 10));
			Menu(dv, "Web Interface HTTPS");
			Assert.True(Until(delegate { return File.ReadAllLines(log).Length == 2; }, 10));
			Assert.Equal(new string[] { "http://" + DeviceIp + "/", "https://" + DeviceIp + "/" }, File.ReadAllLines(log));
		}

		[Fact]
		public void OnlineCheckSwitchesAClusterWhoseActiveSideIsDownToTheOtherSide()
		{
			AddStandIn("100001", "sd1", "1");
			dv.InitDeviceTreeView();
			Select("sd1");
			TreeNode node = tree.SelectedNode;
			// as the clustering panel applies it: side A (an address nothing answers) on, side B and
			// the switch (Telnet 23, switch ports 1 and 2) are the stand-in
			CLUSTER_INFO c = new CLUSTER_INFO();
			c.ClusterVTS_Ip = DeviceIp;
			c.ClusterVTS_Port = "23";
			c.ClusterVTS_ID = "root";
			c.ClusterVTS_PWD = "root";
			c.ClusterVTS_PORT_A = "1";
			c.ClusterVTS_PORT_B = "2";
			c.ClusterVTS_A = DeviceIp.Substring(0, DeviceIp.LastIndexOf('.') + 1) + "3";
			c.ClusterVTS_B = DeviceIp;
			c.ClusterVTS_IsOn = "A";
			DEVICE_INFO d = (DEVICE_INFO)node.Tag;
			d.DeviceCluster = c;
			db.SetClustering(d.DeviceNo, c);
			dv.ChangeDeviceInfo(d);
			Assert.Equal(c.ClusterVTS_A, Stored("sd1").DeviceIP);
			CMSystem.SYSTEM_CLUSTER_PRIMARY = "YES";
			// one pass of the online check, started as a PingTimer tick starts it
			typeof(CMDeviceView).GetMethod("PingTimer_Tick", All).Invoke(dv, new object[] { null, EventArgs.Empty });
			Assert.True(Until(delegate { return ((DEVICE_INFO)node.Tag).DeviceCluster.ClusterVTS_IsOn == "B"; }, 30), Served());
			AssertServed("command: /bin/portset off 1");
			AssertServed("command: /bin/portset on 2");
			d = (DEVICE_INFO)node.Tag;
			Assert.Equal(DeviceIp + " 12", d.DeviceIP + " " + node.ImageIndex);
			Assert.Equal(DeviceIp, Stored("sd1").DeviceIP);
		}
	}
}
