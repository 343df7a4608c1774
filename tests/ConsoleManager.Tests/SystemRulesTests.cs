/*
 * Checks helper rules with hand-built inputs and no dialog: name numbering, protocol code maps,
 * appending to a euc-kr file and registering a file extension in SystemRulesTests, then probe
 * replies, ADDP fields and the three syslog line shapes in PacketRulesTests. Each assertion pins
 * one mapping or parse result, so a change in any of these rules fails here first.
 */
using System.Collections;
using CMControl;
using DalvaNor;
using Xunit;

namespace ConsoleManager.Tests
{
	public class SystemRulesTests
	{
		/// <summary>
		/// Only the type and name are set, since these are the fields FindDeviceName compares in
		/// the test below.
		/// </summary>
		private static DEVICE_INFO Device(string type, string name)
		{
			DEVICE_INFO d = new DEVICE_INFO();
			d.DeviceType = type;
			d.DeviceName = name;
			return d;
		}

		[Fact]
		public void FindDeviceNameNumbersTakenNames()
		{
			ArrayList list = new ArrayList();
			list.Add(Device("REAL_DEV", "sw (1)"));
			list.Add(Device("REAL_DEV", "sw"));
			list.Add(Device("NTXP_DEV", "nt"));
			// "sw" and "sw (1)" are both taken among REAL_DEV devices, so the next free name is
			// "sw (2)".
			Assert.Equal("sw (2)", CMSystem.FindDeviceName("sw", "REAL", list));
			// "nt" is used only by an NTXP_DEV device, so for type "REAL" it is still free and
			// comes back unchanged.
			Assert.Equal("nt", CMSystem.FindDeviceName("nt", "REAL", list));
		}

		[Fact]
		public void ProtocolCodesMapBothWays()
		{
			// Stored codes "3" and "4" map to indexes 1 and 2 and back again. An unlisted code
			// such as "x" gives index 0, and "9" is named Telnet.
			Assert.Equal(1, CMSystem.GetProtocol("3"));
			Assert.Equal(2, CMSystem.GetProtocol("4"));
			Assert.Equal(0, CMSystem.GetProtocol("x"));
			Assert.Equal(3, CMSystem.GetProtocolInfo(1));
			Assert.Equal(4, CMSystem.GetProtocolInfo(2));
			Assert.Equal("SSH", CMSystem.GetProtocolName("3"));
			Assert.Equal("Raw", CMSystem.GetProtocolName("4"));
			Assert.Equal("Telnet", CMSystem.GetProtocolName("9"));
		}

		[Fact]
		public void AppendingToAKoreanTextFileKeepsItReadable()
		{
			string file = System.IO.Path.GetTempFileName();
			try
			{
				// The file is started in euc-kr, so the appended lines have to read back in a form
				// consistent with the existing bytes.
				System.IO.File.WriteAllText(file, "장비 로그\r\n", System.Text.Encoding.GetEncoding("euc-kr"));
				CMControl.Library.CMCommand.WriteFile(file, "추가 줄");
				CMControl.Library.CMCommand.WriteFile(file, "끝");
				// All three lines must come back unchanged and in order, which fails if WriteFile
				// and ReadFile disagree with the file's encoding.
				Assert.Equal(new object[] { "장비 로그", "추가 줄", "끝" }, CMControl.Library.CMCommand.ReadFile(file).ToArray());
			}
			finally
			{
				System.IO.File.Delete(file);
			}
		}

		[Fact]
		public void SaveOpenWithRegistersTheExtensionAndItsOpenCommand()
		{
			// Writing under HKEY_CLASSES_ROOT needs rights to that hive; the keys are removed in
			// finally.
			new CMControl.Library.CMRegistry("SELNONOR").SaveOpenWith("vmetest", "VTSManager.vmetest", "ConsoleManager.exe");
			try
			{
				Assert.Equal("VTSManager.vmetest", Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".vmetest").GetValue(""));
				// The open command is the program path followed by " %1", the placeholder the
				// shell replaces with the opened file.
				Assert.Equal("ConsoleManager.exe %1", Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("VTSManager.vmetest\\Shell\\open\\command").GetValue(""));
			}
			finally
			{
				// Passing false makes DeleteSubKeyTree skip keys that are absent, so cleanup does
				// not throw after a failed save.
				Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(".vmetest", false);
				Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree("VTSManager.vmetest", false);
			}
		}
	}
}

