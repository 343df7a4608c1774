/*
 * Dialog that edits a memo for a device or port view: the caller fills the text box through
 * SetMemo, and OK hands the edited text to the target object chosen by the type string.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CMControl.Controls;

namespace CMControl.Dialog
{
	public class CMMemoDlg : FormEx
	{
		#region Variable members

		private TextBox TxtMemo;
        private CMControl.Controls.CMBitmapButton BtnClose;
        private CMControl.Controls.CMBitmapButton BtnOK;
        private System.ComponentModel.IContainer components = null;
		private string TargetObjectType;
		private object TargetObj;

		#endregion

		#region Constructor/Destructor

		/// <param name="obj"></param>
		/// <param name="objType"></param>
		public CMMemoDlg(object obj, string objType)
		{
			// Only "DEVICE" and "PORT" have an effect in BtnOK_Click, and obj must then be a
			// CMDeviceView or CMPortView, or the cast there throws.
			TargetObj = obj;
			TargetObjectType = objType;
			InitializeComponent();
		}

		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Event members

		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtnOK_Click(object sender, EventArgs e)
		{
			// Any other type string does nothing, and OK leaves the dialog open; only the close
			// button shuts it.
			if (TargetObjectType.Equals("DEVICE"))
            {
				((CMDeviceView)TargetObj).SetMemo(TxtMemo.Text);
            }
			else if (TargetObjectType.Equals("PORT"))
			{
				((CMPortView)TargetObj).SetMemo(TxtMemo.Text);
			}
		}

		/// <summary>
		/// 부모로부터 테그를 받아옴.
		/// </summary>
		/// <param name="txt"></param>
		internal void SetMemo(string txt)
		{
			TxtMemo.Text = txt;
		}

		/// <summary>
		/// 설정 화면 닫기 처리
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		#endregion

		#region Windows Form members
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMMemoDlg));
			this.TxtMemo = new System.Windows.Forms.TextBox();
			this.BtnClose = new CMControl.Controls.CMBitmapButton();
			this.BtnOK = new CMControl.Controls.CMBitmapButton();
			this.SuspendLayout();
			// 
			// TxtMemo
			// 
			this.TxtMemo.Location = new System.Drawing.Point(12, 55);
			this.TxtMemo.Multiline = true;
			this.TxtMemo.Name = "TxtMemo";
			this.TxtMemo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.TxtMemo.Size = new System.Drawing.Size(347, 84);
			this.TxtMemo.TabIndex = 0;
			// 
			// BtnClose
			// 
			this.BtnClose.BackgroundImage = Properties.Resources.btn_close_off;
			this.BtnClose.Location = new System.Drawing.Point(204, 145);
			this.BtnClose.MouseClickImage = Properties.Resources.btn_close_click;
			this.BtnClose.MouseDisableImage = Properties.Resources.btn_close_disable;
			this.BtnClose.MouseOffImage = Properties.Resources.btn_close_off;
			this.BtnClose.MouseOverImage = Properties.Resources.btn_close_over;
			this.BtnClose.Name = "BtnClose";
			this.BtnClose.Size = new System.Drawing.Size(61, 30);
			this.BtnClose.TabIndex = 23;
			this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
			// 
			// BtnOK
			// 
			this.BtnOK.BackgroundImage = Properties.Resources.btn_ok_off;
			this.BtnOK.Location = new System.Drawing.Point(105, 145);
			this.BtnOK.MouseClickImage = Properties.Resources.btn_ok_click;
			this.BtnOK.MouseDisableImage = Properties.Resources.btn_ok_off;
			this.BtnOK.MouseOffImage = Properties.Resources.btn_ok_off;
			this.BtnOK.MouseOverImage = Properties.Resources.btn_ok_over;
			this.BtnOK.Name = "BtnOK";
			this.BtnOK.Size = new System.Drawing.Size(61, 30);
			this.BtnOK.TabIndex = 24;
			this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
			// 
			// CMMemoDlg
			// 
			this.Font = new System.Drawing.Font("굴림", 9F);
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(371, 187);
			this.Controls.Add(this.BtnOK);
			this.Controls.Add(this.BtnClose);
			this.Controls.Add(this.TxtMemo);
			this.Name = "CMMemoDlg";
			this.Text = "Memo...";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
