/*
 * Drives the program's dialogs and panels end to end: each test builds a form, reaches its
 * controls by field name through Get, fires their Click handlers through Control.OnClick, and then
 * checks the database, the log files or the syslog listener. The constructor takes a program
 * folder from NewProgramFolder, points the system log path under CMSystem.SYSTEM_PATH and fetches
 * the connection singleton; Dispose deletes that folder recursively. The syslog tests share the
 * CMSyslogManager singleton, start it before datagrams are sent and stop it in a finally block, so
 * a failed assertion does not leave the thread running into the next test.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CMControl;
using CMControl.Dialog;
using Xunit;
using static ConsoleManager.Tests.TestHelpers;

namespace ConsoleManager.Tests
{
	/// <summary>
	/// Issue 8's jobs through the real dialogs and panels: Import/Export, the syslog listener,
	/// Syslog View and View Log, the Syslog preferences and the two parameter panels. Each test has
	/// its own program folder (data file built from data/CM_DATA.sql, log folder).
	/// </summary>
	public class PanelTests : IDisposable
	{
		private string root;
		private CMConnection db;

		public PanelTests()
		{
			root = NewProgramFolder("cmpanel-");
			// The trailing separator matters because log file names are appended straight onto
			// this path, as ViewLogReadsTheDaysLogWhileALineIsWritten does with "LOG_MGR_" plus
			// the date.
			CMSystem.SYSTEM_LOG_PATH = CMSystem.SYSTEM_PATH + "\\log\\";
			db = CMConnection.GetInstance();
		}

		public void Dispose()
		{
			// The recursive delete also removes the export file, the data files and the log
			// folders that the tests write under root.
			Directory.Delete(root, true);
		}

		#region helpers
		/// <summary>Clicks a control through its wired Click event.</summary>
		private static void Click(object o, string name)
		{
			// OnClick is protected on Control, so it is invoked by reflection. That raises the
			// Click event and runs its wired handlers without the control needing focus or a real
			// mouse event.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get(o, name), new object[] { EventArgs.Empty });
		}

		/// <summary>Pumps the UI until the condition holds (5 s at most).</summary>
		private static void WaitFor(Func<bool> condition)
		{
			// A false result from Until fails the test at this point, instead of letting a later
			// assertion run against stale state.
			Assert.True(Until(condition, 5000));
		}

		/// <summary>Sends one syslog datagram to the listener on this machine.</summary>
		private static void Send(string text)
		{
			using (UdpClient udp = new UdpClient())
			{
				byte[] data = Encoding.ASCII.GetBytes(text);
				udp.Send(data, data.Length, "127.0.0.1", 514);
			}
		}

		/// <summary>Sends the datagram until the listener has filed it under the sender's port folder.</summary>
		private string Deliver(string text, string port)
		{
			string file = Path.Combine(root, "vts/log/127.0.0.1/" + port + "LOG_SYS_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
			// Each poll resends only while the file is still missing, because the listener's
			// start-up is not synchronised with the test. Once the file exists no more copies go
			// out, and the 20 ms sleep paces the polls within the 5 s limit.
			WaitFor(delegate { if (!File.Exists(file)) Send(text); Thread.Sleep(20); return File.Exists(file) && File.ReadAllText(file).Length > 0; });
			return file;
		}

		private static void StopListener()
		{
			// StopThread is followed by a wait on isAlive, so the next test's StartThread does not
			// meet a thread that is still running.
			CMSyslogManager.GetInstance().StopThread();
			WaitFor(delegate { return !CMSyslogManager.GetInstance().isAlive(); });
		}

		private static string Names(ArrayList list)
		{
			string s = "";
			// Each name is followed by ";", so a list of "a" and "b" becomes "a;b;" and two lists
			// compare as strings, order included.
			foreach (DEVICE_INFO d in list)
				s += d.DeviceName + ";";
			return s;
		}
		#endregion

		[Fact]
		public void ExportThenImportRestoresTheDeviceListAndClosesTheProgram()
		{
			// The inner call's result is passed to the outer call; the REAL list recorded next is
			// the state the export must later restore.
			db.AddDevice(true, db.AddDevice(false, new DEVICE_INFO { DeviceNo = "10000", DeviceType = "REAL" }));
			string exported = Names(db.GetDeviceList("REAL"));
			string file = Path.Combine(root, "backup.vme");

			CMImportExportDlg dlg = new CMImportExportDlg();
			dlg.Show();
			object panel = Get(dlg, "ImportExport");
			((TextBox)Get(panel, "TxtPath")).Text = file;
			// The export uses the path typed into TxtPath; only the returned text containing
			// "Export" and the file existing are required.
			Assert.Contains("Export", Answer(delegate { Click(panel, "BtnExport"); }));
			Assert.True(File.Exists(file));

			// One more device is added after the export, so the list now differs (asserted next)
			// and a successful import is visible as a change back.
			db.AddDevice(true, new DEVICE_INFO { DeviceNo = "10000", DeviceType = "REAL" });
			Assert.NotEqual(exported, Names(db.GetDeviceList("REAL")));

			((RadioButton)Get(panel, "ChkImport")).Checked = true;
			((TextBox)Get(panel, "TxtPath")).Text = file;
			Answer(delegate { Click(panel, "BtnImport"); });
			Assert.Equal(exported, Names(db.GetDeviceList("REAL")));
			Assert.Single(Directory.GetFiles(Path.Combine(root, "vts/data"), "BD_*.vme"));
			// A successful import leaves the dialog disposed, which this test treats as the
			// program closing.
			Assert.True(dlg.IsDisposed);
		}

		[Fact]
		public void SyslogViewListsTheSenderAndLoadsItsPortFile()
		{
			// The listener is started before any datagram is sent; the finally block stops it even
			// when an assertion fails.
			CMSyslogManager.GetInstance().StartThread();
			try
			{
				string file = Deliver("<13>Jan  1 10:00 vts01 x:Port1[DCD FAIL]", "Port1/");
				// The line carries a port part "Port1[...]", so it is filed in the Port1 folder,
				// and the bracketed text is stored after a closing bracket.
				Assert.EndsWith("] DCD FAIL", File.ReadAllLines(file)[0]);

				CMSyslogViewDlg dlg = new CMSyslogViewDlg();
				dlg.Show();
				ComboBox devices = (ComboBox)Get(dlg, "CmbDeviceList");
				Assert.Equal("127.0.0.1", devices.Items[0]);
				devices.SelectedIndex = 0;
				ComboBox ports = (ComboBox)Get(dlg, "CmbPortList");
				// The port list starts with the System Log entry, so Port1 sits at index 1;
				// selecting it loads that port's file.
				Assert.Equal("System Log,Port1", ports.Items[0] + "," + ports.Items[1]);
				ports.SelectedIndex = 1;
				RichTextBox view = (RichTextBox)Get(dlg, "LogView");
				// The view is filled after the selection rather than at once, so its text is
				// polled until the line appears.
				WaitFor(delegate { return view.Text.Contains("DCD FAIL"); });
				((TextBox)Get(dlg, "TxtKeyword")).Text = "FAIL";
				Click(dlg, "BtnFindXManager");
				Assert.Equal("FAIL", view.SelectedText);
				dlg.Close();
			}
			finally
			{
				StopListener();
			}
		}

		[Fact]
		public void SyslogViewShowsOnlyTheLastChosenFile()
		{
			string longFile = Path.Combine(root, "long.log"), shortFile = Path.Combine(root, "short.log");
			string[] longLines = new string[300], shortLines = { "SHORT 1", "SHORT 2", "SHORT 3" };
			for (int i = 0; i < longLines.Length; i++)
				longLines[i] = "LONG " + i;
			File.WriteAllLines(longFile, longLines);
			File.WriteAllLines(shortFile, shortLines);
			Form form = new Form();
			CMControl.Controls.CMRichViewEx view = new CMControl.Controls.CMRichViewEx();
			form.Controls.Add(view);
			form.Show();
			// As Syslog View chooses: the text emptied, then the file set. The second choice comes while
			// the first reader has its file open and waits for the UI; it may be the same file again.
			foreach (string first in new string[] { longFile, shortFile })
			{
				view.Text = "";
				view.setFile(first);
				// The first reader thread is captured before the second setFile replaces the
				// field, so both threads can be waited on.
				Thread reader = (Thread)Get(view, "ReadThread");
				// The 300 ms pause lets the first reader start and hold its file before the second
				// choice arrives.
				Thread.Sleep(300);
				view.setFile(shortFile);
				Thread second = (Thread)Get(view, "ReadThread");
				WaitFor(delegate { return !reader.IsAlive && !second.IsAlive; });
				Application.DoEvents();
				// Only the short file's three lines, each ending in a newline, may remain: no LONG
				// line from the first reader and no doubled SHORT lines when the same file is
				// chosen twice. \r\n is normalised before comparing.
				Assert.Equal(string.Join("\n", shortLines) + "\n", view.Text.Replace("\r\n", "\n"));
			}
			form.Close();
		}

		private DEVICE_INFO AddVts(string name, string ip, string version)
		{
			// As the manual probe adds a device: numbered and named by the connection, then inserted.
			DEVICE_INFO d = db.AddProbeManualDevice(new ListViewItem(new string[] { name, ip, "VTS", "00-00-00-00-00-01" }));
			// The version is set before insertion. The parameter tests give "2" to the device read
			// from a conf folder and "1" to the one read from a redirect file.
			d.DeviceEx5 = version;
			db.AddDevice(d);
			return d;
		}

		private string Ports(string deviceNo)
		{
			string s = "";
			foreach (PORT_INFO p in db.GetDevicePort(deviceNo))
				s += p.LocalIP + ":" + p.LocalPort + ";";
			return s;
		}

		private object SyslogTab(CMConfigureDlg dlg)
		{
			dlg.Show();
			Click(dlg, "TabSyslog");
			return Get(dlg, "SetSyslog");
		}

		[Fact]
		public void SyslogPreferencesAreAppliedStartTheListenerAndRaiseTheSave()
		{
			CMDeviceView view = new CMDeviceView();
			int saves = 0;
			view.SaveRegistry += delegate { saves++; };
			// The globals are first set to NO and an empty list, so the YES values and the single
			// pattern asserted later can only come from Apply.
			CMSystem.SYSTEM_SYSLOG_AUTO_START = "NO";
			CMSystem.SYSTEM_USE_PATTERN_DLG = "NO";
			CMSystem.PatternList = new ArrayList();
			CMConfigureDlg dlg = new CMConfigureDlg(view);
			object panel = SyslogTab(dlg);
			try
			{
				((CheckBox)Get(panel, "ChkAutoStart")).Checked = true;
				((CheckBox)Get(panel, "ChkPatternDlg")).Checked = true;
				((CheckBox)Get(panel, "ChkRunning")).Checked = true;
				foreach (string p in new string[] { "FAIL", "DOWN" })
				{
					((TextBox)Get(panel, "TxtPattern")).Text = p;
					Click(panel, "BtnAdd");
				}
				((ListBox)Get(panel, "LstPattern")).SelectedIndex = 1;
				// "FAIL" and "DOWN" were added; index 1 ("DOWN") is deleted, leaving "FAIL" alone.
				Click(panel, "BtnDelete");
				Answer(delegate { Click(panel, "BtnApply"); });

				// The expected "YES,YES,FAIL,1" means both checkboxes were applied, one pattern is
				// left, and one Apply raised SaveRegistry exactly once.
				Assert.Equal("YES,YES,FAIL,1", CMSystem.SYSTEM_SYSLOG_AUTO_START + "," + CMSystem.SYSTEM_USE_PATTERN_DLG + "," + CMSystem.ArrayListToString(CMSystem.PatternList) + "," + saves);
				Assert.True(CMSyslogManager.GetInstance().isAlive());

				((CheckBox)Get(panel, "ChkRunning")).Checked = false;
				Answer(delegate { Click(panel, "BtnApply"); });
				// Stopping is not immediate, so the unchecked Running box is confirmed by polling
				// isAlive.
				WaitFor(delegate { return !CMSyslogManager.GetInstance().isAlive(); });
			}
			finally
			{
				StopListener();
				dlg.Close();
			}
		}

		[Fact]
		public void DatagramHoldingAPatternRaisesTheAlert()
		{
			CMConfigureDlg dlg = new CMConfigureDlg(new CMDeviceView());
			object panel = SyslogTab(dlg);
			SyslogPatternDectEventArgs alert = null;
			SyslogPatternDectEventHandler handler = delegate(object s, SyslogPatternDectEventArgs e) { alert = e; };
			CMSyslogManager.GetInstance().SyslogPatternDect += handler;
			try
			{
				((ListBox)Get(panel, "LstPattern")).Items.Clear();
				((TextBox)Get(panel, "TxtPattern")).Text = "FAIL";
				Click(panel, "BtnAdd");
				((CheckBox)Get(panel, "ChkRunning")).Checked = true;
				Answer(delegate { Click(panel, "BtnApply"); });
				// The line has no port part, so it is filed directly under the sender folder,
				// hence the empty port argument.
				Deliver("<13>Jan  1 10:00:00 vts01 Power FAIL on PSU2", "");
				WaitFor(delegate { return alert != null; });
				// The alert names the sender address as the device, carries an empty port name and
				// gives the matched pattern.
				Assert.Equal("127.0.0.1,,FAIL", alert.DeviceName + "," + alert.PortName + "," + alert.PatternString);
				// SysDirectory and SysFile together locate the file the matching line was written
				// to.
				Assert.Contains("Power FAIL", File.ReadAllText(Path.Combine(alert.SysDirectory, alert.SysFile)));
			}
			finally
			{
				CMSyslogManager.GetInstance().SyslogPatternDect -= handler;
				StopListener();
				dlg.Close();
			}
		}

		[Fact]
		public void ViewLogFindsAWordInTheDaysLog()
		{
			// The marker is written to the day's manager log before the dialog opens, so the view
			// already holds it.
			CMLogManager.GetInstance().SetLog("Import Data : marker");
			CMManagerLogDlg dlg = new CMManagerLogDlg();
			dlg.Show();
			((TextBox)Get(dlg, "TxtKeyword")).Text = "marker";
			Click(dlg, "BtnFindXManager");
			Assert.Equal("marker", ((RichTextBox)Get(dlg, "LogView")).SelectedText);
			// A second search after the only match yields a message containing this text instead
			// of a new selection.
			Assert.Contains("조회가 완료되었습니다", Answer(delegate { Click(dlg, "BtnFindXManager"); }));
			// A match at the very start of the log (its first time stamp) is found too.
			RichTextBox view = (RichTextBox)Get(dlg, "LogView");
			((TextBox)Get(dlg, "TxtKeyword")).Text = view.Text.Substring(0, 10);
			Assert.Equal("", Answer(delegate { Click(dlg, "BtnFindXManager"); }));
			// An empty answer and a selection at 0 show that a match at offset 0 is not taken as
			// "not found".
			Assert.Equal(0, view.SelectionStart);
			dlg.Close();
		}

		[Fact]
		public void ViewLogReadsTheDaysLogWhileALineIsWritten()
		{
			CMLogManager.GetInstance().SetLog("Import Data : marker");
			string day = DateTime.Now.ToString("yyyyMMdd");
			// as SetLog holds the file on another thread while it appends a line
			using (StreamWriter writer = File.AppendText(CMSystem.SYSTEM_LOG_PATH + "LOG_MGR_" + day + ".log"))
			{
				// Both reads must succeed while the append stream above still holds the file open.
				Assert.Contains("Import Data : marker", CMLogManager.GetInstance().GetDateLog(day).ToString());
				Assert.Contains("Import Data : marker", CMLogManager.GetInstance().GetCurrentLog().ToString());
			}
		}

		[Fact]
		public void ManualParametersCreateThePortsAndReportExistingOnes()
		{
			DEVICE_INFO dev = AddVts("vts", "127.0.0.2", "1");
			CMPGetParamDlg dlg = new CMPGetParamDlg(new CMDeviceView());
			dlg.Show();
			Click(dlg, "TabParamManual");
			object panel = Get(dlg, "ParamManual");
			((ComboBox)Get(panel, "CmbDevice")).SelectedIndex = 0;
			((NumericUpDown)Get(panel, "TxtPortCnt")).Value = 2;
			((ComboBox)Get(panel, "CmbProtocol")).SelectedIndex = 1;
			Answer(delegate { Click(panel, "BtnApply"); });
			// With 2 ports from the default start, 7001 and 7002 are created on the device's
			// address.
			Assert.Equal("127.0.0.2:7001;127.0.0.2:7002;", Ports(dev.DeviceNo));
			// Protocol index 1 is stored as code "3", the reverse of GetProtocol("3") == 1 in
			// SystemRulesTests.
			Assert.Equal("3", ((PORT_INFO)db.GetDevicePort(dev.DeviceNo)[0]).LocalProtocol);

			((NumericUpDown)Get(panel, "TxtStartPort")).Value = 7002;
			// Starting at 7002 with 2 ports asks for 7002 and 7003. 7002 already exists, so it is
			// named in the answer and only 7003 is added, because Keep is still checked.
			string shown = Answer(delegate { Click(panel, "BtnApply"); });
			Assert.Contains("7002", shown);
			Assert.Equal("127.0.0.2:7001;127.0.0.2:7002;127.0.0.2:7003;", Ports(dev.DeviceNo));

			// Without "keep", the device's ports are replaced.
			((CheckBox)Get(panel, "ChkKeepPort")).Checked = false;
			((NumericUpDown)Get(panel, "TxtStartPort")).Value = 7010;
			((NumericUpDown)Get(panel, "TxtPortCnt")).Value = 1;
			Answer(delegate { Click(panel, "BtnApply"); });
			// Replacing with one port from 7010 leaves that single port.
			Assert.Equal("127.0.0.2:7010;", Ports(dev.DeviceNo));
			dlg.Close();
		}

		[Fact]
		public void GetParametersReadsAVtsIIFolderAndAVtsIFile()
		{
			DEVICE_INFO two = AddVts("vts2", "127.0.0.2", "2");
			DEVICE_INFO one = AddVts("vts1", "127.0.0.3", "1");
			string conf = Path.Combine(root, "conf");
			foreach (string n in new string[] { "1", "2" })
			{
				// Each portN folder holds a portinfo.cnf giving /dev/ttySN, so two ports are
				// expected.
				Directory.CreateDirectory(Path.Combine(conf, "ports/port" + n));
				File.WriteAllText(Path.Combine(conf, "ports/port" + n + "/portinfo.cnf"), "/serial/serial_config/ports/*" + n + "/str/path = /dev/ttyS" + n + "\n");
			}
			// The lib folder has no portinfo.cnf, and the list of two entries checked below shows
			// it is not read as a port.
			Directory.CreateDirectory(Path.Combine(conf, "ports/lib"));
			string redirect = Path.Combine(root, "redirect.cnf");
			// Three entries, two of which share LOCALPORT 7101; the result asserted below holds
			// 7101 and 7103 once each.
			File.WriteAllText(redirect, "TTY = /dev/ttyS0\nLOCALPORT = 7101\nSNMP_USE_GLOBAL = 0\n"
				+ "TTY = /dev/ttyS1\nLOCALPORT = 7101\nSNMP_USE_GLOBAL = 0\nTTY = /dev/ttyS2\nLOCALPORT = 7103\nSNMP_USE_GLOBAL = 0\n");

			CMPGetParamDlg dlg = new CMPGetParamDlg(new CMDeviceView());
			dlg.strSelectDeviceName = "vts2";
			dlg.Show();
			object panel = Get(dlg, "GetParam");
			ComboBox devices = (ComboBox)Get(panel, "CmbDevice");
			Assert.Equal("vts2", devices.Text);
			((TextBox)Get(panel, "TxtPath")).Text = conf;
			Click(panel, "BtnStart");
			Assert.Equal(2, ((ListView)Get(panel, "PortList")).Items.Count);
			// The read started by BtnStart has finished when Click returns, since the busy flag is
			// already cleared.
			Assert.False((bool)Get(dlg, "_IsBusy"));
			Answer(delegate { Click(panel, "BtnApply"); });
			// The two ports found are numbered from 7001 on the device's own address.
			Assert.Equal("127.0.0.2:7001;127.0.0.2:7002;", Ports(two.DeviceNo));

			devices.SelectedIndex = devices.Items.IndexOf("vts1");
			((TextBox)Get(panel, "TxtPath")).Text = redirect;
			Click(panel, "BtnStart");
			Answer(delegate { Click(panel, "BtnApply"); });
			// Applied again, the device keeps the ports of the file.
			Answer(delegate { Click(panel, "BtnApply"); });
			Assert.Equal("127.0.0.3:7101;127.0.0.3:7103;", Ports(one.DeviceNo));
			dlg.Close();
		}
	}
}
