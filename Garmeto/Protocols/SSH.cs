/*
 * Connect opens SSH2 through SSH.NET, or a plain TCP socket for Telnet and Raw, then starts a
 * background ReadLoop thread. ReadLoop strips Telnet commands, appends data to PlainInbuf and
 * raises events. Readers such as ReceiveData, ReceiveLine, Waitfor and Execute take text from
 * PlainInbuf under its lock. In blocking mode they sleep on it with Monitor.Wait until OnData or
 * Close pulses. All sending goes through WriteRaw, which serialises writes on this object.
 * m_Stream is the shared handle: Close sets it to null, and ReadLoop compares its own stream with
 * it to tell whether its session is still the current one.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Garmeto.Protocols
{
	/// <summary>
	/// The session engine behind Garmeto.Client.SSH. SSH2 is handed on to SSH.NET (Renci.SshNet);
	/// Telnet and Raw run over a TcpClient. Received data is kept in PlainInbuf until it is read,
	/// and every arrival raises DataReceivedEvent.
	/// </summary>
	internal class SSH
	{
		#region Types
		internal enum SupportedProtocols{Raw, Telnet, SSH1, SSH2, SSHAuto};
		internal enum States{Disconnected, Connecting, Connected, Disconnecting}
		/// <summary>
		/// GetCipherPrefix maps only Auto, TripleDes and the Aes values; Des, Blowfish and None
		/// make ConnectSSH2 throw, which Connect reports through ConnectedEvent.
		/// </summary>
		internal enum EncryptionMethods{Auto=0, Des=2, TripleDes, Blowfish=6, Aes, Aes128, Aes192, Aes256, None}
		internal enum Authentications{None, Password, PublicKey, Both}

		internal class KeyInfo
		{
			/// <summary>
			/// Read through PrivateKeyFile when Authentication is PublicKey or Both, so it must
			/// hold the key file bytes in those modes.
			/// </summary>
			internal byte[] PrivateKey;
		}

		/// <summary>
		/// Received data not yet read, oldest byte first.
		/// </summary>
		internal class DataBuffer
		{
			/// <summary>
			/// Never changed in place: Append and Take each build a new array and replace Data.
			/// </summary>
			internal byte[] Data = new byte[0];
			internal int Length
			{
				get { return Data.Length; }
			}
			/// <summary>
			/// Each call copies the whole buffer. For example, with 10 bytes held, Append(buf, 2,
			/// 4) builds a 14-byte array with buf[2..5] at positions 10 to 13.
			/// </summary>
			internal void Append(byte[] buf, int offset, int count)
			{
				byte[] n = new byte[Data.Length + count];
				Array.Copy(Data, n, Data.Length);
				Array.Copy(buf, offset, n, Data.Length, count);
				Data = n;
			}
			/// <summary>
			/// Appends count zero bytes.
			/// </summary>
			internal void AppendSpace(int count)
			{
				Append(new byte[count], 0, count);
			}
			internal void Consume(int count)
			{
				Take(count);
			}
			/// <summary>
			/// Count is clamped to what is held. For example, with 5 bytes held, Take(8) returns
			/// those 5 bytes and leaves Data empty.
			/// </summary>
			internal byte[] Take(int count)
			{
				count = Math.Min(count, Data.Length);
				byte[] r = new byte[count];
				Array.Copy(Data, r, count);
				byte[] n = new byte[Data.Length - count];
				Array.Copy(Data, count, n, 0, n.Length);
				Data = n;
				return r;
			}
		}

		public delegate void ConnectedDelegate(object sender, ConnectedArgs e);
		public delegate void DisconnectedDelegate(object sender, EventArgs e);
		public delegate void DataReceivedDelegate(object sender, DataReceivedArgs e);
		public delegate void FingerPrintDelegate(object sender, FingerPrintArgs e);
		public delegate void StateChangedDelegate(object sender, StateChangedArgs e);
		public delegate void PromptReceivedDelegate(object sender, EventArgs e);
		public delegate void CryptoInformationDelegate(object sender, CryptoInformationArgs e);
		#endregion

		#region Fields
		/// <summary>
		/// Shown in the about box title and label.
		/// </summary>
		internal static string ComponentName = "SSH";
		internal static string ComponentVersion = "1.0";

		internal event ConnectedDelegate ConnectedEvent;
		internal event DisconnectedDelegate DisconnectedEvent;
		internal event DataReceivedDelegate DataReceivedEvent;
		internal event FingerPrintDelegate FingerPrintEvent;
		internal event StateChangedDelegate StateChangedEvent;
		internal event PromptReceivedDelegate PromptReceivedEvent;
		internal event CryptoInformationDelegate CryptoInformationEvent;

		/// <summary>
		/// Passed as the sender of every event instead of this object.
		/// </summary>
		internal Garmeto.Client.SSH m_Owner;
		internal License license;
		internal string LicenseKey = "";
		internal KeyInfo m_Key = new KeyInfo();
		internal int m_ExitStatus;
		internal string m_ExitSignal;
		internal string m_RemoteIdentification = "";
		internal Authentications m_Authentication = Authentications.Password;
		internal string m_ForwardHost = "";
		internal int m_ForwardPort;
		internal string m_TerminalType = "vt100";
		internal int m_Columns = 80;
		internal int m_Rows = 24;
		internal string m_Host = "127.0.0.1";
		internal int m_Port = 22;
		internal bool m_Blocking;
		/// <summary>
		/// Also the monitor object: ReadLoop pulses it and the waiting readers wait on it, so every
		/// access to it takes this lock.
		/// </summary>
		internal DataBuffer PlainInbuf = new DataBuffer();
		/// <summary>
		/// In seconds. It is used for the TCP connect wait, the SSH.NET ConnectionInfo timeout and
		/// the default wait of the receive methods.
		/// </summary>
		internal short m_Timeout = 30;
		internal long m_LastTimer;
		/// <summary>
		/// Seconds between SSH keep-alives. Any positive value also turns on the socket keep-alive
		/// option for Telnet and Raw.
		/// </summary>
		internal short m_KeepAlives = 20;
		internal SupportedProtocols m_Protocol = SupportedProtocols.SSHAuto;
		internal string m_Command = "";
		internal bool m_AllocatePty = true;
		internal string m_Login = "";
		internal string m_Password = "";
		internal EncryptionMethods m_Encryption = EncryptionMethods.Auto;
		internal bool m_ShowStdErrorMessages = true;
		internal byte[] m_Prompt;
		internal Regex m_Regex;
		internal string m_DebugFile = "";
		internal string ProxyHostname = "";
		internal string ProxyLogin = "";
		internal string ProxyPassword = "";
		internal Garmeto.Net.Sockets.ProxyTypes ProxyType = Garmeto.Net.Sockets.ProxyTypes.ProxyNone;
		internal int ProxyPort = 1080;

		/// <summary>
		/// Changed only through SetState, so that StateChangedEvent follows every change.
		/// </summary>
		private States m_State = States.Disconnected;
		private SshClient m_Client;
		private ShellStream m_Shell;
		private TcpClient m_Tcp;
		private Stream m_Stream;
		/// <summary>
		/// When true, received bytes pass through TelnetFilter and sent 255 bytes are doubled.
		/// </summary>
		private bool m_Telnet;
		// Telnet receive state: 0 data, 1 after IAC, 2 after WILL/WONT/DO/DONT, 3 in SB, 4 IAC in SB.
		private int m_TState;
		private byte m_TVerb;
		/// <summary>
		/// Collects the bytes between IAC SB and IAC SE; an escaped IAC IAC is stored as a single
		/// 255.
		/// </summary>
		private MemoryStream m_TSub = new MemoryStream();
		/// <summary>
		/// Indexed by option byte, so 256 entries cover every option. m_TWill marks options this
		/// side agreed to perform, and m_TDo marks options the server was asked to perform.
		/// </summary>
		private bool[] m_TWill = new bool[256];
		private bool[] m_TDo = new bool[256];
		#endregion

		#region Telnet constants
		private const byte IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, SE = 240;
		private const byte OPT_BINARY = 0, OPT_ECHO = 1, OPT_SGA = 3, OPT_TTYPE = 24, OPT_NAWS = 31;
		#endregion

		internal SSH()
		{
		}

		#region State
		internal States State
		{
			get { return m_State; }
		}

		private void SetState(States s)
		{
			// The event fires only on a real change and receives the new state before the old one.
			States old = m_State;
			m_State = s;
			if (old != s && StateChangedEvent != null)
				StateChangedEvent(m_Owner, new StateChangedArgs(s, old));
		}

		internal string StateText()
		{
			return StateText(m_State);
		}

		internal string StateText(States s)
		{
			return s.ToString();
		}

		/// <summary>
		/// Shows the component's about box; the third argument tells it whether a licence is held.
		/// </summary>
		internal void About()
		{
			// Only whether license is null decides the licensed wording; LicenseKey plays no part
			// here.
			NagScreen ns = new NagScreen(ComponentName, ComponentVersion, license != null);
			ns.ShowDialog();
		}
		#endregion

		#region Connect / Disconnect
		internal void Connect(string host, short port)
		{
			m_Host = host;
			m_Port = port;
			Connect();
		}

		internal void Connect(string host)
		{
			m_Host = host;
			Connect();
		}

		/// <summary>
		/// Opens the session. Failure is reported through ConnectedEvent (Error set), not thrown.
		/// </summary>
		internal void Connect()
		{
			Exception error = null;
			// Drops data left over from an earlier session before the state changes.
			lock (PlainInbuf)
				PlainInbuf.Take(PlainInbuf.Length);
			SetState(States.Connecting);
			try
			{
				switch (m_Protocol)
				{
					case SupportedProtocols.SSH1:
						// Thrown inside the try, so it reaches the caller as an Error in
						// ConnectedEvent like any other failure.
						throw new NotSupportedException("SSH1 is not supported.");
					case SupportedProtocols.SSH2:
					case SupportedProtocols.SSHAuto:
						ConnectSSH2();
						break;
					default:
						// Telnet and Raw connect directly, so any proxy setting is refused for
						// them.
						if (ProxyType != Garmeto.Net.Sockets.ProxyTypes.ProxyNone)
							throw new NotSupportedException("Proxies are supported for SSH2 only.");
						ConnectTcp(m_Host, m_Port, m_Protocol == SupportedProtocols.Telnet);
						break;
				}
				SetState(States.Connected);
				// The reader thread is started only after the stream has opened.
				Thread t = new Thread(new ThreadStart(ReadLoop));
				// A background thread, so it does not keep the process alive.
				t.IsBackground = true;
				t.Start();
			}
			catch (Exception e)
			{
				// Close releases whatever part of the session was opened. DisconnectedEvent is not
				// raised on this path; only ConnectedEvent reports the error.
				error = e;
				Close();
				SetState(States.Disconnected);
			}
			// Raised for success and failure alike; a null error means connected.
			if (ConnectedEvent != null)
				ConnectedEvent(m_Owner, new ConnectedArgs(error));
			// The start-up command is sent only after a successful connect, with a carriage return
			// appended.
			if (error == null && m_Command != null && m_Command != "")
			{
				string cmd = m_Command + "\r";
				Send(ref cmd);
			}
		}

		private void ConnectTcp(string host, int port, bool telnet)
		{
			TcpClient tcp = new TcpClient();
			IAsyncResult r = tcp.BeginConnect(host, port, null, null);
			// BeginConnect plus WaitOne puts a time limit on the connect: m_Timeout 30 waits up to
			// 30000 ms. The socket is closed before the timeout is thrown.
			if (!r.AsyncWaitHandle.WaitOne(m_Timeout * 1000, false))
			{
				tcp.Close();
				throw new TimeoutException("Connection to " + host + ":" + port + " timed out.");
			}
			// Throws here when the connect itself failed, for example when it was refused.
			tcp.EndConnect(r);
			// Turns off Nagle batching, so single keystrokes go out at once.
			tcp.NoDelay = true;
			if (m_KeepAlives > 0)
				tcp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
			// Option agreements are reset for each connection, so those from an earlier session do
			// not suppress answers.
			m_TState = 0;
			m_TWill = new bool[256];
			m_TDo = new bool[256];
			m_Telnet = telnet;
			m_Tcp = tcp;
			m_Stream = tcp.GetStream();
		}

		private void ConnectSSH2()
		{
			// The methods are built from m_Authentication. None gives the none method only;
			// PublicKey gives the key; Password gives password plus keyboard-interactive; Both
			// gives key, password and keyboard-interactive, in that order.
			ArrayList methods = new ArrayList();
			if (m_Authentication == Authentications.None)
				methods.Add(new NoneAuthenticationMethod(m_Login));
			if (m_Authentication == Authentications.PublicKey || m_Authentication == Authentications.Both)
				methods.Add(new PrivateKeyAuthenticationMethod(m_Login, new PrivateKeyFile(new MemoryStream(m_Key.PrivateKey))));
			if (m_Authentication == Authentications.Password || m_Authentication == Authentications.Both)
			{
				methods.Add(new PasswordAuthenticationMethod(m_Login, m_Password));
				// devices that only offer keyboard-interactive get the password as every answer
				KeyboardInteractiveAuthenticationMethod kbd = new KeyboardInteractiveAuthenticationMethod(m_Login);
				kbd.AuthenticationPrompt += new EventHandler<AuthenticationPromptEventArgs>(OnAuthenticationPrompt);
				methods.Add(kbd);
			}
			AuthenticationMethod[] am = (AuthenticationMethod[])methods.ToArray(typeof(AuthenticationMethod));

			ConnectionInfo ci;
			if (ProxyType == Garmeto.Net.Sockets.ProxyTypes.ProxyNone)
				ci = new ConnectionInfo(m_Host, m_Port, m_Login, am);
			else
				ci = new ConnectionInfo(m_Host, m_Port, m_Login, GetProxyType(), ProxyHostname, ProxyPort, ProxyLogin, ProxyPassword, am);
			ci.Timeout = TimeSpan.FromSeconds(m_Timeout);

			// Keeps only the cipher names that start with the prefix. For example, Aes128 keeps
			// names starting with "aes128", while Aes keeps every AES size.
			string prefix = GetCipherPrefix();
			if (prefix != null)
			{
				// The key names are copied into a list first, because removing entries while
				// enumerating the dictionary itself would throw.
				foreach (string name in new System.Collections.Generic.List<string>(ci.Encryptions.Keys))
					if (!name.StartsWith(prefix))
						ci.Encryptions.Remove(name);
			}

			m_Client = new SshClient(ci);
			// Subscribed before Connect, so the host key check runs during key exchange.
			m_Client.HostKeyReceived += new EventHandler<HostKeyEventArgs>(OnHostKey);
			if (m_KeepAlives > 0)
				m_Client.KeepAliveInterval = TimeSpan.FromSeconds(m_KeepAlives);
			m_Client.Connect();

			m_RemoteIdentification = ci.ServerVersion;
			CryptoInformationArgs c = new CryptoInformationArgs("SSH2", ci.ServerVersion,
				ci.CurrentServerEncryption, ci.CurrentClientEncryption, ci.CurrentKeyExchangeAlgorithm);
			if (CryptoInformationEvent != null)
				CryptoInformationEvent(m_Owner, c);
			// A refused cipher is found only after the connection is up; the throw sends Connect
			// to its catch, which closes the client.
			if (!c.Accept)
				throw new SshConnectionException("Encryption refused: " + ci.CurrentClientEncryption);

			if (m_ForwardPort > 0)
			{
				// forward-only session: the data stream is a TCP connection to ForwardHost:ForwardPort
				ForwardedPortLocal fwd = new ForwardedPortLocal("127.0.0.1", 0, m_ForwardHost, (uint)m_ForwardPort);
				m_Client.AddForwardedPort(fwd);
				fwd.Start();
				ConnectTcp("127.0.0.1", (int)fwd.BoundPort, false);
				return;
			}
			if (m_AllocatePty)
				m_Shell = m_Client.CreateShellStream(m_TerminalType, (uint)m_Columns, (uint)m_Rows, 0, 0, 4096);
			else
				m_Shell = m_Client.CreateShellStreamNoTerminal(4096);
			// SSH2 data is never run through the Telnet filter.
			m_Telnet = false;
			m_Stream = m_Shell;
		}

		private Renci.SshNet.ProxyTypes GetProxyType()
		{
			switch (ProxyType)
			{
				case Garmeto.Net.Sockets.ProxyTypes.ProxySocks4: return Renci.SshNet.ProxyTypes.Socks4;
				case Garmeto.Net.Sockets.ProxyTypes.ProxySocks5: return Renci.SshNet.ProxyTypes.Socks5;
				case Garmeto.Net.Sockets.ProxyTypes.ProxyWEBStandard: return Renci.SshNet.ProxyTypes.Http;
			}
			// Other proxy types reach this line and fail the connect through ConnectedEvent.
			throw new NotSupportedException("Proxy type " + ProxyType + " is not supported.");
		}

		/// <summary>
		/// The SSH.NET cipher names kept for the chosen encryption; null keeps them all.
		/// </summary>
		private string GetCipherPrefix()
		{
			switch (m_Encryption)
			{
				case EncryptionMethods.Auto: return null;
				case EncryptionMethods.TripleDes: return "3des";
				case EncryptionMethods.Aes: return "aes";
				case EncryptionMethods.Aes128: return "aes128";
				case EncryptionMethods.Aes192: return "aes192";
				case EncryptionMethods.Aes256: return "aes256";
			}
			throw new NotSupportedException("Encryption " + m_Encryption + " is not supported.");
		}

		private void OnAuthenticationPrompt(object sender, AuthenticationPromptEventArgs e)
		{
			// Every prompt, whatever it asks, is answered with m_Password.
			foreach (AuthenticationPrompt p in e.Prompts)
				p.Response = m_Password;
		}

		private void OnHostKey(object sender, HostKeyEventArgs e)
		{
			byte[] fp = e.FingerPrint;
			FingerPrintArgs args = new FingerPrintArgs(ref fp, Convert.ToBase64String(e.HostKey), e.HostKeyName == "ssh-rsa");
			if (FingerPrintEvent != null)
				FingerPrintEvent(m_Owner, args);
			// SSH.NET goes on with key exchange only when CanTrust is true, so the handler's
			// Accept decides whether the host key is accepted.
			e.CanTrust = args.Accept;
		}

		internal void Disconnect()
		{
			Disconnect(false);
		}

		internal void Disconnect(string message)
		{
			// SSH.NET sends its own disconnect message; the text only goes to the debug file
			Debug("disconnect", Encoding.Default.GetBytes(message), message.Length);
			Disconnect(false);
		}

		internal void Disconnect(bool force)
		{
			// A second call, such as ReadLoop's after a user disconnect, returns here, so
			// DisconnectedEvent fires once per session.
			if (m_State == States.Disconnected || m_State == States.Disconnecting)
				return;
			SetState(States.Disconnecting);
			Close();
			SetState(States.Disconnected);
			if (DisconnectedEvent != null)
				DisconnectedEvent(m_Owner, EventArgs.Empty);
		}

		private void Close()
		{
			// Each release has its own try, so one failure does not skip the others.
			try { if (m_Tcp != null) m_Tcp.Close(); } catch { }
			try { if (m_Shell != null) m_Shell.Dispose(); } catch { }
			try { if (m_Client != null) m_Client.Dispose(); } catch { }
			m_Tcp = null;
			m_Shell = null;
			m_Client = null;
			m_Stream = null;
			// Wakes readers waiting in WaitData. They now see a state that is neither Connected
			// nor Connecting and return -1.
			lock (PlainInbuf)
				Monitor.PulseAll(PlainInbuf);
		}
		#endregion

		#region Receive
		private void ReadLoop()
		{
			// Local copy: the loop ends on end of stream (0) or on the exception raised when Close
			// releases the stream.
			Stream s = m_Stream;
			byte[] buf = new byte[4096];
			try
			{
				int n;
				while (s != null && (n = s.Read(buf, 0, buf.Length)) > 0)
				{
					if (m_Telnet)
						n = TelnetFilter(buf, n);
					if (n > 0)
						OnData(buf, n);
				}
			}
			catch
			{
			}
			// Still the current stream means the remote side ended the session. After Close, or
			// after a newer connection, m_Stream differs and this thread leaves quietly.
			if (s == m_Stream)
				Disconnect(false);
		}

		private void OnData(byte[] buf, int n)
		{
			Debug("recv", buf, n);
			bool prompt;
			lock (PlainInbuf)
			{
				PlainInbuf.Append(buf, 0, n);
				Monitor.PulseAll(PlainInbuf);
				// The prompt test runs over the whole unread buffer, not just the new bytes, so
				// PromptReceivedEvent fires again on each arrival while the prompt stays unread.
				prompt = m_Prompt != null && Match(GetText(PlainInbuf.Data), PromptPattern()) >= 0;
			}
			// Events are raised outside the lock, so a slow handler does not block readers on
			// other threads.
			if (prompt && PromptReceivedEvent != null)
				PromptReceivedEvent(m_Owner, EventArgs.Empty);
			if (DataReceivedEvent != null)
				DataReceivedEvent(m_Owner, new DataReceivedArgs(n));
		}

		/// <summary>
		/// Takes Telnet commands out of the received bytes and answers option requests: the
		/// terminal type, window size, echo and suppress-go-ahead are agreed, everything else
		/// refused. Returns the count of data bytes left at the start of buf.
		/// </summary>
		private int TelnetFilter(byte[] buf, int n)
		{
			int o = 0;
			// The write index o never passes i, so in-place writing never overwrites unread bytes.
			// m_TState survives between calls, so a command split across two reads is still
			// parsed. For example, 'a', IAC, DO, 24, 'b' answers DO 24 and leaves "ab" with 2
			// returned.
			for (int i = 0; i < n; i++)
			{
				byte b = buf[i];
				switch (m_TState)
				{
					case 0:
						if (b == IAC) m_TState = 1;
						else buf[o++] = b;
						break;
					case 1:
						// IAC IAC is a literal 255 data byte.
						if (b == IAC) { buf[o++] = b; m_TState = 0; }
						else if (b >= WILL && b <= DONT) { m_TVerb = b; m_TState = 2; }
						else if (b == SB) { m_TSub.SetLength(0); m_TState = 3; }
						else m_TState = 0;
						break;
					case 2:
						TelnetOption(m_TVerb, b);
						m_TState = 0;
						break;
					case 3:
						if (b == IAC) m_TState = 4;
						else m_TSub.WriteByte(b);
						break;
					case 4:
						if (b == SE)
						{
							TelnetSub(m_TSub.ToArray());
							m_TState = 0;
						}
						else
						{
							m_TSub.WriteByte(b);
							m_TState = 3;
						}
						break;
				}
			}
			return o;
		}

		private void TelnetOption(byte verb, byte opt)
		{
			// An option that is already agreed is not acknowledged again, which keeps both sides
			// from looping. Refusals are sent each time they are asked.
			if (verb == DO)
			{
				bool ok = opt == OPT_TTYPE || opt == OPT_NAWS || opt == OPT_SGA || opt == OPT_BINARY;
				if (ok && m_TWill[opt])
					return;
				m_TWill[opt] = ok;
				WriteRaw(new byte[] { IAC, ok ? WILL : WONT, opt });
				// Agreeing to NAWS sends the current size at once.
				if (ok && opt == OPT_NAWS)
					SendWindowSize();
			}
			else if (verb == WILL)
			{
				bool ok = opt == OPT_ECHO || opt == OPT_SGA || opt == OPT_BINARY;
				if (ok && m_TDo[opt])
					return;
				m_TDo[opt] = ok;
				WriteRaw(new byte[] { IAC, ok ? DO : DONT, opt });
			}
			else if (verb == DONT && m_TWill[opt])
			{
				m_TWill[opt] = false;
				WriteRaw(new byte[] { IAC, WONT, opt });
			}
			else if (verb == WONT && m_TDo[opt])
			{
				m_TDo[opt] = false;
				WriteRaw(new byte[] { IAC, DONT, opt });
			}
		}

		private void TelnetSub(byte[] sub)
		{
			// TTYPE SEND (1) is answered with TTYPE IS (0) and the terminal type
			if (sub.Length >= 2 && sub[0] == OPT_TTYPE && sub[1] == 1)
			{
				MemoryStream m = new MemoryStream();
				m.Write(new byte[] { IAC, SB, OPT_TTYPE, 0 }, 0, 4);
				byte[] t = Encoding.ASCII.GetBytes(m_TerminalType.ToUpper());
				m.Write(t, 0, t.Length);
				m.Write(new byte[] { IAC, SE }, 0, 2);
				WriteRaw(m.ToArray());
			}
		}

		private void SendWindowSize()
		{
			// Width, then height, each as a 16-bit big-endian value: 80 by 24 gives 0, 80, 0, 24.
			WriteRaw(new byte[] { IAC, SB, OPT_NAWS, (byte)(m_Columns >> 8), (byte)m_Columns,
				(byte)(m_Rows >> 8), (byte)m_Rows, IAC, SE });
		}

		private static string GetText(byte[] data)
		{
			// Encoding.Default is the system code page, used for both decoding and TakeText's byte
			// counts.
			return Encoding.Default.GetString(data);
		}

		private string PromptPattern()
		{
			// The prompt bytes are read as ASCII; a non-null m_Regex only switches the prompt text
			// to regex mode.
			string p = Encoding.ASCII.GetString(m_Prompt);
			return m_Regex != null ? "regex:" + p : p;
		}

		/// <summary>
		/// Index just past the first match of pattern ("regex:" prefix for a regular expression), or -1.
		/// </summary>
		private static int Match(string text, string pattern)
		{
			if (pattern.StartsWith("regex:"))
			{
				// The regex is compiled on every call.
				Match m = new Regex(pattern.Substring(6)).Match(text);
				return m.Success ? m.Index + m.Length : -1;
			}
			int i = text.IndexOf(pattern);
			// For example, text "login: " with pattern "ogin:" finds index 1 and returns 1 + 5 =
			// 6.
			return i < 0 ? -1 : i + pattern.Length;
		}

		/// <summary>
		/// Waits (up to timeout seconds) until ready(text) is not -1 or the session ends; returns
		/// that value, or -1.
		/// </summary>
		private delegate int ReadyTest(string text);

		private int WaitData(ReadyTest ready, int timeout)
		{
			DateTime end = DateTime.Now.AddSeconds(timeout);
			lock (PlainInbuf)
			{
				while (true)
				{
					// The test runs before any waiting, so text that is already buffered returns
					// at once.
					int r = ready(GetText(PlainInbuf.Data));
					if (r >= 0)
						return r;
					// The remaining time is recomputed on each wakeup, so spurious or early pulses
					// do not stretch the timeout.
					TimeSpan left = end - DateTime.Now;
					if (left <= TimeSpan.Zero || (m_State != States.Connected && m_State != States.Connecting))
						return -1;
					// Wait releases the lock, so ReadLoop can append; it wakes on a pulse from
					// OnData or Close, or at the deadline.
					Monitor.Wait(PlainInbuf, left);
				}
			}
		}

		private string TakeText(int chars)
		{
			lock (PlainInbuf)
			{
				string s = GetText(PlainInbuf.Data);
				chars = Math.Min(chars, s.Length);
				// The character count becomes a byte count of the same prefix, so multi-byte
				// characters are removed whole.
				PlainInbuf.Take(Encoding.Default.GetByteCount(s.Substring(0, chars)));
				return s.Substring(0, chars);
			}
		}

		internal byte[] ReceiveData(int count)
		{
			// Waits until count bytes are held or the timeout ends, then takes what is there,
			// which may be fewer bytes.
			if (m_Blocking)
				WaitData(delegate(string t) { return PlainInbuf.Length >= count ? 0 : -1; }, m_Timeout);
			lock (PlainInbuf)
				return PlainInbuf.Take(count);
		}

		internal byte[] ReceiveData()
		{
			if (m_Blocking)
				WaitData(delegate(string t) { return PlainInbuf.Length > 0 ? 0 : -1; }, m_Timeout);
			lock (PlainInbuf)
				return PlainInbuf.Take(PlainInbuf.Length);
		}

		internal byte[] PeekData()
		{
			lock (PlainInbuf)
				return (byte[])PlainInbuf.Data.Clone();
		}

		internal string Receive()
		{
			return GetText(ReceiveData());
		}

		internal string Receive(int count)
		{
			return GetText(ReceiveData(count));
		}

		internal string Peek()
		{
			return GetText(PeekData());
		}

		private static int LineEnd(string t)
		{
			return t.IndexOfAny(new char[] { '\r', '\n' });
		}

		/// <summary>
		/// One line without its CR, LF or CRLF; "" if no whole line is there (after the timeout
		/// in blocking mode).
		/// </summary>
		internal string ReceiveLine()
		{
			int i = m_Blocking ? WaitData(new ReadyTest(LineEnd), m_Timeout) : LineEnd(Peek());
			if (i < 0)
				return "";
			// The line's text is taken first, then its end: "\r\n" removes 2 characters, otherwise
			// 1. For example, "ls\r\nok" returns "ls" and leaves "ok".
			string line = TakeText(i);
			string rest = Peek();
			TakeText(rest.StartsWith("\r\n") ? 2 : 1);
			return line;
		}

		internal string PeekLine()
		{
			string t = Peek();
			int i = LineEnd(t);
			return i < 0 ? "" : t.Substring(0, i);
		}

		/// <summary>
		/// Waits for pattern ("regex:" prefix for a regular expression) and returns the text up to
		/// and including it, taken from the buffer; "" after timeout seconds.
		/// </summary>
		internal string Waitfor(string pattern, short timeout)
		{
			// WaitData hands back the index just past the match, and TakeText removes everything
			// up to it.
			int i = WaitData(delegate(string t) { return Match(t, pattern); }, timeout);
			return i < 0 ? "" : TakeText(i);
		}

		internal string Waitfor(string pattern)
		{
			return Waitfor(pattern, m_Timeout);
		}

		internal string Execute(string cmd, string prompt, short timeout)
		{
			string line = cmd + "\r";
			// The returned text is everything the server sent up to and including the prompt.
			Send(ref line);
			return Waitfor(prompt, timeout);
		}

		internal string Execute(string cmd, string prompt)
		{
			return Execute(cmd, prompt, m_Timeout);
		}

		/// <summary>
		/// SSH2 runs the command on its own channel and keeps its exit status; Telnet and Raw send
		/// it and wait for the Prompt.
		/// </summary>
		internal string Execute(string cmd)
		{
			if (m_Client != null)
			{
				// Runs on its own channel, so shell data in PlainInbuf is untouched. m_Client is
				// also set in forward-only sessions. A missing exit status becomes -1.
				SshCommand c = m_Client.RunCommand(cmd);
				m_ExitStatus = c.ExitStatus.HasValue ? c.ExitStatus.Value : -1;
				m_ExitSignal = c.ExitSignal;
				// Stderr is appended after stdout only when m_ShowStdErrorMessages is set.
				return m_ShowStdErrorMessages ? c.Result + c.Error : c.Result;
			}
			if (m_Prompt == null)
			{
				string line = cmd + "\r";
				Send(ref line);
				// Without a prompt to wait for, this returns whatever has arrived so far; in
				// blocking mode it waits for the first data.
				return Receive();
			}
			return Execute(cmd, PromptPattern());
		}
		#endregion

		#region Send
		private void WriteRaw(byte[] data)
		{
			// Local copy, so a concurrent Close setting the field to null cannot break this call
			// partway.
			Stream s = m_Stream;
			if (s == null)
				throw new InvalidOperationException("Not connected.");
			// Keeps writes from the caller and Telnet answers from the reader thread from
			// interleaving.
			lock (this)
			{
				s.Write(data, 0, data.Length);
				s.Flush();
			}
			Debug("send", data, data.Length);
		}

		internal void Send(ref byte[] data, int offset, int len)
		{
			MemoryStream m = new MemoryStream();
			for (int i = offset; i < offset + len; i++)
			{
				m.WriteByte(data[i]);
				// In Telnet mode a 255 data byte is doubled so the server does not read it as a
				// command: {1, 255, 2} is sent as {1, 255, 255, 2}.
				if (m_Telnet && data[i] == IAC)
					m.WriteByte(IAC);
			}
			WriteRaw(m.ToArray());
		}

		internal void Send(ref byte[] data)
		{
			Send(ref data, 0, data.Length);
		}

		internal void Send(ref string text, int offset, int len)
		{
			byte[] b = Encoding.Default.GetBytes(text.Substring(offset, len));
			Send(ref b);
		}

		internal void Send(ref string text)
		{
			Send(ref text, 0, text.Length);
		}

		/// <summary>
		/// Tells the server the new window size: the pty size for SSH2, NAWS for Telnet once the
		/// server asked for it; Raw has no way to say it.
		/// </summary>
		internal void WindowResize(int row, int col)
		{
			// Stored even when they cannot be sent, so a later pty or NAWS reply uses them.
			m_Rows = row;
			m_Columns = col;
			if (m_Shell != null)
				m_Shell.ChangeWindowSize((uint)col, (uint)row, 0, 0);
			else if (m_Telnet && m_TWill[OPT_NAWS])
				SendWindowSize();
		}

		/// <summary>
		/// Ends the input: half-closes the TCP connection; in an SSH2 terminal it sends Ctrl-D,
		/// which the server's pty turns into end of file.
		/// </summary>
		internal void SendEOF()
		{
			if (m_Shell != null)
				WriteRaw(new byte[] { 4 });
			else if (m_Tcp != null)
				m_Tcp.Client.Shutdown(SocketShutdown.Send);
		}

		private void Debug(string what, byte[] data, int n)
		{
			if (m_DebugFile == null || m_DebugFile == "")
				return;
			// Write errors are swallowed so logging never ends the session. Bytes appear as dashed
			// hex pairs, for example 01-02-FF.
			try
			{
				File.AppendAllText(m_DebugFile, DateTime.Now.ToString("HH:mm:ss.fff") + " " + what + " " + n + ": "
					+ BitConverter.ToString(data, 0, n) + "\r\n");
			}
			catch
			{
			}
		}
		#endregion
	}
}
