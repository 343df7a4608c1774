/*
 * Drives the real main form, which each test builds through Start after the trial check passes.
 * The constructor and Dispose delete the program's registry key, so every test starts with no
 * stored settings and leaves none behind. AddDevice writes a REAL device with one port straight
 * into the CMConnection data, which the form shows after login. Each test logs in with "console"
 * and then works through menus, dialogs and named controls, using the Get and Call helpers for
 * private members. The form field lets Dispose close whichever form the test left open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CMControl;
using CMControl.Dialog;
using CMControl.Library;
using Microsoft.Win32;
using Xunit;
using static ConsoleManager.Tests.TestHelpers;

namespace ConsoleManager.Tests
{
	/// <summary>
	/// The main form's jobs, through the real form under xvfb-run.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		private const string KEY = "Software\\SELNONOR\\VTSManager";
		/// <summary>
		/// Set by Start and replaced where a test builds a new form, so Dispose closes the latest
		/// one.
		/// </summary>
		private global::ConsoleManager.ConsoleManager form;

		public MainFormTests()
		{
			Registry.CurrentUser.DeleteSubKeyTree(KEY, false);
		}

		public void Dispose()
		{
			if (form != null && !form.IsDisposed)
				form.Close();
			// The condition never holds, so this waits the full 100 ms before the key is deleted.
			Until(() => false, 100);
			Registry.CurrentUser.DeleteSubKeyTree(KEY, false);
		}

		private global::ConsoleManager.ConsoleManager Start()
		{
			// The program starts only behind the licence check: here inside the trial of a new installation.
			Assert.True(RalteRo.VMEvaluationDlg.IsUsable());
			form = new global::ConsoleManager.ConsoleManager();
			form.Show();
			// Waits up to 3 s for the form to show its login prompt; a timeout is not asserted
			// here.
			Until(() => form.LoginDlg != null, 3000);
			return form;
		}

		/// <summary>A REAL device with one port on this machine, under a name of its own, in the form's data file.</summary>
		private static string AddDevice(string memo, int port)
		{
			CMConnection.GetInstance().ReConnection();
			CMConnection.GetInstance().InitClusterInfo();
			DEVICE_INFO d = new DEVICE_INFO();
			// The number is "1" followed by Ticks mod 100000000, so Ticks ending in 00000042 gives
			// "142"; the "mf" name built from it keeps each run's device apart.
			d.DeviceNo = "1" + DateTime.Now.Ticks % 100000000;
			d.DeviceParentNo = "10000";
			d.DeviceType = "REAL_DEV";
			d.DeviceName = "mf" + d.DeviceNo;
			d.DeviceIP = "127.0.0.1";
			d.DeviceMemo = memo;
			CMConnection.GetInstance().AddDevice(d);
			PORT_INFO p = new PORT_INFO();
			p.PortType = "REAL";
			p.PortNo = "1";
			p.DeviceID = d.DeviceNo;
			p.DeviceType = "REAL";
			p.PortName = "Port1";
			p.LocalIP = "127.0.0.1";
			// Either a port a test listens on, or 1 where no connection is made.
			p.LocalPort = port.ToString();
			p.LocalProtocol = "0";
			CMConnection.GetInstance().AddRealPort(p);
			return d.DeviceName;
		}

		/// <summary>
		/// Searches depth first, so each item's submenu is searched before its next sibling;
		/// returns the first exact text match, or null.
		/// </summary>
		private static MenuItem FindItem(Menu menu, string text)
		{
			foreach (MenuItem item in menu.MenuItems)
			{
				if (item.Text.Equals(text))
					return item;
				MenuItem sub = FindItem(item, text);
				if (sub != null)
					return sub;
			}
			return null;
		}

		[Fact]
		public void LoginWithConsoleFillsTheDeviceTree()
		{
			Start();
			string name = AddDevice("", 1);

			// A wrong password is refused, and the tree stays empty until a login succeeds.
			Assert.False(form.Login("wrong"));
			Assert.False(form.IsLogin());
			Assert.Empty(((TreeView)form.DeviceView.Controls["DeviceTree"]).Nodes);

			// Typed into the prompt the form shows at start.
			form.LoginDlg.Controls[0].Text = "console";
			((Button)form.LoginDlg.Controls[1]).PerformClick();
			Assert.True(form.IsLogin());
			Assert.True(Until(() => form.LoginDlg == null, 2000));
			Assert.NotNull(Find(form.DeviceView.REAL_DEVICE.Nodes, name));
		}

		[Fact]
		public void ExitAfterAnImportKeepsTheImportedData()
		{
			Start();
			string name = AddDevice("", 1);
			Assert.True(form.Login("console"));
			// the imported file names the device otherwise; the import then ends the program
			foreach (DEVICE_INFO d in CMConnection.GetInstance().GetDeviceList("REAL"))
				if (d.DeviceName.Equals(name))
				{
					DEVICE_INFO imported = d;
					imported.DeviceName = name + " imported";
					DEVICE_INFO parent = new DEVICE_INFO();
					parent.DeviceNo = d.DeviceParentNo;
					CMConnection.GetInstance().UpdateDeviceInfo(parent, imported);
				}
			// The renamed device must still be in the data after the form has closed.
			Application.Exit();
			Assert.True(Until(() => form.IsDisposed, 3000));
			Assert.Contains(CMConnection.GetInstance().GetDeviceList("REAL").ToArray(), o => ((DEVICE_INFO)o).DeviceName.Equals(name + " imported"));
		}

		[Fact]
		public void ImportFromTheFileMenuEndsTheProgram()
		{
			Start();
			Assert.True(form.Login("console"));
			string file = Path.Combine(Path.GetTempPath(), "cmimport-" + Guid.NewGuid().ToString("N") + ".vme");
			File.Copy(Path.Combine(CMSystem.SYSTEM_PATH, "data/CM_DATA.vme"), file);
			// Stays true unless the stop timer has to break out of the run.
			bool ended = true;
			System.Windows.Forms.Timer work = new System.Windows.Forms.Timer(), stop = new System.Windows.Forms.Timer();
			work.Interval = 100;
			// Every 100 ms, looks for a visible import/export dialog, then chooses import, sets
			// the file and clicks Import. The timer stops first, so the import runs once.
			work.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f is CMImportExportDlg && f.Visible)
					{
						work.Stop();
						object panel = Get(f, "ImportExport");
						((RadioButton)Get(panel, "ChkImport")).Checked = true;
						((TextBox)Get(panel, "TxtPath")).Text = file;
						Call(panel, "BtnImport_Click", panel, EventArgs.Empty);
						return;
					}
			};
			// The program's loop is still running 20 s on: no message can end it now.
			stop.Interval = 20000;
			// If the loop is still running after 20 s, the test thread is aborted out of
			// Application.Run; the catch clears the abort and records that the program did not
			// end.
			stop.Tick += delegate { stop.Stop(); Thread.CurrentThread.Abort(); };
			// The menu click is queued, so it runs inside the Application.Run below; the work
			// timer then finds the dialog it opens.
			form.BeginInvoke(new MethodInvoker(FindItem(form.Menu, "&Import/Export...").PerformClick));
			work.Start();
			stop.Start();
			try { Answer(delegate { Application.Run(form); }); }
			catch (ThreadAbortException) { Thread.ResetAbort(); ended = false; }
			work.Dispose();
			stop.Dispose();
			File.Delete(file);
			Assert.True(ended);
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void StatusBarFollowsTheListenerStartedAndStoppedInPreference()
		{
			Start();
			Assert.True(form.Login("console"));
			StatusBar status = (StatusBar)Get(form, "StatusMain");
			CMConfigureDlg dlg = new CMConfigureDlg(form.DeviceView);
			dlg.Show();
			Call(dlg, "TabSyslog_Click", dlg, EventArgs.Empty);
			object panel = Get(dlg, "SetSyslog");
			try
			{
				((CheckBox)Get(panel, "ChkRunning")).Checked = true;
				Answer(delegate { Call(panel, "BtnApply_Click", panel, EventArgs.Empty); });
				// Applying with Running checked starts the listener, and the status bar shows it.
				Assert.Equal("Syslog : Start", status.Text);

				((CheckBox)Get(panel, "ChkRunning")).Checked = false;
				Answer(delegate { Call(panel, "BtnApply_Click", panel, EventArgs.Empty); });
				// Waits for the listener thread to end, plus 300 ms, before reading the status
				// text.
				Until(() => !CMSyslogManager.GetInstance().isAlive(), 3000);
				Until(() => false, 300);
				Assert.Equal("Syslog : Stop", status.Text);
			}
			finally
			{
				// Stops the listener even when an assertion failed, so it does not outlive the
				// test.
				CMSyslogManager.GetInstance().StopThread();
				dlg.Close();
			}
		}

		[Fact]
		public void SelectingADeviceFillsPortsAndMemoAndThePortMenuOpensItsConsole()
		{
			// Port 0 lets the system pick a free port. The device's port is set to it, so the
			// console's connect reaches this listener, and Pending shows that it arrived.
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			try
			{
				Start();
				string name = AddDevice("rack 3, left", ((IPEndPoint)server.LocalEndpoint).Port);
				Assert.True(form.Login("console"));

				TreeNode node = Find(form.DeviceView.REAL_DEVICE.Nodes, name);
				// Selecting the node is what fills the port list and the memo.
				node.TreeView.SelectedNode = node;
				ListView ports = (ListView)form.PortView.Controls["PortList"];
				Assert.Single(ports.Items);
				Assert.Equal("Port1", ports.Items[0].SubItems[1].Text);
				Assert.Equal("rack 3, left", form.MemoView.Controls.Find("TxtMemo", true)[0].Text);

				ports.Items[0].Selected = true;
				FindItem(form.MnuPort, "VTS Port").PerformClick();
				Assert.True(Until(() => server.Pending(), 5000));
				Assert.Contains(form.OwnedForms, f => f is Garmeto.Console.CConsole);
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void PreferenceChangesSurviveARestart()
		{
			Start();
			Assert.True(form.Login("console"));
			// Preference's Terminal tab shows the loaded font among the installed ones.
			using (Form host = new Form())
			{
				CMControl.Panel.CMPSetTerminal terminal = new CMControl.Panel.CMPSetTerminal();
				host.Controls.Add(terminal);
				host.Show();
				// The font combo on the Terminal panel shows the font the form loaded.
				Assert.Equal(CMTerminalView.Font_Name, ((ComboBox)terminal.Controls.Find("CmbFont", true)[0]).Text);
			}
			// These values are set in memory and saved, then reset before a new form is built, so
			// the assertions pass only if the constructor reloads them from the registry.
			CMSystem.SYSTEM_USE_XSTART = "YES";
			CMSystem.SYSTEM_CHECK_INTERVAL = 240000;
			CMSystem.PatternList.Add("FAN FAIL");
			CMSystem.PatternList.Add("link down");
			CMTerminalView.NormalFGC.Color = Color.Yellow;
			CMTerminalView.Font_Size = "11";
			// What closing the Preference dialog does.
			form.DeviceView.SaveInformation();
			// The indexer takes a path below the key it was built with.
			Assert.Equal("YES", new CMRegistry("SELNONOR")["VTSManager\\UseXStart"]);
			form.Close();

			CMSystem.SYSTEM_USE_XSTART = null;
			CMSystem.SYSTEM_CHECK_INTERVAL = 0;
			CMSystem.PatternList.Clear();
			CMTerminalView.NormalFGC.Color = Color.White;
			CMTerminalView.Font_Size = "9";
			form = new global::ConsoleManager.ConsoleManager();

			Assert.Equal("YES", CMSystem.SYSTEM_USE_XSTART);
			Assert.Equal(240000, CMSystem.SYSTEM_CHECK_INTERVAL);
			Assert.Equal(new object[] { "FAN FAIL", "link down" }, CMSystem.PatternList.ToArray());
			Assert.Equal(Color.Yellow.ToArgb(), CMTerminalView.NormalFGC.Color.ToArgb());
			Assert.Equal("11", CMTerminalView.Font_Size);
			// The remote access path loads as an empty string when nothing was stored for it.
			Assert.Equal("", CMSystem.SYSTEM_REMOTE_ACCESS_PATH);
			form.Close();

			// A stored interval under 3 minutes is raised to 3 minutes.
			new CMRegistry("SELNONOR")["VTSManager\\CheckInterval"] = "60000";
			form = new global::ConsoleManager.ConsoleManager();
			Assert.Equal(180000, CMSystem.SYSTEM_CHECK_INTERVAL);
			// Puts the shared static settings back to their defaults for later tests.
			CMSystem.PatternList.Clear();
			CMTerminalView.NormalFGC.Color = Color.White;
			CMTerminalView.Font_Size = "9";
		}

		[Fact]
		public void SecondStartFindsTheFirstWindow()
		{
			Start();
			// Looks the window up by its title; a non-zero handle means the first form is open.
			int hWnd = global::ConsoleManager.ConsoleManager.FindWindow(null, CMMessage.Message.PROGRAM_TITLE);
			Assert.NotEqual(0, hWnd);

			int open = Application.OpenForms.Count;
			// Runs the program's entry point through reflection; with the first window present it
			// opens no form.
			typeof(global::ConsoleManager.ConsoleManager).Assembly.GetType("ConsoleManager.Program")
				.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			Assert.Equal(open, Application.OpenForms.Count);

			form.Close();
			Until(() => false, 200);
			// After the close and a 200 ms wait, no window has the title.
			Assert.Equal(0, global::ConsoleManager.ConsoleManager.FindWindow(null, CMMessage.Message.PROGRAM_TITLE));
		}

		[Fact]
		public void SyslogPatternMatchOpensTheAlert()
		{
			Start();
			// Set before login, so the login starts the listener with FAN FAIL among the patterns.
			CMSystem.SYSTEM_SYSLOG_AUTO_START = "YES";
			CMSystem.PatternList.Add("FAN FAIL");
			try
			{
				Assert.True(form.Login("console"));
				Assert.True(Until(() => CMSyslogManager.GetInstance().isAlive(), 2000));
				using (UdpClient udp = new UdpClient())
				{
					byte[] msg = Encoding.ASCII.GetBytes("Dec 13 12:00:00 REAL2 FAN FAIL on unit 2");
					Until(() => false, 300);
					udp.Send(msg, msg.Length, new IPEndPoint(IPAddress.Loopback, 514));
				}
				Assert.True(Until(() => FindAlert() != null, 5000));
				// The alert's title is the sender's address followed by " - ".
				Assert.Equal("127.0.0.1 - ", FindAlert().Text);
				FindAlert().Close();
			}
			finally
			{
				// Restores the static settings whether or not the test passed.
				CMSystem.PatternList.Clear();
				CMSystem.SYSTEM_SYSLOG_AUTO_START = "NO";
			}
		}

		/// <summary>
		/// Returns the first open pattern alert window, or null when there is none.
		/// </summary>
		private static Form FindAlert()
		{
			foreach (Form f in Application.OpenForms)
				if (f is global::ConsoleManager.CMPatternDectDlg)
					return f;
			return null;
		}
	}
}
