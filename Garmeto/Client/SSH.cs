using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Garmeto;
using Garmeto.Protocols;
using Garmeto.Net.Sockets;
using Garmeto.Security;
using Garmeto.Security.Cryptography;

namespace Garmeto.Client
{
	[ToolboxBitmap(typeof(Bitmap))]
	[LicenseProvider(typeof(bp))]
	[DefaultEvent("DataReceivedEvent"), DefaultProperty("Host")]
	class SSH : System.ComponentModel.Component
	{
		internal Garmeto.Protocols.SSH m_SSH;
		internal bool ShowAbout;

		/// <summary>
		/// Create a new instance of the miraRen.SSH client class. 
		/// </summary>
		public SSH()
		{
			m_SSH = new Garmeto.Protocols.SSH();
			m_SSH.m_Owner = this;
			try
			{
				if (m_SSH.license == null)
				{
					m_SSH.license = LicenseManager.Validate(typeof(SSH), this);
				}
				if (m_SSH.license == null)
				{
					throw new System.ComponentModel.LicenseException(typeof(SSH));
				}
			}
			catch
			{
			}
			ShowAbout = true;

			m_SSH.ConnectedEvent += new Garmeto.Protocols.SSH.ConnectedDelegate(this.Connected);
			m_SSH.DisconnectedEvent += new Garmeto.Protocols.SSH.DisconnectedDelegate(this.Disconnected);
			m_SSH.DataReceivedEvent += new Garmeto.Protocols.SSH.DataReceivedDelegate(this.DataReceived);
			m_SSH.FingerPrintEvent += new Garmeto.Protocols.SSH.FingerPrintDelegate(this.FingerPrint);
			m_SSH.StateChangedEvent += new Garmeto.Protocols.SSH.StateChangedDelegate(this.StateChanged);
			m_SSH.PromptReceivedEvent += new Garmeto.Protocols.SSH.PromptReceivedDelegate(this.PromptReceived);
			m_SSH.CryptoInformationEvent += new Garmeto.Protocols.SSH.CryptoInformationDelegate(CryptoInformation);
		}

		/// <summary>
		/// SSH client class destructor. 
		/// </summary>
		~SSH()
		{
			m_SSH = null;
		}
		#region Properties
		[DefaultValue(""), Category("Identity"), Description("Holds your private key.")]
		public byte[] PrivateKey
		{
			get { return m_SSH.m_Key.PrivateKey; }
			set { m_SSH.m_Key.PrivateKey = value; }
		}

		public int ExitStatus
		{
			get{return m_SSH.m_ExitStatus;}
			set{m_SSH.m_ExitStatus = value;}
		}

		public string ExitSignal
		{
			get{return m_SSH.m_ExitSignal;}
			set{m_SSH.m_ExitSignal = value;}
		}

		public string RemoteIdentification
		{
			get{return m_SSH.m_RemoteIdentification;}
		}

		[DefaultValue(""), Category("Connection"), Description("Determines type of authentication.")]
		public Authentications Authentication
		{
			get{return (Authentications)m_SSH.m_Authentication;}
			set{m_SSH.m_Authentication = (Garmeto.Protocols.SSH.Authentications)value;}
		}

		[DefaultValue(""), Category("Connection"), Description("Determines hostname where we forward data with SSH tunnelling.")]
		public string ForwardHost
		{
			get{return m_SSH.m_ForwardHost;}
			set{m_SSH.m_ForwardHost = value;}
		}

		[DefaultValue(0), Category("Connection"), Description("Determines if miraRen will only forward data to remote port.")]
		public int ForwardPort
		{
			get{return m_SSH.m_ForwardPort;}
			set{m_SSH.m_ForwardPort = value;}
		}

		[DefaultValue(""), Category("Connection"), Description("Name of terminal type that will be requested from server.")]
		public string TerminalType
		{
			get{return m_SSH.m_TerminalType;}
			set{m_SSH.m_TerminalType = value;}
		}

		[DefaultValue(""), Category("Connection"), Description("Number of columns reported to server.")]
		public int Columns
		{
			get{return m_SSH.m_Columns;}
			set{m_SSH.m_Columns = value;}
		}

