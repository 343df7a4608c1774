using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using CMControl;
using CMControl.Dialog;
using CMControl.Panel;
using Garmeto.Console;
using Xunit;
using static ConsoleManager.Tests.TestHelpers;

namespace ConsoleManager.Tests
{
	/// <summary>
	/// The jobs that talk to a device, through the device tree, the port list and their dialogs, against
	/// the stand-in VTS device in its network namespace (stubs/vts-device/netns.sh start; .ci/run does it).
	/// What the stand-in served is read back from its log.
	/// </summary>
	public class DeviceTests : ViewFixture
	{
		private static readonly string DeviceIp = Environment.GetEnvironmentVariable("VTS_DEVICE_IP") ?? "10.77.1.2";
		private static readonly string DeviceLog = Environment.GetEnvironmentVariable("VTS_DEVICE_LOG") ?? "/tmp/vts-device.log";
		// read before the fixture is set up
		private long logStart = LogLength();

		public DeviceTests() : base("cmdevice-")
		{
		}

		#region helpers
		private static long LogLength()
		{
			Assert.True(File.Exists(DeviceLog), "the stand-in device is not running: stubs/vts-device/netns.sh start");
			return new FileInfo(DeviceLog).Length;
		}

		/// <summary>The stand-in as a registered device, its serial port 3 (TCP 7003) in the port list.</summary>
		private void AddStandIn(string no, string name, string ex5)
		{
			DEVICE_INFO d = Dev(no, "10000", "REAL_DEV", name, DeviceIp);
			d.DeviceEx5 = ex5;
			db.AddDevice(d);
			PORT_INFO p = Port(no + "03", no, "console3", DeviceIp, "7003");
			p.PortNo = "03";
			db.AddPort(p);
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
			Assert.True(Until(delegate { return Served().Contains(text); }, 15000), "stand-in did not see: " + text + "\n" + Served());
		}

		/// <summary>The processes holding a UDP socket on the local port, as ss lists them ("pid=N,").</summary>
		private static string UdpPortUsers(int port)
		{
			System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("ss", "-uanp sport = :" + port);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			using (System.Diagnostics.Process ss = System.Diagnostics.Process.Start(psi))
			{
				string text = ss.StandardOutput.ReadToEnd();
				ss.WaitForExit();
				return text;
			}
		}

		/// <summary>The row a probe panel lists: name, address, version, MAC.</summary>
		private static string Row(ListView list)
		{
			Assert.Equal(1, list.Items.Count);
			ListViewItem i = list.Items[0];
			return i.Text + " " + i.SubItems[1].Text + " " + i.SubItems[2].Text + " " + i.SubItems[3].Text;
		}

