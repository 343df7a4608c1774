/*
 * Plain value types that carry rows of the device, port and start tables between the connection
 * layer and the panels. Because they are structs, assigning one or unboxing it from an ArrayList
 * or a ListViewItem.Tag gives a copy, so changing that copy does not change the stored element.
 * Every field is a string except IsCluster and the nested cluster record.
 */
using System;

namespace CMControl
{
	/// <summary>
	/// One row of VTS_DEVICE, with its cluster record. A new one has DeviceNo == null.
	/// </summary>
	public struct DEVICE_INFO
	{
		public string DeviceNo;
		public string DeviceParentNo;
		/// <summary>
		/// The port panels keep only devices whose type is "REAL_DEV".
		/// </summary>
		public string DeviceType;
		public string DeviceName;
		public string DeviceOrgName;
		/// <summary>
		/// CMPGetParam copies this into PORT_INFO.LocalIP for each port it builds.
		/// </summary>
		public string DeviceIP;
		public string DeviceMac;
		public string DeviceVer;
		public string DeviceMemo;
		public string DeviceLoginID;
		public string DevicePasswd;
		public string DeviceEx1;
		public string DeviceEx2;
		public string DeviceEx3;
		public string DeviceEx4;
		/// <summary>
		/// CMPGetParam treats the value "2" as VTS-II, and null or any other value as VTS-I.
		/// </summary>
		public string DeviceEx5;
		public bool IsCluster;
		/// <summary>
		/// This is a value field, so copying a DEVICE_INFO copies the cluster record along with it.
		/// </summary>
		public CLUSTER_INFO DeviceCluster;
	}

	/// <summary>
	/// The cluster columns (CLS_*) of a device.
	/// </summary>
	public struct CLUSTER_INFO
	{
		public string ClusterVTS_Ip;
		public string ClusterVTS_Port;
		public string ClusterVTS_ID;
		public string ClusterVTS_PWD;
		public string ClusterVTS_PORT_A;
		public string ClusterVTS_PORT_B;
		public string ClusterVTS_A;
		public string ClusterVTS_B;
		public string ClusterVTS_IsOn;
		public string ClusterVTS_Ex1;
		public string ClusterVTS_Ex2;
		public string ClusterVTS_Ex3;
	}

	/// <summary>
	/// One row of VTS_PORT.
	/// </summary>
	public struct PORT_INFO
	{
		public string PortID;
		public string PortType;
		public string PortNo;
		public string PortParentID;
		/// <summary>
		/// Holds the owning device's DeviceNo.
		/// </summary>
		public string DeviceID;
		public string DeviceType;
		public string DeviceParentID;
		public string PortOrgName;
		public string PortName;
		public string LocalIP;
		/// <summary>
		/// Kept as text; CMPGetParam writes values such as "7003" here.
		/// </summary>
		public string LocalPort;
		public string LocalProtocol;
		public string DestIP;
		public string DestPort;
		public string DestProtocol;
		public string PortMemo;
		public string PortEx1;
		public string PortEx2;
		public string PortEx3;
		public string PortEx4;
		public string PortEx5;
	}

	/// <summary>
	/// One row of VTS_XSTART.
	/// </summary>
	public struct XSTART_INFO
	{
		public string PortId;
		public string Command;
		public string Protocol;
		public string PortNum;
		public string RemoteIp;
	}

	public struct COMMAND_INFO
	{
		public string CommandName;
		public string Command;
	}
}