		[DefaultValue(""), Category("Connection"), Description("Number of rows reported to server.")]
		public int Rows
		{
			get{return m_SSH.m_Rows;}
			set{m_SSH.m_Rows = value;}
		}

		[DefaultValue("127.0.0.1"), Category("Connection"), Description("Hostname of server where we will connect.")]
		public string Hostname
		{
			get{return m_SSH.m_Host;}
			set{m_SSH.m_Host = value;}
		}

		/// <summary>
		/// Gets or sets the port at the specified server (Secure Shell default port is 22). 
		/// Cannot be changed if the control is connected to a host.
		/// </summary>
		[DefaultValue(22), Category("Connection"), Description("Port on the server where we will connect.")]
		public int Port
		{
			get{return m_SSH.m_Port;}
			set{m_SSH.m_Port = value;}
		}

		[DefaultValue(false), Category("Connection"), Description("Determine if methods are blocking.")]
		public bool Blocking
		{
			get{return m_SSH.m_Blocking;}
			set{m_SSH.m_Blocking = value;}
		}

		[DefaultValue(0), Category("Connection")]
		public int DataReady
		{
			get
			{
				return m_SSH.PlainInbuf.Length;
			}
			set
			{
				if (value <= m_SSH.PlainInbuf.Length)
					m_SSH.PlainInbuf.Consume (m_SSH.PlainInbuf.Length - value);
				else 
					m_SSH.PlainInbuf.AppendSpace (value - m_SSH.PlainInbuf.Length);
			}
		}

		/// <summary>
		/// Specifies the total number of seconds that the miraRen.SSH must attempt to complete the receive call in blocking mode. 
		/// Note that Timeout is reset if remote server works correctly and is ignored if miraRen.SSH is in non-blocking mode! 
		/// Default value is 30 seconds.
		/// </summary>
		[DefaultValue(30), Category("Connection"), Description("Total number of seconds to expire before we are automatically disconnected from the server.")]
		public short Timeout
		{
			get{return m_SSH.m_Timeout;}
			set
			{
				m_SSH.m_Timeout = value;
				m_SSH.m_LastTimer = 0;
			}
		}

		[DefaultValue(20), Category("Connection"), Description("Defines number of seconds of inactivity before KeepAlive ignore packets are sent.")]
		public short KeepAlives
		{
			get{return m_SSH.m_KeepAlives;}
			set{m_SSH.m_KeepAlives = value;}
		}

		[DefaultValue(SupportedProtocols.SSHAuto), Category("Connection"), Description("Protocol used for the session.")]
		public SupportedProtocols Protocol
		{
			get{return (SupportedProtocols)m_SSH.m_Protocol;}
			set{m_SSH.m_Protocol = (Garmeto.Protocols.SSH.SupportedProtocols)value;}
		}

		[DefaultValue(""), Category("Connection"), Description("Command to be executed immediately after successful connection.")]
		public string Command
		{
			get{return m_SSH.m_Command;}
			set{m_SSH.m_Command = value;}
		}

		[DefaultValue("True"), Category("Connection"), Description("Determines if pseudo terminal is allocated.")]
		public bool AllocatePty
		{
			get{return m_SSH.m_AllocatePty;}
			set{m_SSH.m_AllocatePty = value;}
		}

		/// <summary>
		/// Gets or sets the Login property at the specified server.
		/// Cannot be changed if the control is connected to a host.
		/// </summary>
		[DefaultValue(""), Category("Identity"), Description("Login (username) information that will be sent to the server.")]
		public string Login
		{
			get{return m_SSH.m_Login;}
			set{m_SSH.m_Login = value;}
		}

		/// <summary>
		/// Gets or sets the Password property at the specified server.
		/// Cannot be changed if the control is connected to a host. 
		/// </summary>
		[DefaultValue(""), Category("Identity"), Description("Password that will be sent to the server.")]
		public string Password
		{
			get{return m_SSH.m_Password;}
			set{m_SSH.m_Password = value;}
		}

