/*
 * Runs one terminal session in a window and shows the server's output on an emulated VT100
 * character screen. Start applies the font and colours and shows the window. For SSH2 it first
 * collects the login on the screen; otherwise it calls Connect, which starts the session on a
 * thread-pool thread. Session events hand their bytes to the window's thread through Post and
 * BeginInvoke, where they are decoded and fed to Parse, which updates the m_Text/m_Attr grid and
 * cursor that OnPaint draws. Keys travel the other way: OnKeyDown and OnKeyPress route through the
 * SetKey overloads to LoginKey or to the session.
 */
using System;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VMTerminal;

namespace Garmeto.Console
{
	/// <summary>
	/// A console window: one Telnet, SSH2 or Raw session through Garmeto.Client.SSH, shown as a
	/// VT100 character screen. Keys typed into it (or handed in through SetKey) go to the server.
	/// An SSH2 console asks for the login and password on its screen before it connects.
	/// </summary>
	public class CConsole : System.Windows.Forms.Form
	{
		#region Fields
		private string m_HostName;
		private int m_Port;
		private EProtocol m_Protocol;
		private Config m_Config = new Config();
		private Garmeto.Client.SSH m_Session;
		/// <summary>
		/// Non-null while the SSH2 login prompt is active; SetKey checks it to decide whether keys
		/// go to LoginKey or to the server.
		/// </summary>
		private ConnectLoginEventArgs m_Login;
		/// <summary>
		/// Holds the login or password being typed; it is emptied after each Enter.
		/// </summary>
		private StringBuilder m_Input = new StringBuilder();
		/// <summary>
		/// Stays false until Start has applied the font, so the resize caused by ChangeFont does
		/// not resize the screen.
		/// </summary>
		private bool m_Started;
		/// <summary>
		/// Set in OnFormClosed so that later session events are not posted to a closed window.
		/// </summary>
		private bool m_Closed;

		// screen: characters and attributes (fore slot | back slot << 4 | modifier << 8)
		internal int m_Rows = 24;
		internal int m_Cols = 80;
		internal char[][] m_Text;
		internal int[][] m_Attr;
		internal int m_Row, m_Col;
		/// <summary>
		/// Set when a character lands in the last column; the cursor stays there until the next
		/// printable character wraps it to the next line.
		/// </summary>
		private bool m_WrapPending;
		/// <summary>
		/// Scroll region as 0-based inclusive rows; LineFeed and ReverseIndex scroll only these
		/// lines.
		/// </summary>
		private int m_Top, m_Bottom;
		/// <summary>
		/// Cursor and attribute stored by ESC 7 or CSI s and restored by ESC 8 or CSI u.
		/// </summary>
		private int m_SaveRow, m_SaveCol, m_SaveAttr;
		internal int m_CurAttr = DEF_ATTR;
		/// <summary>
		/// While set, the fore and back slots stored in m_CurAttr are already swapped; Sgr undoes
		/// and redoes the swap.
		/// </summary>
		private bool m_Reverse;
		/// <summary>
		/// Set by CSI ?1h, cleared by CSI ?1l or ESC c; it switches the cursor keys from ESC [ to
		/// ESC O.
		/// </summary>
		private bool m_AppCursor;
		internal Color[] m_Palette = new Color[SPalette.PAL_COL_END];

		// parser: 0 text, 1 after ESC, 2 in CSI, 3 in OSC, 4 charset byte to skip
		private int m_State;
		/// <summary>
		/// Parameter characters of the current CSI sequence; they are kept across Parse calls so a
		/// sequence split between two received chunks still completes.
		/// </summary>
		private StringBuilder m_Param = new StringBuilder();
		/// <summary>
		/// A single Decoder keeps a multibyte character split across two chunks, which a fresh
		/// decode of each chunk would garble.
		/// </summary>
		private Decoder m_Decoder = Encoding.Default.GetDecoder();

		internal Font m_Font;
		private Font m_BoldFont;
		/// <summary>
		/// Starting cell size; with it, the 641 by 336 client area set in InitializeComponent fits
		/// 80 columns and 24 rows.
		/// </summary>
		private float m_CellW = 8;
		private int m_CellH = 14;

