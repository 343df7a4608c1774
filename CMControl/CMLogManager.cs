/*
 * Writes timestamped lines to a per-day log file under CMSystem.SYSTEM_LOG_PATH and reads today's
 * or a chosen day's file back as text with CRLF line endings. A single shared instance is reached
 * through GetInstance. Today's file name is rebuilt on every access, while the day read by
 * GetDateLog is kept in sz_date, so each GetDateLog call changes the instance's state.
 */
using System;
using System.Text;
using System.IO;

namespace CMControl
{
    public class CMLogManager
    {
        static private CMLogManager LogManager = new CMLogManager();
        private string SYSTEM_LOG_FILE
        {
            // The universal sortable format starts with yyyy-MM-dd, so taking ten characters and
            // dropping the hyphens yields an eight-digit yyyyMMdd stamp, giving names of the form
            // LOG_MGR_yyyyMMdd.log.
            get { return "LOG_MGR_"+ DateTime.Now.ToString("u").Substring(0,10).Replace("-","").Trim() +".log"; }
        }
        /// <summary>
        /// Captured once when the instance is created; GetDateLog overwrites it, so it holds
        /// today's stamp only until the first such call.
        /// </summary>
        private string sz_date = DateTime.Now.ToString("u").Substring(0, 10).Replace("-", "").Trim();
        private string SYSTEM_DATE_LOG_FILE
        {
            get { return "LOG_MGR_" + sz_date.Trim() + ".log"; }
            set { sz_date = value; }
        }  
        public CMLogManager(){}
        
        static public CMLogManager GetInstance()
        {
            return LogManager;
        }

        public void SetLog(string message)
        {
            // The inner locks take the same monitor again, which Monitor allows for the owning
            // thread, so the whole append runs as one critical section; any failure, including an
            // unwritable path, is swallowed and the message is lost.
            lock (this)
            {
                try
                {
                    string strMsg = "[" + DateTime.Now.ToString("HH:mm:ss") + "]  " + message;
                    string log_file_name = CMSystem.SYSTEM_LOG_PATH + SYSTEM_LOG_FILE;
                    
                    lock (this)
                    {
                        if (!Directory.Exists(CMSystem.SYSTEM_LOG_PATH))
                        {
                            Directory.CreateDirectory(CMSystem.SYSTEM_LOG_PATH);
                        }
                        if (!File.Exists(log_file_name))
                        {
                            FileStream fs = File.Open(log_file_name, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite);
                            fs.Close();
                        }


                    }
                    lock (this)
                    {
                        StreamWriter SW = File.AppendText(log_file_name);
                        try
                        {
                            SW.WriteLine("{0}", strMsg);
                            SW.Flush();
                        }
                        finally
                        {
                            SW.Close();
                        }

                    }
                }
                catch (Exception ex) { }

            }
        }       
        public StringBuilder GetCurrentLog()
        {
            StringBuilder result = new StringBuilder();

            Encoding enc = Encoding.Default;

            string log_file_name = CMSystem.SYSTEM_LOG_PATH + SYSTEM_LOG_FILE;
            // A missing file for today is created empty, so the read below always finds one and
            // then yields an empty builder.
            if (!File.Exists(log_file_name))
            {
                 File.Open(log_file_name, FileMode.CreateNew).Close();
            }
             
            FileStream fs = File.Open(log_file_name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            StreamReader streamReader = new StreamReader(fs, enc);
            streamReader.BaseStream.Seek(0, SeekOrigin.Begin);
            while (streamReader.Peek() > -1)
            {
                result.Append(streamReader.ReadLine() + "\r\n");
            }
            streamReader.Close();
            fs.Close();
            
            return result;
        }

        public StringBuilder GetDateLog(string date)
        {
            StringBuilder result = new StringBuilder();

            Encoding enc = Encoding.Default;

            // The caller's string becomes the date stamp verbatim, so it must be in yyyyMMdd form
            // to match files written by SetLog.
            SYSTEM_DATE_LOG_FILE = date;

            string log_file_name = CMSystem.SYSTEM_LOG_PATH + SYSTEM_DATE_LOG_FILE;
            // Asking for a day with no log leaves an empty file of that name behind and returns an
            // empty builder.
            if (!File.Exists(log_file_name))
            {
                FileStream fs = File.Open(log_file_name, FileMode.CreateNew);
                fs.Close();
                return new StringBuilder();
            }


            FileStream ffs = File.Open(log_file_name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            StreamReader streamReader = new StreamReader(ffs, enc);
            streamReader.BaseStream.Seek(0, SeekOrigin.Begin);
            while (streamReader.Peek() > -1)
            {
                result.Append(streamReader.ReadLine() + "\r\n");
            }
            streamReader.Close();
            ffs.Close();

            return result;
        }
    }
}
