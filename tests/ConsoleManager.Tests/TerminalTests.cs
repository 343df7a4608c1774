/*
 * Runs CConsole, the cluster switch control and CMTerminalView against real sockets. A loopback
 * TcpListener made per test instance plays the remote end for the Telnet, Raw, switch and view
 * tests, and the SshServer class fixture starts sshd once for the SSH test. Tests read what a
 * console sent with Read and inspect its screen through m_Text and m_Attr. The view tests keep the
 * main form and view in fields, open consoles through ConsoleConnect, and tear down both the
 * server ends and the form in CloseView.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Garmeto.Console;
using Xunit;
using static ConsoleManager.Tests.TestHelpers;

namespace ConsoleManager.Tests
{
	/// <summary>
	/// Starts Debian's sshd on a free port of 127.0.0.1 with a throwaway host key and a test user
	/// (made here, as the tests run as root), and stops it afterwards.
	/// </summary>
	public class SshServer : IDisposable
	{
		/// <summary>
		/// The name has to match the user the script creates and the AllowUsers line it writes.
		/// </summary>
		public const string User = "vtstest";
		/// <summary>
		/// A new password is made for each fixture and passed to the script as $3.
		/// </summary>
		public readonly string Password = "pw" + Guid.NewGuid().ToString("N").Substring(0, 12);
		public readonly int Port;
		private Process m_Sshd;
		private string m_Dir;

		/// <summary>
		/// set -e ends the script at the first failing step. The user is created only if absent,
		/// the password is reset on each run, and the host key is written without a passphrase into
		/// the fixture folder. The config listens on loopback only, and exec replaces bash with
		/// sshd so that Kill stops sshd itself.
		/// </summary>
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
			// The script's arguments are $1 the folder, $2 the port and $3 the password.
			ProcessStartInfo psi = new ProcessStartInfo("bash", "\"" + Path.Combine(m_Dir, "start.sh") + "\" \"" + m_Dir + "\" " + Port + " " + Password);
			psi.UseShellExecute = false;
			psi.RedirectStandardError = true;
			m_Sshd = Process.Start(psi);
			m_Sshd.ErrorDataReceived += delegate { };
			// Standard error is drained asynchronously and discarded, so sshd's -e output cannot
			// fill the pipe and block it.
			m_Sshd.BeginErrorReadLine();
			DateTime end = DateTime.Now.AddSeconds(20);
			// Probes the port every 200 ms for up to 20 s, and gives up early if the process has
			// exited.
			while (DateTime.Now < end && !m_Sshd.HasExited)
			{
				try { new TcpClient("127.0.0.1", Port).Close(); return; }
				catch (SocketException) { Thread.Sleep(200); }
			}
			throw new InvalidOperationException("sshd did not start");
		}

		public void Dispose()
		{
			// Errors are ignored because the process may already be gone by the time it is killed
			// or waited on.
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
			// Port 0 lets the system pick a free port, which ListenPort reads back. xUnit makes a
			// new instance per test, so each test has its own listener.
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
				// Read may return fewer bytes than asked for, so the loop continues; on end of
				// stream the rest of the buffer stays zero and the comparison fails.
				int r = s.Read(b, got, n - got);
				if (r <= 0)
					break;
				got += r;
			}
			return b;
		}

		private static string Hex(byte[] b)
		{
			// Gives dash-separated uppercase hex, such as "6C-1B-5B-41-FF-FF", so a failure shows
			// which byte differs.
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
					// Read waits for exactly this many bytes, so a missing, extra or reordered
					// reply fails the comparison.
					Assert.Equal(Hex(expect), Hex(Read(s, expect.Length)));

					// TTYPE SEND is answered with the terminal type
					s.Write(new byte[] { 255, 250, 24, 1, 255, 240 }, 0, 6);
					byte[] ttype = new byte[] { 255, 250, 24, 0, (byte)'V', (byte)'T', (byte)'1', (byte)'0', (byte)'0', 255, 240 };
					Assert.Equal(Hex(ttype), Hex(Read(s, ttype.Length)));

					Assert.True(Until(delegate { return Row(c, 1) == "red"; }, 15000), Screen(c));
					Assert.Equal("hello", Row(c, 0));
					// ESC[31m puts the red slot in the low four bits of the cell attribute, the
					// foreground field.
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
					// In Raw mode these bytes are not treated as options: they reach the screen,
					// so the row ends with "ok", and no reply is sent.
					byte[] data = new byte[] { 255, 253, 24, (byte)'o', (byte)'k' };
					s.Write(data, 0, data.Length);
					Assert.True(Until(delegate { return Row(c, 0).EndsWith("ok"); }, 15000), Screen(c));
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
			// This console is never started; Parse is fed directly, so the screen rules are tested
			// without a connection.
			CConsole c = new CConsole("screen", "127.0.0.1", 1, EProtocol.Raw);
			c.Parse("abc\r\ndef\x1b[2;5Hx");
			Assert.Equal("abc", Row(c, 0));
			// ESC[2;5H moves to row 2, column 5 (1-based), leaving a blank between "def" and "x".
			Assert.Equal("def x", Row(c, 1));

			// erase to end of line, cursor moves, erase to start of line
			c.Parse("\x1b[1;2H\x1b[K\x1b[B\x1b[2C\x1b[1K");
			// ESC[1;2H then ESC[K erases from column 2 onward, leaving "a". ESC[B and ESC[2C bring
			// the cursor to row 2, column 4, and ESC[1K blanks columns 1 to 4 of "def x".
			Assert.Equal("a", Row(c, 0));
			Assert.Equal("    x", Row(c, 1));

			// autowrap at the last column
			c.Parse("\x1b[3;79Hxyz");
			// x and y fill columns 79 and 80, so z wraps to column 1 of the next row.
			Assert.Equal("xy", Row(c, 2).Trim());
			Assert.Equal("z", Row(c, 3));

			// colours go to the palette slots, 0 resets them, 7 swaps fore and back
			c.Parse("\x1b[5;1H\x1b[1;32;44mG\x1b[0mN\x1b[7mR");
			Assert.Equal(SPalette.PAL_GREEN | (SPalette.PAL_BLUE << 4) | (SPalette.PAL_BOLD << 8), c.m_Attr[4][0]);
			Assert.Equal(SPalette.PAL_FORE_DEF | (SPalette.PAL_BACK_DEF << 4), c.m_Attr[4][1]);
			Assert.Equal(SPalette.PAL_BACK_DEF | (SPalette.PAL_FORE_DEF << 4), c.m_Attr[4][2]);

			// line feed at the bottom scrolls the whole screen
			c.Parse("\x1b[24;1Hlast\n");
			// Writing "last" on row 24 and then a line feed scrolls once, so "last" ends on index
			// 22 and the old row 2 moves to index 0.
			Assert.Equal("last", Row(c, 22));
			Assert.Equal("    x", Row(c, 0));

			// inside a scroll region only the region scrolls; ESC M scrolls it back down
			c.Parse("\x1b[2J\x1b[1;1Htop\x1b[2;3r\x1b[2;1Hone\r\ntwo\r\nthree");
			// The region is rows 2 to 3. The line feed after "two" scrolls only that region, so
			// "one" is dropped, row 1 keeps "top" and row 4 stays empty.
			Assert.Equal(new string[] { "top", "two", "three", "" }, new string[] { Row(c, 0), Row(c, 1), Row(c, 2), Row(c, 3) });
			c.Parse("\x1b[2;1H\x1bM");
			// ESC M at the region's top line scrolls the region down: row 2 clears, "two" moves to
			// row 3 and "three" leaves.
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
				// The login prompt is drawn on row 0 before any key is typed.
				Assert.Equal("login as:", Row(c, 0));
				foreach (char ch in SshServer.User + "\r" + m_Ssh.Password + "\r")
					c.SetKey(ch);
				// The typed password must not be echoed onto the screen.
				Assert.DoesNotContain(m_Ssh.Password, Screen(c));
				Assert.True(Until(delegate { return Screen(c).Contains("$"); }, 15000), Screen(c));

				foreach (char ch in "echo hi-$((6*7)); stty size\r")
					c.SetKey(ch);
				// The output must show hi-42 on its own row, followed by 24 80, the console's
				// starting size.
				Assert.True(Until(delegate { return Screen(c).Contains("\nhi-42\n24 80\n"); }, 15000), Screen(c));

				c.ClientSize = new System.Drawing.Size(c.ClientSize.Width / 2, c.ClientSize.Height / 2);
				Application.DoEvents();
				// Halving the client area and running DoEvents must shrink the grid; the second
				// stty size checks that the new size reached the server.
				Assert.True(c.m_Rows < 24 && c.m_Cols < 80);
				foreach (char ch in "stty size\r")
					c.SetKey(ch);
				string size = c.m_Rows + " " + c.m_Cols;
				Assert.True(Until(delegate { return Screen(c).Contains("\n" + size + "\n"); }, 15000), Screen(c));

				foreach (char ch in "exit\r")
					c.SetKey(ch);
				Assert.True(Until(delegate { return Screen(c).Contains("Connection closed."); }, 15000), Screen(c));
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
					// Plays a login exchange. A wrong password gets one more line read, and only
					// the user name is returned.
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
					// Each command is echoed back with a new prompt until ReadLine returns null,
					// when the client closes or the 10 s read timeout passes.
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
				// Reads up to '\r', which is not included; null means end of stream or a read
				// timeout (IOException).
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
			Assert.Equal("2", cc.OnPort);
			// Switching to port "2" from "1" turns 1 off before turning 2 on, and OnPort becomes
			// "2".
			Assert.Equal("admin|/bin/portset off 1|/bin/portset on 2|", await sw);

			sw = PlaySwitch("secret");
			Assert.False(cc.Switch("admin", "wrong", "127.0.0.1", ListenPort, "1", "2", false));
			// A refused login makes Switch return false and clears OnPort.
			Assert.Equal("", cc.OnPort);
			Assert.Equal("admin|", await sw);
		}

		#region CMTerminalView jobs
		private Form m_Main;
		private CMControl.CMTerminalView m_View;
		/// <summary>
		/// The arrangement area; the expected bounds in WindowMenuArrangesAllConsoles are derived
		/// from it.
		/// </summary>
		private Rectangle m_Region = new Rectangle(10, 10, 1000, 700);

		/// <summary>Opens n Raw consoles through CMTerminalView.ConsoleConnect; their server ends are returned.</summary>
		private TcpClient[] OpenViewConsoles(int n)
		{
			m_Main = new Form();
			m_View = new CMControl.CMTerminalView();
			m_Main.Controls.Add(m_View);
			m_Main.Show();
			TcpClient[] servers = new TcpClient[n];
			for (int i = 0; i < n; i++)
			{
				CMControl.ConsoleConnectEventArgs e = new CMControl.ConsoleConnectEventArgs();
				e.Title = "port " + i;
				e.HostName = "127.0.0.1";
				e.Port = ListenPort;
				// Protocol 4 is the Raw code, as GetProtocolName("4") shows in SystemRulesTests.
				e.Protocol = 4;
				e.Console = "EXTERNAL";
				m_View.ConsoleConnect(e, m_Region);
				// Each connection is accepted right after its ConsoleConnect, so servers[i] pairs
				// with the i-th console opened.
				servers[i] = m_Listener.AcceptTcpClient();
			}
			Assert.Equal(n, Consoles().Length);
			return servers;
		}

		private CConsole[] Consoles()
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			// The consoles are found as forms owned by the main form.
			foreach (Form f in m_Main.OwnedForms)
				if (f is CConsole)
					list.Add(f);
			return (CConsole[])list.ToArray(typeof(CConsole));
		}

		private void Menu(string text)
		{
			m_View.ExecMenuItem(new MenuItem(text), m_Region);
			Application.DoEvents();
		}

		private void CloseView(TcpClient[] servers)
		{
			foreach (TcpClient s in servers)
				s.Close();
			m_Main.Close();
		}

		[Fact]
		public void WindowMenuArrangesAllConsoles()
		{
			TcpClient[] servers = OpenViewConsoles(3);
			try
			{
				Menu("Cascade");
				CConsole[] c = Consoles();
				for (int i = 0; i < 3; i++)
					Assert.Equal(new Point(10 + 30 * i, 10 + 30 * i), c[i].Location);

				// 3 windows: two bands, two across the top, one full-width below
				Menu("Tile Horizontal");
				// Half of 1000 is 500 and half of 700 is 350, so the third window starts at y = 10
				// + 350 = 360 and spans the full width.
				Assert.Equal(new Rectangle(10, 10, 500, 350), c[0].Bounds);
				Assert.Equal(new Rectangle(510, 10, 500, 350), c[1].Bounds);
				Assert.Equal(new Rectangle(10, 360, 1000, 350), c[2].Bounds);

				Menu("Tile Vertical");
				// Tile Vertical makes two columns: the first holds two 350-high windows, and the
				// second holds one window 700 high at x = 510.
				Assert.Equal(new Rectangle(10, 10, 500, 350), c[0].Bounds);
				Assert.Equal(new Rectangle(10, 360, 500, 350), c[1].Bounds);
				Assert.Equal(new Rectangle(510, 10, 500, 700), c[2].Bounds);

				// Mono under Xvfb reads the window state back from the X server, where nothing iconifies
				// a window, so Minimize All / Restored All are only run here, not checked
				Menu("Minimize All");
				Menu("Restored All");
				Menu("Close All");
				Assert.Empty(Consoles());
				// closing a console ends its session
				servers[0].GetStream().ReadTimeout = 5000;
				Assert.Equal(0, servers[0].GetStream().Read(new byte[1], 0, 1));
			}
			finally
			{
				CloseView(servers);
			}
		}

		[Fact]
		public void CommandSenderSendsToEveryConsole()
		{
			TcpClient[] servers = OpenViewConsoles(2);
			try
			{
				// The minimized console must still receive the commands.
				Consoles()[1].WindowState = FormWindowState.Minimized;
				Color during = Color.Empty;
				System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
				t.Interval = 200;
				// Menu opens the dialog and does not return until it closes, so a timer polls for
				// it and drives it from inside.
				t.Tick += delegate
				{
					Form dlg = null;
					foreach (Form f in Application.OpenForms)
						if (f is CMControl.Dialog.CommandSender)
							dlg = f;
					if (dlg == null)
						return;
					t.Stop();
					// The foreground colour is recorded while the dialog is open, for comparison
					// with CommandFGC below.
					during = Consoles()[1].Config.FontForeColor;
					// character mode: KeyDown and KeyPress of one key both reach the consoles
					object edit = Get(dlg, "txtCharMode");
					Call(edit, "OnKeyDown", new KeyEventArgs(Keys.A));
					Call(edit, "OnKeyPress", new KeyPressEventArgs('a'));
					Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Left));
					// line mode: the line and a carriage return
					((ToolStripButton)Get(dlg, "tabStripButtonLine")).PerformClick();
					((TextBox)Get(dlg, "txtLineMode")).Text = "show port";
					((ToolStripMenuItem)Get(dlg, "cmnCommandLineSend")).PerformClick();
					dlg.Close();
				};
				t.Start();
				Menu("Command Sender");
				t.Dispose();

				Assert.Equal(CMControl.CMTerminalView.CommandFGC.Color, during);
				foreach (TcpClient s in servers)
					Assert.Equal("a\x1b[Dshow port\r", Encoding.ASCII.GetString(Read(s.GetStream(), 14)));
				// After the dialog closes, the console's colour is back to NormalFGC.
				Assert.Equal(CMControl.CMTerminalView.NormalFGC.Color, Consoles()[1].Config.FontForeColor);
			}
			finally
			{
				CloseView(servers);
			}
		}

		[Fact]
		public void CommandSendDialogSendsEachKeyOnceAndALineInLineMode()
		{
			TcpClient[] servers = OpenViewConsoles(1);
			CMControl.Dialog.CMCommandSendDlg dlg = new CMControl.Dialog.CMCommandSendDlg(m_View);
			try
			{
				dlg.Show(m_Main);
				TextBox box = (TextBox)Get(dlg, "TxtSender");
				ToolStripMenuItem sendLine = (ToolStripMenuItem)Get(dlg, "Mnu_SendLine");
				// character mode, as the dialog opens: each key goes out as it is typed, and the
				// menu offers no Send Line that would send the echoed keys again
				Call(dlg, "TxtSender_KeyPress", box, new KeyPressEventArgs('a'));
				// If Send Line were enabled in character mode, clicking it would send "a" again
				// and the read below would not match.
				if (sendLine.Enabled)
					sendLine.PerformClick();
				Call(dlg, "TxtSender_KeyPress", box, new KeyPressEventArgs('b'));
				// line mode: the edited text goes out whole with a newline
				((ToolStripMenuItem)Get(dlg, "Mnu_LineMode")).PerformClick();
				Assert.True(sendLine.Enabled);
				box.Text = "show";
				sendLine.PerformClick();
				// Seven bytes: a and b typed in character mode, then "show" plus a newline in line
				// mode.
				Assert.Equal("abshow\n", Encoding.ASCII.GetString(Read(servers[0].GetStream(), 7)));
			}
			finally
			{
				dlg.Dispose();
				CloseView(servers);
			}
		}

		[Fact]
		public void ExternalTerminalGetsTheAddressOrAsksForItsPath()
		{
			string dir = Path.Combine(Path.GetTempPath(), "cmterm-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			CMControl.CMTerminalView view = new CMControl.CMTerminalView();
			CMControl.ConsoleConnectEventArgs e = new CMControl.ConsoleConnectEventArgs();
			e.HostName = "127.0.0.1";
			e.Port = 7001;
			CMControl.CMSystem.SYSTEM_USE_EXTERNAL_TERMINAL = true;
			// {IP} and {PORT} are filled from the event, and the recorder writes one argument per
			// line.
			CMControl.CMSystem.SYSTEM_EXTERNAL_TERMINAL_OPTION = "-telnet {IP} -P {PORT}";
			try
			{
				CMControl.CMSystem.SYSTEM_EXTERNAL_TERMINAL_PATH = Recorder(dir);
				view.ConsoleConnect(e, m_Region);
				Assert.Equal("-telnet\n127.0.0.1\n-P\n7001\n", Recorded(CMControl.CMSystem.SYSTEM_EXTERNAL_TERMINAL_PATH));
				CMControl.CMSystem.SYSTEM_EXTERNAL_TERMINAL_PATH = "";
				// With an empty path, no program is started and the message asserted here is shown
				// instead.
				Assert.Contains("외부 터미널 프로그램이 설정되어있지 않습니다.", Answer(delegate { view.ConsoleConnect(e, m_Region); }));
			}
			finally
			{
				CMControl.CMSystem.SYSTEM_USE_EXTERNAL_TERMINAL = false;
				view.Dispose();
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void TerminalPreferencesRepaintOpenConsoles()
		{
			TcpClient[] servers = OpenViewConsoles(1);
			// These are static values shared by every view, so they are saved here and restored in
			// finally.
			string name = CMControl.CMTerminalView.Font_Name, size = CMControl.CMTerminalView.Font_Size;
			SolidBrush fg = CMControl.CMTerminalView.NormalFGC, bg = CMControl.CMTerminalView.NormalBGC;
			try
			{
				CConsole c = Consoles()[0];
				int width = c.ClientSize.Width;
				CMControl.CMTerminalView.Font_Name = "DejaVu Sans Mono";
				CMControl.CMTerminalView.Font_Size = "14";
				CMControl.CMTerminalView.NormalFGC = new SolidBrush(Color.Yellow);
				CMControl.CMTerminalView.NormalBGC = new SolidBrush(Color.Navy);
				// ConsoleSetConf applies the new font and colours to the open console: size 14, a
				// wider window, and the default palette slots plus the background set to the new
				// colours.
				m_View.ConsoleSetConf();
				Assert.Equal(14f, c.m_Font.Size);
				Assert.True(c.ClientSize.Width > width);
				Assert.Equal(Color.Yellow, c.m_Palette[SPalette.PAL_FORE_DEF]);
				Assert.Equal(Color.Navy, c.m_Palette[SPalette.PAL_BACK_DEF]);
				Assert.Equal(Color.Navy, c.BackColor);
			}
			finally
			{
				CMControl.CMTerminalView.Font_Name = name;
				CMControl.CMTerminalView.Font_Size = size;
				CMControl.CMTerminalView.NormalFGC = fg;
				CMControl.CMTerminalView.NormalBGC = bg;
				CloseView(servers);
			}
		}
		#endregion
	}
}