		/// <summary>
		/// Blank-cell attribute: default fore slot in bits 0 to 3, default back slot in bits 4 to
		/// 7, no modifier.
		/// </summary>
		private const int DEF_ATTR = SPalette.PAL_FORE_DEF | (SPalette.PAL_BACK_DEF << 4);
		#endregion

		/// <summary>
		/// Fills the eight ANSI colour slots; the default and cursor slots are filled later by
		/// ChangeColor. SetScreenSize allocates the initial 24 by 80 grid, so Parse can run before
		/// Start.
		/// </summary>
		public CConsole(string title, string hostName, int port, EProtocol protocol)
		{
			m_HostName = hostName;
			m_Port = port;
			m_Protocol = protocol;
			InitializeComponent();
			this.Text = title;
			m_Palette[SPalette.PAL_BLACK] = Color.Black;
			m_Palette[SPalette.PAL_RED] = Color.FromArgb(205, 0, 0);
			m_Palette[SPalette.PAL_GREEN] = Color.FromArgb(0, 205, 0);
			m_Palette[SPalette.PAL_YELLOW] = Color.FromArgb(205, 205, 0);
			m_Palette[SPalette.PAL_BLUE] = Color.FromArgb(0, 0, 238);
			m_Palette[SPalette.PAL_MAGENTA] = Color.FromArgb(205, 0, 205);
			m_Palette[SPalette.PAL_CYAN] = Color.FromArgb(0, 205, 205);
			m_Palette[SPalette.PAL_WHITE] = Color.FromArgb(229, 229, 229);
			SetScreenSize(m_Rows, m_Cols);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CConsole
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(641, 336);
			this.DoubleBuffered = true;
			this.KeyPreview = true;
			this.Name = "CConsole";
			this.ShowInTaskbar = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
		}

		#region Properties
		public string HostName
		{
			get { return m_HostName; }
		}

		public int Port
		{
			get { return m_Port; }
		}

		public Config Config
		{
			get { return m_Config; }
		}
		#endregion

		#region Session
		/// <summary>
		/// Applies the Config, shows the window and starts the session (for SSH2 after the login
		/// has been typed).
		/// </summary>
		public void Start()
		{
			// ChangeFont resizes the client area, which raises OnResize; m_Started is still false
			// here, so that resize leaves the screen size alone.
			ChangeFont(m_Config.FontName, m_Config.FontSize, FontStyle.Regular);
			ChangeColor(m_Config.FontForeColor, m_Config.FontBackColor);
			m_Started = true;
			Show();
			// SSH2 waits for LoginKey to collect a login and password and call Connect; Telnet and
			// Raw connect at once.
			if (m_Protocol == EProtocol.Ssh2)
			{
				m_Login = new ConnectLoginEventArgs();
				Write("login as: ");
			}
			else
				Connect();
		}

		private void Connect()
		{
			m_Session = new Garmeto.Client.SSH();
			m_Session.Hostname = m_HostName;
			m_Session.Port = m_Port;
			if (m_Protocol == EProtocol.Ssh2)
				m_Session.Protocol = Garmeto.Client.SSH.SupportedProtocols.SSH2;
			else if (m_Protocol == EProtocol.Raw)
				m_Session.Protocol = Garmeto.Client.SSH.SupportedProtocols.Raw;
			else
				m_Session.Protocol = Garmeto.Client.SSH.SupportedProtocols.Telnet;
			m_Session.TerminalType = "vt100";
			m_Session.Columns = m_Cols;
			m_Session.Rows = m_Rows;
			// Rounds TimeOut up to whole thousands and never below 1: 2500 gives 3, 1000 gives 1,
			// 0 gives 1.
			m_Session.Timeout = (short)Math.Max(1, (m_Config.TimeOut + 999) / 1000);
			if (m_Login != null)
			{
				m_Session.Login = m_Login.LoginID;
				m_Session.Password = m_Login.Password;
				m_Session.Authentication = Garmeto.Client.SSH.Authentications.Password;
				// Clearing m_Login ends the prompt, so from now on SetKey sends keys to the
				// server.
				m_Login = null;
			}
			m_Session.DataReceivedEvent += new Garmeto.Client.SSH.DataReceivedDelegate(Session_DataReceived);
			m_Session.ConnectedEvent += new Garmeto.Client.SSH.ConnectedDelegate(Session_Connected);
			m_Session.DisconnectedEvent += new Garmeto.Client.SSH.DisconnectedDelegate(Session_Disconnected);
			// The worker captures this local, so Connect runs on this session object even if
			// m_Session is replaced later. Connecting on a pool thread keeps the window
			// responsive.
			Garmeto.Client.SSH session = m_Session;
			ThreadPool.QueueUserWorkItem(delegate(object o) { session.Connect(); });
		}

