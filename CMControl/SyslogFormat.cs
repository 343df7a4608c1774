/*
 * Splits one raw syslog line, received with the sender's IP, into a device name, a port name and
 * the message text. The constructor sorts the line by looking for ">(" or ">" in its first ten
 * characters: "1" for the former, "2" for the latter, and "0" otherwise. setData then picks the
 * matching extractors, which cut substrings between markers such as "(", ")", ":", "[" and "]", or
 * around spaces past fixed offsets. Each extractor catches its own exceptions and returns an empty
 * string when markers are missing or out of order, so malformed lines yield empty fields instead
 * of exceptions.
 */
using System;

namespace CMControl
{
    class SyslogFormat
    {
        private string _ipaddress;
        private string _devicename;
        private string _device;
        private string _portname;
        private string _syslog;

        private string orgSyslog;

        private string _lineType;

        /// <summary>
        /// Same category string as LineType: "1", "2" or "0".
        /// </summary>
        public string Device
        {
            get { return _device; }
        }

        public string DeviceName
        {
            get { return _devicename; }
        }

        public string PortName
        {
            get { return _portname; }
        }

        public string Syslog
        {
            get { return _syslog; }
        }

        public string IPAddress
        {
            get { return _ipaddress; }
        }

        /// <summary>
        /// All parsing happens here, so every getter is filled once construction returns.
        /// </summary>
        public SyslogFormat(string ip, string syslog)
        {
            _ipaddress = ip;
            orgSyslog = syslog;

            parseMessage(syslog);
        }

        private void parseMessage(string syslog)
        {
            // The LineType setter does not store the raw line; it stores the "1", "2" or "0"
            // category from getLineType.
            LineType = syslog;

            // Any category other than "1" or "2" falls to "0".
            if (LineType.Equals("1"))
                _device = "1";
            else if (LineType.Equals("2"))
                _device = "2";
            else _device = "0";

            setData(syslog);
        }

        private void setData(string syslog)
        {
            // Type "1" uses the _I extractors and type "2" the _II ones. Type "0" keeps the _II
            // device name, has no port, and takes the remaining text as the message.
            if (Device.Equals("1"))
            {
                _devicename = getDeviceName_I(syslog);
                _portname = getPortName_I(syslog);
                _syslog = getSyslog_I(syslog);
            }
            else if (Device.Equals("2"))
            {
                _devicename = getDeviceName_II(syslog);
                // _portname must be assigned before getSyslog_II runs, because that method reads
                // PortName to choose its cut.
                _portname = getPortName_II(syslog);
                _syslog = getSyslog_II(syslog);
            }
            else
            {
                _devicename = getDeviceName_II(syslog);
                _portname = "";
                _syslog = getSystemSyslog_II(syslog);
            }

            // Writes each parsed line to the console as "<name> <port> <text>".
            System.Console.WriteLine("<" + _devicename + "> <" + _portname + "> <" + _syslog + ">");
        }

        public string LineType
        {
            get { return _lineType; }
            set
            {
                _lineType = getLineType(value);
            }
        }
        
        //>(STACK_DOWN) REAL2(REAL2)Port7 Down!!(FAULT)
        //>(NORMAL) REAL2(REAL2)Port2 Link Up!!
        //>(EVENT) REAL2(REAL2)[PORT INFO CHANGE-P01:OD][SFP Rx lost-P01:OD]
        private string getLineType(string syslog)
        {
            try
            {
                // IndexOf must be greater than 0, so a marker at position 0 does not count.
                // Substring(0, 10) throws for lines under ten characters, and the catch turns that
                // into "0".
                if (syslog.Substring(0, 10).IndexOf(">(") > 0)
                    return "1";      //Device
                else if (syslog.Substring(0, 10).IndexOf(">") > 0)
                    return "2";      //Port
                else
                    return "0";     //system
            }
            catch (System.Exception)
            {

            }

            return "0";
        }

        private string getDeviceName_I(string syslog)
        {
            try
            {
                // Takes the text between the first "(" and the first ")"; if ")" comes first the
                // length is negative, Substring throws and "" is returned.
                int deviceNameLength = (syslog.IndexOf(")") - (syslog.IndexOf("(") + 1));
                return syslog.Substring(syslog.IndexOf("(") + 1, deviceNameLength).Trim();
            }
            catch (System.Exception)
            {

            }
            return "";
        }

