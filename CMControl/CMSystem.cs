/*
 * Keeps process-wide settings in static fields exposed as static properties, and adds static
 * helpers for reading config text files, splitting strings, ordering port lists, naming duplicate
 * devices, mapping protocol codes and checking packet headers. Nothing here loads or saves the
 * settings: one caller assigns them and others read them later. SYSTEM_LOG_PATH is built from
 * SYSTEM_PATH on its first read and then cached, so SYSTEM_PATH has to be set before that read.
 * Password calls go through CMEncrypt, and DB_ALIVE asks the CMConnection singleton.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Drawing;

namespace CMControl
{
	public class CMSystem
	{
		public CMSystem()
		{
		}

		public static CMSystem GetInstance()
		{
			return CMSystem.system;
		}

		/// <summary>
		/// Shared instance handed out by GetInstance; the constructor is public, so other instances
		/// can exist, and only the password methods need an instance at all.
		/// </summary>
		public static CMSystem system = new CMSystem();

		private static string _XManagerPath;

		public static string SYSTEM_USE_PATTERN_DLG
		{
			get
			{
				return _UsePattern;
			}
			set
			{
				_UsePattern = value;
			}
		}

		public static string SYSTEM_CLUSTER_PRIMARY
		{
			get
			{
				return _ClusterPrimary;
			}
			set
			{
				_ClusterPrimary = value;
			}
		}

		public static string SYSTEM_SYSLOG_AUTO_START
		{
			get
			{
				return _SyslogAutoStart;
			}
			set
			{
				_SyslogAutoStart = value;
			}
		}

		public static string SYSTEM_XMANGER_PATH
		{
			get
			{
				return _XManagerPath;
			}
			set
			{
				_XManagerPath = value;
			}
		}

		private static string _RemotePath;

		public static string SYSTEM_REMOTE_ACCESS_PATH
		{
			get
			{
				return _RemotePath;
			}
			set
			{
				_RemotePath = value;
			}
		}

		private static bool _UserExternalTerminal;

		public static bool SYSTEM_USE_EXTERNAL_TERMINAL
		{
			get
			{
				return _UserExternalTerminal;
			}
			set
			{
				_UserExternalTerminal = value;
			}
		}

		private static string _ExternalTerminalPath;

		public static string SYSTEM_EXTERNAL_TERMINAL_PATH
		{
			get
			{
				return _ExternalTerminalPath;
			}
			set
			{
				_ExternalTerminalPath = value;
			}
		}

		private static string _ExternalTerminalOption;

		public static string SYSTEM_EXTERNAL_TERMINAL_OPTION 
		{
			get
			{
				return _ExternalTerminalOption;
			}
			set
			{
				_ExternalTerminalOption = value;
			}
		}

		private static string _SystemPath;

		public static string SYSTEM_PATH
		{
			get
			{
				return _SystemPath;
			}
			set
			{
				// The setter appends a backslash, so "C:\App" is stored as "C:\App\" and a null
				// value becomes "\".
				_SystemPath = value + "\\";
			}
		}

		private static string _DefaultTelnet;

		public static string SYSTEM_DEFAULT_TELNET
		{
			get 
			{
				return _DefaultTelnet;
			}
			set
			{
				_DefaultTelnet = value;
			}
		}

		private static string _SyslogAutoStart;
		private static string _ClusterPrimary;

		private static string _UseXStart;
		private static string _UsePattern;

		public static string SYSTEM_USE_XSTART
		{
			get
			{
				return _UseXStart;
			}
			set
			{
				_UseXStart = value;
			}
		}

		/// <summary>
		/// Window geometry and splitter positions are stored as given; nothing here clamps or
		/// validates them.
		/// </summary>
		private static int wpos_x;

		public static int SYSTEM_WINDOW_POS_X
		{
			get
			{
				return wpos_x;
			}
			set
			{
				wpos_x = value;
			}
		}

		private static int wpos_y;

		public static int SYSTEM_WINDOW_POS_Y
		{
			get
			{
				return wpos_y;
			}
			set
			{
				wpos_y = value;
			}
		}

		private static int wsize_width;

		public static int SYSTEM_WINDOW_SIZE_WIDTH
		{
			get
			{
				return wsize_width;
			}
			set
			{
				wsize_width = value;
			}
		}

		private static int wsize_height;

		public static int SYSTEM_WNIDOW_SIZE_HEIGHT
		{
			get
			{
				return wsize_height;
			}
			set
			{
				wsize_height = value;
			}
		}

		private static int wmaximize;

		public static int SYSTEM_WINDOW_MAXIMIZE
		{
			get
			{
				return wmaximize;
			}
			set
			{
				wmaximize = value;
			}
		}

		private static Point hspliter;

		public static Point SYSTEM_HSPLITER_POS
		{
			get
			{
				return hspliter;
			}
			set
			{
				hspliter = value;
			}
		}

		private static Point vhspliter;
		public static Point SYSTEM_VHSPLITER_POS
		{
			get
			{
				return vhspliter;
			}
			set
			{
				vhspliter = value;
			}
		}

		private static Point vhhspliter;

		public static Point SYSTEM_VHHSPLITER_POS
		{
			get
			{
				return vhhspliter;
			}
			set
			{
				vhhspliter = value;
			}
		}

		public static bool DB_ALIVE
		{
			get
			{
				// Queried on every read, not cached, so each access reaches the connection object.
				return CMConnection.GetInstance().isAlive();
			}
		}

		private static string log_path;
		public static string SYSTEM_LOG_PATH
		{
			get
			{
				// Cached on first read: with SYSTEM_PATH "C:\App\" the result is "C:\App\\log\\";
				// if SYSTEM_PATH is still null it becomes "\log\" and stays so until set directly.
				if (log_path == null)
					log_path = SYSTEM_PATH + "\\log\\";
				return log_path;
			}
			set
			{
				log_path = value;
			}
		}

		private static int keep_cycle;
		public static int SYSTEM_LOG_KEEP_CYCLE
		{
			get
			{
				// Unset (0) or negative values are replaced by 30 and stored, so the getter never
				// returns less than 1 even after a setter wrote one.
				if (keep_cycle < 1)  keep_cycle = 30;
				return keep_cycle;
			}
			set
			{
				keep_cycle = value;
			}
		}

		private static  bool _CheckDevice = false;
		public static  bool SYSTEM_CHECK_DEVICE
		{
			get
			{
				return _CheckDevice;
			}
			set
			{
				_CheckDevice = value;
			}
		}

		private static int _CheckInterval;
		public static int SYSTEM_CHECK_INTERVAL
		{
			get
			{
				return _CheckInterval;
			}
			set
			{
				_CheckInterval = value;
			}
		}

		// The address the auto probe sends to (CMPProbeAuto.GetProbe); a broadcast unless set.
		private static string _ProbeAddress = "255.255.255.255";
		public static string SYSTEM_PROBE_ADDRESS
		{
			get
			{
				return _ProbeAddress;
			}
			set
			{
				_ProbeAddress = value;
			}
		}

		public string GetSystemPassword()
		{
			// A new CMEncrypt is created per call; whatever storage the password has lives there,
			// not in this class.
			CMEncrypt enc = new CMEncrypt();
			return enc.GetSystemPassword();
		}

		public void SetSystemPassword(string pwd)
		{
			CMEncrypt enc = new CMEncrypt();
			enc.SetSystemPassword(pwd);
		}

		public static byte[] GetBytes(byte[] b_data)
		{
			// Drops the first 5 and last 2 bytes: a 10-byte input yields bytes 5 to 7; a 7-byte
			// input yields an empty array, and a shorter one makes the array length negative and
			// throws.
			byte[] xdata = new byte[b_data.Length-7];
			for(int i = 0; i < xdata.Length; i++)
			{
				xdata[i] = b_data[i+5];
			}
			return xdata;
		}

		public static char[] GetChar(byte[] b_data)
		{
			char[] cdata = new char[b_data.Length];
			for(int i = 0; i < cdata.Length; i++)
			{
				// Each byte is widened straight to a char (U+0000 to U+00FF), with no multibyte
				// decoding.
				cdata[i] = (char)b_data[i];
			}

			return cdata;
		}

		public static string[] Split(string data, string delim)
		{
			int start = 0;
			int idx = 0;
			// At most 125 fields fit; a 126th piece throws IndexOutOfRangeException.
			string[] fields = new string[125];
			int pos;

			while(true)
			{
				pos = data.IndexOf(delim, start);

				if(pos > -1)
				{
					fields[idx] = data.Substring(start, pos-start);	
					// Start moves one past the match, so the delimiter is treated as a single
					// character. Example "a=b=": pieces "a", "b", then "" after the last
					// delimiter; an empty input gives one empty piece.
					start = pos+1;
					idx++;
				}
				else
				{
					fields[idx] = data.Substring(start);
					idx++;
					break;
				}
			}

			string[] result = new string[idx];
 
			for(int i = 0; i < idx; i++)
			{
				result[i] = fields[i];
			}
	
			return result;
		}

		public static ArrayList GetSystemFileData(string SystemFilePath)
		{
			ArrayList ConnectionList = new ArrayList();

			FileStream fs = File.Open(SystemFilePath, FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader(fs, Encoding.Default);
			sr.BaseStream.Seek(0, SeekOrigin.Begin);

			while(sr.Peek() > -1)
			{
				string line = sr.ReadLine();
				// Blank or whitespace-only lines are skipped; kept lines are stored untrimmed, in
				// file order.
				if(!line.Trim().Equals(""))
				{
					ConnectionList.Add(line);
				}
			}

			sr.Close();
			fs.Close();

			return ConnectionList;
		}

		public static string[] GetParam(string org)
		{
			// Both sides are trimmed and uppercased, so "port = ssh" gives {"PORT", "SSH"}; a
			// value containing "=" splits into extra entries.
			string[] token = CMSystem.Split(org, "=");
			string[] fld = new string[token.Length];
			
			for(int i = 0; i < token.Length; i++)
			{
				fld[i] = token[i].Trim().ToUpper();
			}    

			return fld;
		}

		public static ArrayList SortList(ArrayList List, int index)
		{
			string[] key = new string[List.Count];

			PORT_INFO pi;
			for(int i = 0; i < List.Count; i++)
			{
				pi = (PORT_INFO)List[i];
				key[i] = pi.PortID;						
			}

			// Ordering uses string comparison on PortID, so "10" comes before "2".
			Array.Sort(key);

			ArrayList retList = new ArrayList();
			for(int i = 0; i < key.Length; i++)
			{
				// Each sorted key is looked up again by FindList, which returns the first entry
				// with that PortID, so entries sharing a PortID all resolve to that first one.
				retList.Add(FindList(List, key[i]));
			}

			return retList;
		}

		public static PORT_INFO FindList(ArrayList List, string Key)
		{
			for(int i = 0; i<List.Count; i++)
			{
				PORT_INFO port = (PORT_INFO)List[i];
				if(port.PortID.Equals(Key)) return port;	
			}

			// A miss returns a fresh default PORT_INFO rather than null.
			return new PORT_INFO();
		}

		public static ArrayList GetArrayList(string[] ary)
		{
			ArrayList List = new ArrayList();
			
			for(int i = 0; i < ary.Length; i++)
			{
				List.Add(ary[i]);
			}

			return List;
		}

		public static string ArrayListToString(ArrayList list)
		{
			String retStr = "";
			// Joins with "|": {"a","b"} gives "a|b" and an empty list gives ""; non-string
			// elements make the cast throw.
			for(int i = 0; i < list.Count; i++)
			{
				if (i == 0) 
				{
					retStr = (string)list[i];
				}
				else
				{
					retStr += "|" +(string)list[i];
				}
			}

			return retStr;
		}

		public static string FindDeviceName(string Keyword, string DeviceType, ArrayList DeviceList)
		{
			string retStr = Keyword;
			for(int i = 0; i < DeviceList.Count; i++)
			{
				DEVICE_INFO di = (DEVICE_INFO)DeviceList[i];
				// Only the first four characters of DeviceType are compared, so a DeviceType
				// shorter than four throws. Example: with "Router" and "Router (1)" present, the
				// search starts at 1, finds it taken and returns "Router (2)"; no match returns
				// Keyword unchanged.
				if(DeviceType.Equals(di.DeviceType.Substring(0,4)) && Keyword.Equals(di.DeviceName))
				{
					int index = RecursiveIndex(Keyword, DeviceType, 1, DeviceList);
					retStr =Keyword + " ("+index+")";
					break;
				}
			}

			return retStr;
		}

		private static int RecursiveIndex(string Keyword, string DeviceType, int index, ArrayList DeviceList)
		{
			for(int i = 0; i < DeviceList.Count; i++)
			{
				DEVICE_INFO di = (DEVICE_INFO)DeviceList[i];
				string target = Keyword+" ("+index+")";
				// Each hit bumps the index and rescans the whole list for the new name, so the
				// list order of "X (1)", "X (2)" does not matter; the returned number is one no
				// matching device already uses.
				if(DeviceType.Equals(di.DeviceType.Substring(0,4)) && target.Equals(di.DeviceName))
				{
					index++;
					index=RecursiveIndex(Keyword, DeviceType, index, DeviceList);
				}
			}

			return index;
		}

		internal static ArrayList GetRedirectInfo(string file)
		{
			ArrayList retList = new ArrayList();
			
			FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader(fs, Encoding.Default);
			sr.BaseStream.Seek(0, SeekOrigin.Begin);
					
			Hashtable ht = new Hashtable();
			try
			{
				while(sr.Peek() > -1)
				{
					string line = sr.ReadLine();
					// Trimmed lines of four characters or fewer are reported and skipped. A longer
					// line without "=" makes Substring throw, and a key repeated within one group
					// makes Hashtable.Add throw; both leave the method after the finally block
					// closes the streams.
					if(line.Trim().Length > 4)
					{
						string key = line.Substring(0, line.IndexOf("=")).Trim().ToUpper();
						string val = line.Substring(line.IndexOf("=")+1).Trim();
				
						// Lines are collected into one table until a SNMP_USE_GLOBAL line, which
						// is stored and closes the group; lines after the last such line never
						// reach the result.
						if(key.Equals("SNMP_USE_GLOBAL"))
						{
							ht.Add(key, val);

							try
							{
								// LISTEN 포트의 중복을 방지한다.
								bool overlap = true;
								for (int i = 0; i < retList.Count; i++)
								{
									Hashtable tmpHt = (Hashtable)retList[i];
									if (tmpHt != null && tmpHt["LOCALPORT"] != null && ht["LOCALPORT"] != null)
									{
										if (tmpHt["LOCALPORT"].ToString().Equals(ht["LOCALPORT"].ToString()))
											overlap = false;
									}
								}
								if (overlap)
									retList.Add(ht);
							}
							catch (Exception)
							{
							}
							// A new table starts after every closing line, whether or not the
							// previous group was kept.
							ht = new Hashtable();
						}
						else
						{
							ht.Add(key, val);
						}
					}
					else
					{
						Console.WriteLine("ERROR");
					}
				}
			}
			finally
			{
				sr.Close();
				fs.Close();
			}

			return retList;
		}

		internal static byte GetHighByte(int n)
		{
			// Only bits 8 to 15 survive: 8080 (0x1F90) gives 0x1F here and 0x90 from GetLowByte.
			return((byte)((n >> 8) & 0x00ff));
		}

		internal static byte GetLowByte(int n)
		{
			return((byte)(n & 0x00ff));
		}

		internal static string GetDirectoryName(string name)
		{
			byte[] tmp = Encoding.Default.GetBytes(name);
			byte[] buf = new byte[256];
			int dlen = 0;
			int v;

			for(int i = 0; i < tmp.Length; i++)
			{
				v = tmp[i];
				// Keeps digits, letters, "{", bytes 128 and above (so multibyte characters in the
				// default encoding survive), and ( ) - ] _ } ~; everything else, including spaces,
				// "/" and ".", is dropped: "my dir/1.0" becomes "mydir10". More than 256 kept
				// bytes overflow buf.
				if((v >= 48 && v <= 57) || (v >= 65 && v <= 90) || (v >= 97 && v <= 123) ||
					(v >= 128) || v == 40 || v == 41 || v == 45 || v == 93 || v == 95 ||
					v == 125 || v == 126)
				{
					buf[dlen] = (byte)v;
					dlen++;
				}
			}
			byte[] buf1 = new byte[dlen];
			for(int i = 0; i < buf1.Length; i++)
			{
				buf1[i] = buf[i];
			}

			return Encoding.Default.GetString(buf1).Trim();
		}

		public static  int GetProtocol(string protocol)
		{
			int protocolType = 0;
			// Maps the stored protocol codes "0", "3" and "4" to indexes 0, 1 and 2;
			// GetProtocolInfo is the inverse, and any unknown value falls to 0, the same as Telnet
			// in GetProtocolName.
			switch(protocol)
			{
				case "3" :protocolType=1;break;
				case "0" :protocolType=0;break;
				case "4" :protocolType=2;break;
			}
			return protocolType;
		}

		public static  int GetProtocolInfo(int idx)
		{
			int protocolType = 0;
			switch(idx)
			{
				case 0 :protocolType=0;break;
				case 1 :protocolType=3;break;
				case 2 :protocolType=4;break;
			}
			return protocolType;
		}

		public static string GetVTSVersion(byte version)
		{
			// 0xc1 gives "1", 0xc2 gives "2", and any other byte gives "0".
			if (version == 0xc1)
				return "1";
			if (version == 0xc2)
				return "2";
			return "0";
		}

		private static byte[] MG_COOKIE = {0xa8, 0x04, 0x15, 0xfc};

		public static bool isPacket(byte[] data)
		{
			bool ret = true;
			try 
			{
				// Only the first four bytes are compared and extra bytes are ignored; a shorter or
				// null array throws inside the try and yields false.
				for (int i=0; i < MG_COOKIE.Length; i++)
					if (data[i] != MG_COOKIE[i])
						ret = false;
			}
			catch (Exception) 
			{
				ret = false;
			}

		    return ret;
		}

		public static string GetProtocolName(string protocol)
		{
			string protocolTypeNm = "Telnet";
			switch(protocol)
			{
				case "3" :protocolTypeNm="SSH";break;
				case "0" :protocolTypeNm="Telnet";break;
				case "4" :protocolTypeNm="Raw";break;
			}
			return protocolTypeNm;
		}

		public static bool IsVaild(string ip)
		{
			bool ret = false;
			try 
			{
				string[] tokens = ip.Split('.');
				for (int i = 0; i < 4; i++)
				{
					Int32.Parse(tokens[i]);
				}
				ret = true;
			}
			catch (Exception) 
			{
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// Shared mutable list; no code in this class fills or reads it.
		/// </summary>
		public static ArrayList PatternList = new ArrayList();
	}
}
