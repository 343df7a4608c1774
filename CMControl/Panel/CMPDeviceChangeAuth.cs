/*
 * Load copies the "REAL_DEV" entries of the connection's "REAL" list into DeviceList and into the
 * combo box in the same order. Choosing an entry copies it into mSelectedDevice and clears the
 * input fields. Apply checks the selection and the typed values, stores the new login ID and
 * password on mSelectedDevice, then writes it to DeviceList, to CMConnection through
 * ReplaceDeviceInfo, and to the parent CMConfigureDlg's DeviceView. Reset only clears the three
 * text fields, and nothing is sent until Apply passes every check.
 */
using CMControl.Controls;
using System.Drawing;
using System.Windows.Forms;

namespace CMControl.Panel
{
    /// <summary>
    /// Lets the operator pick a real device and set its login ID and password, then pushes the
    /// change to the local list, the connection and the parent dialog's device view.
    /// </summary>
    public class CMPDeviceChangeAuth : UserControl
    {
        /// <summary>
        /// Filled once in Load, and the combo box gets its items in the same pass, so no selection
        /// can happen before this list exists.
        /// </summary>
        private System.Collections.ArrayList DeviceList;
        /// <summary>
        /// The device that Apply edits; only the combo box selection handler sets it.
        /// </summary>
        private DEVICE_INFO mSelectedDevice;

        private ComboBox CmbDevice;
        private TextBox TxtPasswd_A;
        private TextBox TxtPasswd_B;
        private TextBox TxtLoginID;
        private CMBitmapButton BtnApply;
        private CMBitmapButton BtnReset;
        private System.ComponentModel.IContainer components = null;

        public CMPDeviceChangeAuth()
        {
          InitializeComponent();
        }


        private void CMPDeviceChangeAuth_Load(object sender, System.EventArgs e)
        {
          //DeviceList Setting
          System.Collections.ArrayList LocalDeviceList = CMConnection.GetInstance().GetDeviceList("REAL");

          // Holds only "REAL_DEV" entries, in the same order as the combo box items, so a combo
          // index is also an index into this list.
          DeviceList = new System.Collections.ArrayList();
          // Devices of other types are skipped: with entries A (REAL_DEV), B (other) and C
          // (REAL_DEV), the combo shows A and C at indexes 0 and 1, which are also their
          // DeviceList indexes.
          for (int i=0; i<LocalDeviceList.Count; i++)
          {
            DEVICE_INFO di = (DEVICE_INFO) LocalDeviceList[i];
            if (di.DeviceType.Equals("REAL_DEV"))
            {
              DeviceList.Add(di);
              CmbDevice.Items.Add(di.DeviceName);
            }
          }

        }

        /// <summary>
        /// Clears input only; the selected device and any change already applied stay as they are.
        /// </summary>
        private void BtnReset_Click(object sender, System.EventArgs e)
        {
          TxtLoginID.Text = "";
          TxtPasswd_A.Text = "";
          TxtPasswd_B.Text = "";

          TxtLoginID.Focus();
        }