        private string getPortName_I(string syslog)
        {
            try
            {
                // Cuts from after the first ":" to the first "["; with no ":" the cut starts at 0.
                int portNameLength = (syslog.IndexOf("[") - (syslog.IndexOf(":") + 1));
                string str= syslog.Substring(syslog.IndexOf(":") + 1, portNameLength).Trim();

                // A leading '>' is dropped. An empty cut makes the [0] index throw, which the
                // catch turns into "".
                if (str.Trim().ToCharArray()[0] == '>')
                    return str.Substring(1).Trim();
                else
                    return str;
                 
            }
            catch (System.Exception)
            {

            }
            return "";
        }

        private string getSyslog_I(string syslog)
        {
            try
            {
                // Runs from after the first "[" to before the last "]", so "[A][B]" gives "A][B".
                // If this cut fails, the fallback takes all text after the first ":", or the whole
                // line when there is none.
                int syslogLength = (syslog.LastIndexOf("]") - (syslog.IndexOf("[") + 1));
                return syslog.Substring(syslog.IndexOf("[") + 1, syslogLength).Trim();
            }
            catch (System.Exception)
            {
                try
                {
                    return syslog.Substring(syslog.IndexOf(":") + 1).Trim();
                }
                catch (System.Exception)
                {
                }
            }
            return "";
        }

        private string getDeviceName_II(string syslog)
        {
            try
            {
                int startIdx = syslog.IndexOf(" ", 15);                                       //15번째 문자열 다음공백 -> Device이름 Start index
                int deviceNameLength = syslog.IndexOf(" ", startIdx + 1) - startIdx;         //Device이름 String length
                // The slice starts on the space itself, hence the Trim. A line shorter than 15
                // characters, or one with no later space, makes a call throw and yields "".
                return syslog.Substring(startIdx, deviceNameLength).Trim();
            }
            catch (System.Exception)
            {
            }
            return "";
        }

        private string getPortName_II(string syslog)
        {
            try
            {
                // The ':' is only searched for from index 18 on. If there is none, there is no
                // port name.
                int startIdx = syslog.IndexOf(":", 18) +1;
                if (startIdx == 0) return "";
                // If "[" is missing or sits before the ':', the length is negative and the catch
                // returns "".
                int portNameLength = syslog.IndexOf("[") - startIdx;             
                return syslog.Substring(startIdx, portNameLength).Trim();
            }
            catch (System.Exception)
            {
            }
            return "";
        }

        private string getSyslog_II(string syslog)
        {
            int startIdx;
            int syslogLength;

            try
            {
                // An empty port name throws straight into the fallback below.
                if (!PortName.Equals(""))
                {
                    // The "[" is searched from the same ':' at or after index 18 that
                    // getPortName_II used, and the message runs to the last "]".
                    startIdx = syslog.IndexOf("[", syslog.IndexOf(":", 18)) + 1;
                    syslogLength = syslog.LastIndexOf("]") - startIdx;
                    return syslog.Substring(startIdx, syslogLength).Trim();
                }
                else throw new System.Exception("");
                
            }
            catch (System.Exception)
            {
                try
                {
                    startIdx = syslog.IndexOf(" ", 15);                                       //15번째 문자열 다음공백 -> Device이름 Start index
                    syslogLength = syslog.IndexOf(" ", startIdx + 1) - startIdx;         //Device이름 String length
                    // startIdx + syslogLength is the index of the space that ends the device-name
                    // word, so the message is the rest of the line, as in getSystemSyslog_II.
                    return syslog.Substring(startIdx + syslogLength).Trim();
                }
                catch (System.Exception)
                {

                }
            }
            return "";
        }

        private string getSystemSyslog_II(string syslog)
        {
            //System//
            //>REAL2 Port Setting Changed!!
            //>REAL2 Configuration Back Up - FTP Fail!!(ISSUE)
            //>REAL2 Configuration Back Up - FTP Error!!(ISSUE)
            //>REAL2 Port Setting Changed!!
            //>REAL2 CPU Usage OVER 80%!!
            //>REAL2 CPU Usage OVER 60%!!

            try
            {
                // System lines have no port part. The message is everything after the device-name
                // word that starts at the first space at or after index 15.
                int startIdx = syslog.IndexOf(" ", 15);
                int deviceNameLength = syslog.IndexOf(" ", startIdx + 1) - startIdx;
                // With spaces at 20 and 26, the length is 6 and the message is
                // Substring(26).Trim(). With no second space the sum is -1, Substring throws and
                // "" is returned.
                return syslog.Substring(startIdx + deviceNameLength).Trim();
            }
            catch (System.Exception)
            {
            }
            return "";
        }
    }
}