		[DefaultValue(EncryptionMethods.Auto), Category("Connection"), Description("Determines encryption algorithm to be used with SSH.")]
		public EncryptionMethods Encryption 
		{
			get{return (EncryptionMethods)m_SSH.m_Encryption;}
			set{m_SSH.m_Encryption = (Garmeto.Protocols.SSH.EncryptionMethods)value;}
		}

		[DefaultValue(true), Category("Connection"), Description("Determines if server's STDERR messages are received.")]
		public bool ShowStdErrorMessages
		{
			get{return m_SSH.m_ShowStdErrorMessages;}
			set{m_SSH.m_ShowStdErrorMessages = value;}
		}

		[DefaultValue(States.Disconnected), Category("Connection"), Description("Read-only property that returns current component state.")]
		public States State
		{
			get{return (States)m_SSH.State;}
		}

		[DefaultValue(""), Category("Connection"), Description("Prompt string to expect from server.")]
		public string Prompt
		{
			get
			{
				String s = "";
				if (m_SSH.m_Prompt != null)
				{
					if (m_SSH.m_Regex != null)
						s = "regex:";
					s += new String(System.Text.Encoding.ASCII.GetChars(m_SSH.m_Prompt));
					return s;
				}
				return "";
			}
			set
			{
				m_SSH.m_Regex = null;
				if (value != null && value.StartsWith("regex:"))
				{
					m_SSH.m_Regex = new System.Text.RegularExpressions.Regex(value.Substring(6));
					m_SSH.m_Prompt = System.Text.Encoding.ASCII.GetBytes(value.Substring(6).ToCharArray());
				}
				else if (value != "" && value != null)
					m_SSH.m_Prompt = System.Text.Encoding.ASCII.GetBytes(value.ToCharArray());
				else
					m_SSH.m_Prompt = null;
			}
		}

		[DefaultValue(""), Category("Debugging"), Description("Name of file where debug will be dumped, if any.")]
		public string DebugFile
		{
			get{return m_SSH.m_DebugFile;}
			set{m_SSH.m_DebugFile = value;}
		}
		
		[DefaultValue(""), Category("General"), Description("Holds version information.")]
		public String Version
		{get{return Garmeto.Protocols.SSH.ComponentVersion;} set{}}

		[DefaultValue(""), Category("Licensing"), Description("License key to use for retail version of the component.")]
		public string LicenseKey
		{get{return m_SSH.LicenseKey;} set{m_SSH.LicenseKey = value;}}

		[DefaultValue(""), Category("Proxy"), Description("Specifies the hostname of proxy to use.")]
		public string ProxyHostname
		{
			get{return m_SSH.ProxyHostname;}
			set{m_SSH.ProxyHostname = value;}
		}

		[DefaultValue(""), Category("Proxy"), Description("Specifies the login/username to use when connecting to the proxy server.")]
		public string ProxyLogin
		{
			get{return m_SSH.ProxyLogin;}
			set{m_SSH.ProxyLogin = value;}
		}

		[DefaultValue(""), Category("Proxy"), Description("Specifies the password to use when connecting to proxy server.")]
		public string ProxyPassword
		{
			get{return m_SSH.ProxyPassword;}
			set{m_SSH.ProxyPassword = value;}
		}

		[DefaultValue(ProxyTypes.ProxyNone), Category("Proxy"), Description("Specifies the type of proxy to use.")]
		public ProxyTypes ProxyType
		{
			get{return (ProxyTypes)m_SSH.ProxyType;}
			set{m_SSH.ProxyType = (Garmeto.Net.Sockets.ProxyTypes)value;}
		}

