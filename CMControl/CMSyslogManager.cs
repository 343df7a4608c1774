/*
 * Runs a background UDP syslog receiver on the shared singleton. Each datagram is written to a log
 * file per sender and per day, and the manager raises events for pattern matches and for socket
 * shutdown. StartThread launches ExecuteSyslog, which blocks in Receive and passes each message
 * and its sender address to ExecSetLog. ExecSetLog builds the directory path, makes sure the
 * directory and file exist, appends a timestamped line through SetLog, and checks the text against
 * CMSystem.PatternList with FindPattern. StopThread closes the shared UdpClient, which also ends
 * the receive loop, and both exit paths raise SyslogSocketClose on the receiver thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using CMControl;


namespace CMControl
{
    public class CMSyslogManager
    {
        /// <summary>
        /// The single shared instance is created at type initialization and returned by
        /// GetInstance. All thread, socket and event state lives on it.
        /// </summary>
        public static CMSyslogManager Syslog = new CMSyslogManager();
        /// <summary>
        /// Receiver thread. The field stays set after the thread ends, so isAlive checks IsAlive as
        /// well as null.
        /// </summary>
        Thread thread;

        /// <summary>
        /// Standard syslog UDP port. If another process already holds it, binding fails, and that
        /// failure lands in ExecuteSyslog's general catch.
        /// </summary>
        private readonly int SYSLOG_PORT = 514;
        /// <summary>
        /// Holds the text of the last exception that ended the receive loop. StartThread does not
        /// clear it on a restart.
        /// </summary>
        public string errorSyslogMsg = null;

        /// <summary>
        /// Set true before each Receive and false in StopThread. isAlive reports the thread state,
        /// not this flag.
        /// </summary>
        private bool daemonIsAlives = false;
        /// <summary>
        /// Socket shared by the receiver thread and StopThread. Closing it from another thread is
        /// what unblocks Receive.
        /// </summary>
        private UdpClient udp = null;

        #region "GetInstance"

        public static CMSyslogManager GetInstance()
        {
            return Syslog;
        }

        #endregion

        #region "Start"

        public void StartThread()
        {
            // Logged on every call, including calls that return early below.
            CMLogManager.GetInstance().SetLog("Syslog Daemon is Start!!");
            // Returns while the receiver thread is running, so a repeat call never binds the port
            // a second time. A finished thread is replaced by a new one.
            if (thread != null)
                if (thread.IsAlive)
                    return;

            thread = new Thread(new ThreadStart(ExecuteSyslog));
            //daemon쓰레드로 동작시킨다.
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region "syslog Deamon"

        private void ExecuteSyslog()
        {
            try
            {
                // The port is bound on the receiver thread. A bind failure therefore shows up only
                // through errorSyslogMsg and the close event, never as an exception from
                // StartThread.
                udp = new UdpClient(SYSLOG_PORT);

                // Receive fills this with each sender's endpoint, and its address names the log
                // directory.
                IPEndPoint ipsender = null;

                while (true)
                {
                    this.daemonIsAlives = true;
                    // Blocks until a datagram arrives. Closing udp from StopThread makes this call
                    // throw, which is how the loop exits.
                    Byte[] receiveBytes = udp.Receive(ref ipsender);

                    // Bytes are decoded with the platform default encoding. ExecSetLog catches
                    // failures in its parsing and file work, so one bad message does not stop the
                    // loop.
                    ExecSetLog(Encoding.Default.GetString(receiveBytes), ipsender.Address);
                }
            }
            catch (ThreadAbortException)
            {
                // An aborted thread is the only exit that reports IsAlive false to SocketClose
                // subscribers.
                ExecSyslogSocketClose(false);
            }
            catch (Exception exec)
            {
                // Any other failure is recorded and reported with IsAlive true. This includes the
                // exception raised when StopThread closes the socket.
                errorSyslogMsg = exec.ToString();
                ExecSyslogSocketClose(true);
            }
            finally
            {
                // StopThread runs on every exit, so subscribers receive a second
                // SyslogSocketClose, with IsAlive true, after the one raised in the catch. It also
                // sets udp to null, so the check below normally finds nothing left to close.
                StopThread();
                if (udp != null)
                    udp.Close();
            }
        }

        #endregion

        #region "Stop"

        /// <summary>
        /// Can be called from any thread. Closing udp unblocks the receiver, whose finally calls
        /// this method again, so the stop log line and the close event are produced again from the
        /// receiver thread.
        /// </summary>
        public void StopThread()
        {
            try
            {
                // Close failures are ignored. udp is set to null regardless, so later calls skip
                // the close.
                if (udp != null)
                    udp.Close();
                udp = null;
            }
            catch (Exception e) { }

            CMLogManager.GetInstance().SetLog("Syslog Daemon is stop");
            daemonIsAlives = false;

            ExecSyslogSocketClose(true);
        }

        #endregion

        #region "Alive"

        /// <summary>
        /// False before the first StartThread; after that, the receiver thread's own IsAlive state.
        /// </summary>
        public bool isAlive()
        {
            if (thread == null)
                return false;
            else
                return thread.IsAlive;
        }

        #endregion

        #region "로그 저장"

        /// <summary>
        /// Syslog 를 파일로 저장한다.
        /// </summary>
        /// <param name="CurLogFile"></param>
        /// <param name="message"></param>
        private void SetLog(String CurLogFile, String message)
        {
            // Only the time of day is written because the file name already carries the date.
            // Failures to open or write are dropped silently.
            string str = System.DateTime.Now.ToString("HH:mm:ss");

            StreamWriter sw;

            try
            {
                // A new writer is opened for each line, so the file is not held open between
                // messages.
                sw = File.AppendText(CurLogFile);
                sw.WriteLine("[{0}] {1}", str, message);
                sw.Flush();
                sw.Close();
            }
            catch (Exception e) { }
        }

        #endregion

        #region "로그 작성"

        private void ExecSetLog(string message, System.Net.IPAddress Address)
        {
            // Echoes the raw datagram to the console before parsing.
            Console.WriteLine(message);
            try
            {
                // SyslogFormat splits the raw text into the text to store and an optional port
                // name. The directory below is named from the sender address, not from anything
                // parsed here.
                SyslogFormat syslog = new SyslogFormat(Address.ToString(), message);

                string DeviceName = syslog.DeviceName;
                string LogText = syslog.Syslog;
                string PortName = syslog.PortName;

                // The yyyyMMdd date names the daily file and is also passed along with the pattern
                // event.
                string Date = DateTime.Now.ToString("yyyyMMdd");

                try
                {
                    //로그파일(Syslog)에 WRITE 한다.
                    String CurLogFile;

                    //디렉토리명 구함
                    //디렉토리 경로 + 장비 주소
				CurLogFile = CMSystem.SYSTEM_LOG_PATH + Address.ToString() + "\\";

                    // The path ends in a backslash so a port directory and the file name can be
                    // appended directly, giving <SYSTEM_LOG_PATH><address>\[<port
                    // dir>\]LOG_SYS_<yyyyMMdd>.log.
                    CreateDirectory(CurLogFile);

                    //Port 가 존재하면 PortName 디렉토리 생성
                    if (!PortName.Equals(""))
                    {
                        // CMSystem maps the port name to a directory name before it is used in the
                        // path.
                        string Dir = CMSystem.GetDirectoryName(PortName);
                        CurLogFile = CurLogFile + Dir + "\\";
                        CreateDirectory(CurLogFile);
                    }

                    //날짜별 로그파일 생성
					String file = "LOG_SYS_" + Date + ".log";
                    // Creates an empty daily file first. File.AppendText in SetLog would also
                    // create it if it were missing.
                    CreateSysFile(CurLogFile, file);

                    SetLog(CurLogFile + file, LogText);

                    // Only the first matching pattern is reported, even when several occur in the
                    // text.
                    String Pattern = FindPattern(LogText);

                    // An empty result means no pattern matched, so no event is raised.
                    if (!Pattern.Trim().Equals(""))
                    {
                        ExecSyslogPatternDect(Address.ToString(), PortName, Pattern, Date, CurLogFile, file);
                    }
                }
                catch (Exception Ex)
                {
                    // Failures in the path, file or pattern steps are printed and the message is
                    // dropped. The outer catch swallows SyslogFormat failures without any output.
                    Console.WriteLine(Ex.Message);
                }
            }
            catch (Exception Ex)
            {
            }
        }

        #endregion

        #region "패턴 매칭"

        /// <summary>
        /// Scans CMSystem.PatternList in list order and returns the first entry found anywhere in
        /// the text, or an empty string. For patterns "DOWN", "LINK" and the text "LINK DOWN", it
        /// returns "DOWN" because list order wins, not position in the text.
        /// </summary>
        private String FindPattern(String log)
        {
            for (int i = 0; i < CMSystem.PatternList.Count; i++)
            {
                if (log.IndexOf((String)CMSystem.PatternList[i]) > -1)
                {
                    return (String)CMSystem.PatternList[i];
                }
            }

            return "";
        }

        #endregion

        #region "파일 생성"

        /// <summary>
        /// CreateNew throws if the file already exists, so the existence check comes first. The
        /// stream is closed at once, leaving an empty file for SetLog.
        /// </summary>
        private void CreateSysFile(String dir, String file)
        {
            if (!File.Exists(dir + file))
            {
                //FileMode - CreateNew

                FileStream fs = File.Open(dir + file, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite);
                fs.Close();
            }
        }

        #endregion

        #region "폴더 생성"

        /// <summary>
        /// Creation errors are ignored here. A directory that is still missing makes the later file
        /// creation throw, which ExecSetLog catches.
        /// </summary>
        private void CreateDirectory(string directory)
        {
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception f) { }
            }
        }

        #endregion

        #region "Event"

        #region "패턴 감지 Event"

        /// <summary>
        /// Backing delegate. The Synchronized accessors lock on this instance, so concurrent
        /// subscriptions from different threads cannot overwrite each other.
        /// </summary>
        private SyslogPatternDectEventHandler SyslogPatternDectEvent;
        public event SyslogPatternDectEventHandler SyslogPatternDect
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                SyslogPatternDectEvent = (SyslogPatternDectEventHandler)
                    Delegate.Combine(SyslogPatternDectEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                SyslogPatternDectEvent = (SyslogPatternDectEventHandler)
                        Delegate.Remove(SyslogPatternDectEvent, value);
            }
        }

        /// <summary>
        /// Packs the match details into event args and invokes subscribers synchronously on the
        /// receiver thread. dir plus file is the path of the log that matched.
        /// </summary>
        private void ExecSyslogPatternDect(String Device, String port, String pattern, String date, String dir, String file)
        {
            // With no subscriber, the match is recorded only in the log file.
            if (SyslogPatternDectEvent != null)
            {
                SyslogPatternDectEventArgs arg = new SyslogPatternDectEventArgs();

                arg.DeviceName = Device;
                arg.PortName = port;
                arg.PatternString = pattern;
                arg.DectDate = date;
                arg.SysDirectory = dir;
                arg.SysFile = file;

                SyslogPatternDectEvent(this, arg);
            }
        }

        #endregion

        #region "소켓 종료 Event"

        /// <summary>
        /// Backing delegate for SyslogSocketClose, guarded by the same Synchronized accessors as
        /// the pattern event.
        /// </summary>
        private SyslogSocketCloseEventHandler SocketCloseEvent;
        public event SyslogSocketCloseEventHandler SyslogSocketClose
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                SocketCloseEvent = (SyslogSocketCloseEventHandler)
                    Delegate.Combine(SocketCloseEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                SocketCloseEvent = (SyslogSocketCloseEventHandler)
                        Delegate.Remove(SocketCloseEvent, value);
            }
        }

        /// <summary>
        /// isAlive is false only after a thread abort. Every other exit, and every StopThread call,
        /// passes true.
        /// </summary>
        private void ExecSyslogSocketClose(Boolean isAlive)
        {

            if (SocketCloseEvent != null)
            {
                SyslogSocketCloseEventArgs arg = new SyslogSocketCloseEventArgs();
                arg.IsAlive = isAlive;

                SocketCloseEvent(this, arg);
            }
        }

        #endregion

        #endregion

    }
}
