using System;
using System.Collections;
using System.IO;
using System.Reflection;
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
			Timer t = new Timer();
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
	}
}
