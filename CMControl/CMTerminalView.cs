/*
 * Keeps a background picture centred in the control and manages a set of terminal windows. It
 * opens a connection either by launching a configured external program or by creating a CConsole
 * window. It then cascades or tiles those windows, minimizes, restores, recolours and closes them,
 * and broadcasts keys and text to them. No window list is kept: each operation rescans the parent
 * form's owned forms and picks those whose ToString text contains the CConsole type name. The
 * static brushes and font settings feed new windows and recolouring, and ConsoleConnect, OnCascade
 * and GetMaxCascade share the cascade counter and RectSize.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using Garmeto.Console;
using CMControl.Library;
using CMControl.Dialog;


namespace CMControl
{
    /// <summary>
    /// Every method except the constructor, Dispose and the resize handler reads
    /// this.ParentForm.OwnedForms, so the control must already sit on a form; a null ParentForm
    /// throws NullReferenceException.
    /// </summary>
    public class CMTerminalView : System.Windows.Forms.UserControl
    {        

        public static object m_objParent = null;
        /// <summary>
        /// Only the Color of these brushes is read. The normal pair sets the text colours of new
        /// consoles, is reapplied by ConsoleSetConf and restores windows when command mode ends.
        /// They are static, so every instance of the control shares them.
        /// </summary>
        public static SolidBrush NormalFGC = new SolidBrush(Color.White);
        public static SolidBrush NormalBGC = new SolidBrush(Color.Black);
        /// <summary>
        /// Colours applied to every console only while the command sender dialog is open;
        /// SetTerimalMode(false) switches back to the normal pair.
        /// </summary>
        public static SolidBrush CommandFGC = new SolidBrush(Color.LightGray);
        public static SolidBrush CommandBGC = new SolidBrush(Color.Black);
        public static string Font_Name = "Courier New";
        /// <summary>
        /// Kept as a string and parsed with Int32.Parse wherever it is used, so it must hold a
        /// whole number. ConsoleConnect and OnCascade catch a bad value, but ConsoleSetConf lets
        /// the exception reach its caller.
        /// </summary>
        public static string Font_Size = "9";


        /// <summary>
        /// Step index of the next cascade position; each step shifts a window 30 pixels right and
        /// down from the region's corner. It wraps to 0 when it reaches GetMaxCascade, and
        /// OnCascade resets it before rearranging.
        /// </summary>
        private int m_nCascadeCount = 0;
        /// <summary>
        /// Limit on open built-in consoles. Every CConsole owned by the parent form counts, whether
        /// or not this control opened it.
        /// </summary>
        private int MAX_CONSOLE_CNT = 64;        
        /// <summary>
        /// Written by GetMaxCascade as the default console size plus 30 pixels each way; OnCascade
        /// gives this size to every window it places.
        /// </summary>
        internal System.Drawing.Size RectSize;
        /// <summary>
        /// Designer picture of 731 by 479 pixels, the size the resize handler centres.
        /// </summary>
        private System.Windows.Forms.PictureBox MainBG;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Timer ConsoleCheckTimer;


        public ArrayList ConsoleList;

        public CMTerminalView()
        {
            ConsoleList = new ArrayList();
            InitializeComponent();

            ConsoleCheckTimer.Interval = 1000;
        }
        /// <summary>
        /// The components container owns the check timer, so disposing it disposes the timer too.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
  
        /// <summary>
        /// Designer setup: loads the background image from the control's resources, sets a fixed
        /// 848 by 600 size with no auto scaling, and wires SizeChanged so the picture is recentred.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMTerminalView));
            this.MainBG = new System.Windows.Forms.PictureBox();
            this.ConsoleCheckTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.MainBG)).BeginInit();
            this.SuspendLayout();
            // 
            // MainBG
            // 
            this.MainBG.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("MainBG.BackgroundImage")));
            this.MainBG.Location = new System.Drawing.Point(0, 0);
            this.MainBG.Name = "MainBG";
            this.MainBG.Size = new System.Drawing.Size(731, 479);
            this.MainBG.TabIndex = 2;
            this.MainBG.TabStop = false;
            // 
            // CMTerminalView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(149)))), ((int)(((byte)(177)))), ((int)(((byte)(226)))));
            this.Controls.Add(this.MainBG);
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.Name = "CMTerminalView";
            this.Size = new System.Drawing.Size(848, 600);
            this.SizeChanged += new System.EventHandler(this.CMTerminalView_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.MainBG)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Centres the picture on each axis where the control is larger than it. At the designer
        /// size of 848 by 600, x = (848 - 731) / 2 = 58 and y = (600 - 479) / 2 = 60. On an axis
        /// where the control is smaller, the offset stays 0, so the picture is pinned to the
        /// top-left edge and clipped.
        /// </summary>
        private void CMTerminalView_SizeChanged(object sender, EventArgs e)
        {            
            int x = 0;
            int y = 0;  

            if(this.Size.Height > 479)
            {
                y =(this.Size.Height - 479)/2;
            }
            if(this.Size.Width > 731)
            {
                x = (this.Size.Width - 731)/2;
            }

            this.MainBG.Location = new System.Drawing.Point(x,y);
        }


        // 터미널(콘솔) 연결(Point To Point 방식)
        private bool IsExists(ConsoleConnectEventArgs e)
        {
            // Matches on host name (case-sensitive Equals) and port together. The loop does not
            // stop at the first match, but the result is the same.
            bool isExists = false;

            for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
            {
                // Windows are recognised by the type's full name appearing in their ToString text,
                // not by a type check; the same test recurs in every scan below.
                if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                    continue;                
                Garmeto.Console.CConsole console = (Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i];                
                if (e.HostName.Equals(console.HostName) && e.Port == console.Port)
                    isExists = true;
            }

            return isExists;
        }


        /// <summary>
        /// In built-in mode the order is: check the window cap, refuse a duplicate, map the
        /// protocol, build and configure the window, place it on the cascade, start it, then
        /// advance the counter. Region is the screen area the cascade starts from.
        /// </summary>
        public void ConsoleConnect(ConsoleConnectEventArgs e, System.Drawing.Rectangle Region)
        {
            if (CMSystem.SYSTEM_USE_EXTERNAL_TERMINAL)
            {
                ExecExternalTerm(e);
            }
            else
            {                
                int cnt = 0;
                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;

                    cnt++;
                }

                // With 64 console windows already owned, the next request only shows a warning and
                // opens nothing.
                if (cnt >= MAX_CONSOLE_CNT)
                {
                    MessageBox.Show("연결가능 터미널 연결 개수를 초과하였습니다.", "VTS Manager", 
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // A duplicate host and port is refused only when Console is null or "DEVICE". Any
                // other value, such as "EXTERNAL", opens a second window to the same endpoint.
                if (IsExists(e) && (e.Console == null || e.Console.Equals("DEVICE")))
                    return;

                // Protocol code 3 maps to Ssh2 and 4 to Raw; every other value, including unknown
                // ones, falls back to Telnet.
                EProtocol protocol = EProtocol.Telnet;
                if(e.Protocol == 3)
                {
                    protocol = EProtocol.Ssh2;
                }
                else if(e.Protocol == 4)
                {
                    protocol = EProtocol.Raw;
                }

		try
                {
                    Garmeto.Console.CConsole consoleForm = new Garmeto.Console.CConsole(e.Title, e.HostName, e.Port, protocol);

                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMTerminalView));
                    // Chooses the window icon from Console. Null gives the VTS icon and turns
                    // resize sending off. "EXTERNAL" gives the SSH icon for Ssh2 and the TELNET
                    // icon otherwise, so Raw also gets TELNET. Any other value, "DEVICE" included,
                    // gives the VTS icon and keeps the default resize behaviour.
                    if (e.Console == null)
                    {
                        consoleForm.Icon = ((System.Drawing.Icon)(resources.GetObject("VTS")));

                        // 디바이스의 경우 창 리사이즈에 의한 폰트 크기 변경 안됨
                        consoleForm.Config.SendResize = false;
                    }
                    else if(e.Console.Equals("EXTERNAL"))
                    {
                        if(protocol == EProtocol.Ssh2)
                        {
                            consoleForm.Icon = ((System.Drawing.Icon)(resources.GetObject("SSH")));
                        }
                        else
                        {
                            consoleForm.Icon = ((System.Drawing.Icon)(resources.GetObject("TELNET")));
                        }
                    }
                    else
                    {
                        consoleForm.Icon = ((System.Drawing.Icon)(resources.GetObject("VTS")));
                    }

                    // changed terminal font from preference settings
                    consoleForm.Config.FontName = CMTerminalView.Font_Name;
                    // Font_Size must be a whole number. Otherwise Int32.Parse throws, the catch
                    // below reports it, and no window opens.
                    consoleForm.Config.FontSize = Int32.Parse(CMTerminalView.Font_Size);
                    // New windows start with the normal colours, even if command mode is active at
                    // that moment.
                    consoleForm.Config.FontForeColor = CMTerminalView.NormalFGC.Color;
                    consoleForm.Config.FontBackColor = CMTerminalView.NormalBGC.Color;

                    // Setting Owner is what places the window in ParentForm.OwnedForms. Without
                    // it, the cap, duplicate check, arrangement, recolouring and broadcast methods
                    // would never see this window.
                    consoleForm.Owner = this.ParentForm;

                                        
                    Point point = new Point();

                    // GetMaxCascade also refreshes RectSize here. Example: if it returns 5, steps
                    // 0 to 4 give offsets 0 to 120 pixels and the sixth window goes back to the
                    // region's corner. A result of 0 or less resets every time, so all windows
                    // open at Region.X, Region.Y.
                    if (m_nCascadeCount >= GetMaxCascade(Region))
                    {
                        m_nCascadeCount = 0;
                    }

                    point = new Point(Region.X + (m_nCascadeCount * 30), Region.Y + (m_nCascadeCount * 30));
                    consoleForm.Config.TimeOut = 1600;
                    consoleForm.Location = point;
                    // The counter advances only after Start returns, so an open that throws does
                    // not use up a cascade step.
                    consoleForm.Start();
                    m_nCascadeCount++;
                    
                }
                catch (Exception)
                {
                    // Any failure in the try block, such as a bad font size, a missing resource or
                    // an exception from Start, ends here with a generic error and no window
                    // opened.
                    MessageBox.Show("연결 작업도중 오류가 발생하였습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// The launched process is not tracked; it does not count toward the console cap, and none
        /// of the arrange or send methods reach it.
        /// </summary>
        private void ExecExternalTerm(ConsoleConnectEventArgs e)
        {
            try
            {
                if (!CMSystem.SYSTEM_EXTERNAL_TERMINAL_PATH.Equals(""))
                {
                    // Every {PORT} and {IP} in the option string is replaced. Example: an option
                    // "{IP}:{PORT}" with host "gw1" and port 23 becomes "gw1:23".
                    string termOption;
                    termOption = CMSystem.SYSTEM_EXTERNAL_TERMINAL_OPTION;
                    termOption = termOption.Replace("{PORT}", e.Port + "");
                    termOption = termOption.Replace("{IP}", e.HostName);
                                        
                    ProcessStartInfo psInfo = new ProcessStartInfo(CMSystem.SYSTEM_EXTERNAL_TERMINAL_PATH);
                    psInfo.WindowStyle = ProcessWindowStyle.Normal;
                    psInfo.Arguments = termOption;
                    Process.Start(psInfo);
                }
                else
                {
                    // An empty path only shows the warning naming the preference location; nothing
                    // is started.
                    MessageBox.Show("외부 터미널 프로그램이 설정되어있지 않습니다.\n[Tools -> Preference -> X-Window/Remote Desktop -> External Terminal -> Path/Option]", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception)
            {
                // Errors from Process.Start, such as an executable that cannot be found, land
                // here.
                MessageBox.Show("외부 터미널 프로그램 실행도중 오류가 발생하였습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Dispatches on the menu text after upper-casing and trimming, so case and surrounding
        /// spaces do not matter. The text must otherwise match exactly, and unmatched text does
        /// nothing. ScreenRegion is used only by the cascade and tile actions.
        /// </summary>
        public void ExecMenuItem(System.Windows.Forms.MenuItem Item, System.Drawing.Rectangle ScreenRegion)
        {
            switch (Item.Text.ToUpper().Trim())
            {
                case "COMMAND SENDER":
                    OnCommandSender();
                    break;
                case "CASCADE":
                    OnCascade(ScreenRegion);
                    break;
                case "TILE HORIZONTAL":
                    OnHorizon(ScreenRegion);
                    break;
                case "TILE VERTICAL":
                    OnVertical(ScreenRegion);
                    break;
                case "CLOSE ALL":
                    OnCloseAll();
                    break;
                case "MINIMIZE ALL":
                    OnMinimizeAll();
                    break;
                case "RESTORED ALL":
                    OnRestoredAll();
                    break;
            }
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so the command colours stay on all windows
        /// exactly while the dialog is open.
        /// </summary>
        private void OnCommandSender()
        {
            // send command to all opened terminals.
            CommandSender frm = new CommandSender(this);
            SetTerimalMode(true);
            frm.ShowDialog(this);
            SetTerimalMode(false);
        }

        /// <summary>
        /// Entering command mode first restores every console to the normal state. This matters
        /// because the SendCommand overloads skip minimized windows, so restored windows will
        /// receive the broadcast.
        /// </summary>
        internal void SetTerimalMode(bool iscmd)
        {
            if(iscmd)
            {
                OnRestoredAll();
                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;

                    Garmeto.Console.CConsole consoleForm = (Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i];
                    consoleForm.ChangeColor(CMTerminalView.CommandFGC.Color, CMTerminalView.CommandBGC.Color);
                }
            }
            else
            {
                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;

                    Garmeto.Console.CConsole consoleForm = (Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i];
                    consoleForm.ChangeColor(CMTerminalView.NormalFGC.Color, CMTerminalView.NormalBGC.Color);
                }
            }
        }

        /// <summary>
        /// Delivers the key to every console, minimized ones included, unlike SendCommand. A window
        /// whose SetKey throws is skipped silently, so one failing window does not stop the rest.
        /// </summary>
        internal void SendKey(int key)
        {
            for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
            {
                if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                    continue;
                try
                {
                    ((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).SetKey(key);
                }
                catch { 
                }
            }
        }

        /// <summary>
        /// Same broadcast as the int overload, for a character.
        /// </summary>
        internal void SendKey(char c)
        {
            for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
            {
                if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                    continue;
                try
                {
                    ((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).SetKey(c);
                }
                catch { 
                }
            }
        }

        // UI Scree shape (Set Cascade)
        private void OnCascade(System.Drawing.Rectangle Region)
        {
            // Restarts the cascade at the region's corner; later windows opened by ConsoleConnect
            // continue from where this pass stops.
            m_nCascadeCount = 0;
            try
            {                 
                // Each console is set to the normal state, focused, moved to its step position and
                // resized to RectSize. RectSize is valid by then because GetMaxCascade has just
                // run. An exception is written to standard output and leaves the remaining windows
                // unarranged.
                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;
                    
                    this.ParentForm.OwnedForms[i].WindowState = FormWindowState.Normal;
                    this.ParentForm.OwnedForms[i].Focus();

                    Point point = new Point();

                    if (m_nCascadeCount >= GetMaxCascade(Region))
                    {
                        m_nCascadeCount = 0;
                    }

                    point = new Point(Region.X + (m_nCascadeCount * 30), Region.Y + (m_nCascadeCount * 30));
                    this.ParentForm.OwnedForms[i].Location = point;
                    this.ParentForm.OwnedForms[i].Size = RectSize;
                    m_nCascadeCount++;
                }
            }
            catch (Exception e) 
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Sizes a default console of 81 columns by 25 rows in the current font, using the width of
        /// "G" measured with typographic format and the font's line height. Example: a height of 14
        /// and a width of 7.2 give 350 and (int)583.2 + 1 = 584 pixels. For a 1280 by 1024 region,
        /// (1280 - 584) / 30 = 23 and (1024 - 350) / 30 = 22 steps; both counts go to
        /// CMCommand.GetMin, whose result is returned.
        /// </summary>
        private int GetMaxCascade(Rectangle rect)
        {
            // Creates a font and a Graphics on every call; both are disposed before the method
            // returns. A non-numeric Font_Size throws here.
            System.Drawing.Font font = new System.Drawing.Font(CMTerminalView.Font_Name, Int32.Parse(CMTerminalView.Font_Size));
            int charHeight = font.Height;
            System.Drawing.Graphics g = this.CreateGraphics();
            SizeF size = g.MeasureString("G", font, 100, StringFormat.GenericTypographic);
            float charWidth = size.Width;
            g.Dispose();
            font.Dispose();
            int DEFAULT_CONSOLE_HEIGHT = charHeight * 25;
            int DEFAULT_CONSOLE_WIDTH = (int)(charWidth * 81) + 1;

            // Recomputed on every call, so a changed font size takes effect at the next cascade or
            // connect.
            RectSize = new Size(DEFAULT_CONSOLE_WIDTH+30, DEFAULT_CONSOLE_HEIGHT+30);

            // Integer division truncates toward zero, so a region narrower than a console gives 0
            // or a negative count, for example (500 - 584) / 30 = -2.
            int nWCascade = (rect.Width - DEFAULT_CONSOLE_WIDTH) / 30;  // 가로
            int nHCascade = (rect.Height - DEFAULT_CONSOLE_HEIGHT) / 30; // 세로

            return CMControl.Library.CMCommand.GetMin(nWCascade, nHCascade);
        }

        /// <summary>
        /// Lays out bands stacked top to bottom, nCol of them, each holding nRow windows side by
        /// side. Windows are filled band by band, left to right, in OwnedForms order.
        /// </summary>
        private void OnHorizon(System.Drawing.Rectangle BaseRect)
        {
            int nConsoleCount = 0;
            System.Collections.ArrayList ConsoleFormArray = new ArrayList();
            for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
            {
                if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                    continue;

                ConsoleFormArray.Add(this.ParentForm.OwnedForms[i]); 
                nConsoleCount++;
            }

            // With no consoles it returns here, which also keeps the divisions by nRow and nCol
            // below from seeing zero.
            if (nConsoleCount <= 0) return;

            int nRow = 0;
            int nCol = 0;
            int nLast = 0;
            // For four or more windows, nRow is the smallest i with i * i >= count, nCol =
            // ceil(count / i), and nLast = count % i. Example: 7 windows give i = 3, so nRow 3,
            // nCol 3, nLast 1 and bands of 3, 3 and 1. For 9 windows nLast is 0, so the last band
            // keeps 3.
            if(nConsoleCount >= 4)
            {
                for (int i = 0; i < nConsoleCount; i ++)
                {
                    if (i * i >= nConsoleCount)
                    {
                        nRow = i;
                        nCol = nConsoleCount / i;
                        if (nConsoleCount % i > 0) nCol += 1;
                        nLast = nConsoleCount % i;
                        break;
                    }
                }
            }
            else
            {
                // For one window nLast is 1, so the last band holds that one window at full size.
                if (nConsoleCount == 1)
                {
                    nRow = 1;
                    nCol = 1;
                    nLast = 1;
                }
                else if (nConsoleCount >= 2)
                {
                    // Two windows give nCol 1 and nLast 0: one band of two. Three give nCol 2 and
                    // nLast 1: a band of two, then one window spanning the full width.
                    nRow = 2;
                    nCol = (int)Math.Ceiling(nConsoleCount / ((float)nRow));
                    nLast = nConsoleCount - nRow;
                }
            }
            
            
            System.Drawing.Rectangle rect;
            int nIndex = 0;
            // Sizes use integer division, so up to nCol - 1 pixels at the bottom and nRow - 1 at
            // the right stay uncovered. For example, a width of 1000 over 3 windows gives 333
            // each.
            int yh = BaseRect.Height / nCol;
            int xw = BaseRect.Width / nRow;
            for (int i = 0; i < nCol; i++)
            {
                rect = new System.Drawing.Rectangle();
                rect.Y = BaseRect.Y + (yh * i);

                // Only the last band changes its window count, to the remainder, and widens those
                // windows to share the full width.
                if (nCol == i + 1)
                {
                    if (nLast > 0)
                    {
                        nRow = nLast;
                        xw = BaseRect.Width / nRow;
                    }
                }

                for (int j = 0; j < nRow; j++)
                {
                    rect.X = BaseRect.X + (xw * j);
                    rect.Width = BaseRect.Width / nRow;
                    rect.Height = BaseRect.Height / nCol;
                    
                    ((Form)ConsoleFormArray[nIndex]).Location = rect.Location;
                    ((Form)ConsoleFormArray[nIndex]).Size = rect.Size;
                    nIndex++;
                }
            }
        }

        /// <summary>
        /// Uses the same grid as OnHorizon but transposed: nCol columns side by side, each with
        /// nRow windows stacked. Filling goes column by column, top to bottom. Example: 7 windows
        /// give columns of 3, 3 and 1, and the last window spans the full height.
        /// </summary>
        private void OnVertical(System.Drawing.Rectangle BaseRect)
        {
            int nConsoleCount = 0;
            System.Collections.ArrayList ConsoleFormArray = new ArrayList();
            for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
            {
                if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                    continue;

                ConsoleFormArray.Add(this.ParentForm.OwnedForms[i]);
                nConsoleCount++;
            }

            // An empty set returns before any division by nRow or nCol.
            if (nConsoleCount <= 0) return;

            int nRow = 0;
            int nCol = 0;
            int nLast = 0;
            if(nConsoleCount >= 4)
            {
                for (int i = 0; i < nConsoleCount; i++)
                {
                    if (i * i >= nConsoleCount)
                    {
                        nRow = i;
                        nCol = nConsoleCount / i;
                        if (nConsoleCount % i > 0) nCol += 1;
                        nLast = nConsoleCount % i;
                        break;
                    }
                }
            }
            else
            {
                if (nConsoleCount == 1)
                {
                    nRow = 1;
                    nCol = 1;
                    nLast = 1;
                }
                else if (nConsoleCount >= 2)
                {
                    nRow = 2;
                    nCol = (int)Math.Ceiling(nConsoleCount / ((float)nRow));
                    nLast = nConsoleCount - nRow;
                }
            }
                        
            System.Drawing.Rectangle rect;
            int nIndex = 0;
            int yh = BaseRect.Height / nRow;
            int xw = BaseRect.Width / nCol;            
            for (int i = 0; i < nCol; i++)
            {
                rect = new System.Drawing.Rectangle();
                rect.X = BaseRect.X + (xw * i);

                // Only the last column takes the remainder count and stretches those windows over
                // the full height.
                if (nCol == i + 1)
                {
                    if(nLast > 0)
                    {
                        nRow = nLast;
                        yh = BaseRect.Height / nRow;
                    }
                }

                for (int j = 0; j < nRow; j++)
                {                    
                    rect.Y = BaseRect.Y + (yh * j);
                    rect.Width = BaseRect.Width / nCol;
                    rect.Height = BaseRect.Height / nRow;

                    ((Form)ConsoleFormArray[nIndex]).Location = rect.Location;
                    ((Form)ConsoleFormArray[nIndex]).Size = rect.Size;
                    nIndex++;
                }
            }
        }

        /// <summary>
        /// Closes every console window through ConsoleClear.
        /// </summary>
        private void OnCloseAll()
        {
            ConsoleClear();
        }

        private void OnMinimizeAll()
        {
            try
            {
                // Exceptions are written to standard output and leave the later windows as they
                // were.
                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;

                    this.ParentForm.OwnedForms[i].WindowState = FormWindowState.Minimized;
                    this.ParentForm.OwnedForms[i].Focus();
                }
            }
            catch (Exception e) 
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Maximized as well as minimized consoles come back to the normal state. There is no catch
        /// here, so an exception reaches the caller, such as SetTerimalMode.
        /// </summary>
        private void OnRestoredAll()
        {            
            for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
            {
                if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                    continue;

                this.ParentForm.OwnedForms[i].WindowState = FormWindowState.Normal;
                this.ParentForm.OwnedForms[i].Focus();
            }
        }                

        /// <summary>
        /// Walks from the last index down and rereads OwnedForms on every step. If a closed window
        /// drops out of that list, the lower indices still point at windows not yet visited.
        /// DoEvents lets each close be processed before the next.
        /// </summary>
        public void ConsoleClear()
        {          
            for (int i = this.ParentForm.OwnedForms.Length-1; i >= 0; i--)
            {
                if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                    continue;
                this.ParentForm.OwnedForms[i].Close();
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Pushes the current static font and normal colours to every open console, for example
        /// after preferences change. A non-numeric Font_Size throws out of this method.
        /// </summary>
        public void ConsoleSetConf()
        {
            for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
            {
                if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                    continue;

                Garmeto.Console.CConsole consoleForm = (Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i];
                consoleForm.ChangeFont(Font_Name, Int32.Parse(Font_Size), FontStyle.Regular);
                consoleForm.ChangeColor(NormalFGC.Color, NormalBGC.Color);
            }
        }

        /// <summary>
        /// Encodes the text with the system default code page and sends each byte as an int key
        /// through SendKey. No line ending is added, so "ls" sends only 108 and 115. A multi-byte
        /// character becomes several key codes. Minimized windows receive the bytes too, and any
        /// exception is discarded.
        /// </summary>
        internal void SendLine(string text)
        {
            try
            {
                byte[] bytes = System.Text.Encoding.Default.GetBytes(text);                
                for (int i = 0; i < bytes.Length; i++)
                {
                    SendKey((int)bytes[i]);
                }

            }
            catch { 
            }
        }

        /// <summary>
        /// Sends to non-minimized consoles only. A failure in one window is discarded and the loop
        /// goes on; the outer catch writes errors from the enumeration itself to standard output.
        /// </summary>
        public void SendCommand(int n)
        {
            try
            {

                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;
                    try
                    {
                        if (((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).WindowState != FormWindowState.Minimized)
                            ((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).SetKey(n);
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Console.Write("SendCommand Exception: {0}, {1}\n", e.Message, e.Source);
            }
        }

        /// <summary>
        /// Same broadcast as the int overload, for a single character.
        /// </summary>
        public void SendCommand(char c)
        {
            try
            {
                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;

                    try
                    {
                        if (((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).WindowState != FormWindowState.Minimized)
                            ((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).SetKey(c);
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Console.Write("SendCommand Exception: {0}, {1}\n", e.Message, e.Source);
            }
        }

        /// <summary>
        /// Sends the string one character at a time to each non-minimized console. If SetKey throws
        /// partway, the rest of the string is dropped for that window only, and the other windows
        /// still get the whole string.
        /// </summary>
        public void SendCommand(string strCommand)
        {
            try
            {
                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;

                    try
                    {
                        if (((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).WindowState != FormWindowState.Minimized)
                            for (int z = 0; z < strCommand.Length; z++)
                                ((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).SetKey(strCommand[z]);
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Console.Write("SendCommand Exception: {0}, {1}\n", e.Message, e.Source);
            }
        }

        /// <summary>
        /// Forwards the key event unchanged to each non-minimized console, with the same per-window
        /// error handling as the other overloads.
        /// </summary>
        public void SendCommand(KeyEventArgs e)
        {
            
            try
            {
                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;
                    try
                    {
                        if (((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).WindowState != FormWindowState.Minimized)
                            ((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).SetKey(e);
                    }
                    catch (Exception ce)
                    {
                        ce.ToString();
                    }
                }

            }
            catch (Exception e1)
            {
                Console.Write("SendCommand Exception: {0}, {1}\n", e1.Message, e1.Source);
            }
        }


        /// <summary>
        /// Forwards the key press event the same way, with per-window failures discarded.
        /// </summary>
        public void SendCommand(KeyPressEventArgs e)
        {
            
            try
            {
                for (int i = 0; i < this.ParentForm.OwnedForms.Length; i++)
                {
                    if (this.ParentForm.OwnedForms[i].ToString().IndexOf("Garmeto.Console.CConsole") < 0)
                        continue;
                    try
                    {
                        if (((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).WindowState != FormWindowState.Minimized)
                            ((Garmeto.Console.CConsole)this.ParentForm.OwnedForms[i]).SetKey(e);
                    }
                    catch (Exception ce) { ce.ToString(); }
                }
            }
            catch (Exception e1)
            {
                Console.Write("SendCommand Exception: {0}, {1}\n", e1.Message, e1.Source);
            }
        }
    }
}
