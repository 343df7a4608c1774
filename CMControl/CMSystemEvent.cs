/*
 * Declares argument classes that carry login status, port, device selection, parser error, syslog
 * pattern, update and console connection details, plus delegate types for some of them. Every
 * class is a plain data holder with an empty constructor, so each value starts at its type default
 * until a sender assigns it. Only UpdateEventArgs sets an explicit initial value.
 */
using System;
using System.Windows.Forms;
using CMControl.Library;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using CMControl;

namespace CMControl
{
    /// <summary>
    /// Unlike the other argument classes here, it does not derive from EventArgs and carries no
    /// data.
    /// </summary>
    public class CMEventArgs
    {
        public CMEventArgs()
        {
        }
    }

    /// <summary>
    /// Carries a single flag; a newly created instance reports false.
    /// </summary>
    public class LoginStatusChangeEventArgs : EventArgs
    {
        private bool _bstatus;
        public bool LoginStatus
        {
            get { return _bstatus; }
            set { _bstatus = value; }
        }
        public LoginStatusChangeEventArgs()
        {

        }
    }

    /// <summary>
    /// Carries one PORT_INFO value, left at its default until assigned; the property adds no
    /// checks.
    /// </summary>
    public class PortSettingEventArgs : EventArgs
    {
        private PORT_INFO _Port;
        public PORT_INFO PORT
        {
            get { return _Port; }
            set { _Port = value; }
        }
        public PortSettingEventArgs()
        {
        }
    }

    /// <summary>
    /// Bundles a PORT_INFO, the WinForms ListViewItem involved and three strings; isReload is false
    /// unless the sender sets it.
    /// </summary>
    public class PortChangeEventArgs : EventArgs
    {
        private string _selectType;
        private string _DeviceType;
        private string _strMemo;
        private bool _reloadFlag;
        public bool isReload
        {
            get { return _reloadFlag; }
            set { _reloadFlag = value; }
        }
        private PORT_INFO _Port;
        public PORT_INFO PORT
        {
            get { return _Port; }
            set { _Port = value; }
        }
        private ListViewItem _Item;
        public ListViewItem Item
        {
            get { return _Item; }
            set { _Item = value; }
        }
        public string Memo
        {
            get { return _strMemo; }
            set { _strMemo = value; }
        }
        public string ItemType
        {
            get { return _selectType; }
            set { _selectType = value; }
        }
        public string DeviceType
        {
            get { return _DeviceType; }
            set { _DeviceType = value; }
        }
        public PortChangeEventArgs()
        {

        }
    }

    public class DeviceChangeEventArgs : EventArgs
    {
        public DeviceChangeEventArgs()
        {
        }
    }

    /// <summary>
    /// Carries a WinForms TreeNode with its type string and memo, plus Reload and IsCluster flags
    /// that both start false.
    /// </summary>
    public class SelectDeviceChangeEventArgs : EventArgs
    {
        private string _selectType;
        private string _strMemo;
        private TreeNode _Node;
        private bool _iscluster;
        private bool _reload;

        public TreeNode Node
        {
            get { return _Node; }
            set { _Node = value; }
        }

        public string Memo
        {
            get { return _strMemo; }
            set { _strMemo = value; }
        }

        public string NodeType
        {
            get { return _selectType; }
            set { _selectType = value; }
        }
        public bool Reload
        {
            get { return _reload; }
            set { _reload = value; }
        }
        public bool IsCluster
        {
            get { return _iscluster; }
            set { _iscluster = value; }
        }
        public SelectDeviceChangeEventArgs()
        {
        }
    }
    
    /// <summary>
    /// The backing field _ErrorMsg is public, so it and Message read and write the same string.
    /// </summary>
    public class ParserErrorEventArgs : EventArgs
    {
        public string _ErrorMsg;
        public string Message
        {
            get { return _ErrorMsg; }
            set { _ErrorMsg = value; }
        }
        public ParserErrorEventArgs()
        {
        }
    }

    /// <summary>
    /// Six string properties, each a direct wrapper over its own private field; DectDate stores a
    /// string and the class neither parses nor formats it.
    /// </summary>
    public class SyslogPatternDectEventArgs : EventArgs
    {
        private string Device_name;
        private string port_name;
        private string pattern_str;
        private string date;
        private string _SysDirectory;
        private string _SysFile;

        public string DeviceName
        {
            get { return Device_name; }
            set { Device_name = value; }
        }
        public string PortName
        {
            get { return port_name; }
            set { port_name = value; }
        }
        public string PatternString
        {
            get { return pattern_str; }
            set { pattern_str = value; }
        }
        public string DectDate
        {
            get { return date; }
            set { date = value; }
        }
        public string SysDirectory
        {
            get { return _SysDirectory; }
            set { _SysDirectory = value; }
        }
        public string SysFile
        {
            get { return _SysFile; }
            set { _SysFile = value; }
        }

        public SyslogPatternDectEventArgs()
        {
        }
    }

    /// <summary>
    /// Holds one flag, IsAlive, which is false on a new instance.
    /// </summary>
    public class SyslogSocketCloseEventArgs : EventArgs
    {
        private bool isalive;
        public bool IsAlive
        {
            get { return isalive; }
            set { isalive = value; }
        }

        public SyslogSocketCloseEventArgs()
        {
        }
    }

    /// <summary>
    /// DlgIndex is a plain int, zero until a sender sets it; nothing checks its range.
    /// </summary>
    public class SyslogPatternCloseEventArgs : EventArgs
    {
        private int _dlgIndex;
        public int DlgIndex
        {
            get { return _dlgIndex; }
            set { _dlgIndex = value; }
        }
        public SyslogPatternCloseEventArgs()
        {
        }
    }

    public class UpdateEventArgs : EventArgs
    {
        public bool IsUpdate
        {
            get { return _isUpdate; }
            set { _isUpdate = value; }
        }
        /// <summary>
        /// Explicitly initialised to false, which is also the default a bool field would get.
        /// </summary>
        private bool _isUpdate = false;
        
        public UpdateEventArgs()
        {
        }
            
    }

    /// <summary>
    /// Exposes public fields rather than properties; Port and Protocol are ints that default to
    /// zero, and the strings default to null.
    /// </summary>
    public class ConsoleConnectEventArgs : EventArgs
    {
        public string HostName;
        public string Title;
        public int Port;
        public int Protocol;
        public string Console;
        public ConsoleConnectEventArgs()
        {
        }
    }

    /// <summary>
    /// These handler signatures follow the sender-plus-arguments pattern for five of the argument
    /// classes above.
    /// </summary>
    public delegate void ConsoleConnectEventHandler(object sender, ConsoleConnectEventArgs e);
    public delegate void PortSettingEventHandler(object sender, PortSettingEventArgs e);
    public delegate void PortChangeEventHandler(object sender, PortChangeEventArgs e);
    public delegate void SyslogPatternDectEventHandler(object sender, SyslogPatternDectEventArgs e);
    public delegate void SyslogSocketCloseEventHandler(object sender, SyslogSocketCloseEventArgs e);
    /// <summary>
    /// Takes no parameters, so subscribers receive neither a sender nor event data.
    /// </summary>
    public delegate void CantDBEventHandler();

}