		private bool IsConnected
		{
			get { return m_Session != null && m_Session.State == Garmeto.Client.SSH.States.Connected; }
		}

		private void Session_DataReceived(object sender, Garmeto.Client.SSH.DataReceivedArgs e)
		{
			UserReceivedEventArgs args = new UserReceivedEventArgs();
			args.Data = m_Session.ReceiveData();
			if (args.Data.Length > 0)
				Post(args);
		}

		private void Session_Connected(object sender, Garmeto.Client.SSH.ConnectedArgs e)
		{
			// A failed connect puts its message on the screen.
			if (e.Error != null)
				PostText("\r\n" + e.Error.Message + "\r\n");
		}

		private void Session_Disconnected(object sender, EventArgs e)
		{
			PostText("\r\nConnection closed.\r\n");
		}

		private void PostText(string s)
		{
			UserReceivedEventArgs args = new UserReceivedEventArgs();
			args.Data = Encoding.Default.GetBytes(s);
			Post(args);
		}

		/// <summary>
		/// Hands received data to the window's thread.
		/// </summary>
		private void Post(UserReceivedEventArgs args)
		{
			try
			{
				// The session's events can arrive off the window's thread, so the data is
				// marshalled to it with BeginInvoke. If the handle goes away between this check
				// and the call, BeginInvoke throws InvalidOperationException, and the data is
				// dropped.
				if (!m_Closed && IsHandleCreated)
					BeginInvoke(new UserReceivedDelegate(Console_UserReceived), new object[] { this, args });
			}
			catch (InvalidOperationException)
			{
			}
		}

		private void Console_UserReceived(object sender, UserReceivedEventArgs e)
		{
			// Sizes the buffer to the decoder's count, so trailing bytes of an incomplete
			// character stay in the decoder and are finished with the next chunk.
			char[] c = new char[m_Decoder.GetCharCount(e.Data, 0, e.Data.Length)];
			m_Decoder.GetChars(e.Data, 0, e.Data.Length, c, 0);
			Write(new string(c));
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Setting m_Closed before disconnecting stops the DisconnectedEvent text from being
			// posted to a closed window. Disconnect runs on a pool thread, off the window's
			// thread.
			m_Closed = true;
			if (m_Session != null)
			{
				Garmeto.Client.SSH session = m_Session;
				ThreadPool.QueueUserWorkItem(delegate(object o) { session.Disconnect(); });
			}
			base.OnFormClosed(e);
		}
		#endregion

		#region Keys
		/// <summary>
		/// Sends one byte (a key's character code).
		/// </summary>
		public void SetKey(int key)
		{
			// Keys typed during the login prompt are collected locally. Afterwards they are sent
			// only while connected; otherwise they are dropped. The cast keeps the low 8 bits, so
			// 0x141 sends 0x41.
			if (m_Login != null)
				LoginKey((char)key);
			else if (IsConnected)
				m_Session.Send(new byte[] { (byte)key });
		}

		public void SetKey(char c)
		{
			if (m_Login != null)
				LoginKey(c);
			else if (IsConnected)
				m_Session.Send(c.ToString());
		}

		public void SetKey(KeyPressEventArgs e)
		{
			SetKey(e.KeyChar);
		}

