/*
 * A licence dialog plus a static start-up check. CheckLicense passes at once when a licence file
 * exists or RalteRoManager.VaildLicense() returns 1; otherwise it shows the dialog modally and
 * decides afterwards through IsUsable. The static fields hold licence information shared with
 * RalteRoManager. On Load the dialog fills its labels from them and shows a request code built
 * from LicenseKey. Register decodes the typed number into an end date and saves it.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace RalteRo
{
	/// <summary>
	/// 체험 기간/라이센스 창: 사용 기간과 상태, 이 PC의 라이센스 요청 코드를 보이고 라이센스 번호를 받는다.
	/// </summary>
	public class VMEvaluationDlg : Form
	{
		#region 라이센스 정보 (RalteRoManager가 읽고 쓴다)
		public static string StartDate = "";
		public static string EndDate = "";
		public static string UseType = "";
		public static string LicenseKey = "";
		public static string SerialNo = "";
		#endregion

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label LblPeriodTitle;
		private System.Windows.Forms.Label LblPeriod;
		private System.Windows.Forms.Label LblStateTitle;
		private System.Windows.Forms.Label LblState;
		private System.Windows.Forms.Label LblRequestTitle;
		private System.Windows.Forms.TextBox TxtRequestCode;
		private System.Windows.Forms.Label LblLicenseTitle;
		private System.Windows.Forms.TextBox TxtLicense;
		private System.Windows.Forms.Button BtnRegister;
		private System.Windows.Forms.Button BtnClose;

		public VMEvaluationDlg()
		{
			InitializeComponent();
		}

		#region 프로그램 시작 확인
		// 시작 시 라이센스 확인: 라이센스 파일, 없으면 사용 기간 (false: 프로그램을 계속하지 않음)
		public static bool CheckLicense(string dir)
		{
			if (HasLicenseFile(dir) || RalteRoManager.VaildLicense() == 1) {
				return true;
			}
			VMEvaluationDlg dlg = new VMEvaluationDlg();
			dlg.ShowDialog();
			dlg.Dispose();
			// VaildLicense is asked again after the dialog closes, so a registration made there
			// counts; the dialog's DialogResult is not checked.
			return IsUsable();
		}

		// 없거나 읽을 수 없는 라이센스 파일은 라이센스 없음
		internal static bool HasLicenseFile(string dir)
		{
			try {
				return RalteRoManager.HasLicense(dir);
			} catch (Exception e) {
				// The error is only written to the console.
				System.Console.WriteLine(e.Message);
				return false;
			}
		}

		// 체험 기간(0) 또는 라이센스 기간(1) 안이면 사용 가능
		internal static bool IsUsable()
		{
			// Any result of 1 or less counts as usable.
			return RalteRoManager.VaildLicense() <= 1;
		}
		#endregion

		#region 라이센스 등록
		// 라이센스 번호를 종료일로 디코딩하여 저장 (유효한 날짜가 아니면 false)
		internal bool SetLicense(string license)
		{
			string date;
			DateTime end;
			try {
				date = RalteRoManager.GetLicenseDecodeKey(license, LicenseKey);
			} catch (Exception) {
				// A decode that throws is treated as an invalid number.
				return false;
			}
			// The decoded text must be exactly a four-digit year followed by a two-digit month and
			// day, and must be a real calendar day, so a 31st in a 30-day month fails.
			if (!DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end)) {
				return false;
			}
			// Saves the decoded date together with the trimmed number as typed.
			RalteRoManager.SetEndDate(date, license);
			return true;
		}

		private void ShowLicenseInfo()
		{
			// GetLicenseKey is called only while LicenseKey is empty, before the request code is
			// built from it.
			if (LicenseKey.Equals("")) {
				RalteRoManager.GetLicenseKey();
			}
			LblPeriod.Text = StartDate + " ~ " + EndDate;
			// This UseType value picks the ended-period wording; an empty SerialNo picks the trial
			// wording.
			if (UseType.Equals("2_XLS")) {
				LblState.Text = SerialNo.Equals("") ? "The trial period has ended." : "The license period has ended.";
			} else {
				LblState.Text = SerialNo.Equals("") ? "Trial version" : "Licensed";
			}
			TxtRequestCode.Text = RalteRoManager.BuildLicenseKey(LicenseKey);
		}
		#endregion

		#region 이벤트
		private void VMEvaluationDlg_Load(object sender, EventArgs e)
		{
			ShowLicenseInfo();
		}

		private void BtnRegister_Click(object sender, EventArgs e)
		{
			if (!SetLicense(TxtLicense.Text.Trim())) {
				MessageBox.Show("The license number is not valid.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				TxtLicense.Focus();
				return;
			}
			MessageBox.Show("The license is registered until " + EndDate + ".", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
			// DialogResult is set before Close, so ShowDialog returns OK.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void BtnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.LblPeriodTitle = new System.Windows.Forms.Label();
			this.LblPeriod = new System.Windows.Forms.Label();
			this.LblStateTitle = new System.Windows.Forms.Label();
			this.LblState = new System.Windows.Forms.Label();
			this.LblRequestTitle = new System.Windows.Forms.Label();
			this.TxtRequestCode = new System.Windows.Forms.TextBox();
			this.LblLicenseTitle = new System.Windows.Forms.Label();
			this.TxtLicense = new System.Windows.Forms.TextBox();
			this.BtnRegister = new System.Windows.Forms.Button();
			this.BtnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// LblPeriodTitle
			// 
			this.LblPeriodTitle.AutoSize = true;
			this.LblPeriodTitle.Location = new System.Drawing.Point(12, 15);
			this.LblPeriodTitle.Name = "LblPeriodTitle";
			this.LblPeriodTitle.TabIndex = 0;
			this.LblPeriodTitle.Text = "Period :";
			// 
			// LblPeriod
			// 
			this.LblPeriod.AutoSize = true;
			this.LblPeriod.Location = new System.Drawing.Point(120, 15);
			this.LblPeriod.Name = "LblPeriod";
			this.LblPeriod.TabIndex = 1;
			// 
			// LblStateTitle
			// 
			this.LblStateTitle.AutoSize = true;
			this.LblStateTitle.Location = new System.Drawing.Point(12, 40);
			this.LblStateTitle.Name = "LblStateTitle";
			this.LblStateTitle.TabIndex = 2;
			this.LblStateTitle.Text = "State :";
			// 
			// LblState
			// 
			this.LblState.AutoSize = true;
			this.LblState.Location = new System.Drawing.Point(120, 40);
			this.LblState.Name = "LblState";
			this.LblState.TabIndex = 3;
			// 
			// LblRequestTitle
			// 
			this.LblRequestTitle.AutoSize = true;
			this.LblRequestTitle.Location = new System.Drawing.Point(12, 68);
			this.LblRequestTitle.Name = "LblRequestTitle";
			this.LblRequestTitle.TabIndex = 4;
			this.LblRequestTitle.Text = "Request code :";
			// 
			// TxtRequestCode
			// 
			this.TxtRequestCode.Location = new System.Drawing.Point(120, 65);
			this.TxtRequestCode.Name = "TxtRequestCode";
			this.TxtRequestCode.ReadOnly = true;
			this.TxtRequestCode.Size = new System.Drawing.Size(250, 21);
			this.TxtRequestCode.TabIndex = 5;
			// 
			// LblLicenseTitle
			// 
			this.LblLicenseTitle.AutoSize = true;
			this.LblLicenseTitle.Location = new System.Drawing.Point(12, 96);
			this.LblLicenseTitle.Name = "LblLicenseTitle";
			this.LblLicenseTitle.TabIndex = 6;
			this.LblLicenseTitle.Text = "License number :";
			// 
			// TxtLicense
			// 
			this.TxtLicense.Location = new System.Drawing.Point(120, 93);
			this.TxtLicense.Name = "TxtLicense";
			this.TxtLicense.Size = new System.Drawing.Size(250, 21);
			this.TxtLicense.TabIndex = 7;
			// 
			// BtnRegister
			// 
			this.BtnRegister.Location = new System.Drawing.Point(214, 128);
			this.BtnRegister.Name = "BtnRegister";
			this.BtnRegister.Size = new System.Drawing.Size(75, 23);
			this.BtnRegister.TabIndex = 8;
			this.BtnRegister.Text = "&Register";
			this.BtnRegister.UseVisualStyleBackColor = true;
			this.BtnRegister.Click += new System.EventHandler(this.BtnRegister_Click);
			// 
			// BtnClose
			// 
			this.BtnClose.Location = new System.Drawing.Point(295, 128);
			this.BtnClose.Name = "BtnClose";
			this.BtnClose.Size = new System.Drawing.Size(75, 23);
			this.BtnClose.TabIndex = 9;
			this.BtnClose.Text = "&Close";
			this.BtnClose.UseVisualStyleBackColor = true;
			this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
			// 
			// VMEvaluationDlg
			// 
			this.AcceptButton = this.BtnRegister;
			this.CancelButton = this.BtnClose;
			this.Font = new System.Drawing.Font("굴림", 9F);
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(384, 163);
			this.Controls.Add(this.BtnClose);
			this.Controls.Add(this.BtnRegister);
			this.Controls.Add(this.TxtLicense);
			this.Controls.Add(this.LblLicenseTitle);
			this.Controls.Add(this.TxtRequestCode);
			this.Controls.Add(this.LblRequestTitle);
			this.Controls.Add(this.LblState);
			this.Controls.Add(this.LblStateTitle);
			this.Controls.Add(this.LblPeriod);
			this.Controls.Add(this.LblPeriodTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VMEvaluationDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "VTS Manager Evaluation";
			this.Load += new System.EventHandler(this.VMEvaluationDlg_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
