// Stand-in for one VTS console server, the device the VTS Manager manages (the real unit can't be
// had here). It serves what the program talks to and prints each request it served:
//   UDP 2002  the probe (A8 04 15 FC) -> cookie, version byte, body transformed like CMCnsldtMisc, sum
//   UDP 2362  the ADDP discovery ("DIGI" 0x0001) -> "DIGI" 0x0002 with MAC/IP/mask/name/version items,
//             and the firmware request (A8 04 15 FC F0 ...) -> A8 04 15 FC F1, address, result code, sum
//   TCP 7001.. its serial ports: a prompt that echoes what it is sent; Telnet options are refused
//   TCP 23    Telnet with the device login (as the cluster switch is driven), then the shell below
//   TCP 22    SSH with the device login: /sbin/reboot, /bin/portreset N, /bin/portset ... are recorded
//             (nothing is rebooted or reset), other commands are not found; a shell that echoes
// Run: vts-device [--ip A.B.C.D] [--name N] [--mac XX-..] [--version V] [--gen 1|2] [--ports N]
//                 [--login ID] [--password PW] [--ssh-port P] [--key hostkey.pem]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Algorithms;
using Microsoft.DevTunnels.Ssh.Events;
using Microsoft.DevTunnels.Ssh.Messages;
using Microsoft.DevTunnels.Ssh.Tcp;

static class VtsDevice
{
	static readonly byte[] Cookie = { 0xA8, 0x04, 0x15, 0xFC };
	static string Name = "VTS-STANDIN", Version = "2.1", Login = "root", Password = "root";
	static byte[] Mac = { 0x00, 0x40, 0x9D, 0x5A, 0x11, 0x02 };
	static IPAddress Ip;
	static byte Gen = 0xC1;
	static int Ports = 4, SshPort = 22;
	static string KeyFile = Path.Combine(AppContext.BaseDirectory, "hostkey.pem");