		/// <summary>
		/// Sends the VT100 sequence of a key that gives no character (cursor, editing and
		/// function keys); keys with a character come through SetKey(KeyPressEventArgs).
		/// </summary>
		public void SetKey(KeyEventArgs e)
		{
			string s = null;
			// Cursor keys follow the mode set by CSI ?1h/l: Up sends ESC [ A normally and ESC O A
			// in application mode.
			string cur = m_AppCursor ? "\x1bO" : "\x1b[";
			switch (e.KeyCode)
			{
				case Keys.Up: s = cur + "A"; break;
				case Keys.Down: s = cur + "B"; break;
				case Keys.Right: s = cur + "C"; break;
				case Keys.Left: s = cur + "D"; break;
				case Keys.Home: s = "\x1b[1~"; break;
				case Keys.Insert: s = "\x1b[2~"; break;
				case Keys.Delete: s = "\x1b[3~"; break;
				case Keys.End: s = "\x1b[4~"; break;
				case Keys.PageUp: s = "\x1b[5~"; break;
				case Keys.PageDown: s = "\x1b[6~"; break;
				case Keys.F1: s = "\x1bOP"; break;
				case Keys.F2: s = "\x1bOQ"; break;
				case Keys.F3: s = "\x1bOR"; break;
				case Keys.F4: s = "\x1bOS"; break;
			}
			// Keys not listed leave s null and send nothing. During the login prompt these keys
			// are ignored.
			if (s != null && m_Login == null && IsConnected)
				m_Session.Send(s);
		}

		/// <summary>
		/// Collects the SSH2 login and password typed on the screen (the password is not shown),
		/// then connects.
		/// </summary>
		private void LoginKey(char c)
		{
			// Decided before m_Input changes: LoginID stays null until the first Enter. An empty
			// first Enter still sets it to "", so the next line is taken as the password.
			bool typingLogin = m_Login.LoginID == null;
			if (c == '\r' || c == '\n')
			{
				Write("\r\n");
				if (typingLogin)
				{
					m_Login.LoginID = m_Input.ToString();
					Write("password: ");
				}
				else
				{
					m_Login.Password = m_Input.ToString();
					Connect();
				}
				// Both branches end with an empty buffer for the next field.
				m_Input.Length = 0;
			}
			else if (c == '\b')
			{
				if (m_Input.Length > 0)
				{
					m_Input.Length--;
					// Only the login is echoed, so only its erase is drawn. A backspace on an
					// empty buffer does nothing.
					if (typingLogin)
						Write("\b \b");
				}
			}
			else if (c >= ' ')
			{
				m_Input.Append(c);
				if (typingLogin)
					Write(c.ToString());
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Treats every key as input, so Tab, arrows and the like reach OnKeyDown instead of
			// moving focus.
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			SetKey(e);
			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			SetKey(e);
			e.Handled = true;
			base.OnKeyPress(e);
		}
		#endregion

		#region Font / colour / size
		public void ChangeFont(string fontName, int size, FontStyle style)
		{
			m_Config.FontName = fontName;
			m_Config.FontSize = size;
			m_Font = new Font(fontName, size, style);
			m_BoldFont = new Font(m_Font, style | FontStyle.Bold);
			Graphics g = CreateGraphics();
			// The cell width is the typographic width of one glyph, which is correct for
			// monospaced fonts. Cells are placed at fractional x positions, and OnPaint widens
			// fills by a pixel to close the gaps.
			m_CellW = g.MeasureString("G", m_Font, 100, StringFormat.GenericTypographic).Width;
			g.Dispose();
			m_CellH = m_Font.Height;
			// One extra pixel of width lets the last column's widened fill fit.
			ClientSize = new Size((int)(m_CellW * m_Cols) + 1, m_CellH * m_Rows);
			Invalidate();
		}

		/// <summary>
		/// Sets the default colours; the cursor shows them swapped.
		/// </summary>
		public void ChangeColor(Color fore, Color back)
		{
			m_Config.FontForeColor = fore;
			m_Config.FontBackColor = back;
			m_Palette[SPalette.PAL_FORE_DEF] = fore;
			m_Palette[SPalette.PAL_BACK_DEF] = back;
			m_Palette[SPalette.PAL_CUR_FORE] = back;
			m_Palette[SPalette.PAL_CUR_BACK] = fore;
			BackColor = back;
			Invalidate();
		}

		/// <summary>
		/// With SendResize the screen takes the rows and columns that fit the window and the
		/// server is told the new size.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (!m_Started || !m_Config.SendResize || WindowState == FormWindowState.Minimized)
				return;
			// Whole cells that fit the client area: 336 by 641 with 14 by 8 cells gives 24 rows
			// and 80 columns. Minimized windows are skipped because they would collapse the screen
			// to 1 by 1.
			int rows = Math.Max(1, ClientSize.Height / m_CellH);
			int cols = Math.Max(1, (int)(ClientSize.Width / m_CellW));
			if (rows == m_Rows && cols == m_Cols)
				return;
			SetScreenSize(rows, cols);
			if (IsConnected)
				m_Session.Send(rows, cols);
			Invalidate();
		}

