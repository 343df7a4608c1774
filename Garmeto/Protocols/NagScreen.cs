/*
 * Small fixed-size dialog whose title and one label are built from the component name, version and
 * licence flag passed in. Its single OK button is both the accept and the cancel button, so Enter
 * or Escape closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garmeto.Protocols
{
	/// <summary>
	/// The SSH component's about box; bp shows it when no valid licence key is found.
	/// </summary>
	internal class NagScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.Button button3;

		/// <param name="bLicensed">true when the component holds a licence</param>
		internal NagScreen(string ComponentName, string ComponentVersion, bool bLicensed)
		{
			InitializeComponent();
			this.Text = "About " + ComponentName;
			this.label1.Text = ComponentName + " " + ComponentVersion + "\r\n\r\n"
				+ (bLicensed ? "Licensed copy." : "This copy is not licensed.");
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.button3 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(268, 60);
			// 
			// button3
			// 
			this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button3.Location = new System.Drawing.Point(205, 80);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(75, 23);
			this.button3.Text = "OK";
			// 
			// NagScreen
			// 
			this.AcceptButton = this.button3;
			this.CancelButton = this.button3;
			this.ClientSize = new System.Drawing.Size(292, 113);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NagScreen";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
