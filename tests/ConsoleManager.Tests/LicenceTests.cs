/*
 * Tests the trial and licence checks against the current user's registry key. The constructor
 * copies every value under the key into m_saved and then deletes the key, so each test starts as a
 * first run. Dispose deletes whatever the test wrote and writes the saved values back. Reg and
 * SetReg read or write one value, opening and closing the key on each call. The tests call
 * RalteRoManager and VMEvaluationDlg directly and check the values those calls leave in the key.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using RalteRo;
using Xunit;

namespace ConsoleManager.Tests
{
	// Each test starts as a first run (no HKCU\Software\Microsoft\RalteRo) and puts back what was there.
	public class LicenceTests : IDisposable
	{
		private const string KEY = "Software\\Microsoft\\RalteRo";
		/// <summary>
		/// Maps each value name to its value from before the test; it stays empty when the key did
		/// not exist, and then Dispose leaves no key behind.
		/// </summary>
		private Hashtable m_saved = new Hashtable();

		public LicenceTests()
		{
			RegistryKey k = Registry.CurrentUser.OpenSubKey(KEY);
			if (k != null) {
				foreach (string n in k.GetValueNames())
					m_saved[n] = k.GetValue(n);
				k.Close();
			}
			// The copy comes first so the values survive the delete; passing false makes a missing
			// key no error.
			Registry.CurrentUser.DeleteSubKeyTree(KEY, false);
		}

		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(KEY, false);
			// The key is recreated only when there was something to put back.
			if (m_saved.Count > 0) {
				RegistryKey k = Registry.CurrentUser.CreateSubKey(KEY);
				foreach (DictionaryEntry e in m_saved)
					k.SetValue((string)e.Key, e.Value);
				k.Close();
			}
		}

		private static object Reg(string name)
		{
			RegistryKey k = Registry.CurrentUser.OpenSubKey(KEY);
			// A missing value name gives null here, so the assertions report a mismatch rather
			// than throwing.
			object v = k.GetValue(name);
			k.Close();
			return v;
		}

		private static void SetReg(string name, string value)
		{
			RegistryKey k = Registry.CurrentUser.CreateSubKey(KEY);
			k.SetValue(name, value);
			k.Close();
		}

		[Fact]
		public void FirstStartBeginsThirtyDayTrial()
		{
			Assert.Equal(0, RalteRoManager.VaildLicense());
			// Both dates are stored as yyyyMMdd strings, with the end 30 days after the start.
			Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), Reg("StartDate"));
			Assert.Equal(DateTime.Now.AddDays(30).ToString("yyyyMMdd"), Reg("EndDate"));
			Assert.Equal("1_USE", Reg("UseType"));
			Assert.Equal("", Reg("SerialNo"));
			Assert.True(VMEvaluationDlg.IsUsable());
		}

		[Fact]
		public void EndedTrialSwitchesToRestrictedUseAndStopsStart()
		{
			// The first call writes the trial values so EndDate can then be set to yesterday; the
			// next call then returns 2.
			RalteRoManager.VaildLicense();
			SetReg("EndDate", DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
			Assert.Equal(2, RalteRoManager.VaildLicense());
			Assert.Equal("2_XLS", Reg("UseType"));
			Assert.Equal("2_XLS", VMEvaluationDlg.UseType);
			// the start shows the evaluation window (closed here without a licence number) and stops
			bool shown = false;
			// A Windows Forms timer ticks on this thread, so it can only fire while CheckLicense
			// runs a message loop for its window; BeginInvoke makes the close run after the tick
			// returns.
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 200;
			t.Tick += delegate {
				foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
					if (f is VMEvaluationDlg) { shown = true; t.Stop(); f.BeginInvoke(new Action(f.Close)); }
			};
			t.Start();
			// A fresh path that does not exist, so no licence file is found there.
			Assert.False(VMEvaluationDlg.CheckLicense(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))));
			Assert.True(shown);
		}

		[Fact]
		public void MissingOrUnreadableLicenceFileIsNoLicence()
		{
			string dir = Path.Combine(Path.GetTempPath(), "licence-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try {
				Assert.False(VMEvaluationDlg.HasLicenseFile(dir));
				File.WriteAllText(Path.Combine(dir, "VTS.pki"), "not a licence");
				Assert.False(VMEvaluationDlg.HasLicenseFile(dir));
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void WrongLicenceNumberIsRefused()
		{
			// EndDate is read after the trial is set up, so the check further down shows that the
			// refused numbers changed nothing.
			SetReg("LicenseKey", "12345678");
			RalteRoManager.VaildLicense();
			string end = (string)Reg("EndDate");
			VMEvaluationDlg dlg = new VMEvaluationDlg();
			// decodes to "98765432", not a date
			Assert.False(dlg.SetLicense("00000-00000-00000-00000"));
			// A number too short to have the five-part form is refused as well.
			Assert.False(dlg.SetLicense("12-AB"));
			dlg.Dispose();
			Assert.Equal(end, Reg("EndDate"));
			Assert.Equal("", Reg("SerialNo"));
		}

		[Fact]
		public void RequestCodeIsBuiltFromVolumeSerial()
		{
			// the root file system's id as coreutils prints it (first word << 32 | second); the first word is the volume serial
			Process p = Process.Start(new ProcessStartInfo("stat", "-f -c %i /") { UseShellExecute = false, RedirectStandardOutput = true });
			string fsid = p.StandardOutput.ReadToEnd().Trim();
			p.WaitForExit();
			// stat prints the id in hex, and the upper 32 bits are cast to int. With key 12345678
			// the first two parts are BC614E and 32095F3; serial + key wraps as unchecked int
			// arithmetic, and a negative result prints as eight hex digits.
			int serial = (int)(Convert.ToUInt64(fsid, 16) >> 32);
			int key = 12345678;
			string expected = string.Format("{0:X}-{1:X}-{2:X}", key, 40121509 + key, serial + key);
			Assert.Equal(expected, RalteRoManager.BuildLicenseKey("12345678"));
		}
	}
}