		[DefaultValue(1080), Category("Proxy"), Description("Specifies the port to use for proxy server.")]
		public int ProxyPort
		{
			get{return m_SSH.ProxyPort;}
			set{m_SSH.ProxyPort = value;}
		}
		#endregion
		#region Methods
		public string WaitFor(string Pattern, short Timeout)
		{
			return m_SSH.Waitfor(Pattern, Timeout);
		}
		public string WaitFor(string Pattern)
		{
			return m_SSH.Waitfor(Pattern);
		}
		public string Execute(string Command, string Prompt, short Timeout)
		{
			return m_SSH.Execute(Command, Prompt, Timeout);
		}
		public string Execute(string Command, string Prompt)
		{
			return m_SSH.Execute(Command, Prompt);
		}
		public string Execute(string Command)
		{
			return m_SSH.Execute(Command);
		}
		public string StateText()
		{
			return m_SSH.StateText();
		}
		public string StateText(States StateID)
		{
			return m_SSH.StateText((Garmeto.Protocols.SSH.States)StateID);
		}
		/// <summary>
		/// Assign license information for the component and view About box.
		/// </summary>
		public void About()
		{
			m_SSH.About();
		}

		/// <summary>
		/// Connects to the remote host with default parameters. 
		/// Before calling Connect method, proper address (Hostname property) must be assigned.
		/// </summary>
		public void Connect()
		{
			m_SSH.Connect();
		}

		/// <summary>
		/// Connects to the specified host with default parameters (Port 22). 
		/// </summary>
		public void Connect(string Hostname)
		{
			m_SSH.Connect(Hostname);
		}

		/// <summary>
		/// Connects to the specified host. 
		/// </summary>
		public void Connect(string Hostname, short Port)
		{
			m_SSH.Connect(Hostname, Port);
		}

		/// <summary>
		/// Close open secure Shell sesion. 
		/// Before calling this method you must connect to a host with the Connect method.
		/// </summary>
		public void Disconnect()
		{
			m_SSH.Disconnect();
		}

		/// <summary>
		/// Close open secure Shell sesion. 
		/// Before calling this method you must connect to a host with the Connect method.
		/// </summary>
		public void Disconnect(bool Force)
		{
			m_SSH.Disconnect(Force);
		}

		/// <summary>
		/// Closes open secure Shell sesion and sends a disconnect message packet. 
		/// Before calling this method you must connect to a host with Connect method.
		/// </summary>
		public void Disconnect(string Message)
		{
			m_SSH.Disconnect(Message);
		}

		/// <summary>
		/// Sends (a) specified character(s) to the remote host. 
		/// </summary>
		public void Send(string Text, int Offset, int Len)
		{
			m_SSH.Send(ref Text, Offset, Len);
		}
		/// <summary>
		/// Sends a specified string to the remote host.
		/// </summary>
		public void Send(string Text)
		{
			m_SSH.Send(ref Text);
		}
		/// <summary>
		/// Sends (a) specified byte(s) to the remote host.
		/// </summary>
		public void Send(byte[] Data)
		{
			m_SSH.Send(ref Data);
		}

		/// <summary>
		/// Sends (a) specified byte(s) to the remote host.
		/// </summary>
		public void Send(byte[] Data, int Offset, int Len)
		{
			m_SSH.Send(ref Data, Offset, Len);
		}

		/// <summary>
		/// Change Window size on the server
		/// </summary>
		public void Send(int row, int col)
		{
			m_SSH.WindowResize(row, col);
		}

		/// <summary>
		/// Waits and receives (a) specified byte(s) from the remote host.
		/// </summary>
		public byte[] ReceiveData(int BytesCount)
		{
			return m_SSH.ReceiveData(BytesCount);
		}

		/// <summary>
		/// Waits and receives all data available from the remote host.
		/// </summary>
		public byte[] ReceiveData()
		{
			return m_SSH.ReceiveData();
		}

		/// <summary>
		/// Obtain all data currently in the buffer, as data
		/// </summary>
		public byte[] PeekData()
		{
			return m_SSH.PeekData();
		}

		/// <summary>
		/// Waits and receives all data available from the remote host.
		/// </summary>
		public string Receive()
		{
			return m_SSH.Receive();
		}

		/// <summary>
		/// Obtain all data currently in the buffer, as string
		/// </summary>
		public string Peek()
		{
			return m_SSH.Peek();
		}

