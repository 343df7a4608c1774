/*
 * Holds an IP address string together with a raw byte packet, both exposed through plain get/set
 * properties.
 */
using System.IO.Ports;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Net;

using CMControl.Library;
using CMControl.Panel;

namespace CMControl.Panel {
	internal struct PROBE_PACKET {
		string _ip;
		/// <summary>
		/// Copies of this struct share the same array, so changing its bytes shows in every copy.
		/// </summary>
		byte[] _packet;
		
		
		public string IPAddress {
			get {return _ip;}
			set {_ip = value;}
		}
		public byte[] Packet {
			get {return _packet;}
			set {_packet = value;}
		}
	}
}
