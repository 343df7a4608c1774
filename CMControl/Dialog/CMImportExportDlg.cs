/*
 * A dialog that places the Import/Export panel above a bitmap Close button; the panel does all the
 * work, and the dialog only closes itself when Close is clicked.
 */
using System;
using System.Windows.Forms;

namespace CMControl.Dialog
{
	/// <summary>
	/// Dialog that hosts the data file Import/Export panel; opened from the main form's File menu.
	/// </summary>
	public class CMImportExportDlg : CMControl.Controls.FormEx
	{
		private CMControl.Panel.CMPImportExport ImportExport;
		private CMControl.Controls.CMBitmapButton BtnClose;
		private System.ComponentModel.IContainer components = null;

		public CMImportExportDlg()
		{
			InitializeComponent();
		}

		private void BtnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The designer code never fills components, so the field stays null and only base.Dispose
		/// does any work.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form 디자이너에서 생성한 코드
		private void InitializeComponent()
		{
			this.ImportExport = new CMControl.Panel.CMPImportExport();
			this.BtnClose = new CMControl.Controls.CMBitmapButton();
			this.SuspendLayout();
			// 
			// ImportExport
			// 
			this.ImportExport.Location = new System.Drawing.Point(12, 12);
			this.ImportExport.Name = "ImportExport";
			this.ImportExport.Size = new System.Drawing.Size(474, 438);
			this.ImportExport.TabIndex = 0;
			// 
			// BtnClose
			// 
			this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close01_off;
			this.BtnClose.Location = new System.Drawing.Point(428, 457);
			this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close01_click;
			this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close01_disable;
			this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close01_off;
			this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close01_on;
			this.BtnClose.Name = "BtnClose";
			this.BtnClose.Size = new System.Drawing.Size(58, 30);
			this.BtnClose.TabIndex = 1;
			this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
			// 
			// CMImportExportDlg
			// 
			this.Font = new System.Drawing.Font("굴림", 9F);
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::CMControl.Properties.Resources.bg_configuration1;
			this.ClientSize = new System.Drawing.Size(498, 499);
			this.Controls.Add(this.BtnClose);
			this.Controls.Add(this.ImportExport);
			this.Name = "CMImportExportDlg";
			this.Text = "Import/Export...";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
