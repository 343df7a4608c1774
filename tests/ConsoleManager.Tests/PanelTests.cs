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
			root = Path.Combine(Path.GetTempPath(), "cmpanel-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "vts/data"));
			CMSystem.SYSTEM_PATH = Path.Combine(root, "vts");
			CMSystem.SYSTEM_LOG_PATH = CMSystem.SYSTEM_PATH + "\\log\\";
			db = CMConnection.GetInstance();
			db.ReConnection();
			db.InitClusterInfo();
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		#region helpers
		private static object Get(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>Clicks a control through its wired Click event.</summary>
		private static void Click(object o, string name)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get(o, name), new object[] { EventArgs.Empty });
		}

		/// <summary>Runs the action, pressing OK on every message box it shows; returns their texts.</summary>
		private static string Answer(Action action)
		{
			string texts = "";
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.GetType().Name != "MessageBoxForm") continue;
					foreach (Control c in f.Controls)
					{
						if (c is Button && c.Text == "OK")
						{
							texts += f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f) + "|";
							((Button)c).PerformClick();
							return;
						}
					}
				}
			};
			t.Start();
			try { action(); }
			finally { t.Dispose(); }
			return texts;
		}

		/// <summary>Pumps the UI until the condition holds (5 s at most).</summary>
		private static void WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			Assert.True(condition());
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
			WaitFor(delegate { if (!File.Exists(file)) Send(text); Thread.Sleep(20); return File.Exists(file) && File.ReadAllText(file).Length > 0; });
			return file;
		}

		private static void StopListener()
		{
			CMSyslogManager.GetInstance().StopThread();
			WaitFor(delegate { return !CMSyslogManager.GetInstance().isAlive(); });
		}

		private static string Names(ArrayList list)
		{
			string s = "";
			foreach (DEVICE_INFO d in list)
				s += d.DeviceName + ";";
			return s;
		}
		#endregion

		[Fact]
		public void ExportThenImportRestoresTheDeviceListAndClosesTheProgram()
		{
			db.AddDevice(true, db.AddDevice(false, new DEVICE_INFO { DeviceNo = "10000", DeviceType = "REAL" }));
			string exported = Names(db.GetDeviceList("REAL"));
			string file = Path.Combine(root, "backup.vme");

			CMImportExportDlg dlg = new CMImportExportDlg();
			dlg.Show();
			object panel = Get(dlg, "ImportExport");
			((TextBox)Get(panel, "TxtPath")).Text = file;
			Assert.Contains("Export", Answer(delegate { Click(panel, "BtnExport"); }));
			Assert.True(File.Exists(file));

			db.AddDevice(true, new DEVICE_INFO { DeviceNo = "10000", DeviceType = "REAL" });
			Assert.NotEqual(exported, Names(db.GetDeviceList("REAL")));

			((RadioButton)Get(panel, "ChkImport")).Checked = true;
			((TextBox)Get(panel, "TxtPath")).Text = file;
			Answer(delegate { Click(panel, "BtnImport"); });
			Assert.Equal(exported, Names(db.GetDeviceList("REAL")));
			Assert.Single(Directory.GetFiles(Path.Combine(root, "vts/data"), "BD_*.vme"));
			Assert.True(dlg.IsDisposed);
		}

		[Fact]
		public void SyslogViewListsTheSenderAndLoadsItsPortFile()
		{
			CMSyslogManager.GetInstance().StartThread();
			try
			{
				string file = Deliver("<13>Jan  1 10:00 vts01 x:Port1[DCD FAIL]", "Port1/");
				Assert.EndsWith("] DCD FAIL", File.ReadAllLines(file)[0]);

				CMSyslogViewDlg dlg = new CMSyslogViewDlg();
				dlg.Show();
				ComboBox devices = (ComboBox)Get(dlg, "CmbDeviceList");
				Assert.Equal("127.0.0.1", devices.Items[0]);
				devices.SelectedIndex = 0;
				ComboBox ports = (ComboBox)Get(dlg, "CmbPortList");
				Assert.Equal("System Log,Port1", ports.Items[0] + "," + ports.Items[1]);
				ports.SelectedIndex = 1;
				RichTextBox view = (RichTextBox)Get(dlg, "LogView");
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
	}
}
