/*
 * A WinForms settings panel that copies tool paths, terminal options and two YES/NO flags from
 * static CMSystem fields into its controls when Load fires, and assigns them back when the save
 * button is clicked. Path boxes are read-only and change only through per-field file dialogs that
 * open in the current path's folder. Two buttons append {IP} and {PORT} tokens to the options
 * text. The use-terminal checkbox's CheckedChanged handler decides which terminal controls are
 * usable, and Load also calls it directly so the panel starts in a consistent state.
 */
namespace CMControl.Panel {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using CMControl.Properties;

    /// <summary>
    /// Settings panel that loads tool paths and flags from CMSystem on Load and writes them back on
    /// save.
    /// </summary>
    public class CMPSetTools : UserControl {
        /// <summary>
        /// Never assigned in InitializeComponent, so the null check in Dispose skips it.
        /// </summary>
        private IContainer components = null;
        private Controls.CMBitmapButton BtnFindExternal;
        private Controls.CMBitmapButton BtnFindRemote;
        private Controls.CMBitmapButton BtnFindXManager;
        private CheckBox BtnDefaultTelnet;
        private Controls.CMBitmapButton BtnIPAddress;
        private Controls.CMBitmapButton BtnOK;
        private Controls.CMBitmapButton BtnPort;
        private CheckBox BtnUseTerminal;
        private CheckBox BtnXStart;
        /// <summary>
        /// Each browse handler assigns a fresh dialog, so filter, title and folder from an earlier
        /// browse never carry over.
        /// </summary>
        private OpenFileDialog FileDialog;
        private TextBox TxtExternal;
        /// <summary>
        /// The only text box that InitializeComponent does not make read-only; the IP and port
        /// buttons append placeholder tokens to it.
        /// </summary>
        private TextBox TxtOptions;
        private TextBox TxtRemote;
        private TextBox TxtXManager;

        /// <summary>
        /// Builds the controls only; saved values arrive later, when the Load event runs
        /// CMPSetTools_Load.
        /// </summary>
        public CMPSetTools() {
            this.InitializeComponent();
        }