		/// <summary>
		/// Waits and receives (a) specified character(s) from the remote host.
		/// </summary>
		public string Receive(int BytesCount)
		{
			return m_SSH.Receive(BytesCount);
		}
		/// <summary>
		/// Waits and receives single line of data from the remote host. 
		/// Lines are detected by CR or CRLF. 
		/// If not using Blocking mode, it's necesary to use ‘DataReady’ to see if the buffer can return a full ‘Line’.
		/// </summary>
		public string ReceiveLine()
		{
			return m_SSH.ReceiveLine();
		}

		/// <summary>
		/// Obtain a single line of data from the remote host starting at the beginning of the buffer. 
		/// Lines are detected by CR or CRLF..
		/// </summary>
		public string PeekLine()
		{
			return m_SSH.PeekLine();
		}

		public void SendEOF()
		{
			m_SSH.SendEOF();
		}
		#endregion
		#region Events

		public delegate void ConnectedDelegate(Object Sender, ConnectedArgs Args);
        public event ConnectedDelegate ConnectedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {ConnectedEventHandler += value;} 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {ConnectedEventHandler -= value;}
		}
		private ConnectedDelegate ConnectedEventHandler;
		internal void Connected(Object sender, Garmeto.Protocols.ConnectedArgs e)
		{
			ConnectedArgs cargs = new ConnectedArgs(e.Error);
			if (ConnectedEventHandler != null)
				ConnectedEventHandler(sender, cargs);
		}
		public class ConnectedArgs : Garmeto.Protocols.ConnectedArgs
		{
			internal ConnectedArgs (Exception e) : base(e){}
			public System.Exception Error
			{ 
				get  
				{ 
					return base.Error; 
				} 
			}
		}