	static void Main(string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			string v = args[i + 1];
			switch (args[i])
			{
				case "--ip": Ip = IPAddress.Parse(v); break;
				case "--name": Name = v; break;
				case "--mac": Mac = v.Split('-', ':').Select(h => Convert.ToByte(h, 16)).ToArray(); break;
				case "--version": Version = v; break;
				case "--gen": Gen = v == "2" ? (byte)0xC2 : (byte)0xC1; break;
				case "--ports": Ports = int.Parse(v); break;
				case "--login": Login = v; break;
				case "--password": Password = v; break;
				case "--ssh-port": SshPort = int.Parse(v); break;
				case "--key": KeyFile = v; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return;
			}
		}
		if (Ip == null)
			Ip = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
				.Select(u => u.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))
				?? IPAddress.Loopback;

		new Thread(() => UdpLoop(2002, Probe)) { IsBackground = true }.Start();
		new Thread(() => UdpLoop(2362, Addp)) { IsBackground = true }.Start();
		for (int p = 1; p <= Ports; p++) Listen(7000 + p, SerialPort);
		Listen(23, TelnetLogin);
		Task ssh = StartSsh();
		Log("ready: " + Name + " " + Ip + " version " + Version + " mac " + MacText() + ", udp 2002/2362, tcp 7001-" + (7000 + Ports) + ", telnet 23, ssh " + SshPort);
		ssh.Wait();
	}

	static void Log(string s)
	{
		Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + s);
	}

	static string MacText()
	{
		return string.Join("-", Mac.Select(b => b.ToString("X2")));
	}

	/// <summary>The same position-keyed XOR as stubs/native/CMCnsldtMisc.c; applying it twice restores the data.</summary>
	static void Crypt(byte[] buf, int off, int len)
	{
		uint k = 0x5A;
		for (int i = 0; i < len; i++)
		{
			k = (k * 73 + 41) & 0xFF;
			buf[off + i] ^= (byte)k;
		}
	}

	/// <summary>Appends the 16-bit sum of all bytes so far, high byte first (as the program's firmware request).</summary>
	static byte[] WithSum(List<byte> f)
	{
		int sum = f.Sum(b => (int)b);
		f.Add((byte)((sum >> 8) & 0xFF));
		f.Add((byte)(sum & 0xFF));
		return f.ToArray();
	}

	static bool IsCookie(byte[] d)
	{
		return d.Length >= 4 && d.Take(4).SequenceEqual(Cookie);
	}

	static void UdpLoop(int port, Func<byte[], IPEndPoint, byte[]> serve)
	{
		UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, port));
		while (true)
		{
			IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
			byte[] d = udp.Receive(ref from);
			byte[] reply = null;
			try { reply = serve(d, from); }
			catch (Exception e) { Log("udp " + port + " " + from + ": bad request (" + e.Message + ")"); }
			if (reply != null) udp.Send(reply, reply.Length, from);
		}
	}

	static byte[] Probe(byte[] d, IPEndPoint from)
	{
		if (!IsCookie(d) || d.Length != 4) { Log("probe " + from + ": ignored " + d.Length + " bytes"); return null; }
		byte[] ver = Encoding.ASCII.GetBytes(Version), name = Encoding.ASCII.GetBytes(Name);
		List<byte> body = new List<byte>(Mac);
		body.Add((byte)ver.Length); body.AddRange(ver);
		body.Add((byte)name.Length); body.AddRange(name);
		byte[] b = body.ToArray();
		Crypt(b, 0, b.Length);
		List<byte> f = new List<byte>(Cookie);
		f.Add(Gen); f.AddRange(b);
		Log("probe " + from + ": answered " + Name + " " + Ip + " " + Version + " " + MacText());
		return WithSum(f);
	}

	static byte[] Addp(byte[] d, IPEndPoint from)
	{
		if (IsCookie(d)) return Firmware(d, from);
		if (d.Length < 8 || Encoding.ASCII.GetString(d, 0, 4) != "DIGI") { Log("addp " + from + ": ignored " + d.Length + " bytes"); return null; }
		int type = d[4] << 8 | d[5], len = d[6] << 8 | d[7];
		byte[] mac = d.Skip(8).Take(len).ToArray();
		if (type != 0x0001 || len != 6 || !(mac.All(b => b == 0xFF) || mac.SequenceEqual(Mac)))
		{
			Log("addp " + from + ": not answered, type " + type + " length " + len);
			return null;
		}
		List<byte> items = new List<byte>();
		Action<byte, byte[]> item = (code, v) => { items.Add(code); items.Add((byte)v.Length); items.AddRange(v); };
		item(0x01, Mac);
		item(0x02, Ip.GetAddressBytes());
		item(0x03, new byte[] { 255, 255, 255, 0 });
		item(0x04, Encoding.ASCII.GetBytes(Name));
		item(0x14, Encoding.ASCII.GetBytes(Version));
		item(0x12, new byte[] { (byte)Ports });
		List<byte> f = new List<byte>(Encoding.ASCII.GetBytes("DIGI"));
		f.AddRange(new byte[] { 0x00, 0x02, (byte)(items.Count >> 8), (byte)items.Count });
		f.AddRange(items);
		Log("addp " + from + ": discovery answered " + Name + " " + Ip + " " + Version + " " + MacText());
		return f.ToArray();
	}

	static byte[] Firmware(byte[] d, IPEndPoint from)
	{
		byte result = 0xF1;
		string what;
		int sum = d.Take(d.Length - 2).Sum(b => (int)b);
		if (d.Length < 5 + 16 + 2 || d[4] != 0xF0)
		{
			result = 0xF2;
			what = "bad firmware request (" + d.Length + " bytes)";
		}
		else if (d[d.Length - 2] != ((sum >> 8) & 0xFF) || d[d.Length - 1] != (sum & 0xFF))
		{
			result = 0xF2;
			what = "firmware request with a wrong sum";
		}
		else
		{
			byte[] body = d.Skip(5).Take(d.Length - 7).ToArray();
			Crypt(body, 0, body.Length);
			string server = Encoding.ASCII.GetString(body, 0, 15).TrimEnd('\0');
			int n = body[15];
			string hash = Encoding.ASCII.GetString(body, 16, Math.Min(n, body.Length - 16));
			what = "firmware upgrade from tftp server " + server + " hash file " + hash;
		}
		List<byte> f = new List<byte>(Cookie);
		f.Add(0xF1);
		f.AddRange(Ip.GetAddressBytes());
		f.Add(result);
		Log("firmware " + from + ": " + what + (result == 0xF1 ? ", answered OK" : ", answered fail"));
		return WithSum(f);
	}

	#region serial ports and telnet login
	static void Listen(int port, Action<TcpClient, int> serve)
	{
		TcpListener l = new TcpListener(IPAddress.Any, port);
		l.Start();
		new Thread(() => { while (true) { TcpClient c = l.AcceptTcpClient(); new Thread(() => serve(c, port)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
	}

	/// <summary>Reads a line (ended by CR, LF, CR LF or CR NUL) past Telnet commands, echoing it if asked.</summary>
	class LineReader
	{
		readonly NetworkStream s;
		bool cr;
		public LineReader(NetworkStream s) { this.s = s; }
		public string ReadLine(bool echo)
		{
			StringBuilder line = new StringBuilder();
			int b;
			while ((b = s.ReadByte()) >= 0)
			{
				if (b == 255) { Telnet(s); continue; }
				if (cr && (b == '\n' || b == 0)) { cr = false; continue; }
				cr = b == '\r';
				if (b == '\r' || b == '\n') return line.ToString();
				line.Append((char)b);
				if (echo) s.WriteByte((byte)b);
			}
			return null;
		}
	}

	static void SerialPort(TcpClient c, int port)
	{
		string who = c.Client.RemoteEndPoint.ToString(), prompt = "port" + (port - 7000) + "> ";
		Log("port " + port + " " + who + ": connected");
		try
		{
			using (c)
			{
				NetworkStream s = c.GetStream();
				LineReader r = new LineReader(s);
				Send(s, "\r\n" + Name + " serial port " + (port - 7000) + "\r\n" + prompt);
				string line;
				while ((line = r.ReadLine(true)) != null)
				{
					Log("port " + port + " " + who + ": " + line);
					Send(s, "\r\n" + prompt);
				}
			}
		}
		catch (IOException) { }
		Log("port " + port + " " + who + ": closed");
	}

	/// <summary>The device's own Telnet login (port 23): the device login, then the same shell as SSH.</summary>
	static void TelnetLogin(TcpClient c, int port)
	{
		string who = c.Client.RemoteEndPoint.ToString();
		Log("telnet " + who + ": connected");
		try
		{
			using (c)
			{
				NetworkStream s = c.GetStream();
				LineReader r = new LineReader(s);
				string id, pw, line;
				while (true)
				{
					Send(s, "\r\n" + Name + " login: ");
					if ((id = r.ReadLine(true)) == null) return;
					Send(s, "\r\nPassword: ");
					if ((pw = r.ReadLine(false)) == null) return;
					bool ok = id == Login && pw == Password;
					Log("telnet " + who + ": login " + id + (ok ? " accepted" : " refused"));
					if (ok) break;
					Send(s, "\r\nLogin incorrect\r\n");
				}
				Send(s, "\r\n# ");
				while ((line = r.ReadLine(true)) != null && line.Trim() != "exit")
				{
					Send(s, "\r\n");
					if (line.Trim().Length > 0) { Run(line.Trim(), out string output); Send(s, output.Replace("\n", "\r\n")); }
					Send(s, "# ");
				}
			}
		}
		catch (IOException) { }
		Log("telnet " + who + ": closed");
	}

	/// <summary>Reads one Telnet command after IAC and refuses any option asked for.</summary>
	static void Telnet(NetworkStream s)
	{
		int cmd = s.ReadByte();
		if (cmd == 251 || cmd == 252 || cmd == 253 || cmd == 254) // WILL WONT DO DONT
		{
			int opt = s.ReadByte();
			if (cmd == 251) s.Write(new byte[] { 255, 254, (byte)opt }); // WILL -> DONT
			if (cmd == 253) s.Write(new byte[] { 255, 252, (byte)opt }); // DO -> WONT
		}
		else if (cmd == 250) // SB ... IAC SE
		{
			int p = 0, b;
			while ((b = s.ReadByte()) >= 0 && !(p == 255 && b == 240)) p = b;
		}
		else if (cmd == 255) s.WriteByte(255);
	}

	static void Send(Stream s, string text)
	{
		byte[] b = Encoding.ASCII.GetBytes(text);
		s.Write(b, 0, b.Length);
	}
	#endregion

	#region ssh
	static Task StartSsh()
	{
		System.Security.Cryptography.ECDsa ec = System.Security.Cryptography.ECDsa.Create();
		ec.ImportFromPem(File.ReadAllText(KeyFile));
		Microsoft.DevTunnels.Ssh.Algorithms.ECDsa.KeyPair key = new Microsoft.DevTunnels.Ssh.Algorithms.ECDsa.KeyPair();
		key.ImportParameters(ec.ExportParameters(true));

		SshSessionConfiguration config = new SshSessionConfiguration();
		config.PublicKeyAlgorithms.Clear();
		config.PublicKeyAlgorithms.Add(new CanonicalECDsa());
		config.AuthenticationMethods.Clear();
		config.AuthenticationMethods.Add(AuthenticationMethods.Password);
		SshServer server = new SshServer(config, new System.Diagnostics.TraceSource("vts-device"));
		server.Credentials = new SshServerCredentials(key);
		server.ExceptionRaised += (s, e) => Log("ssh: " + e.Message);
		server.SessionAuthenticating += (s, e) =>
		{
			if (e.AuthenticationType != SshAuthenticationType.ClientPassword) return;
			bool ok = e.Username == Login && e.Password == Password;
			Log("ssh: login " + e.Username + (ok ? " accepted" : " refused"));
			if (ok) e.AuthenticationTask = Task.FromResult(new ClaimsPrincipal(new ClaimsIdentity("password")));
		};
		server.ChannelOpening += (s, e) =>
		{
			SshChannel ch = e.Channel;
			StringBuilder line = new StringBuilder();
			bool shell = false;
			ch.Request += (s2, r) =>
			{
				if (r.RequestType == ChannelRequestTypes.Command)
				{
					string cmd = r.Request.ConvertTo<CommandRequestMessage>().Command;
					r.IsAuthorized = true;
					r.ResponseContinuation = async m =>
					{
						uint status = Run(cmd, out string output);
						await ch.SendAsync(Encoding.ASCII.GetBytes(output), CancellationToken.None);
						await ch.CloseAsync(status, CancellationToken.None);
					};
				}
				else if (r.RequestType == ChannelRequestTypes.Shell)
				{
					r.IsAuthorized = shell = true;
					r.ResponseContinuation = m => ch.SendAsync(Encoding.ASCII.GetBytes("# "), CancellationToken.None);
				}
				else if (r.RequestType == ChannelRequestTypes.Terminal || r.RequestType == "env") r.IsAuthorized = true;
			};
			ch.DataReceived += (s2, data) =>
			{
				byte[] bytes = data.ToArray();
				ch.AdjustWindow((uint)bytes.Length);
				if (!shell) return;
				StringBuilder echo = new StringBuilder();
				bool exit = false;
				foreach (byte b in bytes)
				{
					if (b == '\r' || b == '\n')
					{
						string cmd = line.ToString().Trim();
						line.Clear();
						echo.Append("\r\n");
						if (cmd == "exit") { exit = true; break; }
						if (cmd.Length > 0) { Run(cmd, out string output); echo.Append(output.Replace("\n", "\r\n")); }
						echo.Append("# ");
					}
					else { line.Append((char)b); echo.Append((char)b); }
				}
				Task t = ch.SendAsync(Encoding.ASCII.GetBytes(echo.ToString()), CancellationToken.None);
				if (exit) t.ContinueWith(x => ch.CloseAsync(0u, CancellationToken.None));
			};
		};
		return server.AcceptSessionsAsync(SshPort, IPAddress.Any);
	}

	/// <summary>
	/// The library's ecdsa-sha2-nistp256, signing again until r and s both have the top bit set: the
	/// library always writes them 33 bytes long, a needless leading zero otherwise, which OpenSSH takes
	/// but PuTTY's plink refuses ("Signature from server's host key is invalid").
	/// </summary>
	class CanonicalECDsa : Microsoft.DevTunnels.Ssh.Algorithms.ECDsa
	{
		static readonly PublicKeyAlgorithm Inner = SshAlgorithms.PublicKey.ECDsaSha2Nistp256;

		public CanonicalECDsa() : base(Inner.Name, Inner.HashAlgorithmName) { }

		public override ISigner CreateSigner(IKeyPair key)
		{
			return new Signer(base.CreateSigner(key));
		}

		class Signer : ISigner
		{
			readonly ISigner inner;
			public Signer(ISigner inner) { this.inner = inner; }
			public int DigestLength { get { return inner.DigestLength; } }
			public void Sign(Microsoft.DevTunnels.Ssh.Buffer data, Microsoft.DevTunnels.Ssh.Buffer signature)
			{
				for (int i = 0; i < 64; i++)
				{
					inner.Sign(data, signature);
					byte[] sig = signature.ToArray();
					int rLen = sig[0] << 24 | sig[1] << 16 | sig[2] << 8 | sig[3];
					if (sig[4] == 0 && sig[5] >= 0x80 && sig[8 + rLen + 1] >= 0x80) return;
				}
			}
			public void Dispose() { inner.Dispose(); }
		}
	}

	/// <summary>Records a device command; a stand-in reboots or resets nothing.</summary>
	static uint Run(string cmd, out string output)
	{
		string[] w = cmd.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string c = w.Length > 0 ? w[0] : "";
		if (c == "/sbin/reboot" || c == "/bin/portreset" || c == "/bin/portset")
		{
			Log("command: " + cmd);
			output = "recorded: " + cmd + "\n";
			return 0;
		}
		Log("unknown command: " + cmd);
		output = "sh: " + c + ": not found\n";
		return 127;
	}
	#endregion
}
