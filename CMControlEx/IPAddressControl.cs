using System;
using System.Drawing;
using System.Windows.Forms;

namespace CMControlEx
{
	/// <summary>
	/// IPv4 address box: four fields split by dots. Text joins the four fields with dots, so an
	/// empty control reads "..."; setting "" (or null) clears all four fields.
	/// </summary>
	public class IPAddressControl : UserControl
	{
		#region " Components "

		private TextBox[] Fields = new TextBox[4];
		private Label[] Dots = new Label[3];
		private bool mReadOnly = false;

		#endregion

		public IPAddressControl()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			for (int i = 0; i < 4; i++)
			{
				this.Fields[i] = new TextBox();
				this.Fields[i].BorderStyle = BorderStyle.None;
				this.Fields[i].MaxLength = 3;
				this.Fields[i].TextAlign = HorizontalAlignment.Center;
				this.Fields[i].TabIndex = i;
				this.Fields[i].KeyPress += new KeyPressEventHandler(this.Field_KeyPress);
				this.Fields[i].TextChanged += new EventHandler(this.Field_TextChanged);
				this.Controls.Add(this.Fields[i]);
				if (i < 3)
				{
					this.Dots[i] = new Label();
					this.Dots[i].Text = ".";
					this.Dots[i].TextAlign = ContentAlignment.BottomCenter;
					this.Controls.Add(this.Dots[i]);
				}
			}
			this.BackColor = SystemColors.Window;
			this.Name = "IPAddressControl";
			this.Size = new Size(160, 19);
			this.ResumeLayout(false);
		}
		#endregion

		#region Component Property Editor
		public bool ReadOnly
		{
			get { return mReadOnly; }
			set
			{
				mReadOnly = value;
				for (int i = 0; i < 4; i++) this.Fields[i].ReadOnly = value;
			}
		}

		/// <summary>
		/// The four fields joined by dots; an empty field adds nothing, so all empty reads "...".
		/// </summary>
		public override string Text
		{
			get { return String.Join(".", new string[] {Fields[0].Text, Fields[1].Text, Fields[2].Text, Fields[3].Text}); }
			set
			{
				string[] tokens = (value == null ? "" : value).Split('.');
				for (int i = 0; i < 4; i++)
					this.Fields[i].Text = (i < tokens.Length ? tokens[i] : "");
			}
		}
		#endregion

		/// <summary>
		/// Spreads the four fields and the three dots evenly over the width.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int dot = 6;
			int width = (this.ClientSize.Width - dot * 3) / 4;
			int top = (this.ClientSize.Height - this.Fields[0].Height) / 2;
			for (int i = 0; i < 4; i++)
			{
				this.Fields[i].SetBounds(i * (width + dot), top, width, this.Fields[0].Height);
				if (i < 3) this.Dots[i].SetBounds(i * (width + dot) + width, 0, dot, this.ClientSize.Height);
			}
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			for (int i = 0; i < 4; i++) this.Fields[i].BackColor = this.BackColor;
		}

		/// <summary>
		/// Digits only; a dot moves on to the next field.
		/// </summary>
		private void Field_KeyPress(object sender, KeyPressEventArgs e)
		{
			TextBox field = (TextBox) sender;
			int idx = Array.IndexOf(this.Fields, field);
			if (e.KeyChar == '.')
			{
				e.Handled = true;
				if (idx < 3 && field.Text.Length > 0) this.Fields[idx + 1].Focus();
			}
			else if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// A field filled with three digits moves on to the next field.
		/// </summary>
		private void Field_TextChanged(object sender, EventArgs e)
		{
			TextBox field = (TextBox) sender;
			int idx = Array.IndexOf(this.Fields, field);
			if (field.Focused && idx < 3 && field.Text.Length == 3) this.Fields[idx + 1].Focus();
		}
	}
}