		private void SetScreenSize(int rows, int cols)
		{
			// keep the cursor's line on the screen: lines that no longer fit go off the top
			int shift = m_Text == null ? 0 : Math.Max(0, m_Row - rows + 1);
			// Each new row starts blank, then takes the overlapping part of old row r + shift.
			// m_Rows and m_Cols still hold the old size here, so they must be updated only after
			// the copy. Example: shrinking from 24 to 20 rows with the cursor on row 22 gives
			// shift 3; new row 0 is old row 3, and the cursor ends on row 19.
			char[][] text = new char[rows][];
			int[][] attr = new int[rows][];
			for (int r = 0; r < rows; r++)
			{
				text[r] = new char[cols];
				attr[r] = new int[cols];
				ClearCells(text[r], attr[r], 0, cols);
				if (m_Text != null && r + shift < m_Rows)
				{
					Array.Copy(m_Text[r + shift], text[r], Math.Min(cols, m_Cols));
					Array.Copy(m_Attr[r + shift], attr[r], Math.Min(cols, m_Cols));
				}
			}
			m_Text = text;
			m_Attr = attr;
			m_Rows = rows;
			m_Cols = cols;
			m_Row = Math.Min(m_Row - shift, rows - 1);
			m_Col = Math.Min(m_Col, cols - 1);
			// Any scroll region is reset to the whole new screen.
			m_Top = 0;
			m_Bottom = rows - 1;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Drawing goes cell by cell: the background is filled unless it is the default, which
			// BackColor already paints, and then the glyph is drawn unless the cell is a space.
			for (int r = 0; r < m_Rows; r++)
			{
				for (int c = 0; c < m_Cols; c++)
				{
					int attr = m_Attr[r][c];
					int fore = attr & 0xF, back = (attr >> 4) & 0xF;
					// The cursor cell is drawn with the cursor slots, which ChangeColor sets to
					// the default colours swapped.
					if (r == m_Row && c == m_Col)
					{
						fore = SPalette.PAL_CUR_FORE;
						back = SPalette.PAL_CUR_BACK;
					}
					float x = c * m_CellW, y = r * m_CellH;
					if (back != SPalette.PAL_BACK_DEF)
					{
						using (SolidBrush b = new SolidBrush(m_Palette[back]))
							g.FillRectangle(b, x, y, m_CellW + 1, m_CellH);
					}
					char ch = m_Text[r][c];
					if (ch == ' ')
						continue;
					Color col = m_Palette[fore];
					// Dim halves each channel: red (205, 0, 0) becomes (102, 0, 0).
					if ((attr >> 8) == SPalette.PAL_DIM)
						col = Color.FromArgb(col.R / 2, col.G / 2, col.B / 2);
					using (SolidBrush b = new SolidBrush(col))
						g.DrawString(ch.ToString(), (attr >> 8) == SPalette.PAL_BOLD ? m_BoldFont : m_Font, b, x, y, StringFormat.GenericTypographic);
				}
			}
		}
		#endregion

		#region VT100 screen
		private void Write(string s)
		{
			Parse(s);
			Invalidate();
		}