		public delegate void DisconnectedDelegate(Object Sender, System.EventArgs Args);
		public event DisconnectedDelegate DisconnectedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {DisconnectedEventHandler += value;} 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {DisconnectedEventHandler -= value;}
		}
		private DisconnectedDelegate DisconnectedEventHandler;
		internal void Disconnected(Object sender, System.EventArgs e)
		{
			if (DisconnectedEventHandler != null)
				DisconnectedEventHandler(sender, e);
		}


		public delegate void DataReceivedDelegate(Object Sender, DataReceivedArgs Args);
		public event DataReceivedDelegate DataReceivedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {DataReceivedEventHandler += value;} 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {DataReceivedEventHandler -= value;}
		}
		private DataReceivedDelegate DataReceivedEventHandler;
		internal void DataReceived(Object sender, Garmeto.Protocols.DataReceivedArgs e)
		{
			DataReceivedArgs dargs = new DataReceivedArgs(e.BytesCount);
			if (DataReceivedEventHandler != null)
				DataReceivedEventHandler(sender, dargs);
		}
		public class DataReceivedArgs : Garmeto.Protocols.DataReceivedArgs
		{
			internal DataReceivedArgs (int BytesCount) : base(BytesCount){}
			public int BytesCount
			{ 
				get  
				{ 
					return base.BytesCount; 
				} 
			}
		}

		public delegate void StateChangedDelegate(Object Sender, StateChangedArgs Args);
		public event StateChangedDelegate StateChangedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {StateChangedEventHandler += value;} 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {StateChangedEventHandler -= value;}
		}
		private StateChangedDelegate StateChangedEventHandler;

		internal void StateChanged(Object sender,Garmeto.Protocols.StateChangedArgs e)
		{
			StateChangedArgs stargs = new StateChangedArgs(
				(States)e.NewState,(States)e.OldState);
			if (StateChangedEventHandler != null)
				StateChangedEventHandler(sender, stargs);
		}
		public class StateChangedArgs : Garmeto.Protocols.StateChangedArgs
		{
			internal StateChangedArgs (States NewState, States OldState) 
				: base ((Garmeto.Protocols.SSH.States)NewState, (Garmeto.Protocols.SSH.States)OldState){}
			public States NewState
			{ 
				get  
				{ 
					return (States)m_State; 
				} 
			}
			public States OldState
			{ 
				get  
				{ 
					return (States)m_OldState; 
				} 
			}
		}

		public delegate void FingerPrintDelegate(Object Sender, FingerPrintArgs Args);
		public event FingerPrintDelegate FingerPrintEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {FingerPrintEventHandler += value;} 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {FingerPrintEventHandler -= value;}
		}
		private FingerPrintDelegate FingerPrintEventHandler;
		internal void FingerPrint(Object sender, Garmeto.Protocols.FingerPrintArgs e)
		{
			FingerPrintArgs fargs = new FingerPrintArgs(ref e.FingerPrint, e.m_Key, e.m_IsRsa);
			if (FingerPrintEventHandler != null)
				FingerPrintEventHandler(sender, fargs);
			e.Accept = fargs.Accept;
		}
		public class FingerPrintArgs : Garmeto.Protocols.FingerPrintArgs
		{
			internal FingerPrintArgs (ref byte[] rFingerPrint, string Key, bool isRsa) : base(ref rFingerPrint, Key, isRsa){}
			public byte[] FingerPrint
			{ 
				get {return base.FingerPrint;} 
				set { base.FingerPrint = value; }
			}
			public bool Accept 
			{get {return base.Accept;} set {base.Accept = value;}}
			public string PublicKeyOpenSSH
			{get {return base.PublicKeyOpenSSH;} set {base.PublicKeyOpenSSH = value;}}
			public string PublicKeySSH
			{get {return base.PublicKeySSH;} set {base.PublicKeySSH = value;}}
		}

		public delegate void PromptReceivedDelegate(Object Sender, System.EventArgs Args);
		public event PromptReceivedDelegate PromptReceivedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {PromptReceivedEventHandler += value;} 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {PromptReceivedEventHandler -= value;}
		}
		private PromptReceivedDelegate PromptReceivedEventHandler;
		internal void PromptReceived(Object sender, System.EventArgs e)
		{
			if (PromptReceivedEventHandler != null)
				PromptReceivedEventHandler(sender, e);
		}

		public delegate void CryptoInformationDelegate(Object Sender, CryptoInformationArgs Args);
		public event CryptoInformationDelegate CryptoInformationEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {CryptoInformationEventHandler += value;} 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {CryptoInformationEventHandler -= value;}
		}
		private CryptoInformationDelegate CryptoInformationEventHandler;
		internal void CryptoInformation(Object sender, Garmeto.Protocols.CryptoInformationArgs e)
		{
			CryptoInformationArgs cargs = new CryptoInformationArgs(
				e.Protocol,e.RemoteName,e.SCcipher,e.CScipher,e.Keys);
			if (CryptoInformationEventHandler != null)
			{
				CryptoInformationEventHandler(sender, cargs);
				e.Accept = cargs.Accept;
			}
		}

		public class CryptoInformationArgs : Garmeto.Protocols.CryptoInformationArgs
		{
			internal CryptoInformationArgs(string Protocol, string RemoteName, string SCcipher, string CScipher, string Keys) : 
				base(Protocol, RemoteName, SCcipher, CScipher, Keys)
			{}
			public string Protocol
			{
				get
				{
					return m_Protocol;
				}
			}

			public string RemoteName
			{
				get
				{
					return m_RemoteName;
				}
			}

			public string SCcipher
			{
				get
				{
					return m_SCcipher;
				}
			}

			public string CScipher
			{
				get
				{
					return m_CScipher;
				}
			}

			public string Keys
			{
				get
				{
					return m_Keys;
				}
			}
			public bool Accept
			{get {return base.Accept;} set {base.Accept = value;}}
		}
		#endregion
		#region Enumerations
		public enum SupportedProtocols{Raw, Telnet, SSH1, SSH2, SSHAuto};

		public enum States{Disconnected, Connecting, Connected, Disconnecting} 

		public enum EncryptionMethods{Auto=0, Des=2, TripleDes, Blowfish=6, Aes, Aes128, Aes192, Aes256, None} 

		public enum ProxyTypes{ProxyNone=0,ProxySocks4,ProxySocks5,ProxyWEBStandard,ProxyRelay,ProxySocks4a} 

		public enum Authentications{None, Password, PublicKey, Both} 
		#endregion
	}
}
