using System.Collections;
using CMControl;
using Xunit;

namespace ConsoleManager.Tests
{
	public class SystemRulesTests
	{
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
			Assert.Equal("sw (2)", CMSystem.FindDeviceName("sw", "REAL", list));
			Assert.Equal("nt", CMSystem.FindDeviceName("nt", "REAL", list));
		}

		[Fact]
		public void ProtocolCodesMapBothWays()
		{
			Assert.Equal(1, CMSystem.GetProtocol("3"));
			Assert.Equal(2, CMSystem.GetProtocol("4"));
			Assert.Equal(0, CMSystem.GetProtocol("x"));
			Assert.Equal(3, CMSystem.GetProtocolInfo(1));
			Assert.Equal(4, CMSystem.GetProtocolInfo(2));
			Assert.Equal("SSH", CMSystem.GetProtocolName("3"));
			Assert.Equal("Raw", CMSystem.GetProtocolName("4"));
			Assert.Equal("Telnet", CMSystem.GetProtocolName("9"));
		}
	}
}