        private void BtnApply_Click(object sender, System.EventArgs e)
        {
          // mSelectedDevice keeps its initial value until a device is chosen in the combo box.
          if (mSelectedDevice.DeviceNo == null)
          {
            MessageBox.Show(this, "Device를 선택하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            CmbDevice.Focus();
            return;
          }
          
          // The match check runs first, so a mismatch clears both password fields and asks for
          // them again.
          if (!TxtPasswd_A.Text.Equals(TxtPasswd_B.Text))
          {
            MessageBox.Show(this, "입력한 암호가 일치하지 않습니다. 두 입력란에 새 암호를 다시 입력하십시오.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            TxtPasswd_A.Text = "";
            TxtPasswd_B.Text = "";
            TxtPasswd_A.Focus();
            return;            
          } 

          // Only an empty login ID is rejected; a login ID made of spaces is accepted as typed.
          if (string.IsNullOrEmpty(TxtLoginID.Text))
          {
            MessageBox.Show(this, "로그인 아이디를 입력해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            TxtLoginID.Focus();
            return;
          } 
          
          // This runs after the match check, so with a login ID typed and both password fields
          // empty, the match passes because "" equals "" and this empty-password message is shown.
          if (string.IsNullOrEmpty(TxtPasswd_A.Text))
          {
            MessageBox.Show(this, "새로운 암호를 입력해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            TxtPasswd_A.Focus();
            return;
          }

          if (string.IsNullOrEmpty(TxtPasswd_B.Text))
          {
            MessageBox.Show(this, "재입력 암호를 입력해주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            TxtPasswd_B.Focus();
            return;
          }

          
          // Only the local copy changes here; the three writes below carry it to the list, the
          // connection and the dialog.
          mSelectedDevice.DeviceLoginID = TxtLoginID.Text;
          mSelectedDevice.DevicePasswd  = TxtPasswd_A.Text;
          
          // This relies on the combo index matching the DeviceList index.
          DeviceList[CmbDevice.SelectedIndex] = mSelectedDevice;
          CMConnection.GetInstance().ReplaceDeviceInfo(mSelectedDevice);

          CMControl.Dialog.CMConfigureDlg Dlg;
          // This assumes the panel sits two levels below a CMConfigureDlg; any other parent makes
          // the cast throw.
          Dlg = (CMControl.Dialog.CMConfigureDlg) this.Parent.Parent;
          // Passes the changed device to the dialog's device view.
          Dlg.DeviceView.SetDeviceInfoChange(mSelectedDevice);

          MessageBox.Show(this, "암호가 변경되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void CmbDevice_SelectedIndexChanged(object sender, System.EventArgs e)
        {
          // A combo index is also an index into DeviceList, so of two devices sharing a name the
          // one chosen is taken.
          mSelectedDevice = (DEVICE_INFO) DeviceList[CmbDevice.SelectedIndex];

          // Clear the fields on every switch so input typed for one device is not applied to
          // another.
          TxtLoginID.Text = "";
          TxtPasswd_A.Text = "";
          TxtPasswd_B.Text = "";

          TxtLoginID.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Tab order runs device, login ID, password, re-entry, Apply, Reset. "Select Device" is
        /// only the combo's initial text and not an item, so it has no entry in DeviceList.
        /// </summary>
        private void InitializeComponent()
        {
          System.ComponentModel.ComponentResourceManager Resources
            = new System.ComponentModel.ComponentResourceManager(typeof(CMPDeviceChangeAuth));
          this.CmbDevice = new System.Windows.Forms.ComboBox();
          this.TxtPasswd_A = new System.Windows.Forms.TextBox();
          this.TxtPasswd_B = new System.Windows.Forms.TextBox();
          this.TxtLoginID = new System.Windows.Forms.TextBox();
          this.BtnApply = new CMControl.Controls.CMBitmapButton();
          this.BtnReset = new CMControl.Controls.CMBitmapButton();
          this.SuspendLayout();
          // 
          // CmbDevice
          // 
          this.CmbDevice.FormattingEnabled = true;
          this.CmbDevice.Location = new System.Drawing.Point(111, 113);
          this.CmbDevice.Name = "CmbDevice";
          this.CmbDevice.Size = new System.Drawing.Size(323, 20);
          this.CmbDevice.TabIndex = 0;
          this.CmbDevice.Text = "Select Device";
          this.CmbDevice.SelectedIndexChanged += new System.EventHandler(this.CmbDevice_SelectedIndexChanged);
          // 
          // TxtPasswd_A
          // 
          this.TxtPasswd_A.Location = new System.Drawing.Point(189, 175);
          this.TxtPasswd_A.Name = "TxtPasswd_A";
          this.TxtPasswd_A.PasswordChar = '●';
          this.TxtPasswd_A.Size = new System.Drawing.Size(142, 21);
          this.TxtPasswd_A.TabIndex = 2;
          // 
          // TxtPasswd_B
          // 
          this.TxtPasswd_B.Location = new System.Drawing.Point(189, 202);
          this.TxtPasswd_B.Name = "TxtPasswd_B";
          this.TxtPasswd_B.PasswordChar = '●';
          this.TxtPasswd_B.Size = new System.Drawing.Size(142, 21);
          this.TxtPasswd_B.TabIndex = 3;
          // 
          // TxtLoginID
          // 
          this.TxtLoginID.Location = new System.Drawing.Point(189, 148);
          this.TxtLoginID.Name = "TxtLoginID";
          this.TxtLoginID.Size = new System.Drawing.Size(144, 21);
          this.TxtLoginID.TabIndex = 1;
          // 
          // BtnApply
          // 
          this.BtnApply.BackgroundImage = global::CMControl.Properties.Resources.btn_save_off;
          this.BtnApply.Location = new System.Drawing.Point(143, 260);
          this.BtnApply.MouseClickImage = global::CMControl.Properties.Resources.btn_save_click;
          this.BtnApply.MouseDisableImage = global::CMControl.Properties.Resources.btn_save_disable;
          this.BtnApply.MouseOffImage = global::CMControl.Properties.Resources.btn_save_off;
          this.BtnApply.MouseOverImage = global::CMControl.Properties.Resources.btn_save_over;
          this.BtnApply.Name = "BtnApply";
          this.BtnApply.Size = new System.Drawing.Size(61, 30);
          this.BtnApply.TabIndex = 4;
          this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
          // 
          // BtnReset
          // 
          this.BtnReset.BackgroundImage = global::CMControl.Properties.Resources.btn_reset_off;
          this.BtnReset.Location = new System.Drawing.Point(270, 260);
          this.BtnReset.MouseClickImage = global::CMControl.Properties.Resources.btn_reset_click;
          this.BtnReset.MouseDisableImage = global::CMControl.Properties.Resources.btn_reset_disable;
          this.BtnReset.MouseOffImage = global::CMControl.Properties.Resources.btn_reset_off;
          this.BtnReset.MouseOverImage = global::CMControl.Properties.Resources.btn_reset_on;
          this.BtnReset.Name = "BtnReset";
          this.BtnReset.Size = new System.Drawing.Size(61, 30);
          this.BtnReset.TabIndex = 5;
          this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);

          this.Font = new System.Drawing.Font("굴림", 9F);
          this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.BackgroundImage = ((System.Drawing.Image)(Resources.GetObject("$this.BackgroundImage")));
          this.Controls.Add(this.BtnReset);
          this.Controls.Add(this.BtnApply);
          this.Controls.Add(this.TxtLoginID);
          this.Controls.Add(this.TxtPasswd_B);
          this.Controls.Add(this.TxtPasswd_A);
          this.Controls.Add(this.CmbDevice);
          this.Name = "CMPDeviceChangeAuth";
          this.Size = new System.Drawing.Size(474, 438);
          this.Load += new System.EventHandler(this.CMPDeviceChangeAuth_Load);
          this.ResumeLayout(false);
          this.PerformLayout();
        }

    }
}