namespace ConsoleManager.Tests
{
	public class PacketRulesTests
	{
		[Fact]
		public void ProbeReplyCookieVersionAndBody()
		{
			byte[] reply = { 0xa8, 0x04, 0x15, 0xfc, 0xc2, 0x41, 0x42, 0x43, 0x00, 0x00 };
			// The reply is accepted, while a copy differing in its fourth byte and a one-byte
			// array are both rejected.
			Assert.True(CMSystem.isPacket(reply));
			Assert.False(CMSystem.isPacket(new byte[] { 0xa8, 0x04, 0x15, 0xfd, 0xc2 }));
			Assert.False(CMSystem.isPacket(new byte[] { 0xa8 }));
			Assert.Equal("2", CMSystem.GetVTSVersion(reply[4]));
			Assert.Equal("1", CMSystem.GetVTSVersion(0xc1));
			Assert.Equal("0", CMSystem.GetVTSVersion(0x00));
			// GetBytes returns the three bytes following the first five, without the trailing
			// zeros.
			Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, CMSystem.GetBytes(reply));
		}

		[Fact]
		public void AddpReplyFieldsAreDecoded()
		{
			System.Collections.Generic.List<byte> b = new System.Collections.Generic.List<byte>();
			// The message starts with a four-byte ASCII header and four more header bytes. Each
			// field after that is a code byte, a length byte and that many value bytes.
			b.AddRange(System.Text.Encoding.ASCII.GetBytes("DIGI"));
			b.AddRange(new byte[] { 0x00, 0x02, 0x00, 0x20 });
			b.AddRange(new byte[] { 0x01, 6, 0x00, 0x40, 0x9d, 0x1a, 0x2b, 0x3c });
			b.AddRange(new byte[] { 0x02, 4, 127, 0, 0, 1 });
			b.Add(0x04); b.Add(3); b.AddRange(System.Text.Encoding.ASCII.GetBytes("vts"));
			b.Add(0x14); b.Add(5); b.AddRange(System.Text.Encoding.ASCII.GetBytes("2.0.1"));
			// numbers are big-endian: RealPort 771 in four bytes, and a four-byte value past int's range
			b.AddRange(new byte[] { 0x0e, 4, 0x00, 0x00, 0x03, 0x03 });
			b.AddRange(new byte[] { 0x16, 4, 0xff, 0xff, 0xff, 0xff });
			DalvaNor.PAYLOAD_FORMAT pf = new DalvaNor.DalvaNorSocket().ParseMessage(b.ToArray());
			// The MAC comes back as dash-separated uppercase hex, and the address as dotted
			// decimal.
			Assert.Equal("00-40-9D-1A-2B-3C", pf.Get(DalvaNor.ADDP_CODE.ADDP_MAC));
			Assert.Equal("127.0.0.1", pf.Get(DalvaNor.ADDP_CODE.ADDP_IPADDR));
			Assert.Equal("vts", pf.Get(DalvaNor.ADDP_CODE.ADDP_NAME));
			Assert.Equal("2.0.1", pf.Get(DalvaNor.ADDP_CODE.ADDP_VERSION));
			Assert.Equal("771", pf.Get(DalvaNor.ADDP_CODE.ADDP_REALPORT));
			// 0xffffffff read big-endian is 4294967295, which is above int's range, so the value
			// must be held as an unsigned or wider number.
			Assert.Equal("4294967295", pf.Get(DalvaNor.ADDP_CODE.ADDP_IF_TYPE));
			// Five bytes without the header yield no name and no exception.
			Assert.True(string.IsNullOrEmpty(new DalvaNor.DalvaNorSocket().ParseMessage(new byte[] { 1, 2, 3, 4, 5 }).Get(DalvaNor.ADDP_CODE.ADDP_NAME)));
		}

		[Fact]
		public void SyslogLinesOfTheThreeShapes()
		{
			// A line with ">(...)" is Device "1": the name comes from the parentheses, the port
			// name is the text before "[", and the message is the text inside the brackets.
			SyslogFormat device = new SyslogFormat("10.0.0.1", "<13>>(EVENT) REAL2(REAL2):>P01[PORT INFO CHANGE]");
			Assert.Equal("1", device.Device);
			Assert.Equal("EVENT", device.DeviceName);
			Assert.Equal("P01", device.PortName);
			Assert.Equal("PORT INFO CHANGE", device.Syslog);

			// A "host x:Port[...]" line is Device "2": the host field is the name and the bracket
			// text is the message.
			SyslogFormat port = new SyslogFormat("10.0.0.1", "<13>Jan  1 10:00 vts01 x:Port1[DCD up]");
			Assert.Equal("2", port.Device);
			Assert.Equal("vts01", port.DeviceName);
			Assert.Equal("Port1", port.PortName);
			Assert.Equal("DCD up", port.Syslog);

			// A line without brackets is Device "0" with an empty port name; the message is the
			// text after the host field.
			SyslogFormat system = new SyslogFormat("10.0.0.1", "Jan  1 10:00:00 vts01 Port Setting Changed!!");
			Assert.Equal("0", system.Device);
			Assert.Equal("", system.PortName);
			Assert.Equal("Port Setting Changed!!", system.Syslog);
		}
	}
}
