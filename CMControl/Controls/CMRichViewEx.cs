namespace CMControl.Controls
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Threading;
    using System.IO;

    /// <summary>
    /// Summary description for CMRichViewEx.
    /// </summary>
    public class CMRichViewEx : System.Windows.Forms.RichTextBox
    {
        /// <summary>
        /// Keywords highlighted in bold red by ApplyFilter.
        /// </summary>
        private ArrayList FilterList;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        public CMRichViewEx()
        {
            // This flag is static, so it applies to every control in the process; readFile appends
            // text from its worker thread.
            Control.CheckForIllegalCrossThreadCalls = false;

            FilterList = new ArrayList();
            this.ReadOnly = true;
            this.AccessibleRole = AccessibleRole.StaticText;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public void
        AddFilter(string str)
        {

            FilterList.Add(str);
        }

        public void
        ClearFilter()
        {
            FilterList.Clear();
        }


        /// <summary>
        /// Marks every filter keyword in bold red; it runs only from ApplyFilter or
        /// readFile. Empty text is skipped.
        /// </summary>
        protected void HighlightFilters()
        {
            if (this.Text == null)
                return;
            if (this.Text.Equals(""))
                return;
            for (int i = 0; i < FilterList.Count; i++)
            {
                string keyword = (string)FilterList[i];
                int idx = 0;
                while (true)
                {
                    // The next search starts after the last match, e.g. a 3-letter word found at
                    // 10 resumes at 13, so the loop ends when Find returns -1.
                    idx = Find(keyword, idx, RichTextBoxFinds.WholeWord);
                    if (idx >= 0)
                    {
                        this.Select(idx, keyword.Length);
                        // Bold is added on top of whatever font the match already has.
                        this.SelectionFont = new Font(this.SelectionFont, FontStyle.Bold);
                        this.SelectionColor = Color.Red;
                        idx += keyword.Length;
                    }
                    else
                    {
                        // Leaves no selection once a keyword has no more matches.
                        this.Select(0, 0);
                        break;
                    }
                }
            }
        }

        //--------------------------------------------------------------------------
        // 필터 표시 
        public void
        ApplyFilter()
        {
            HighlightFilters();
        }

        //-------------------------------------------------------------------------
		private string ReadPath = null;

		private Thread ReadThread = null;

        /// <summary>
        /// Reads ReadPath line by line from the start, ending each line with CRLF; once setFile has
        /// started another reader it stops between lines and leaves the text alone. An error keeps
        /// the text appended so far and is reported in a message box.
        /// </summary>
        private void
        readFile()
        {
            FileStream file = null;
            StreamReader sr = null;
            try
            {
                // The reader it replaces may still hold the same file open.
                file = File.Open(ReadPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                sr = new StreamReader(file, System.Text.Encoding.UTF8);

                sr.BaseStream.Seek(0, SeekOrigin.Begin);
                // Each change of the text is made on the UI thread, which owns the control.
                // There, too, it checks that it is still the current reader.
                Thread reader = Thread.CurrentThread;
                this.Invoke(new MethodInvoker(delegate { if (ReadThread == reader) this.Clear(); }));
                while (sr.Peek() > -1 && ReadThread == reader)
                {

                    string line = sr.ReadLine();
                    this.Invoke(new MethodInvoker(delegate { if (ReadThread == reader) this.AppendText(line + "\r\n"); }));
                }
                this.Invoke(new MethodInvoker(delegate { if (ReadThread == reader) HighlightFilters(); }));
            }
            catch (Exception e)
            {
                // A file that can't be read (missing or locked) is reported, unless another reader
                // has taken this one's place; a control already gone can't show it.
                try
                {
                    if (ReadThread == Thread.CurrentThread)
                        this.BeginInvoke(new MethodInvoker(delegate { MessageBox.Show("파일을 읽는 도중 오류가 발생하였습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    sr.Close();
                    file.Close();
                }
                catch (Exception e)
                {
                }
            }
        }

        public void
        setFile(string file)
        {
            ReadPath = file;
            try
            {
                ReadThread = new Thread(new ThreadStart(readFile));
                // A background thread does not keep the process alive on exit.
                ReadThread.IsBackground = true;
                ReadThread.Start();

            }
            catch (Exception e)
            {
            }
        }

    }
}