		internal void Parse(string s)
		{
			// m_State persists between calls, so an escape sequence cut between two chunks
			// continues in the next call.
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				switch (m_State)
				{
					case 0:
						// Tab moves to the next multiple of 8, capped at the last column: column 5
						// goes to 8, column 8 to 16, and column 75 of 80 to 79. Other control
						// characters below space are ignored.
						if (c == '\x1b') m_State = 1;
						else if (c == '\r') { m_Col = 0; m_WrapPending = false; }
						else if (c == '\n' || c == '\v' || c == '\f') LineFeed();
						else if (c == '\b') { if (m_Col > 0) m_Col--; m_WrapPending = false; }
						else if (c == '\t') m_Col = Math.Min(m_Cols - 1, (m_Col / 8 + 1) * 8);
						else if (c >= ' ') PutChar(c);
						break;
					case 1:
						m_State = 0;
						// The byte after ESC picks the next state or a single action. Unknown
						// bytes return to text, so ESC \ ending an OSC is absorbed here.
						if (c == '[') { m_State = 2; m_Param.Length = 0; }
						else if (c == ']') m_State = 3;
						else if (c == '(' || c == ')' || c == '#') m_State = 4;
						else if (c == '7' || c == '8')
						{
							SaveCursorPosEventArgs sc = new SaveCursorPosEventArgs();
							sc.IsSave = c == '7';
							SaveCursor(sc);
						}
						else if (c == 'D') LineFeed();
						else if (c == 'E') { m_Col = 0; LineFeed(); }
						else if (c == 'M') ReverseIndex();
						else if (c == 'c') Reset();
						break;
					case 2:
						// Digits, ';' and '?' build the parameter string, and a final byte from
						// '@' to '~' dispatches it. ESC aborts the sequence; other bytes are
						// ignored.
						if ((c >= '0' && c <= '9') || c == ';' || c == '?') m_Param.Append(c);
						else if (c >= '@' && c <= '~') { m_State = 0; Csi(c, m_Param.ToString()); }
						else if (c == '\x1b') m_State = 1;
						break;
					case 3:
						// OSC text such as window titles is skipped until BEL or ESC.
						if (c == '\a') m_State = 0;
						else if (c == '\x1b') m_State = 1;
						break;
					// State 4 drops the one byte after ESC (, ESC ) or ESC #.
					default:
						m_State = 0;
						break;
				}
			}
		}

		private void Csi(char c, string p)
		{
			if (p.StartsWith("?"))
			{
				// private modes: only cursor key mode (1) changes what the keys send
				if ((c == 'h' || c == 'l') && p == "?1")
					m_AppCursor = c == 'h';
				return;
			}
			int cnt;
			// A '?' prefix has already returned above, so only plain numeric parameters arrive
			// here.
			int[] args = VMCommand.GetParam(p.ToCharArray(), out cnt);
			// A count of 0 counts as 1, so CSI 0 A moves up one row like CSI A.
			int n = Math.Max(1, args[0]);
			MoveCursorEventArgs mv = new MoveCursorEventArgs();
			EraseScreenEventArgs er = new EraseScreenEventArgs();
			switch (c)
			{
				case 'A': mv.Type = CMoveType.Up; mv.Postition = n; MoveCursor(mv); break;
				case 'B': mv.Type = CMoveType.Down; mv.Postition = n; MoveCursor(mv); break;
				case 'C': mv.Type = CMoveType.Forward; mv.Postition = n; MoveCursor(mv); break;
				case 'D': mv.Type = CMoveType.Back; mv.Postition = n; MoveCursor(mv); break;
				case 'H':
				case 'f':
					mv.Type = CMoveType.Absolute;
					mv.Y = n;
					mv.X = cnt > 1 ? Math.Max(1, args[1]) : 1;
					MoveCursor(mv);
					break;
				case 'G': mv.Type = CMoveType.Absolute; mv.Y = m_Row + 1; mv.X = n; MoveCursor(mv); break;
				case 'd': mv.Type = CMoveType.Absolute; mv.Y = n; mv.X = m_Col + 1; MoveCursor(mv); break;
				case 'J':
					// Parameter 1 erases up to the cursor, 2 erases everything, and any other
					// value erases from the cursor on.
					er.EraseType = args[0] == 1 ? EraseMode.ToStartOfScreen : args[0] == 2 ? EraseMode.EntireScreen : EraseMode.ToEndOfScreen;
					EraseScreen(er);
					break;
				case 'K':
					er.EraseType = args[0] == 1 ? EraseMode.ToStartOfLine : args[0] == 2 ? EraseMode.EntireLine : EraseMode.ToEndOfLine;
					EraseScreen(er);
					break;
				case 'm':
					for (int i = 0; i < cnt; i++)
						Sgr(args[i]);
					break;
				case 'r':
					// The 1-based rows become 0-based, and the bottom is capped at the screen.
					// "5;20" gives rows 4 to 19. A missing or 0 bottom means the last row. A
					// region with top not above bottom, as "20;5", is ignored.
					int top = Math.Max(1, args[0]) - 1;
					int bottom = cnt > 1 && args[1] > 0 ? Math.Min(args[1], m_Rows) - 1 : m_Rows - 1;
					if (top < bottom)
					{
						m_Top = top;
						m_Bottom = bottom;
						m_Row = 0;
						m_Col = 0;
						m_WrapPending = false;
					}
					break;
				case 's':
				case 'u':
					SaveCursorPosEventArgs sc = new SaveCursorPosEventArgs();
					sc.IsSave = c == 's';
					SaveCursor(sc);
					break;
			}
		}

