/*
 * Shows memo text in a read-only, vertically scrolling box that fills the space below a
 * fixed-height title strip with an image. SetMemo is the only way the text changes. With append
 * true it adds to what is shown; otherwise it replaces everything. Each call also writes a
 * numbered line to the console.
 */
namespace CMControl
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Resources;
    using System.Windows.Forms;

    /// <summary>
    /// Summary description for CMMemoView.
    /// </summary>
    public class CMMemoView : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Panel MemoTitlePanel;
        private System.Windows.Forms.Panel MemoContentPanel;
        private System.Windows.Forms.TextBox TxtMemo;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.PictureBox MemoTitlePic;

        private bool log_mode = false;

        /// <summary>
        /// Counts SetMemo calls since construction, so the first console line is numbered 1; it is
        /// used for nothing else.
        /// </summary>
        private int idx = 0;
        public CMMemoView()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMMemoView));
            this.MemoContentPanel = new System.Windows.Forms.Panel();
            this.TxtMemo = new System.Windows.Forms.TextBox();
            this.MemoTitlePanel = new System.Windows.Forms.Panel();
            this.MemoTitlePic = new System.Windows.Forms.PictureBox();
            this.MemoContentPanel.SuspendLayout();
            this.MemoTitlePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MemoTitlePic)).BeginInit();
            this.SuspendLayout();
            // 
            // MemoContentPanel
            // 
            this.MemoContentPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(231)), ((System.Byte)(247)));
            this.MemoContentPanel.Controls.Add(this.TxtMemo);
            this.MemoContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MemoContentPanel.Location = new System.Drawing.Point(0, 24);
            this.MemoContentPanel.Name = "MemoContentPanel";
            this.MemoContentPanel.Size = new System.Drawing.Size(640, 456);
            this.MemoContentPanel.TabIndex = 3;
            // 
            // TxtMemo
            // 
            this.TxtMemo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(231)), ((System.Byte)(247)));
            this.TxtMemo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TxtMemo.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.TxtMemo.ForeColor = System.Drawing.Color.RoyalBlue;
            this.TxtMemo.Location = new System.Drawing.Point(0, 0);
            this.TxtMemo.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.TxtMemo.Multiline = true;
            this.TxtMemo.Name = "TxtMemo";
            this.TxtMemo.ReadOnly = true;
            this.TxtMemo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TxtMemo.Size = new System.Drawing.Size(640, 456);
            this.TxtMemo.TabIndex = 1;
            // 
            // MemoTitlePanel
            // 
            this.MemoTitlePanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("MemoTitlePanel.BackgroundImage")));
            this.MemoTitlePanel.Controls.Add(this.MemoTitlePic);
            this.MemoTitlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.MemoTitlePanel.Location = new System.Drawing.Point(0, 0);
            this.MemoTitlePanel.Name = "MemoTitlePanel";
            this.MemoTitlePanel.Size = new System.Drawing.Size(640, 24);
            this.MemoTitlePanel.TabIndex = 2;
            // 
            // MemoTitlePic
            // 
            this.MemoTitlePic.Image = ((System.Drawing.Image)(resources.GetObject("MemoTitlePic.Image")));
            this.MemoTitlePic.Location = new System.Drawing.Point(8, 4);
            this.MemoTitlePic.Name = "MemoTitlePic";
            this.MemoTitlePic.Size = new System.Drawing.Size(96, 15);
            this.MemoTitlePic.TabIndex = 0;
            this.MemoTitlePic.TabStop = false;
            // 
            // CMMemoView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.MemoContentPanel);
            this.Controls.Add(this.MemoTitlePanel);
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.Name = "CMMemoView";
            this.Size = new System.Drawing.Size(640, 480);
            this.MemoContentPanel.ResumeLayout(false);
            this.MemoContentPanel.PerformLayout();
            this.MemoTitlePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MemoTitlePic)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        // 메모 설정 
        public void
        SetMemo(string memo, bool append)
        {
            idx++;
            Console.WriteLine(idx + "  " + memo);
            log_mode = append;
            if (log_mode)
            {
                // AppendText adds no separator, so callers that want separate lines must include
                // their own line breaks.
                this.TxtMemo.AppendText(memo);
            }
            else
            {
                this.TxtMemo.Text = memo;
            }


        }
    }
}
