using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Garmeto.Console;
using Xunit;

namespace ConsoleManager.Tests
{
	/// <summary>
	/// Starts Debian's sshd on a free port of 127.0.0.1 with a throwaway host key and a test user
	/// (made here, as the tests run as root), and stops it afterwards.
	/// </summary>
	public class SshServer : IDisposable
	{
		public const string User = "vtstest";
		public readonly string Password = "pw" + Guid.NewGuid().ToString("N").Substring(0, 12);
		public readonly int Port;
		private Process m_Sshd;
		private string m_Dir;

		private const string Script =
			"set -e\n" +
			"id vtstest >/dev/null 2>&1 || useradd -m -s /bin/bash vtstest\n" +
			"echo \"vtstest:$3\" | chpasswd\n" +
			"ssh-keygen -q -t ed25519 -N '' -f \"$1/host_key\"\n" +
			"mkdir -p /run/sshd\n" +
			"printf 'ListenAddress 127.0.0.1\\nPort %s\\nHostKey %s/host_key\\nPidFile %s/sshd.pid\\nPasswordAuthentication yes\\nKbdInteractiveAuthentication no\\nUsePAM yes\\nAllowUsers vtstest\\n' \"$2\" \"$1\" \"$1\" > \"$1/sshd_config\"\n" +
			"exec /usr/sbin/sshd -D -e -f \"$1/sshd_config\"\n";

		public SshServer()
		{
			Port = TerminalTests.FreePort();
			m_Dir = Path.Combine(Path.GetTempPath(), "vts-sshd-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Dir);
			File.WriteAllText(Path.Combine(m_Dir, "start.sh"), Script);
			ProcessStartInfo psi = new ProcessStartInfo("bash", "\"" + Path.Combine(m_Dir, "start.sh") + "\" \"" + m_Dir + "\" " + Port + " " + Password);
			psi.UseShellExecute = false;
			psi.RedirectStandardError = true;
			m_Sshd = Process.Start(psi);
			m_Sshd.ErrorDataReceived += delegate { };
			m_Sshd.BeginErrorReadLine();
			DateTime end = DateTime.Now.AddSeconds(20);
			while (DateTime.Now < end && !m_Sshd.HasExited)
			{
				try { new TcpClient("127.0.0.1", Port).Close(); return; }
				catch (SocketException) { Thread.Sleep(200); }
			}
			throw new InvalidOperationException("sshd did not start");
		}

		public void Dispose()
		{
			try { if (!m_Sshd.HasExited) m_Sshd.Kill(); m_Sshd.WaitForExit(5000); } catch { }
			try { Directory.Delete(m_Dir, true); } catch { }
		}
	}

	public class TerminalTests : IClassFixture<SshServer>, IDisposable
	{
		private SshServer m_Ssh;
		private TcpListener m_Listener;

		public TerminalTests(SshServer ssh)
		{
			m_Ssh = ssh;
			m_Listener = new TcpListener(IPAddress.Loopback, 0);
			m_Listener.Start();
		}

		public void Dispose()
		{
			m_Listener.Stop();
		}

		#region helpers
		internal static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		private int ListenPort
		{
			get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; }
		}

