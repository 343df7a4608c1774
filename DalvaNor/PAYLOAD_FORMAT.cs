/*
 * Holds one decoded reply as text, with one string field per ADDP_CODE member. GetFormat in
 * DalvaNorSocket passes each field's raw bytes to Set, which picks a decoder by code. Address
 * codes become dotted decimal, the MAC code becomes hyphenated two-digit hex, numeric codes become
 * a big-endian number, and the rest become Encoding.Default text. Get returns the stored text, or
 * an empty string for a field that was never set. As a struct it is copied on assignment and when
 * added to an ArrayList, so Set changes only the copy it is called on.
 */
using System;
using System.Text;

namespace DalvaNor
{
    /// <summary>
    /// ADDP_CODE Struct
    /// </summary>
    public struct PAYLOAD_FORMAT
    {
        /// <summary>
        /// All fields start null in a default struct; Get turns null into an empty string.
        /// </summary>
        private string ADDP_PAD;
        private string ADDP_MAC;
        private string ADDP_IPADDR;
        private string ADDP_SUBMASK;
        private string ADDP_NAME;
        private string ADDP_DOMAIN;
        private string ADDP_HWTYPE;
        private string ADDP_HWREV;
        private string ADDP_FEPREV;
        private string ADDP_MSG;
        private string ADDP_RESULT;
        private string ADDP_GATEWAY;
        private string ADDP_ADVISORY;
        private string ADDP_HWNAME;
        private string ADDP_REALPORT;
        private string ADDP_DNS;
        private string ADDP_DHCP;
        private string ADDP_ERRCODE;
        private string ADDP_PORT_CNT;
        private string ADDP_SECURE_REALPORT;
        private string ADDP_VERSION;
        private string ADDP_VENDOR_GUID;
        private string ADDP_IF_TYPE;
        private string ADDP_CHALLENGE;
        private string ADDP_VENDOR_DATA;
        private string ADDP_WL_SSID;
        private string ADDP_WL_AUTO_SSID;
        private string ADDP_WL_TX_ENH_POWER;
        private string ADDP_WL_AUTH_MODE;
        private string ADDP_WL_ENC_MODE;
        private string ADDP_WL_ENC_KEY;
        private string ADDP_WL_CUR_COUNTRY;
        private string ADDP_WL_COUNTRY_LIST;
        private string ADDP_WL_ENC_KEY_ID;
        private ADDP_CMD cmd;
        /// <summary>
        /// Get ADDP_CODE Struture
        /// </summary>
        /// <param name="code">Get Type</param>
        /// <returns>ADDP_CODE String</returns>
        public string Get(ADDP_CODE code)
        {
            // Starts as an empty string, so a code with no case, such as a byte between 0x18 and
            // 0xE0, also yields an empty string.
            string str = "";
            switch (code)
            {
                case ADDP_CODE.ADDP_PAD: str = this.ADDP_PAD; break;
                case ADDP_CODE.ADDP_MAC: str = this.ADDP_MAC; break;
                case ADDP_CODE.ADDP_IPADDR: str = this.ADDP_IPADDR; break;
                case ADDP_CODE.ADDP_SUBMASK: str = this.ADDP_SUBMASK; break;
                case ADDP_CODE.ADDP_NAME: str = this.ADDP_NAME; break;
                case ADDP_CODE.ADDP_DOMAIN: str = this.ADDP_DOMAIN; break;
                case ADDP_CODE.ADDP_HWTYPE: str = this.ADDP_HWTYPE; break;
                case ADDP_CODE.ADDP_HWREV: str = this.ADDP_HWREV; break;
                case ADDP_CODE.ADDP_FEPREV: str = this.ADDP_FEPREV; break;
                case ADDP_CODE.ADDP_MSG: str = this.ADDP_MSG; break;
                case ADDP_CODE.ADDP_RESULT: str = this.ADDP_RESULT; break;
                case ADDP_CODE.ADDP_GATEWAY: str = this.ADDP_GATEWAY; break;
                case ADDP_CODE.ADDP_ADVISORY: str = this.ADDP_ADVISORY; break;
                case ADDP_CODE.ADDP_HWNAME: str = this.ADDP_HWNAME; break;
                case ADDP_CODE.ADDP_REALPORT: str = this.ADDP_REALPORT; break;
                case ADDP_CODE.ADDP_DNS: str = this.ADDP_DNS; break;
                case ADDP_CODE.ADDP_DHCP: str = this.ADDP_DHCP; break;
                case ADDP_CODE.ADDP_ERRCODE: str = this.ADDP_ERRCODE; break;
                case ADDP_CODE.ADDP_PORT_CNT: str = this.ADDP_PORT_CNT; break;
                case ADDP_CODE.ADDP_SECURE_REALPORT: str = this.ADDP_SECURE_REALPORT; break;
                case ADDP_CODE.ADDP_VERSION: str = this.ADDP_VERSION; break;
                case ADDP_CODE.ADDP_VENDOR_GUID: str = this.ADDP_VENDOR_GUID; break;
                case ADDP_CODE.ADDP_IF_TYPE: str = this.ADDP_IF_TYPE; break;
                case ADDP_CODE.ADDP_CHALLENGE: str = this.ADDP_CHALLENGE; break;
                case ADDP_CODE.ADDP_VENDOR_DATA: str = this.ADDP_VENDOR_DATA; break;
                case ADDP_CODE.ADDP_WL_SSID: str = this.ADDP_WL_SSID; break;
                case ADDP_CODE.ADDP_WL_AUTO_SSID: str = this.ADDP_WL_AUTO_SSID; break;
                case ADDP_CODE.ADDP_WL_TX_ENH_POWER: str = this.ADDP_WL_TX_ENH_POWER; break;
                case ADDP_CODE.ADDP_WL_AUTH_MODE: str = this.ADDP_WL_AUTH_MODE; break;
                case ADDP_CODE.ADDP_WL_ENC_MODE: str = this.ADDP_WL_ENC_MODE; break;
                case ADDP_CODE.ADDP_WL_ENC_KEY: str = this.ADDP_WL_ENC_KEY; break;
                case ADDP_CODE.ADDP_WL_CUR_COUNTRY: str = this.ADDP_WL_CUR_COUNTRY; break;
                case ADDP_CODE.ADDP_WL_COUNTRY_LIST: str = this.ADDP_WL_COUNTRY_LIST; break;
                case ADDP_CODE.ADDP_WL_ENC_KEY_ID: str = this.ADDP_WL_ENC_KEY_ID; break;
            }
            // Never returns null, because unset fields, which are null, come back as an empty
            // string.
            if (str == null) return ""; else return str;
        }
        /// <summary>
        /// Set ADDP_CODE Struture
        /// </summary>
        /// <param name="code">Set Type</param>
        /// <param name="value">Value</param>
        public void Set(ADDP_CODE code, byte[] value)
        {
            // Codes with no case leave the struct unchanged, so unknown fields in a reply are
            // dropped.
            switch (code)
            {
                case ADDP_CODE.ADDP_PAD: this.ADDP_PAD = this.GetString(value); break;
                case ADDP_CODE.ADDP_MAC: this.ADDP_MAC = this.GetMac(value); break;
                // Subnet mask, gateway and DNS share GetIP with the address, so each prints as
                // dotted decimal whatever its byte count.
                case ADDP_CODE.ADDP_IPADDR: this.ADDP_IPADDR = this.GetIP(value); break;
                case ADDP_CODE.ADDP_SUBMASK: this.ADDP_SUBMASK = this.GetIP(value); break;
                case ADDP_CODE.ADDP_NAME: this.ADDP_NAME = this.GetString(value); break;
                case ADDP_CODE.ADDP_DOMAIN: this.ADDP_DOMAIN = this.GetString(value); break;
                // Numeric codes use GetInt, which reads the bytes big-endian, so leading zero
                // bytes don't change the result: {0x00, 0x05} and {0x05} both give "5".
                case ADDP_CODE.ADDP_HWTYPE: this.ADDP_HWTYPE = this.GetInt(value); break;
                case ADDP_CODE.ADDP_HWREV: this.ADDP_HWREV = this.GetString(value); break;
                case ADDP_CODE.ADDP_FEPREV: this.ADDP_FEPREV = this.GetString(value); break;
                case ADDP_CODE.ADDP_MSG: this.ADDP_MSG = this.GetString(value); break;
                case ADDP_CODE.ADDP_RESULT: this.ADDP_RESULT = this.GetInt(value); break;
                case ADDP_CODE.ADDP_GATEWAY: this.ADDP_GATEWAY = this.GetIP(value); break;
                case ADDP_CODE.ADDP_ADVISORY: this.ADDP_ADVISORY = this.GetString(value); break;
                case ADDP_CODE.ADDP_HWNAME: this.ADDP_HWNAME = this.GetString(value); break;
                case ADDP_CODE.ADDP_REALPORT: this.ADDP_REALPORT = this.GetInt(value); break;
                case ADDP_CODE.ADDP_DNS: this.ADDP_DNS = this.GetIP(value); break;
                case ADDP_CODE.ADDP_DHCP: this.ADDP_DHCP = this.GetString(value); break;
                case ADDP_CODE.ADDP_ERRCODE: this.ADDP_ERRCODE = this.GetInt(value); break;
                case ADDP_CODE.ADDP_PORT_CNT: this.ADDP_PORT_CNT = this.GetInt(value); break;
                case ADDP_CODE.ADDP_SECURE_REALPORT: this.ADDP_SECURE_REALPORT = this.GetString(value); break;
                case ADDP_CODE.ADDP_VERSION: this.ADDP_VERSION = this.GetString(value); break;
                case ADDP_CODE.ADDP_VENDOR_GUID: this.ADDP_VENDOR_GUID = this.GetString(value); break;
                case ADDP_CODE.ADDP_IF_TYPE: this.ADDP_IF_TYPE = this.GetInt(value); break;
                case ADDP_CODE.ADDP_CHALLENGE: this.ADDP_CHALLENGE = this.GetString(value); break;
                case ADDP_CODE.ADDP_VENDOR_DATA: this.ADDP_VENDOR_DATA = this.GetString(value); break;
                case ADDP_CODE.ADDP_WL_SSID: this.ADDP_WL_SSID = this.GetString(value); break;
                case ADDP_CODE.ADDP_WL_AUTO_SSID: this.ADDP_WL_AUTO_SSID = this.GetInt(value); break;
                case ADDP_CODE.ADDP_WL_TX_ENH_POWER: this.ADDP_WL_TX_ENH_POWER = this.GetInt(value); break;
                case ADDP_CODE.ADDP_WL_AUTH_MODE: this.ADDP_WL_AUTH_MODE = this.GetInt(value); break;
                case ADDP_CODE.ADDP_WL_ENC_MODE: this.ADDP_WL_ENC_MODE = this.GetInt(value); break;
                case ADDP_CODE.ADDP_WL_ENC_KEY: this.ADDP_WL_ENC_KEY = this.GetString(value); break;
                case ADDP_CODE.ADDP_WL_CUR_COUNTRY: this.ADDP_WL_CUR_COUNTRY = this.GetString(value); break;
                case ADDP_CODE.ADDP_WL_COUNTRY_LIST: this.ADDP_WL_COUNTRY_LIST = this.GetString(value); break;
                case ADDP_CODE.ADDP_WL_ENC_KEY_ID: this.ADDP_WL_ENC_KEY_ID = this.GetString(value); break;
            }
        }
        private string GetIP(byte[] data)
        {
            // Without this check, an empty array would hand Substring a length of -1 when it drops
            // the last dot, and the call would throw.
            if (data.Length == 0) return "";
            string ip = "";
            for (int i = 0; i < data.Length; i++)
            {
                // Adds each byte's decimal value and a dot, for any byte count. For example, {7,
                // 8, 9} builds "7.8.9.", and cutting the trailing dot gives "7.8.9".
                ip += (int)data[i] + ".";
            }
            return ip.Substring(0, ip.Length - 1);
        }
        private string GetString(byte[] data)
        {
            // Encoding.Default depends on the platform, so bytes outside ASCII may decode
            // differently on different systems; zero bytes stay in the string as '\0' characters.
            return Encoding.Default.GetString(data);
        }
        /// <summary>
        /// Gives the decimal text of a single byte; for example, 200 gives "200".
        /// </summary>
        private string GetString(byte data)
        {
            return (int)data + "";
        }
        /// <summary>
        /// Reads the bytes as one big-endian number and gives its decimal text: {0x03, 0x03} gives
        /// "771". Empty input gives "".
        /// </summary>
        private string GetInt(byte[] data)
        {
            if (data.Length == 0) return "";
            long number = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // Each step shifts the value one byte to the left before adding the next byte, so
                // {0x01, 0x00, 0x00} gives 65536.
                number = number * 256 + data[i];
            }
            return number + "";
        }
        private string GetInt(byte data)
        {
            // Gives the same text as the array overload called with one byte.
            return (int)data + "";
        }
        private string GetMac(byte[] data)
        {
            // The same empty check as in GetIP, guarding the Substring that removes the last
            // hyphen.
            if (data.Length == 0) return "";
            string mac = "";
            for (int i = 0; i < data.Length; i++)
            {
                // {0:X} gives uppercase hex with no leading zero, so ZeroPad widens the "A" of
                // 0x0A to "0A"; {0x0A, 0x1B, 0xFF} ends as "0A-1B-FF".
                mac += ZeroPad(2, string.Format("{0:X}", (int)data[i])) + "-";
            }
            return mac.Substring(0, mac.Length - 1);
        }
        private string ZeroPad(int size, string val)
        {
            // The loop bound uses the original length held in ch, because val grows inside the
            // loop. With val.Length the loop would stop early: size 4 and "A" would give "00A"
            // instead of "000A".
            char[] ch = val.ToCharArray();
            if (ch.Length < size)
            {
                for (int i = 0; i < size - ch.Length; i++)
                {
                    val = "0" + val;
                }
            }
            // Values already at least size characters long come back unchanged and are never
            // shortened.
            return val;
        }
    }
}
