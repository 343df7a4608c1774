/*
 * Provides a settings panel for terminal colours and font. On load it copies four stored colours
 * from CMTerminalView into the four colour buttons. From then on each button's BackColor serves as
 * the working value, and the font combo and size spinner rebuild a shared preview font. Each
 * colour pick, font change or size change redraws two sample panels at once through
 * CreateGraphics, reusing the paint handlers. Save writes the button colours and the font back to
 * CMTerminalView, stores the colours through CMRegistry and calls SetTerminal on the owning
 * dialog's DeviceView, while Default only resets the controls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using CMControl.Controls;
using CMControl.Properties;
using CMControl.Library;

namespace CMControl.Panel
{
    public class CMPSetTerminal : UserControl
    {
        /// <summary>
        /// InitializeComponent never assigns this field, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region"Initialize"

        private System.Windows.Forms.ComboBox CmbFont;
        private System.Windows.Forms.NumericUpDown TxtFontSize;
        private System.Windows.Forms.Button BtnGFC;
        private System.Windows.Forms.Button BtnGBC;
        private System.Windows.Forms.Button BtnCBC;
        private System.Windows.Forms.Button BtnCFC;
        private System.Windows.Forms.Panel ConsoleSample;
        private System.Windows.Forms.Panel CommandSample;
        private CMBitmapButton BtnSave;
        private CMBitmapButton BtnDefault;
        /// <summary>
        /// Wires every change and click handler. It limits the spinner to 8 to 12 and starts it at
        /// 8, which the values that Load and Default assign must respect.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMPSetTerminal));
            this.CmbFont = new System.Windows.Forms.ComboBox();
            this.TxtFontSize = new System.Windows.Forms.NumericUpDown();
            this.BtnGFC = new System.Windows.Forms.Button();
            this.BtnGBC = new System.Windows.Forms.Button();
            this.BtnCBC = new System.Windows.Forms.Button();
            this.BtnCFC = new System.Windows.Forms.Button();
            this.ConsoleSample = new System.Windows.Forms.Panel();
            this.CommandSample = new System.Windows.Forms.Panel();
            this.BtnDefault = new global::CMControl.Controls.CMBitmapButton();
            this.BtnSave = new global::CMControl.Controls.CMBitmapButton();
            ((System.ComponentModel.ISupportInitialize)(this.TxtFontSize)).BeginInit();
            this.SuspendLayout();
            // CmbFont
            this.CmbFont.FormattingEnabled = true;
            this.CmbFont.Location = new System.Drawing.Point(88, 126);
            this.CmbFont.Name = "CmbFont";
            this.CmbFont.Size = new System.Drawing.Size(177, 20);
            this.CmbFont.TabIndex = 0;
            this.CmbFont.SelectedIndexChanged += new System.EventHandler(this.CmbFont_SelectedIndexChanged);
            // TxtFontSize
            this.TxtFontSize.Location = new System.Drawing.Point(308, 125);
            this.TxtFontSize.Maximum = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.TxtFontSize.Minimum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.TxtFontSize.Name = "TxtFontSize";
            this.TxtFontSize.Size = new System.Drawing.Size(62, 21);
            this.TxtFontSize.TabIndex = 1;
            this.TxtFontSize.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.TxtFontSize.ValueChanged += new System.EventHandler(this.TxtFontSize_ValueChanged);
            // BtnGFC
            this.BtnGFC.Location = new System.Drawing.Point(41, 261);
            this.BtnGFC.Name = "BtnGFC";
            this.BtnGFC.Size = new System.Drawing.Size(75, 23);
            this.BtnGFC.TabIndex = 2;
            this.BtnGFC.UseVisualStyleBackColor = true;
            this.BtnGFC.Click += new System.EventHandler(this.BtnGFC_Click);
            // BtnGBC
            this.BtnGBC.Location = new System.Drawing.Point(143, 261);
            this.BtnGBC.Name = "BtnGBC";
            this.BtnGBC.Size = new System.Drawing.Size(75, 23);
            this.BtnGBC.TabIndex = 3;
            this.BtnGBC.UseVisualStyleBackColor = true;
            this.BtnGBC.Click += new System.EventHandler(this.BtnGBC_Click);
            // BtnCBC
            this.BtnCBC.Location = new System.Drawing.Point(364, 261);
            this.BtnCBC.Name = "BtnCBC";
            this.BtnCBC.Size = new System.Drawing.Size(75, 23);
            this.BtnCBC.TabIndex = 5;
            this.BtnCBC.UseVisualStyleBackColor = true;
            this.BtnCBC.Click += new System.EventHandler(this.BtnCBC_Click);
            // BtnCFC
            this.BtnCFC.Location = new System.Drawing.Point(262, 261);
            this.BtnCFC.Name = "BtnCFC";
            this.BtnCFC.Size = new System.Drawing.Size(75, 23);
            this.BtnCFC.TabIndex = 4;
            this.BtnCFC.UseVisualStyleBackColor = true;
            this.BtnCFC.Click += new System.EventHandler(this.BtnCFC_Click);
            // ConsoleSample
            this.ConsoleSample.Location = new System.Drawing.Point(41, 290);
            this.ConsoleSample.Name = "ConsoleSample";
            this.ConsoleSample.Size = new System.Drawing.Size(177, 31);
            this.ConsoleSample.TabIndex = 6;
            this.ConsoleSample.Paint += new System.Windows.Forms.PaintEventHandler(this.ConsoleSample_Paint);
            // CommandSample
            this.CommandSample.Location = new System.Drawing.Point(262, 290);
            this.CommandSample.Name = "CommandSample";
            this.CommandSample.Size = new System.Drawing.Size(177, 31);
            this.CommandSample.TabIndex = 7;
            this.CommandSample.Paint += new System.Windows.Forms.PaintEventHandler(this.CommandSample_Paint);
            // BtnDefault
            this.BtnDefault.BackgroundImage = global::CMControl.Properties.Resources.btn_default_off;
            this.BtnDefault.Location = new System.Drawing.Point(260, 370);
            this.BtnDefault.MouseClickImage = global::CMControl.Properties.Resources.btn_default_click;
            this.BtnDefault.MouseDisableImage = global::CMControl.Properties.Resources.btn_default_disable;
            this.BtnDefault.MouseOffImage = global::CMControl.Properties.Resources.btn_default_off;
            this.BtnDefault.MouseOverImage = global::CMControl.Properties.Resources.btn_default_over;
            this.BtnDefault.Name = "BtnDefault";
            this.BtnDefault.Size = new System.Drawing.Size(61, 30);
            this.BtnDefault.TabIndex = 23;
            this.BtnDefault.Click += new System.EventHandler(this.BtnDefault_Click);
            // BtnSave
            this.BtnSave.BackgroundImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnSave.Location = new System.Drawing.Point(155, 370);
            this.BtnSave.MouseClickImage = global::CMControl.Properties.Resources.btn_apply_click;
            this.BtnSave.MouseDisableImage = global::CMControl.Properties.Resources.btn_apply_disable;
            this.BtnSave.MouseOffImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnSave.MouseOverImage = global::CMControl.Properties.Resources.btn_apply_over;
            this.BtnSave.Name = "BtnSave";
            this.BtnSave.Size = new System.Drawing.Size(61, 30);
            this.BtnSave.TabIndex = 22;
            this.BtnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // CMPSetTerminal
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.BtnDefault);
            this.Controls.Add(this.BtnSave);
            this.Controls.Add(this.CommandSample);
            this.Controls.Add(this.ConsoleSample);
            this.Controls.Add(this.BtnCBC);
            this.Controls.Add(this.BtnCFC);
            this.Controls.Add(this.BtnGBC);
            this.Controls.Add(this.BtnGFC);
            this.Controls.Add(this.TxtFontSize);
            this.Controls.Add(this.CmbFont);
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.Name = "CMPSetTerminal";
            this.Size = new System.Drawing.Size(476, 436);
            this.Load += new System.EventHandler(this.CMPSetTerminal_Load);
            ((System.ComponentModel.ISupportInitialize)(this.TxtFontSize)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region"Variables"
        /// <summary>
        /// Preview font for both samples; it stays Courier New 10 only until the first font or size
        /// change replaces it.
        /// </summary>
        private Font MainFont = new Font("Courier New", 10);
        /// <summary>
        /// Each preview has its own brush, which is recoloured twice per paint (background, then
        /// text), so these starting colours are overwritten before anything is drawn.
        /// </summary>
        public SolidBrush FgBrush1 = new SolidBrush(Color.White);
        public SolidBrush FgBrush2 = new SolidBrush(Color.Black);
        /// <summary>
        /// Sample text drawn in both previews; it mixes Hangul, Latin letters and digits, so each
        /// script's rendering in the chosen font is visible.
        /// </summary>
        private string msg = "가나다ABC123";
        #endregion

        #region Constructor

        public CMPSetTerminal()
        {
            InitializeComponent();
        }

        #endregion

        #region Funtions

        /// <summary>
        /// The clicked button stores the chosen colour. Both previews repaint even when the dialog
        /// is cancelled.
        /// </summary>
        private void SetColor(Button btn)
        {
            // The dialog opens at the button's current colour; on cancel the button keeps that
            // colour.
            ColorDialog color = new ColorDialog();
            color.Color = btn.BackColor;
            if (color.ShowDialog() == DialogResult.OK)
            {
                btn.BackColor = color.Color;
            }
            // Draws straight onto the panels with fresh Graphics rather than invalidating them;
            // the next real Paint event redraws from the same button colours, so the result
            // matches.
            using (Graphics g = ConsoleSample.CreateGraphics())
                ConsoleSample_Paint(ConsoleSample, new PaintEventArgs(g, ConsoleSample.ClientRectangle));
            using (Graphics g = CommandSample.CreateGraphics())
                CommandSample_Paint(ConsoleSample, new PaintEventArgs(g, CommandSample.ClientRectangle));
        }

        #endregion

        #region Event

        /// <summary>
        /// Draws the normal-text preview from the button colours: BtnGBC fills the background and
        /// BtnGFC draws the text at offset 30,5.
        /// </summary>
        private void ConsoleSample_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            CommandSample.BackColor = BtnGFC.BackColor;
            FgBrush1.Color = BtnGBC.BackColor;
            // The one brush fills the background first and then changes colour for the text, so
            // these steps must stay in this order.
            g.FillRectangle(FgBrush1, 0, 0, ConsoleSample.Width, ConsoleSample.Height);
            FgBrush1.Color = BtnGFC.BackColor;
            g.DrawString(msg, MainFont, FgBrush1, new Rectangle(30, 5,
                                ConsoleSample.Width, ConsoleSample.Height));

        }

        /// <summary>
        /// Works like the normal preview but for command colours: BtnCBC fills the background and
        /// BtnCFC draws the text.
        /// </summary>
        private void CommandSample_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            CommandSample.BackColor = BtnCFC.BackColor;
            FgBrush2.Color = BtnCBC.BackColor;
            g.FillRectangle(FgBrush2, 0, 0, ConsoleSample.Width, ConsoleSample.Height);
            FgBrush2.Color = BtnCFC.BackColor;
            g.DrawString(msg, MainFont, FgBrush2, new Rectangle(30, 5,
                                ConsoleSample.Width, ConsoleSample.Height));
        }

        /// <summary>
        /// Each of the four colour buttons opens the picker on itself; its BackColor is the only
        /// store of that colour until Save.
        /// </summary>
        private void BtnGFC_Click(object sender, EventArgs e)
        {
            SetColor(BtnGFC);
        }

        private void BtnGBC_Click(object sender, EventArgs e)
        {
            SetColor(BtnGBC);
        }

        private void BtnCFC_Click(object sender, EventArgs e)
        {
            SetColor(BtnCFC);
        }

        private void BtnCBC_Click(object sender, EventArgs e)
        {
            SetColor(BtnCBC);
        }

        /// <summary>
        /// Copies the four stored terminal colours into the buttons. From here on each button's
        /// BackColor is the working value that the previews paint with and that Save writes back.
        /// </summary>
        private void CMPSetTerminal_Load(object sender, EventArgs e)
        {
            BtnGFC.BackColor = CMTerminalView.NormalFGC.Color;
            BtnGBC.BackColor = CMTerminalView.NormalBGC.Color;
            BtnCFC.BackColor = CMTerminalView.CommandFGC.Color;
            BtnCBC.BackColor = CMTerminalView.CommandBGC.Color;

            // If no family equals Font_Name, SelectedIndex stays -1, and the size handler's item
            // lookup needs a selection.
            FontFamily[] fontFamilies = FontFamily.Families;
            // Items are added in the same order as the array, so i is also the combo index. This
            // holds only while the combo starts empty, as it does on the first Load.
            for (int i = 0; i < fontFamilies.Length; i++)
            {
                CmbFont.Items.Add(fontFamilies[i].Name);
                if (CMTerminalView.Font_Name.Equals(fontFamilies[i].Name))
                {
                    // Setting the index fires CmbFont_SelectedIndexChanged, which builds MainFont
                    // at the spinner's current size (8 at first). A stored 8 then fires no
                    // ValueChanged, and the font already fits; a stored 11 fires it and rebuilds
                    // at 11.
                    CmbFont.SelectedIndex = i;
                }
            }
            // This runs after the font is selected, so the rebuilt preview font uses the stored
            // size. The value must parse as an integer from 8 to 12, or the assignment throws.
            TxtFontSize.Value = int.Parse(CMTerminalView.Font_Size);
        }

        private void CmbFont_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Needs a selected font; the size comes from the spinner's current value.
            MainFont = new Font(CmbFont.Items[CmbFont.SelectedIndex].ToString(), (int)TxtFontSize.Value);
            using (Graphics g = ConsoleSample.CreateGraphics())
                ConsoleSample_Paint(ConsoleSample, new PaintEventArgs(g, ConsoleSample.ClientRectangle));
            using (Graphics g = CommandSample.CreateGraphics())
                CommandSample_Paint(ConsoleSample, new PaintEventArgs(g, CommandSample.ClientRectangle));
        }

        /// <summary>
        /// Rebuilds MainFont from the selected family and the new size, then repaints both previews
        /// just as the font handler does.
        /// </summary>
        private void TxtFontSize_ValueChanged(object sender, EventArgs e)
        {
            MainFont = new Font(CmbFont.Items[CmbFont.SelectedIndex].ToString(), (int)TxtFontSize.Value);
            using (Graphics g = ConsoleSample.CreateGraphics())
                ConsoleSample_Paint(ConsoleSample, new PaintEventArgs(g, ConsoleSample.ClientRectangle));
            using (Graphics g = CommandSample.CreateGraphics())
                CommandSample_Paint(ConsoleSample, new PaintEventArgs(g, CommandSample.ClientRectangle));
        }

        /// <summary>
        /// Assumes this panel sits two parent levels below a CMConfigureDlg; under any other host
        /// the cast fails. It then calls SetTerminal on that dialog's DeviceView.
        /// </summary>
        private void ExecuteTermColor()
        {
            ((CMControl.Dialog.CMConfigureDlg)this.Parent.Parent).DeviceView.SetTerminal();
        }


        private void BtnSave_Click(object sender, EventArgs e)
        {
            // The colours go into CMTerminalView first, so both the stored string and SetTerminal
            // see the new values.
            CMTerminalView.NormalFGC.Color = BtnGFC.BackColor;
            CMTerminalView.NormalBGC.Color = BtnGBC.BackColor;
            CMTerminalView.CommandFGC.Color = BtnCFC.BackColor;
            CMTerminalView.CommandBGC.Color = BtnCBC.BackColor;

            // Writes through a CMRegistry created with this fixed name; the value goes under the
            // key path given below.
            CMRegistry reg = new CMRegistry("SELNONOR");
            // Stored as four comma-separated signed ARGB ints in the order normal fore, normal
            // back, command fore, command back. Opaque white is stored as -1.
            reg["VTSManager\\TermColor"] = CMTerminalView.NormalFGC.Color.ToArgb() + ","
                                           + CMTerminalView.NormalBGC.Color.ToArgb() + ","
                                           + CMTerminalView.CommandFGC.Color.ToArgb() + ","
                                           + CMTerminalView.CommandBGC.Color.ToArgb();

            // Needs a selected item, as there is after Load found a match or after Default
            // selected Courier New.
            CMTerminalView.Font_Name = CmbFont.Items[CmbFont.SelectedIndex].ToString();
            // Gives an integral decimal as text, e.g. 10 becomes "10", which Load reads back with
            // int.Parse.
            CMTerminalView.Font_Size = TxtFontSize.Value + "";

            // Runs only after every value above is stored, so SetTerminal is reached with the new
            // colours and font in place.
            ExecuteTermColor();
            MessageBox.Show("적용이 완료되었습니다.", "VTS Manager",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }


        private void BtnDefault_Click(object sender, EventArgs e)
        {
            // Only the buttons and controls change here; nothing is stored until Save is pressed.
            BtnGFC.BackColor = Color.FromArgb(0xBB, 0xBB, 0xBB);
            BtnGBC.BackColor = Color.FromArgb(0x00, 0x00, 0x00);
            BtnCFC.BackColor = Color.FromArgb(0xFF, 0xFF, 0xFF);
            BtnCBC.BackColor = Color.FromArgb(0xA0, 0x00, 0x3C);

            // Setting SelectedIndex and then Value fire the font and size handlers, which rebuild
            // MainFont and repaint both previews. Each fires only when its value actually changes;
            // for example, if Courier New 10 is already chosen, the new colours show at the next
            // ordinary paint. If Courier New is not listed, the selection stays as it was.
            for (int i = 0; i < CmbFont.Items.Count; i++)
            {
                if (CmbFont.Items[i].ToString().Equals("Courier New"))
                    CmbFont.SelectedIndex = i;
            }
            // Must stay within the spinner's 8 to 12 range.
            TxtFontSize.Value = 10;
        }

        #endregion
    }
}