		/// <summary>Runs the message loop until cond holds (or 15 s pass).</summary>
		internal static bool Pump(Func<bool> cond)
		{
			DateTime end = DateTime.Now.AddSeconds(15);
			while (!cond())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		internal static string Screen(CConsole c)
		{
			StringBuilder sb = new StringBuilder();
			for (int r = 0; r < c.m_Rows; r++)
				sb.Append(new string(c.m_Text[r]).TrimEnd()).Append('\n');
			return sb.ToString();
		}

		internal static string Row(CConsole c, int r)
		{
			return new string(c.m_Text[r]).TrimEnd();
		}

		/// <summary>Reads exactly n bytes (5 s timeout).</summary>
		internal static byte[] Read(NetworkStream s, int n)
		{
			s.ReadTimeout = 5000;
			byte[] b = new byte[n];
			int got = 0;
			while (got < n)
			{
				int r = s.Read(b, got, n - got);
				if (r <= 0)
					break;
				got += r;
			}
			return b;
		}

		private static string Hex(byte[] b)
		{
			return BitConverter.ToString(b);
		}

		private static CConsole Open(EProtocol protocol, int port)
		{
			CConsole c = new CConsole("test", "127.0.0.1", port, protocol);
			c.Config.TimeOut = 1600;
			c.Start();
			return c;
		}
		#endregion

		[Fact]
		public void TelnetConsoleAnswersOptionsShowsTextAndSendsKeys()
		{
			CConsole c = Open(EProtocol.Telnet, ListenPort);
			try
			{
				using (TcpClient server = m_Listener.AcceptTcpClient())
				{
					NetworkStream s = server.GetStream();
					// DO TTYPE, DO NAWS, WILL ECHO, DO 99 (unknown), WILL 99 (unknown), text
					byte[] hello = new byte[] { 255, 253, 24, 255, 253, 31, 255, 251, 1, 255, 253, 99, 255, 251, 99 };
					s.Write(hello, 0, hello.Length);
					byte[] text = Encoding.ASCII.GetBytes("hello\r\n\x1b[31mred");
					s.Write(text, 0, text.Length);

					byte[] expect = new byte[] { 255, 251, 24, 255, 251, 31, 255, 250, 31, 0, 80, 0, 24, 255, 240,
						255, 253, 1, 255, 252, 99, 255, 254, 99 };
					Assert.Equal(Hex(expect), Hex(Read(s, expect.Length)));

					// TTYPE SEND is answered with the terminal type
					s.Write(new byte[] { 255, 250, 24, 1, 255, 240 }, 0, 6);
					byte[] ttype = new byte[] { 255, 250, 24, 0, (byte)'V', (byte)'T', (byte)'1', (byte)'0', (byte)'0', 255, 240 };
					Assert.Equal(Hex(ttype), Hex(Read(s, ttype.Length)));

					Assert.True(Pump(delegate { return Row(c, 1) == "red"; }), Screen(c));
					Assert.Equal("hello", Row(c, 0));
					Assert.Equal(SPalette.PAL_RED, c.m_Attr[1][0] & 0xF);

					c.SetKey('l');
					c.SetKey(new KeyEventArgs(Keys.Up));
					c.SetKey(new KeyEventArgs(Keys.A));
					c.SetKey(0xFF);
					// 0xFF is doubled as Telnet requires; a key with a character sends nothing on KeyDown
					Assert.Equal("6C-1B-5B-41-FF-FF", Hex(Read(s, 6)));
				}
			}
			finally
			{
				c.Close();
			}
		}

		[Fact]
		public void RawConsolePassesBytesUntouched()
		{
			CConsole c = Open(EProtocol.Raw, ListenPort);
			try
			{
				using (TcpClient server = m_Listener.AcceptTcpClient())
				{
					NetworkStream s = server.GetStream();
					byte[] data = new byte[] { 255, 253, 24, (byte)'o', (byte)'k' };
					s.Write(data, 0, data.Length);
					Assert.True(Pump(delegate { return Row(c, 0).EndsWith("ok"); }), Screen(c));
					c.SetKey(new KeyPressEventArgs('x'));
					c.SetKey(0xFF);
					// no option answer went out before the keys, and 0xFF is not doubled
					Assert.Equal("78-FF", Hex(Read(s, 2)));
				}
			}
			finally
			{
				c.Close();
			}
		}

		[Fact]
		public void ScreenFollowsVt100Controls()
		{
			CConsole c = new CConsole("screen", "127.0.0.1", 1, EProtocol.Raw);
			c.Parse("abc\r\ndef\x1b[2;5Hx");
			Assert.Equal("abc", Row(c, 0));
			Assert.Equal("def x", Row(c, 1));

			// erase to end of line, cursor moves, erase to start of line
			c.Parse("\x1b[1;2H\x1b[K\x1b[B\x1b[2C\x1b[1K");
			Assert.Equal("a", Row(c, 0));
			Assert.Equal("    x", Row(c, 1));

			// autowrap at the last column
			c.Parse("\x1b[3;79Hxyz");
			Assert.Equal("xy", Row(c, 2).Trim());
			Assert.Equal("z", Row(c, 3));

			// colours go to the palette slots, 0 resets them, 7 swaps fore and back
			c.Parse("\x1b[5;1H\x1b[1;32;44mG\x1b[0mN\x1b[7mR");
			Assert.Equal(SPalette.PAL_GREEN | (SPalette.PAL_BLUE << 4) | (SPalette.PAL_BOLD << 8), c.m_Attr[4][0]);
			Assert.Equal(SPalette.PAL_FORE_DEF | (SPalette.PAL_BACK_DEF << 4), c.m_Attr[4][1]);
			Assert.Equal(SPalette.PAL_BACK_DEF | (SPalette.PAL_FORE_DEF << 4), c.m_Attr[4][2]);

			// line feed at the bottom scrolls the whole screen
			c.Parse("\x1b[24;1Hlast\n");
			Assert.Equal("last", Row(c, 22));
			Assert.Equal("    x", Row(c, 0));

			// inside a scroll region only the region scrolls; ESC M scrolls it back down
			c.Parse("\x1b[2J\x1b[1;1Htop\x1b[2;3r\x1b[2;1Hone\r\ntwo\r\nthree");
			Assert.Equal(new string[] { "top", "two", "three", "" }, new string[] { Row(c, 0), Row(c, 1), Row(c, 2), Row(c, 3) });
			c.Parse("\x1b[2;1H\x1bM");
			Assert.Equal(new string[] { "top", "", "two", "" }, new string[] { Row(c, 0), Row(c, 1), Row(c, 2), Row(c, 3) });

			// save and restore the cursor
			c.Parse("\x1b[r\x1b[10;10H\x1b" + "7\x1b[1;1H\x1b" + "8S");
			Assert.Equal("         S", Row(c, 9));
		}

		[Fact]
		public void SshConsoleLogsInRunsCommandAndSetsWindowSize()
		{
			CConsole c = Open(EProtocol.Ssh2, m_Ssh.Port);
			try
			{
				Assert.Equal("login as:", Row(c, 0));
				foreach (char ch in SshServer.User + "\r" + m_Ssh.Password + "\r")
					c.SetKey(ch);
				Assert.DoesNotContain(m_Ssh.Password, Screen(c));
				Assert.True(Pump(delegate { return Screen(c).Contains("$"); }), Screen(c));

				foreach (char ch in "echo hi-$((6*7)); stty size\r")
					c.SetKey(ch);
				Assert.True(Pump(delegate { return Screen(c).Contains("\nhi-42\n24 80\n"); }), Screen(c));

				c.ClientSize = new System.Drawing.Size(c.ClientSize.Width / 2, c.ClientSize.Height / 2);
				Application.DoEvents();
				Assert.True(c.m_Rows < 24 && c.m_Cols < 80);
				foreach (char ch in "stty size\r")
					c.SetKey(ch);
				string size = c.m_Rows + " " + c.m_Cols;
				Assert.True(Pump(delegate { return Screen(c).Contains("\n" + size + "\n"); }), Screen(c));

				foreach (char ch in "exit\r")
					c.SetKey(ch);
				Assert.True(Pump(delegate { return Screen(c).Contains("Connection closed."); }), Screen(c));
			}
			finally
			{
				c.Close();
			}
		}

		/// <summary>
		/// Plays the cluster switch: a login, then answers each command line with a prompt; the
		/// lines it got are returned.
		/// </summary>
		private Task<string> PlaySwitch(string password)
		{
			return Task.Run(delegate
			{
				StringBuilder got = new StringBuilder();
				using (TcpClient client = m_Listener.AcceptTcpClient())
				{
					NetworkStream s = client.GetStream();
					s.ReadTimeout = 10000;
					StreamWriter w = new StreamWriter(s);
					w.AutoFlush = true;
					w.Write("VTS\r\nlogin: ");
					got.Append(ReadLine(s)).Append('|');
					w.Write("Password: ");
					if (ReadLine(s) != password)
					{
						w.Write("\r\nLogin incorrect\r\nlogin: ");
						ReadLine(s);
						return got.ToString();
					}
					w.Write("\r\n# ");
					for (string line; (line = ReadLine(s)) != null; )
					{
						got.Append(line).Append('|');
						w.Write(line + "\r\n# ");
					}
				}
				return got.ToString();
			});
		}

		private static string ReadLine(NetworkStream s)
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				int b;
				while ((b = s.ReadByte()) >= 0 && b != '\r')
					sb.Append((char)b);
				return b < 0 ? null : sb.ToString();
			}
			catch (IOException)
			{
				return null;
			}
		}

		[Fact]
		public async Task ClusterSwitchTurnsPortsOverAndFailsOnRefusedLogin()
		{
			Task<string> sw = PlaySwitch("secret");
			VMTerminal.VMClusterControl cc = new VMTerminal.VMClusterControl(true);
			Assert.True(cc.Switch("admin", "secret", "127.0.0.1", ListenPort, "2", "1", false));
			Assert.Equal("1", cc.OnPort);
			Assert.Equal("admin|/bin/portset off 2|/bin/portset on 1|", await sw);

			sw = PlaySwitch("secret");
			Assert.False(cc.Switch("admin", "wrong", "127.0.0.1", ListenPort, "1", "2", false));
			Assert.Equal("", cc.OnPort);
			Assert.Equal("admin|", await sw);
		}
	}
}