		/// <summary>Upgrade Firmware in the dialog or its panel twin: checks the named devices, starts, waits
		/// for the end; the log and the buttons are changed on the UI thread only. Returns the log.</summary>
		private string Upgrade(Control form, string hash, params string[] devices)
		{
			Thread ui = Thread.CurrentThread;
			bool offUi = false;
			foreach (ListViewItem i in Ctl<ListView>(form, "DeviceList").Items)
				i.Checked = Array.IndexOf(devices, i.Text) >= 0;
			Ctl<TextBox>(form, "TxtHashFile").Text = hash;
			Ctl<CMControlEx.IPAddressControl>(form, "TxtAddress").Text = "10.77.1.1";
			TextBox view = Ctl<TextBox>(form, "TxtLogView");
			view.TextChanged += delegate { if (Thread.CurrentThread != ui) offUi = true; };
			Ctl<Control>(form, "BtnStart").EnabledChanged += delegate { if (Thread.CurrentThread != ui) offUi = true; };
			Click(form, "BtnStart_Click");
			Assert.True(Until(delegate { return view.Text.Contains("End Firware Upgrade!!") && Ctl<Control>(form, "BtnStart").Enabled; }, 15000));
			Assert.False(offUi, "a control was changed off the UI thread");
			return view.Text;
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
				Assert.True(Until(delegate { return start.Enabled; }, 20000));
				ListView list = Ctl<ListView>(p, "ProbePortList");
				Assert.Equal("VTS-STANDIN " + DeviceIp + " 2.1 00-40-9D-5A-11-02", Row(list));
				list.Items[0].Checked = true;
				Click(p, "BtnAdd_Click");
			});
			DEVICE_INFO d = Stored("REAL", "VTS-STANDIN");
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
				Assert.True(Until(delegate { return start.Enabled; }, 20000));
				ListView list = Ctl<ListView>(p, "ProbePortList");
				Assert.Equal("VTS-STANDIN " + DeviceIp + " 2.1 00-40-9D-5A-11-02", Row(list));
				// Start again soon after it is offered: the new probe gets UDP 2002 and finds the
				// device again
				Until(delegate { return false; }, 300);
				Click(p, "BtnStart_Click");
				Thread.Sleep(200);
				Assert.True(Until(delegate { return start.Enabled; }, 20000));
				Assert.Equal("VTS-STANDIN " + DeviceIp + " 2.1 00-40-9D-5A-11-02", Row(list));
				// once Start is offered again, neither probe holds the port any more
				Assert.DoesNotContain("pid=" + System.Diagnostics.Process.GetCurrentProcess().Id + ",", UdpPortUsers(2002));
				list.Items[0].Checked = true;
				Click(p, "BtnAdd_Click");
			});
			Assert.Equal(DeviceIp, Stored("REAL", "VTS-STANDIN").DeviceIP);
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
				// the hidden ADDP lookup fills the fields from the device's reply, on the UI thread
				Ctl<CMControlEx.IPAddressControl>(p, "TxtAddress").Text = DeviceIp;
				Thread ui = Thread.CurrentThread;
				bool offUi = false;
				Control start = Ctl<Control>(p, "BtnStart");
				Ctl<TextBox>(p, "TxtDevice").TextChanged += delegate { if (Thread.CurrentThread != ui) offUi = true; };
				start.EnabledChanged += delegate { if (Thread.CurrentThread != ui) offUi = true; };
				Click(p, "BtnStart_Click");
				Assert.True(Until(delegate { return start.Enabled; }, 10000));
				Assert.False(offUi, "a control was changed off the UI thread");
				Assert.Equal("VTS-STANDIN 00-40-9D-5A-11-02 2.1 " + DeviceIp, Ctl<TextBox>(p, "TxtDevice").Text + " "
					+ Ctl<TextBox>(p, "TxtMac").Text + " " + Ctl<TextBox>(p, "TxtVersion").Text + " "
					+ Ctl<CMControlEx.IPAddressControl>(p, "TxtDeviceIP").Text);
				Ctl<NumericUpDown>(p, "TxtPortNo").Value = 2323;
				Click(p, "BtnAdd_Click");
				Assert.Contains("Device 등록이 완료되었습니다.", Boxes.ToArray());
			});
			Assert.Equal(DeviceIp + " 2323", Stored("REAL", "VTS-STANDIN").DeviceIP + " " + Stored("REAL", "VTS-STANDIN").DeviceEx4);
			AssertServed("addp ");
		}

		[Fact]
		public void UpgradeFirmwareSendsServerAndHashFileAndLogsTheOkCode()
		{
			AddStandIn("100001", "sd1", "1");
			// a second device, here the same stand-in, is sent through the same socket object
			AddStandIn("100002", "sd2", "1");
			dv.InitDeviceTreeView();
			Select("sd1");
			string hash = "fw-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".hash";
			string log = "";
			Modal<CMUpgradeFirmwareDlg>(delegate { Menu(dv, "Upgrade Firmware..."); }, delegate(CMUpgradeFirmwareDlg dlg)
			{
				log = Upgrade(dlg, hash, "sd1", "sd2");
			});
			Assert.Contains("[" + DeviceIp + "] OK-Code received!", log);
			// one OK code for each of the two requests, each reply logged once
			Assert.Equal(2, log.Split(new string[] { "] OK-Code received!" }, StringSplitOptions.None).Length - 1);
			AssertServed("tftp server 10.77.1.1 hash file " + hash + ", answered OK");

			// closed and disposed while the upgrade runs: the worker ends without an exception left
			// on it, which would end the program (the test host only reports it)
			object lost = null;
			UnhandledExceptionEventHandler watch = delegate(object sender, UnhandledExceptionEventArgs e) { lost = e.ExceptionObject; };
			AppDomain.CurrentDomain.UnhandledException += watch;
			CMUpgradeFirmwareDlg closed = null;
			Modal<CMUpgradeFirmwareDlg>(delegate { Menu(dv, "Upgrade Firmware..."); }, delegate(CMUpgradeFirmwareDlg dlg)
			{
				closed = dlg;
				Ctl<TextBox>(dlg, "TxtHashFile").Text = hash;
				Ctl<CMControlEx.IPAddressControl>(dlg, "TxtAddress").Text = "10.77.1.1";
				Click(dlg, "BtnStart_Click");
			});
			closed.Dispose();
			// a request sent before the close waits up to 1 s for its reply
			Until(delegate { return false; }, 2500);
			AppDomain.CurrentDomain.UnhandledException -= watch;
			Assert.Null(lost);
		}

		[Fact]
		public void FirmwarePanelSendsTheUpgradeAndLogsOnTheUiThread()
		{
			// the panel twin of Upgrade Firmware, in the Preference dialog's panel area as it expects
			AddStandIn("100001", "sd1", "1");
			string hash = "fw-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".hash";
			CMConfigureDlg dlg = new CMConfigureDlg(dv);
			try
			{
				dlg.Show(host);
				CMPSetFirmware p = new CMPSetFirmware();
				Ctl<Panel>(dlg, "DialogPanel").Controls.Clear();
				Ctl<Panel>(dlg, "DialogPanel").Controls.Add(p);
				Application.DoEvents();
				Assert.Contains("[" + DeviceIp + "] OK-Code received!", Upgrade(p, hash, "sd1"));
				AssertServed("tftp server 10.77.1.1 hash file " + hash + ", answered OK");
			}
			finally
			{
				dlg.Dispose();
			}
		}

		[Fact]
		public void FirmwareRepliesAreEachKeptAndEachRequestWaitsForItsOwn()
		{
			// a device on this machine; to the first request it answers twice, OK then fail
			byte[] ok = { 0xa8, 0x04, 0x15, 0xfc, 0xf1, 0x0a, 0x4d, 0x01, 0x02, 0xf1, 0x03, 0xf9 };
			byte[] fail = { 0xa8, 0x04, 0x15, 0xfc, 0xf1, 0x0a, 0x4d, 0x01, 0x02, 0xf2, 0x03, 0xfa };
			byte[] request = { 0xa8, 0x04, 0x15, 0xfc, 0xf0 };
			using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 2362)))
			{
				DalvaNor.DalvaNorNonSyncSocket socket = new DalvaNor.DalvaNorNonSyncSocket();
				System.Collections.ArrayList replies = socket.GetList();
				Answer(device, 0, ok, fail);
				socket.StartClient("127.0.0.1", request, 5);
				Assert.Equal(2, replies.Count);
				// in either order: the receive is started again before a reply is stored
				string[] got = { BitConverter.ToString(((DalvaNor.SocketData)replies[0]).data), BitConverter.ToString(((DalvaNor.SocketData)replies[1]).data) };
				Array.Sort(got);
				Assert.Equal(new string[] { BitConverter.ToString(ok), BitConverter.ToString(fail) }, got);

				// through the same object: a reply that ends with an empty datagram, then one that comes
				// after 300 ms, which is still waited for
				Answer(device, 0, ok, new byte[0]);
				socket.StartClient("127.0.0.1", request, 5);
				Assert.True(Until(delegate { return replies.Count == 3; }, 2000));
				Answer(device, 300, ok);
				socket.StartClient("127.0.0.1", request, 5);
				Assert.Equal(4, replies.Count);
			}
		}

		/// <summary>Answers the next request on the device's socket with the replies, after the delay.</summary>
		private static void Answer(UdpClient device, int delay, params byte[][] replies)
		{
			Thread answer = new Thread(delegate()
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				device.Receive(ref from);
				Thread.Sleep(delay);
				foreach (byte[] r in replies)
					device.Send(r, r.Length, from);
			});
			answer.IsBackground = true;
			answer.Start();
		}

		[Fact]
		public void RebootAndPortResetRunPlinkWithTheDeviceCommands()
		{
			AddStandIn("100001", "sd1", "1");
			AddStandIn("100002", "sd2", "2");
			dv.InitDeviceTreeView();
			// lib\plink.exe is beside the program (here, the tests' copy of it)
			CMSystem.SYSTEM_PATH = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
			Reply = "Yes";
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

			// A local port that does not end in a number is reported, and nothing is run.
			foreach (string local in new string[] { "", "7", "70x" })
			{
				PORT_INFO p = (PORT_INFO)ports.Items[0].Tag;
				p.LocalPort = local;
				ports.Items[0].Tag = p;
				Reply = "OK";
				Boxes.Clear();
				Menu(pv, "Port Reset");
				Assert.True(Until(delegate { return Boxes.Contains("Port 번호가 잘못되었습니다."); }, 5000), local);
			}
		}

		[Fact]
		public void CommanderWaitsForACommandThatWritesMuch()
		{
			// more output than a pipe holds (about 1.3 MB)
			CMSysCommander c = new CMSysCommander();
			c.Command = "seq";
			c.Parameter = "1 200000";
			DateTime start = DateTime.Now;
			Assert.Equal("OK", c.ExecuteCommanderEx());
			Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(10));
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
			}, 15000));
			foreach (char k in "hello\r")
				c.SetKey(k);
			Assert.True(Until(delegate { return TerminalTests.Screen(c).Contains("port3> hello"); }, 10000), TerminalTests.Screen(c));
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
			Assert.True(Until(delegate { return File.Exists(log) && File.ReadAllLines(log).Length == 1; }, 10000));
			Menu(dv, "Web Interface HTTPS");
			Assert.True(Until(delegate { return File.ReadAllLines(log).Length == 2; }, 10000));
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
			Assert.Equal(c.ClusterVTS_A, Stored("REAL", "sd1").DeviceIP);
			CMSystem.SYSTEM_CLUSTER_PRIMARY = "YES";
			// the tree's listeners (here the port list) are told on the UI thread, which owns the controls
			int ui = Thread.CurrentThread.ManagedThreadId;
			string told = "";
			dv.SelectDeviceChange += delegate(object s, SelectDeviceChangeEventArgs e) { told += (Thread.CurrentThread.ManagedThreadId == ui) ? "UI " : "check thread "; };
			// one pass of the online check, started as a PingTimer tick starts it
			typeof(CMDeviceView).GetMethod("PingTimer_Tick", All).Invoke(dv, new object[] { null, EventArgs.Empty });
			Assert.True(Until(delegate { return ((DEVICE_INFO)node.Tag).DeviceCluster.ClusterVTS_IsOn == "B"; }, 30000), Served());
			AssertServed("command: /bin/portset off 1");
			AssertServed("command: /bin/portset on 2");
			d = (DEVICE_INFO)node.Tag;
			Assert.Equal(DeviceIp + " 12", d.DeviceIP + " " + node.ImageIndex);
			Assert.Equal(DeviceIp, Stored("REAL", "sd1").DeviceIP);
			Assert.Equal("UI ", told);
		}
	}
}