		/// <summary>
		/// Select graphic rendition: modifiers go to the SPalette modifier slots, ANSI colours
		/// 30-37 / 40-47 to the colour slots PAL_BLACK..PAL_WHITE.
		/// </summary>
		private void Sgr(int n)
		{
			// Unpacks the fore, back and modifier slots. If reverse is on, the stored colours are
			// swapped back first, so codes like 31 or 49 act on the logical colours.
			int fore = m_CurAttr & 0xF, back = (m_CurAttr >> 4) & 0xF, mod = m_CurAttr >> 8;
			if (m_Reverse)
			{
				int t = fore; fore = back; back = t;
			}
			// Only one modifier is kept: 1 followed by 2 leaves dim only. Unknown codes leave the
			// attribute as it was.
			if (n == 0) { fore = SPalette.PAL_FORE_DEF; back = SPalette.PAL_BACK_DEF; mod = SPalette.PAL_DEF; m_Reverse = false; }
			else if (n == 1) mod = SPalette.PAL_BOLD;
			else if (n == 2) mod = SPalette.PAL_DIM;
			else if (n == 22) mod = SPalette.PAL_DEF;
			else if (n == 7) m_Reverse = true;
			else if (n == 27) m_Reverse = false;
			else if (n >= 30 && n <= 37) fore = SPalette.PAL_BLACK + n - 30;
			else if (n == 39) fore = SPalette.PAL_FORE_DEF;
			else if (n >= 40 && n <= 47) back = SPalette.PAL_BLACK + n - 40;
			else if (n == 49) back = SPalette.PAL_BACK_DEF;
			// The swap is reapplied so the stored attribute shows the reversed colours. After 7
			// then 31, for example, red ends up in the back slot.
			if (m_Reverse)
			{
				int t = fore; fore = back; back = t;
			}
			m_CurAttr = fore | (back << 4) | (mod << 8);
		}

		private void PutChar(char c)
		{
			// Deferred wrap: with 80 columns, a character at column 79 sets the flag, and the next
			// character goes to column 0 of the following line, scrolling if needed.
			if (m_WrapPending)
			{
				m_Col = 0;
				LineFeed();
			}
			m_Text[m_Row][m_Col] = c;
			m_Attr[m_Row][m_Col] = m_CurAttr;
			if (m_Col == m_Cols - 1)
				m_WrapPending = true;
			else
				m_Col++;
		}

		private void MoveCursor(MoveCursorEventArgs e)
		{
			m_WrapPending = false;
			switch (e.Type)
			{
				case CMoveType.Absolute:
					m_Row = Math.Min(Math.Max(0, e.Y), m_Rows - 1);
					m_Col = Math.Min(Math.Max(0, e.X), m_Cols - 1);
					break;
				case CMoveType.Up:
					// Up stops at the region top when the cursor is inside or below the region,
					// otherwise at row 0. With top 5 and row 8, CSI 10 A lands on row 5.
					m_Row = Math.Max(m_Row >= m_Top ? m_Top : 0, m_Row - e.Postition);
					break;
				case CMoveType.Down:
					// Down mirrors Up: it stops at the region bottom from inside or above the
					// region, otherwise at the last row.
					m_Row = Math.Min(m_Row <= m_Bottom ? m_Bottom : m_Rows - 1, m_Row + e.Postition);
					break;
				case CMoveType.Forward:
					m_Col = Math.Min(m_Cols - 1, m_Col + e.Postition);
					break;
				case CMoveType.Back:
					m_Col = Math.Max(0, m_Col - e.Postition);
					break;
			}
		}

