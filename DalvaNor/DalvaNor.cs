/*
 * Builds ADDP request datagrams and collects replies over UDP multicast. A caller gets bytes from
 * MakeMessage and passes them to SendMessage. SendMessage starts a background thread that sends
 * the bytes to the group and port set in SendAndReceive, joins that group, and reads datagrams
 * until Close aborts the thread or an exception ends it. Each datagram is checked for a four-byte
 * marker, its two command bytes select a handler, and GetFormat decodes the code-length-value
 * fields into a PAYLOAD_FORMAT. Configuration replies are appended to PayloadList, and other
 * replies replace the single Payload value, while ParseMessage decodes one datagram directly
 * without the thread.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

namespace DalvaNor
{
    internal enum RESULT_CODE : byte
    {
        ADDP_NO_ERROR = 0,
        ADDP_AUTH_FAIL,
        ADDP_UNIT_HAS_ADDR,
        ADDP_INVALID_VALUE,
        ADDP_INVALID_DATA,
        ADDP_UNSUPPORTED_CMD,
        ADDP_DB_FAIL,

        /// <summary>
        /// Members are numbered from 0 by position, so this one gets 7, the count of the codes
        /// before it.
        /// </summary>
        ADDP_MAX_ERRS
    }

    /// <summary>
    /// ADDP Command
    /// </summary>
    public enum ADDP_CMD : byte
    {
        ADDP_NULL = 0x00,
        ADDP_CONF_REQ = 0x01,
        ADDP_CONF_REPLY = 0x02,
        ADDP_SET_ADDR = 0x03,
        ADDP_SET_ADDR_REPLY = 0x04,
        ADDP_REBOOT = 0x05,
        ADDP_REBOOT_REPLY = 0x06,
        ADDP_SET_DHCP = 0x07,
        ADDP_DHCP_REPLY = 0x08,
        ADDP_SET_WL = 0x09,
        ADDP_SET_WL_REPLY = 0x0A,
        ADDP_COUNTRY_LIST_REQ = 0x0B,
        ADDP_COUNTRY_LIST_REPLY = 0x0C,
        /// <summary>
        /// Equals the count of the consecutive commands 0x00 to 0x0C before it; ADDP_DISCOVERY_REQ
        /// lies outside that run.
        /// </summary>
        ADDP_CMD_CNT = 0x0D,
        ADDP_DISCOVERY_REQ = 0xee
    }
    /// <summary>
    /// ADDP Type Code
    /// </summary>
    public enum ADDP_CODE : byte
    {
        /// <summary>
        /// These values are the code bytes that GetFormat reads, and PAYLOAD_FORMAT.Set and Get map
        /// each one to a field.
        /// </summary>
        ADDP_PAD = 0x00,
        ADDP_MAC = 0x01,
        ADDP_IPADDR = 0x02,
        ADDP_SUBMASK = 0x03,
        ADDP_NAME = 0x04,
        ADDP_DOMAIN = 0x05,
        ADDP_HWTYPE = 0x06,
        ADDP_HWREV = 0x07,
        ADDP_FEPREV = 0x08,
        ADDP_MSG = 0x09,
        ADDP_RESULT = 0x0A,
        ADDP_GATEWAY = 0x0B,
        ADDP_ADVISORY = 0x0C,
        ADDP_HWNAME = 0x0D,
        ADDP_REALPORT = 0x0E,
        ADDP_DNS = 0x0F,
        ADDP_DHCP = 0x10,
        ADDP_ERRCODE = 0x11,
        ADDP_PORT_CNT = 0x12,
        ADDP_SECURE_REALPORT = 0x13,
        ADDP_VERSION = 0x14,
        ADDP_VENDOR_GUID = 0x15,
        ADDP_IF_TYPE = 0x16,
        ADDP_CHALLENGE = 0x17,
        ADDP_VENDOR_DATA = 0x18,
        /// <summary>
        /// The values jump from 0x18 to 0xE0, so a code byte between them matches no member and Set
        /// ignores it.
        /// </summary>
        ADDP_WL_SSID = 0xE0,
        ADDP_WL_AUTO_SSID = 0xE1,
        ADDP_WL_TX_ENH_POWER = 0xE2,
        ADDP_WL_AUTH_MODE = 0xE3,
        ADDP_WL_ENC_MODE = 0xE4,
        ADDP_WL_ENC_KEY = 0xE5,
        ADDP_WL_CUR_COUNTRY = 0xE6,
        ADDP_WL_COUNTRY_LIST = 0xE7,
        ADDP_WL_ENC_KEY_ID = 0xE8,
    }

    /// <summary>
    /// MultiCast Socket
    /// </summary>
    public class DalvaNorSocket
    {
        /// <summary>
        /// Runs SendAndReceive in the background; SendMessage replaces it on every call.
        /// </summary>
        private Thread ReceiveThread;
        /// <summary>
        /// <b>PAYLOAD_FORMAT</b> ArrayList.
        /// Use Discovery Message, Multiple units can be received.
        /// </summary>
        public ArrayList PayloadList;
        /// <summary>
        /// <b>PAYLOAD_FORMAT</b></br>
        /// Use other message(Not Discovery), Return PAYLOAD_FORMAT Struct
        /// </summary>
        private PAYLOAD_FORMAT _payload;
        /// <summary>
        /// The datagram that the next SendAndReceive run sends; SendMessage sets it just before
        /// starting the thread.
        /// </summary>
        private byte[] Message;
        /// <summary>
        /// Exposed as IsReceive; SendMessage sets it before starting the thread, and Close clears
        /// it.
        /// </summary>
        private bool _receiving = false;

        #region Properties
        internal bool IsReceive
        {
            get { return _receiving; }
            set { _receiving = value; }
        }
        /// <summary>
        /// Holds the last decoded reply to a reboot, set-address, DHCP, wireless or country-list
        /// command; it is written from the receive thread, and each such reply overwrites the
        /// previous one.
        /// </summary>
        internal PAYLOAD_FORMAT Payload
        {
            get { return _payload; }
            set { _payload = value; }
        }
        #endregion

        /// <summary>
        /// Initialization
        /// </summary>
        public DalvaNorSocket()
        {
        }

        /// <summary>
        /// Make Send Command And Payload
        /// <code>
        /// byte[] MakeMessage = cas.MakeMessage(ADDP_CMD.ADDP_CONF_REQ,new PAYLOAD_FORMAT());
        /// </code>
        /// </summary>
        /// <param name="cmd">Send Command, <b>ADDP_CMD</b></param>
        /// <param name="pf">Send Payload Data, <b>PAYLOAD_FORMAT</b></param>
        /// <returns>byte[]</returns>
        public byte[] MakeMessage(ADDP_CMD cmd, PAYLOAD_FORMAT pf)
        {
            // Only the discovery request builds a message; the other listed commands and any
            // unlisted value end in a null return.
            switch (cmd)
            {
                case ADDP_CMD.ADDP_CONF_REQ: break;
                case ADDP_CMD.ADDP_REBOOT: break;
                case ADDP_CMD.ADDP_SET_ADDR: break;
                case ADDP_CMD.ADDP_SET_DHCP: break;
                case ADDP_CMD.ADDP_SET_WL: break;
                case ADDP_CMD.ADDP_COUNTRY_LIST_REQ: break;
                case ADDP_CMD.ADDP_DISCOVERY_REQ:
                    // A ten-byte body; AddHeader puts the four-byte header in front, giving 14
                    // bytes.
                    byte[] input = new byte[] { 0x00, 0x01, 0x00, 0x06,
                                                    0xFF, 0xFF,0xFF, 0xFF,0xFF,0xFF
                                                };
                    return this.AddHeader(input);
                default: return null;
            }
            return null;
        }
        #region MakeMessage Co: AddMulticastHeader
        /// <summary>
        /// Allocates four extra bytes and writes the fixed header first and the data after it, so a
        /// body of n bytes comes back as n + 4.
        /// </summary>
        private byte[] AddHeader(byte[] data)
        {
            byte[] message = new byte[data.Length + 4];
            byte[] header = new byte[] { 0x44, 0x49, 0x47, 0x49 };
            Array.Copy(header, 0, message, 0, 4);
            Array.Copy(data, 0, message, 4, data.Length);
            return message;
        }
        #endregion

        /// <summary>
        /// Multicast Send
        /// </summary>
        /// <param name="data"></param>
        public void SendMessage(byte[] data)
        {
            // A fresh list on every call, so entries from an earlier discovery stay in the old
            // list and are no longer reachable through this field.
            PayloadList = new ArrayList();
            Message = data;
            ReceiveThread = new Thread(new ThreadStart(SendAndReceive));
            // Background, so a thread still blocked in Receive does not keep the process alive.
            ReceiveThread.IsBackground = true;
            IsReceive = true;
            ReceiveThread.Start();
        }
        private void SendAndReceive()
        {
            try
            {
                // Multicast group IP.
                string sMulticastIP = "224.0.5.128";
                // ADDP port.
                int iPort = 2362;

                // Parse the IP address.
                IPAddress oIPAddress = IPAddress.Parse(sMulticastIP);

                // UDP client for the multicast.
                UdpClient udpclient = new UdpClient();
                // Receive(ref ip) below overwrites this endpoint with each sender's address, so
                // after the first reply it no longer names the group; the send has already used it
                // by then.
                IPEndPoint ip = new IPEndPoint(oIPAddress, iPort);

                udpclient.Send(Message, Message.Length, ip);  // Send the data.

                // Join the multicast group.
                udpclient.JoinMulticastGroup(oIPAddress);

                // Ends only through an exception, such as one from Receive or parsing, or the
                // abort from Close; the catch below prints it.
                while (true)
                {
                    // Waits 100 ms before each blocking Receive, so at most about ten datagrams
                    // are handled per second.
                    Thread.Sleep(100);
                    byte[] receiveData = udpclient.Receive(ref ip);
                    SetMessageParse(receiveData);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// socket Close
        /// </summary>
        public void Close()
        {
            // ReceiveThread is cleared only when the thread was still running. IsReceive is cleared
            // in every case.
            if (ReceiveThread != null)
            {
                if (ReceiveThread.IsAlive)
                {
                    ReceiveThread.Abort();
                    ReceiveThread = null;
                }
            }
            IsReceive = false;
        }
        #region ADDP Message Parse
        private void SetMessageParse(byte[] data)
        {
            // Six bytes are the four-byte marker plus the two command bytes that ExecCommand
            // reads, so a shorter datagram would make CutByte read past its end.
            if (data == null || data.Length < 6) return;
            // Compares the first four bytes, decoded with Encoding.Default, with the expected
            // marker text; any other datagram is dropped without notice.
            if (!Encoding.Default.GetString(data, 0, 4).Equals("DIGI")) return;
            // Passes everything after the marker, command bytes included.
            ExecCommand(this.CutByte(data, 4));
        }
        private void ExecCommand(byte[] data)
        {
            // The body still starts with its two command bytes; each handler gets the whole body,
            // and GetFormat skips them.
            switch (GetCmd(this.CutByte(data, 0, 2)))
            {
                // Both the request and the reply of a configuration query are collected in
                // PayloadList, because one discovery can bring replies from several units;
                // commands without a case are ignored.
                case ADDP_CMD.ADDP_CONF_REQ: this.ExecConf(data); break;
                case ADDP_CMD.ADDP_CONF_REPLY: this.ExecConf(data); break;
                case ADDP_CMD.ADDP_REBOOT_REPLY: this.ExecReboot(data); break;
                case ADDP_CMD.ADDP_SET_ADDR_REPLY: this.ExecSetAddr(data); break;
                case ADDP_CMD.ADDP_DHCP_REPLY: this.ExecSetDHCP(data); break;
                case ADDP_CMD.ADDP_SET_WL_REPLY: this.ExecSetWire(data); break;
                case ADDP_CMD.ADDP_COUNTRY_LIST_REPLY: this.ExecCountry(data); break;
            }
        }
        /// <summary>
        /// Parse Payload
        /// </summary>
        /// <param name="data">payload data</param>
        /// <returns>PAYLOAD_FORMAT</returns>
        public PAYLOAD_FORMAT ParseMessage(byte[] data)
        {
            // Unlike SetMessageParse, this accepts four bytes; a datagram of 4 to 7 bytes yields
            // an empty PAYLOAD_FORMAT through the length check in GetFormat.
            if (data == null || data.Length < 4) return new PAYLOAD_FORMAT();
            if (!Encoding.Default.GetString(data, 0, 4).Equals("DIGI")) return new PAYLOAD_FORMAT();
            return this.GetFormat(CutByte(data, 4));
        }
        #region CommandParse
        /// <summary>
        /// Each of these handlers decodes the body into Payload, so only the latest reply of any of
        /// these kinds is kept.
        /// </summary>
        private void ExecReboot(byte[] data)
        {
            Payload = this.GetFormat(data);
        }
        private void ExecSetAddr(byte[] data)
        {
            Payload = this.GetFormat(data);
        }
        private void ExecSetDHCP(byte[] data)
        {
            Payload = this.GetFormat(data);
        }
        private void ExecSetWire(byte[] data)
        {
            Payload = this.GetFormat(data);
        }
        private void ExecCountry(byte[] data)
        {
            Payload = this.GetFormat(data);
        }
        private void ExecConf(byte[] data)
        {
            // PAYLOAD_FORMAT is a struct, so Add boxes a copy into the list.
            PAYLOAD_FORMAT pf = this.GetFormat(data);
            this.PayloadList.Add(pf);
        }
        private PAYLOAD_FORMAT GetFormat(byte[] data)
        {
            // Fewer than four bytes give an empty struct; the first four bytes, the two command
            // bytes and the two after them, are skipped before the fields.
            if (data == null || data.Length < 4) return new PAYLOAD_FORMAT();
            byte[] rest = CutByte(data, 4);
            PAYLOAD_FORMAT pf = new PAYLOAD_FORMAT();
            // Reads code, length, value triples. For example, rest [c1, 4, v, v, v, v, c2, 5, x,
            // y] sets field c1 from the four v bytes and leaves [c2, 5, x, y]. It then stops,
            // because 5 exceeds the 2 bytes left, so c2 stays unset.
            while (true)
            {
                if (rest.Length < 2)
                {
                    break;
                }
                ADDP_CODE code = GetCode(rest[0]);
                int length = GetLength(rest[1]);
                // A length longer than what remains ends the parse; fields already set are kept,
                // and the trailing bytes are dropped.
                if (length > rest.Length - 2)
                {
                    break;
                }

                // A repeated code overwrites the earlier value, because Set assigns the field each
                // time.
                pf.Set(code, CutByte(rest, 2, length));
                // Copies the remainder on each step; when a value ends exactly at the buffer end,
                // rest becomes empty and the length check stops the loop.
                rest = CutByte(rest, 2 + length);
            }
            return pf;
        }
        #endregion

        #region ParseEx
        /// <summary>
        /// Joins the decimal text of each byte, parses that text as a number and keeps its low
        /// byte. For example, {0x00, 0x02} gives "02", which is 2 and maps to ADDP_CONF_REPLY.
        /// {0x01, 0x00} gives "10", which is 10 and maps to ADDP_SET_WL_REPLY. {0x00, 0xEE} gives
        /// "0238", which is 238 and maps to ADDP_DISCOVERY_REQ.
        /// </summary>
        private ADDP_CMD GetCmd(byte[] data)
        {
            string digits = "";
            for (int i = 0; i < data.Length; i++)
            {
                digits += (int)data[i] + "";
            }
            int val = int.Parse(digits);
            return (ADDP_CMD)((byte)val);
        }
        private ADDP_CODE GetCode(byte data)
        {
            // Casts any byte, including values with no named member; Set skips those.
            return (ADDP_CODE)data;
        }
        private int GetLength(byte data)
        {
            // A length byte spans 0 to 255; zero gives an empty value.
            return data;
        }
        #endregion
        #region CutByte
        /// <summary>
        /// Copies from sidx to the end, and sidx equal to the length gives an empty array. Callers
        /// check the length first, because a larger sidx gives a negative array size.
        /// </summary>
        private byte[] CutByte(byte[] data, int sidx)
        {
            int cnt = data.Length - sidx;
            byte[] tmp = new byte[cnt];
            int didx = 0;
            for (int i = sidx; i < data.Length; i++)
            {
                tmp[didx] = data[i];
                didx++;
            }
            return tmp;
        }
        private byte[] CutByte(byte[] data, int sidx, int length)
        {
            // Copies exactly length bytes starting at sidx; callers ensure that sidx + length
            // stays within data.
            byte[] tmp = new byte[length];
            int didx = 0;
            for (int i = sidx; i < sidx + length; i++)
            {
                tmp[didx] = data[i];
                didx++;
            }
            return tmp;
        }
        #endregion
        #endregion
    }
}