        private void BtnFindExternal_Click(object sender, EventArgs e) {
            this.FileDialog = new OpenFileDialog();
            try {
                if (this.TxtExternal.Text.Length > 0) {
                    // Takes the folder of the current path, e.g. "C:\Tools\term.exe" gives
                    // "C:\Tools". A path without a backslash makes LastIndexOf return -1,
                    // Substring throws, and the empty catch leaves the dialog's own default
                    // folder.
                    this.FileDialog.InitialDirectory = this.TxtExternal.Text.Substring(0, this.TxtExternal.Text.LastIndexOf(@"\"));
                } else {
                    // An empty path starts browsing at the root of drive C.
                    this.FileDialog.InitialDirectory = @"C:\";
                }
            } catch (Exception) {
            }
            // The first filter entry is the default, so only .exe files show until the user picks
            // the all-files entry.
            this.FileDialog.Filter = "Files (*.exe)|*.exe|All Files (*.*)|*.*";
            this.FileDialog.Title = "Open External Terminal";
            if (this.FileDialog.ShowDialog() == DialogResult.OK) {
                this.TxtExternal.Text = this.FileDialog.FileName;
            }
        }

        private void BtnFindRemote_Click(object sender, EventArgs e) {
            this.FileDialog = new OpenFileDialog();
            try {
                if (this.TxtRemote.Text.Length > 0) {
                    // Same folder derivation as the external-terminal browse, with the same silent
                    // fallback when the path has no backslash.
                    this.FileDialog.InitialDirectory = this.TxtRemote.Text.Substring(0, this.TxtRemote.Text.LastIndexOf(@"\"));
                } else {
                    this.FileDialog.InitialDirectory = @"C:\";
                }
            } catch (Exception) {
            }
            // This filter matches only a file named exactly mstsc.exe; other files need the
            // all-files entry.
            this.FileDialog.Filter = "Files (mstsc.exe)|mstsc.exe|All Files (*.*)|*.*";
            this.FileDialog.Title = "Open Remote Access";
            if (this.FileDialog.ShowDialog() == DialogResult.OK) {
                this.TxtRemote.Text = this.FileDialog.FileName;
            }
        }

        private void BtnFindXManager_Click(object sender, EventArgs e) {
            this.FileDialog = new OpenFileDialog();
            try {
                if (this.TxtXManager.Text.Length > 0) {
                    this.FileDialog.InitialDirectory = this.TxtXManager.Text.Substring(0, this.TxtXManager.Text.LastIndexOf(@"\"));
                } else {
                    this.FileDialog.InitialDirectory = @"C:\";
                }
            } catch (Exception) {
            }
            // BtnXStart is never made visible, so this choice follows only the saved setting
            // loaded in CMPSetTools_Load.
            if (this.BtnXStart.Checked) {
                // A checked XStart box narrows the filter to Xrcmd.exe, otherwise to XManager.exe,
                // and the title changes to match.
                this.FileDialog.Filter = "Files (XManager.exe)|Xrcmd.exe|All Files (*.*)|*.*";
                this.FileDialog.Title = "Open Xrcmd";
            } else {
                this.FileDialog.Filter = "Files (XManager.exe)|XManager.exe|All Files (*.*)|*.*";
                this.FileDialog.Title = "Open XManager";
            }
            if (this.FileDialog.ShowDialog() == DialogResult.OK) {
                this.TxtXManager.Text = this.FileDialog.FileName;
            }
        }

        private void BtnIPAddress_Click(object sender, EventArgs e) {
            // Appends the placeholder with surrounding spaces, e.g. "-h" becomes "-h {IP} ";
            // repeated clicks add repeated placeholders.
            this.TxtOptions.Text = this.TxtOptions.Text + " {IP} ";
        }

        /// <summary>
        /// Saves all fields, including terminal path and options, even when the external terminal
        /// is off.
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e) {
            // Text is copied without checks, so an empty path box saves an empty string.
            CMSystem.SYSTEM_XMANGER_PATH = this.TxtXManager.Text;
            CMSystem.SYSTEM_REMOTE_ACCESS_PATH = this.TxtRemote.Text;
            CMSystem.SYSTEM_USE_EXTERNAL_TERMINAL = this.BtnUseTerminal.Checked;
            CMSystem.SYSTEM_EXTERNAL_TERMINAL_PATH = this.TxtExternal.Text;
            CMSystem.SYSTEM_EXTERNAL_TERMINAL_OPTION = this.TxtOptions.Text;
            // Flags are stored as the strings "YES"/"NO"; each is reset to "NO" first so an
            // unchecked box always overwrites a previous "YES".
            CMSystem.SYSTEM_DEFAULT_TELNET = "NO";
            CMSystem.SYSTEM_USE_XSTART = "NO";
            if (this.BtnXStart.Checked) {
                CMSystem.SYSTEM_USE_XSTART = "YES";
            }
            if (this.BtnDefaultTelnet.Checked) {
                CMSystem.SYSTEM_DEFAULT_TELNET = "YES";
            }
            // Shown only after every field has been assigned.
            MessageBox.Show("저장이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void BtnPort_Click(object sender, EventArgs e) {
            // Same pattern as the IP button: "-h {IP} " becomes "-h {IP}  {PORT} ", with two
            // spaces between the tokens.
            this.TxtOptions.Text = this.TxtOptions.Text + " {PORT} ";
        }

        private void BtnUseTerminal_CheckedChanged(object sender, EventArgs e) {
            this.BtnIPAddress.Enabled = this.BtnUseTerminal.Checked;
            this.BtnFindExternal.Enabled = this.BtnUseTerminal.Checked;
            this.BtnPort.Enabled = this.BtnUseTerminal.Checked;
            // The options text is editable only while the external terminal is enabled. Path boxes
            // are always read-only, so paths change only through the browse buttons.
            this.TxtOptions.ReadOnly = !this.BtnUseTerminal.Checked;
        }

        private void CMPSetTools_Load(object sender, EventArgs e) {
            this.TxtXManager.Text = CMSystem.SYSTEM_XMANGER_PATH;
            this.TxtRemote.Text = CMSystem.SYSTEM_REMOTE_ACCESS_PATH;
            // If the saved value is true, this raises CheckedChanged at once, before the options
            // text below is loaded. That is harmless, because the handler changes only enabled and
            // read-only state.
            this.BtnUseTerminal.Checked = CMSystem.SYSTEM_USE_EXTERNAL_TERMINAL;
            this.TxtExternal.Text = CMSystem.SYSTEM_EXTERNAL_TERMINAL_PATH;
            this.TxtOptions.Text = CMSystem.SYSTEM_EXTERNAL_TERMINAL_OPTION;
            // Setting Checked above raises CheckedChanged only when the value changes, so an
            // unchecked saved value would leave the controls unsynced without this explicit call.
            this.BtnUseTerminal_CheckedChanged(this, new EventArgs());
            // Only an exact, case-sensitive "YES" checks the box; any other value leaves it
            // unchecked.
            if (CMSystem.SYSTEM_USE_XSTART.Equals("YES")) {
                // InitializeComponent leaves both boxes unchecked, so only a "YES" value changes
                // them and nothing here ever unchecks them.
                this.BtnXStart.Checked = true;
            }
            if (CMSystem.SYSTEM_DEFAULT_TELNET.Equals("YES")) {
                this.BtnDefaultTelnet.Checked = true;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places every control at fixed pixel positions; for example, the panel itself is 0x1dc by
        /// 0x1b7, which is 476 by 439. It makes the three path boxes read-only, hides XStart, and
        /// wires the click and CheckedChanged handlers. The Load handler is attached last, so
        /// loading the saved settings waits until the panel is first shown.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CMPSetTools));
            this.BtnFindXManager = new Controls.CMBitmapButton();
            this.TxtXManager = new TextBox();
            this.BtnFindRemote = new Controls.CMBitmapButton();
            this.TxtRemote = new TextBox();
            this.BtnXStart = new CheckBox();
            this.BtnDefaultTelnet = new CheckBox();
            this.BtnUseTerminal = new CheckBox();
            this.BtnFindExternal = new Controls.CMBitmapButton();
            this.TxtExternal = new TextBox();
            this.TxtOptions = new TextBox();
            this.BtnOK = new Controls.CMBitmapButton();
            this.BtnIPAddress = new Controls.CMBitmapButton();
            this.BtnPort = new Controls.CMBitmapButton();
            base.SuspendLayout();
            this.BtnFindXManager.BackgroundImage = Properties.Resources.btn_find_off;
            this.BtnFindXManager.Location = new Point(0x1a1, 0x70);
            this.BtnFindXManager.MouseClickImage = Properties.Resources.btn_find_over;
            this.BtnFindXManager.MouseDisableImage = Properties.Resources.btn_find_off;
            this.BtnFindXManager.MouseOffImage = Properties.Resources.btn_find_off;
            this.BtnFindXManager.MouseOverImage = Properties.Resources.btn_find_over;
            this.BtnFindXManager.Name = "BtnFindXManager";
            this.BtnFindXManager.Size = new Size(0x1c, 0x1b);
            this.BtnFindXManager.TabIndex = 6;
            this.BtnFindXManager.Click += new EventHandler(this.BtnFindXManager_Click);
            this.TxtXManager.Location = new Point(0x52, 0x73);
            this.TxtXManager.Name = "TxtXManager";
            this.TxtXManager.ReadOnly = true;
            this.TxtXManager.Size = new Size(0x149, 0x15);
            this.TxtXManager.TabIndex = 5;
            this.BtnFindRemote.BackgroundImage = Properties.Resources.btn_find_off;
            this.BtnFindRemote.Location = new Point(0x1a1, 0xc5);
            this.BtnFindRemote.MouseClickImage = Properties.Resources.btn_find_over;
            this.BtnFindRemote.MouseDisableImage = Properties.Resources.btn_find_off;
            this.BtnFindRemote.MouseOffImage = Properties.Resources.btn_find_off;
            this.BtnFindRemote.MouseOverImage = Properties.Resources.btn_find_over;
            this.BtnFindRemote.Name = "BtnFindRemote";
            this.BtnFindRemote.Size = new Size(0x1c, 0x1b);
            this.BtnFindRemote.TabIndex = 8;
            this.BtnFindRemote.Click += new EventHandler(this.BtnFindRemote_Click);
            this.TxtRemote.Location = new Point(0x52, 200);
            this.TxtRemote.Name = "TxtRemote";
            this.TxtRemote.ReadOnly = true;
            this.TxtRemote.Size = new Size(0x149, 0x15);
            this.TxtRemote.TabIndex = 7;
            this.BtnXStart.AutoSize = true;
            this.BtnXStart.BackColor = Color.Transparent;
            this.BtnXStart.Location = new Point(0x160, 0x15a);
            this.BtnXStart.Name = "BtnXStart";
            this.BtnXStart.Size = new Size(15, 14);
            this.BtnXStart.TabIndex = 9;
            this.BtnXStart.UseVisualStyleBackColor = false;
            this.BtnXStart.Visible = false;
            this.BtnDefaultTelnet.AutoSize = true;
            this.BtnDefaultTelnet.BackColor = Color.Transparent;
            this.BtnDefaultTelnet.Location = new Point(0x20, 0xf8);
            this.BtnDefaultTelnet.Name = "BtnDefaultTelnet";
            this.BtnDefaultTelnet.Size = new Size(15, 14);
            this.BtnDefaultTelnet.TabIndex = 10;
            this.BtnDefaultTelnet.UseVisualStyleBackColor = false;
            this.BtnUseTerminal.AutoSize = true;
            this.BtnUseTerminal.BackColor = Color.Transparent;
            this.BtnUseTerminal.Location = new Point(40, 0x113);
            this.BtnUseTerminal.Name = "BtnUseTerminal";
            this.BtnUseTerminal.Size = new Size(15, 14);
            this.BtnUseTerminal.TabIndex = 11;
            this.BtnUseTerminal.UseVisualStyleBackColor = false;
            this.BtnUseTerminal.CheckedChanged += new EventHandler(this.BtnUseTerminal_CheckedChanged);
            this.BtnFindExternal.BackgroundImage = Properties.Resources.btn_find_off;
            this.BtnFindExternal.Location = new Point(0x1a1, 0x135);
            this.BtnFindExternal.MouseClickImage = Properties.Resources.btn_find_over;
            this.BtnFindExternal.MouseDisableImage = Properties.Resources.btn_find_off;
            this.BtnFindExternal.MouseOffImage = Properties.Resources.btn_find_off;
            this.BtnFindExternal.MouseOverImage = Properties.Resources.btn_find_over;
            this.BtnFindExternal.Name = "BtnFindExternal";
            this.BtnFindExternal.Size = new Size(0x1c, 0x1b);
            this.BtnFindExternal.TabIndex = 13;
            this.BtnFindExternal.Click += new EventHandler(this.BtnFindExternal_Click);
            this.TxtExternal.Location = new Point(0x5e, 0x138);
            this.TxtExternal.Name = "TxtExternal";
            this.TxtExternal.ReadOnly = true;
            this.TxtExternal.Size = new Size(0x13d, 0x15);
            this.TxtExternal.TabIndex = 12;
            this.TxtOptions.Location = new Point(0x5e, 0x157);
            this.TxtOptions.Name = "TxtOptions";
            this.TxtOptions.Size = new Size(0xe3, 0x15);
            this.TxtOptions.TabIndex = 14;
            this.BtnOK.BackgroundImage = Properties.Resources.btn_save_off;
            this.BtnOK.Location = new Point(0xd0, 0x181);
            this.BtnOK.MouseClickImage = Properties.Resources.btn_save_click;
            this.BtnOK.MouseDisableImage = Properties.Resources.btn_save_disable;
            this.BtnOK.MouseOffImage = Properties.Resources.btn_save_off;
            this.BtnOK.MouseOverImage = Properties.Resources.btn_save_over;
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new Size(0x3d, 30);
            this.BtnOK.TabIndex = 15;
            this.BtnOK.Click += new EventHandler(this.BtnOK_Click);
            this.BtnIPAddress.BackgroundImage = Properties.Resources.btn_ip_off1;
            this.BtnIPAddress.Location = new Point(0x152, 0x153);
            this.BtnIPAddress.MouseClickImage = Properties.Resources.btn_ip_click1;
            this.BtnIPAddress.MouseDisableImage = Properties.Resources.btn_ip_disable1;
            this.BtnIPAddress.MouseOffImage = Properties.Resources.btn_ip_off1;
            this.BtnIPAddress.MouseOverImage = Properties.Resources.btn_ip_on1;
            this.BtnIPAddress.Name = "BtnIPAddress";
            this.BtnIPAddress.Size = new Size(40, 30);
            this.BtnIPAddress.TabIndex = 0x10;
            this.BtnIPAddress.Click += new EventHandler(this.BtnIPAddress_Click);
            this.BtnPort.BackgroundImage = Properties.Resources.btn_port_off1;
            this.BtnPort.Location = new Point(0x180, 0x153);
            this.BtnPort.MouseClickImage = Properties.Resources.btn_port_click1;
            this.BtnPort.MouseDisableImage = Properties.Resources.btn_port_disable1;
            this.BtnPort.MouseOffImage = Properties.Resources.btn_port_off1;
            this.BtnPort.MouseOverImage = Properties.Resources.btn_port_on1;
            this.BtnPort.Name = "BtnPort";
            this.BtnPort.Size = new Size(0x3d, 30);
            this.BtnPort.TabIndex = 0x11;
            this.BtnPort.Click += new EventHandler(this.BtnPort_Click);
            base.AutoScaleDimensions = new SizeF(7f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.Font = new Font("굴림", 9f);
            this.BackgroundImage = (Image) resources.GetObject("$this.BackgroundImage");
            base.Controls.Add(this.BtnPort);
            base.Controls.Add(this.BtnIPAddress);
            base.Controls.Add(this.BtnOK);
            base.Controls.Add(this.TxtOptions);
            base.Controls.Add(this.BtnFindExternal);
            base.Controls.Add(this.TxtExternal);
            base.Controls.Add(this.BtnUseTerminal);
            base.Controls.Add(this.BtnDefaultTelnet);
            base.Controls.Add(this.BtnXStart);
            base.Controls.Add(this.BtnFindRemote);
            base.Controls.Add(this.TxtRemote);
            base.Controls.Add(this.BtnFindXManager);
            base.Controls.Add(this.TxtXManager);
            this.Font = new Font("굴림", 9f);
            base.Name = "CMPSetTools";
            base.Size = new Size(0x1dc, 0x1b7);
            base.Load += new EventHandler(this.CMPSetTools_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