		private void EraseScreen(EraseScreenEventArgs e)
		{
			switch (e.EraseType)
			{
				case EraseMode.ToEndOfScreen:
					ClearCells(m_Text[m_Row], m_Attr[m_Row], m_Col, m_Cols);
					for (int r = m_Row + 1; r < m_Rows; r++)
						ClearCells(m_Text[r], m_Attr[r], 0, m_Cols);
					break;
				case EraseMode.ToStartOfScreen:
					// The start-of-screen and start-of-line erases include the cursor cell, since
					// ClearCells stops before its end index.
					ClearCells(m_Text[m_Row], m_Attr[m_Row], 0, m_Col + 1);
					for (int r = 0; r < m_Row; r++)
						ClearCells(m_Text[r], m_Attr[r], 0, m_Cols);
					break;
				case EraseMode.EntireScreen:
					for (int r = 0; r < m_Rows; r++)
						ClearCells(m_Text[r], m_Attr[r], 0, m_Cols);
					break;
				case EraseMode.ToEndOfLine:
					ClearCells(m_Text[m_Row], m_Attr[m_Row], m_Col, m_Cols);
					break;
				case EraseMode.ToStartOfLine:
					ClearCells(m_Text[m_Row], m_Attr[m_Row], 0, m_Col + 1);
					break;
				case EraseMode.EntireLine:
					ClearCells(m_Text[m_Row], m_Attr[m_Row], 0, m_Cols);
					break;
			}
		}

		private static void ClearCells(char[] text, int[] attr, int from, int to)
		{
			// Clears cells from "from" up to but not including "to".
			for (int c = from; c < to; c++)
			{
				text[c] = ' ';
				attr[c] = DEF_ATTR;
			}
		}

		private void SaveCursor(SaveCursorPosEventArgs e)
		{
			if (e.IsSave)
			{
				m_SaveRow = m_Row;
				m_SaveCol = m_Col;
				m_SaveAttr = m_CurAttr;
			}
			else
			{
				// Clamped because the screen may have shrunk since the save.
				m_Row = Math.Min(m_SaveRow, m_Rows - 1);
				m_Col = Math.Min(m_SaveCol, m_Cols - 1);
				m_CurAttr = m_SaveAttr;
				m_WrapPending = false;
			}
		}

		/// <summary>
		/// Moves down a line; at the bottom of the scroll region the region scrolls up.
		/// </summary>
		private void LineFeed()
		{
			m_WrapPending = false;
			// At the region bottom the region scrolls. Below the region the cursor moves down to
			// the last row and never scrolls.
			if (m_Row == m_Bottom)
				Scroll(m_Top, m_Bottom);
			else if (m_Row < m_Rows - 1)
				m_Row++;
		}

		private void ReverseIndex()
		{
			m_WrapPending = false;
			if (m_Row == m_Top)
				Scroll(m_Bottom, m_Top);
			else if (m_Row > 0)
				m_Row--;
		}

		/// <summary>
		/// Drops line "from", moves the lines between one step towards it and clears line "to".
		/// </summary>
		private void Scroll(int from, int to)
		{
			// Scroll(top, bottom) moves lines up for LineFeed; Scroll(bottom, top) moves them down
			// for ReverseIndex.
			int step = from < to ? 1 : -1;
			char[] text = m_Text[from];
			int[] attr = m_Attr[from];
			// Row arrays are moved by reference, and the dropped row's arrays are cleared and
			// reused as the new blank line, so nothing is allocated.
			for (int r = from; r != to; r += step)
			{
				m_Text[r] = m_Text[r + step];
				m_Attr[r] = m_Attr[r + step];
			}
			ClearCells(text, attr, 0, m_Cols);
			m_Text[to] = text;
			m_Attr[to] = attr;
		}

		private void Reset()
		{
			// ESC c clears the screen, attributes, modes and scroll region; the size and palette
			// are kept.
			m_CurAttr = DEF_ATTR;
			m_Reverse = false;
			m_AppCursor = false;
			m_Top = 0;
			m_Bottom = m_Rows - 1;
			m_Row = 0;
			m_Col = 0;
			m_WrapPending = false;
			for (int r = 0; r < m_Rows; r++)
				ClearCells(m_Text[r], m_Attr[r], 0, m_Cols);
		}
		#endregion
	}

} //namespace
