/*
 * Provides a settings panel where the operator picks a real device and edits its cluster settings:
 * whether it is clustered, the address and port, a login and password, and primary and secondary
 * addresses with their port numbers. Loading fills the combo with REAL_DEV names and disables the
 * inputs. Choosing an item finds the matching DEVICE_INFO by counting REAL_DEV entries, stores it
 * in mSelectedDevice and refreshes the inputs through the check box handler. Apply checks the
 * inputs, builds a CLUSTER_INFO, stores it on the selected device, sends it through CMConnection
 * and updates the parent dialog's device view. Reset reruns the selection handler to reload the
 * stored record.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CMControl.Panel
{
    public class CMPSetClustering : UserControl
    {
        /// <summary>
        /// Dispose releases this designer container. It stays null here because InitializeComponent
        /// never assigns it.
        /// </summary>
        private IContainer components = null;
        private TextBox TxtLoginRePwd;
        private TextBox TxtLoginPwd;
        private CMControlEx.IPAddressControl TxtVTSIP;
        private CMControlEx.IPAddressControl TxtPrimaryVTS;
        private CMControlEx.IPAddressControl TxtSecondVTS;
        /// <summary>
        /// Accepts 0 to 10000. Apply saves its Text as the port, and the check box handler sets its
        /// Value from the stored port text.
        /// </summary>
        private NumericUpDown TxtVTSPort;
        /// <summary>
        /// Ranges from 1 to 10 and starts at 1, as does CmbSecond.
        /// </summary>
        private NumericUpDown CmbPrimary;
        private NumericUpDown CmbSecond;
        private TextBox TxtLoginID;
        /// <summary>
        /// Toggling it enables or disables every input, and the Apply path it selects decides
        /// whether a filled or an empty cluster record is sent.
        /// </summary>
        private CheckBox BtnUse;
        /// <summary>
        /// Lists only REAL_DEV names, so an item's index is its position among real devices, not
        /// its position in DeviceList.
        /// </summary>
        private ComboBox CmbDevice;
        private Controls.CMBitmapButton BtnReset;
        private Controls.CMBitmapButton BtnApply;

        /// <summary>
        /// The container is released only when called through Dispose(), not from the finalizer.
        /// The base call then releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, sets their positions, ranges and tab order, and wires the Click,
        /// CheckedChanged, SelectedIndexChanged and Load handlers. The BeginInit and EndInit pairs
        /// let the NumericUpDown Minimum, Maximum and Value be set in any order.
        /// </summary>
        private void InitializeComponent()
        {
            this.TxtLoginRePwd = new System.Windows.Forms.TextBox();
            this.TxtLoginPwd = new System.Windows.Forms.TextBox();
            this.TxtVTSIP = new CMControlEx.IPAddressControl();
            this.TxtPrimaryVTS = new CMControlEx.IPAddressControl();
            this.TxtSecondVTS = new CMControlEx.IPAddressControl();
            this.TxtVTSPort = new System.Windows.Forms.NumericUpDown();
            this.CmbPrimary = new System.Windows.Forms.NumericUpDown();
            this.CmbSecond = new System.Windows.Forms.NumericUpDown();
            this.TxtLoginID = new System.Windows.Forms.TextBox();
            this.BtnUse = new System.Windows.Forms.CheckBox();
            this.CmbDevice = new System.Windows.Forms.ComboBox();
            this.BtnReset = new CMControl.Controls.CMBitmapButton();
            this.BtnApply = new CMControl.Controls.CMBitmapButton();
            ((System.ComponentModel.ISupportInitialize)(this.TxtVTSPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CmbPrimary)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CmbSecond)).BeginInit();
            this.SuspendLayout();
            // 
            // TxtLoginRePwd
            // 
            this.TxtLoginRePwd.Location = new System.Drawing.Point(201, 324);
            this.TxtLoginRePwd.Name = "TxtLoginRePwd";
            this.TxtLoginRePwd.PasswordChar = '●';
            this.TxtLoginRePwd.Size = new System.Drawing.Size(142, 21);
            this.TxtLoginRePwd.TabIndex = 9;
            // 
            // TxtLoginPwd
            // 
            this.TxtLoginPwd.Location = new System.Drawing.Point(201, 351);
            this.TxtLoginPwd.Name = "TxtLoginPwd";
            this.TxtLoginPwd.PasswordChar = '●';
            this.TxtLoginPwd.Size = new System.Drawing.Size(142, 21);
            this.TxtLoginPwd.TabIndex = 10;
            // 
            // TxtVTSIP
            // 
            this.TxtVTSIP.BackColor = System.Drawing.SystemColors.Window;
            this.TxtVTSIP.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TxtVTSIP.Location = new System.Drawing.Point(154, 180);
            this.TxtVTSIP.Name = "TxtVTSIP";
            this.TxtVTSIP.ReadOnly = false;
            this.TxtVTSIP.Size = new System.Drawing.Size(164, 19);
            this.TxtVTSIP.TabIndex = 2;
            // 
            // TxtPrimaryVTS
            // 
            this.TxtPrimaryVTS.BackColor = System.Drawing.SystemColors.Window;
            this.TxtPrimaryVTS.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TxtPrimaryVTS.Location = new System.Drawing.Point(154, 217);
            this.TxtPrimaryVTS.Name = "TxtPrimaryVTS";
            this.TxtPrimaryVTS.ReadOnly = false;
            this.TxtPrimaryVTS.Size = new System.Drawing.Size(164, 19);
            this.TxtPrimaryVTS.TabIndex = 4;
            // 
            // TxtSecondVTS
            // 
            this.TxtSecondVTS.BackColor = System.Drawing.SystemColors.Window;
            this.TxtSecondVTS.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TxtSecondVTS.Location = new System.Drawing.Point(154, 252);
            this.TxtSecondVTS.Name = "TxtSecondVTS";
            this.TxtSecondVTS.ReadOnly = false;
            this.TxtSecondVTS.Size = new System.Drawing.Size(164, 19);
            this.TxtSecondVTS.TabIndex = 6;
            // 
            // TxtVTSPort
            // 
            this.TxtVTSPort.Location = new System.Drawing.Point(378, 180);
            this.TxtVTSPort.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.TxtVTSPort.Name = "TxtVTSPort";
            this.TxtVTSPort.Size = new System.Drawing.Size(59, 21);
            this.TxtVTSPort.TabIndex = 3;
            // 
            // CmbPrimary
            // 
            this.CmbPrimary.Location = new System.Drawing.Point(378, 217);
            this.CmbPrimary.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.CmbPrimary.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.CmbPrimary.Name = "CmbPrimary";
            this.CmbPrimary.Size = new System.Drawing.Size(59, 21);
            this.CmbPrimary.TabIndex = 5;
            this.CmbPrimary.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // CmbSecond
            // 
            this.CmbSecond.Location = new System.Drawing.Point(378, 250);
            this.CmbSecond.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.CmbSecond.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.CmbSecond.Name = "CmbSecond";
            this.CmbSecond.Size = new System.Drawing.Size(59, 21);
            this.CmbSecond.TabIndex = 7;
            this.CmbSecond.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // TxtLoginID
            // 
            this.TxtLoginID.Location = new System.Drawing.Point(201, 297);
            this.TxtLoginID.Name = "TxtLoginID";
            this.TxtLoginID.Size = new System.Drawing.Size(142, 21);
            this.TxtLoginID.TabIndex = 8;
            // 
            // BtnUse
            // 
            this.BtnUse.AutoSize = true;
            this.BtnUse.BackColor = System.Drawing.Color.Transparent;
            this.BtnUse.Location = new System.Drawing.Point(39, 137);
            this.BtnUse.Name = "BtnUse";
            this.BtnUse.Size = new System.Drawing.Size(15, 14);
            this.BtnUse.TabIndex = 1;
            this.BtnUse.UseVisualStyleBackColor = false;
            this.BtnUse.CheckedChanged += new System.EventHandler(this.BtnUse_CheckedChanged);
            // 
            // CmbDevice
            // 
            this.CmbDevice.FormattingEnabled = true;
            this.CmbDevice.Location = new System.Drawing.Point(93, 106);
            this.CmbDevice.Name = "CmbDevice";
            this.CmbDevice.Size = new System.Drawing.Size(287, 20);
            this.CmbDevice.TabIndex = 0;
            this.CmbDevice.Text = "Select Device";
            this.CmbDevice.SelectedIndexChanged += new System.EventHandler(this.CmbDevice_SelectedIndexChanged);
            // 
            // BtnReset
            // 
            this.BtnReset.BackgroundImage = global::CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.Font = new System.Drawing.Font("굴림", 9F);
            this.BtnReset.Location = new System.Drawing.Point(282, 393);
            this.BtnReset.MouseClickImage = global::CMControl.Properties.Resources.btn_reset_click;
            this.BtnReset.MouseDisableImage = global::CMControl.Properties.Resources.btn_reset_disable;
            this.BtnReset.MouseOffImage = global::CMControl.Properties.Resources.btn_reset_off;
            this.BtnReset.MouseOverImage = global::CMControl.Properties.Resources.btn_reset_on;
            this.BtnReset.Name = "BtnReset";
            this.BtnReset.Size = new System.Drawing.Size(61, 30);
            this.BtnReset.TabIndex = 12;
            this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);
            // 
            // BtnApply
            // 
            this.BtnApply.BackgroundImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.Font = new System.Drawing.Font("굴림", 9F);
            this.BtnApply.Location = new System.Drawing.Point(154, 393);
            this.BtnApply.MouseClickImage = global::CMControl.Properties.Resources.btn_apply_click;
            this.BtnApply.MouseDisableImage = global::CMControl.Properties.Resources.btn_apply_disable;
            this.BtnApply.MouseOffImage = global::CMControl.Properties.Resources.btn_apply_off;
            this.BtnApply.MouseOverImage = global::CMControl.Properties.Resources.btn_apply_over;
            this.BtnApply.Name = "BtnApply";
            this.BtnApply.Size = new System.Drawing.Size(61, 30);
            this.BtnApply.TabIndex = 11;
            this.BtnApply.Click += new System.EventHandler(this.BtnApply_Click);
            // 
            // CMPSetClustering
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::CMControl.Properties.Resources.bg_clustering01;
            this.Controls.Add(this.BtnReset);
            this.Controls.Add(this.BtnApply);
            this.Controls.Add(this.CmbDevice);
            this.Controls.Add(this.BtnUse);
            this.Controls.Add(this.TxtLoginID);
            this.Controls.Add(this.CmbSecond);
            this.Controls.Add(this.CmbPrimary);
            this.Controls.Add(this.TxtVTSPort);
            this.Controls.Add(this.TxtSecondVTS);
            this.Controls.Add(this.TxtPrimaryVTS);
            this.Controls.Add(this.TxtVTSIP);
            this.Controls.Add(this.TxtLoginPwd);
            this.Controls.Add(this.TxtLoginRePwd);
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.Name = "CMPSetClustering";
            this.Size = new System.Drawing.Size(479, 439);
            this.Load += new System.EventHandler(this.CMPSetClustering_Load);
            ((System.ComponentModel.ISupportInitialize)(this.TxtVTSPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CmbPrimary)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CmbSecond)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Holds every entry returned for "REAL", including entries of other types. It is set in
        /// Load and indexed by the selection handler.
        /// </summary>
        private ArrayList DeviceList;
        /// <summary>
        /// Holds the device picked in the combo. Apply writes the new cluster record into it and
        /// sends its DeviceNo.
        /// </summary>
        private DEVICE_INFO mSelectedDevice;

        public CMPSetClustering()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs both on user toggles and by direct call from the selection handler, so it also
        /// serves as the routine that refreshes the inputs.
        /// </summary>
        private void BtnUse_CheckedChanged(object sender, EventArgs e)
        {
            bool bEnable = BtnUse.Checked;

            TxtVTSIP.Enabled = bEnable;
            TxtSecondVTS.Enabled = bEnable;
            TxtPrimaryVTS.Enabled = bEnable;
            TxtVTSPort.Enabled = bEnable;
            CmbPrimary.Enabled = bEnable;
            TxtLoginID.Enabled = bEnable;
            TxtLoginRePwd.Enabled = bEnable;
            TxtLoginPwd.Enabled = bEnable;
            TxtVTSPort.Enabled = bEnable;
            CmbSecond.Enabled = bEnable;

            // Fields are refilled only for a clustered device. Otherwise they keep whatever the
            // previous device or the operator left in them.
            if (mSelectedDevice.IsCluster == true)
            {
                CLUSTER_INFO Cluster = mSelectedDevice.DeviceCluster;
                TxtLoginID.Text = Cluster.ClusterVTS_ID;
                TxtLoginPwd.Text = Cluster.ClusterVTS_PWD;
                TxtLoginRePwd.Text = Cluster.ClusterVTS_PWD;
                TxtPrimaryVTS.Text = Cluster.ClusterVTS_A;
                TxtSecondVTS.Text = Cluster.ClusterVTS_B;
                TxtVTSIP.Text = Cluster.ClusterVTS_Ip;
                TxtVTSPort.Text = Cluster.ClusterVTS_Port;
                // NumericUpDown.Value throws outside its range (0..10000 for the VTS port, 1..10
                // for the others), and decimal.Parse throws on empty or non-numeric text. The
                // first failure skips the remaining assignments; the port numbers then keep the
                // minimum set here rather than another device's values.
                CmbPrimary.Value = CmbPrimary.Minimum;
                CmbSecond.Value = CmbSecond.Minimum;
                try
                {
                    // Example: a stored port of "8080" and a port A of "12" set TxtVTSPort to
                    // 8080. Parsing 12 succeeds, but assigning it exceeds the maximum of 10 and
                    // throws, so CmbPrimary and CmbSecond stay at 1.
                    TxtVTSPort.Value = decimal.Parse(Cluster.ClusterVTS_Port);
                    CmbPrimary.Value = decimal.Parse(Cluster.ClusterVTS_PORT_A);
                    CmbSecond.Value = decimal.Parse(Cluster.ClusterVTS_PORT_B);
                }
                catch (Exception) { }
            }
        }

        private void CmbDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CmbDevice.SelectedIndex < 0)
                return;
            // Counts the REAL_DEV entries seen so far, starting at -1 so the first one becomes 0.
            // If nothing matches, mSelectedDevice keeps its earlier value.
            int index = -1;
            for (int i = 0; i < DeviceList.Count; i++)
            {
                // Example: with DeviceList holding REAL_DEV, another type, REAL_DEV, combo item 1
                // skips entry 1 and matches entry 2, where the count reaches 1.
                DEVICE_INFO device_info = (DEVICE_INFO)DeviceList[i];
                // The combo holds the real devices in list order, so its n-th item is the n-th
                // real device, also among devices sharing a name.
                if (device_info.DeviceType.Equals("REAL_DEV") && ++index == CmbDevice.SelectedIndex)
                {
                    mSelectedDevice = device_info;
                    break;
                }
            }
            // Setting Checked raises CheckedChanged only when the state changes, so the explicit
            // call below guarantees a refresh. When the state does change, the fields are filled
            // twice.
            BtnUse.Checked = mSelectedDevice.IsCluster;
            BtnUse_CheckedChanged(this, new EventArgs());
        }

        /// <summary>
        /// Runs before the control is first shown, so the combo and disabled inputs are ready when
        /// the operator sees the panel.
        /// </summary>
        private void CMPSetClustering_Load(object sender, EventArgs e)
        {
            BtnUse.Checked = false;
            // Only REAL_DEV entries go into the combo, in list order, as the lookup in
            // CmbDevice_SelectedIndexChanged counts them.
            DeviceList = CMConnection.GetInstance().GetDeviceList("REAL");
            for (int i = 0; i < DeviceList.Count; i++)
            {
                DEVICE_INFO device = (DEVICE_INFO)DeviceList[i];
                if (device.DeviceType.Equals("REAL_DEV"))
                    CmbDevice.Items.Add(device.DeviceName);
            }
            // Inputs stay disabled until a device is chosen and clustering is ticked.
            bool Enabled = false;
            TxtVTSIP.Enabled = Enabled;
            TxtSecondVTS.Enabled = Enabled;
            TxtPrimaryVTS.Enabled = Enabled;
            TxtVTSPort.Enabled = Enabled;
            CmbPrimary.Enabled = Enabled;
            TxtLoginID.Enabled = Enabled;
            TxtLoginRePwd.Enabled = Enabled;
            TxtLoginPwd.Enabled = Enabled;
            TxtVTSPort.Enabled = Enabled;
            CmbSecond.Enabled = Enabled;
        }

        private void BtnApply_Click(object sender, EventArgs e)
        {
            // Without a selection there is no device to update, so it warns and moves focus back
            // to the combo.
            if (CmbDevice.SelectedIndex < 0)
            {
                MessageBox.Show("Device를 선택하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                CmbDevice.Focus();
                return;
            }
            CLUSTER_INFO Cluster = new CLUSTER_INFO();
            if (BtnUse.Checked == true)
            {
                if (CmbPrimary.Value < 1 || CmbSecond.Value < 1)
                {
                    MessageBox.Show("PM 장비의 포트를 지정해 주십시오", "VTS Manager Plus", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                // String.Equals compares ordinally, so differences in case or spacing count as a
                // mismatch.
                if (!TxtLoginPwd.Text.Equals(TxtLoginRePwd.Text))
                {
                    MessageBox.Show("입력한 암호가 일치하지 않습니다. 두 입력란에 새 암호를 다시 입력하십시오.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                Cluster.ClusterVTS_Ip = TxtVTSIP.Text;
                Cluster.ClusterVTS_Port = TxtVTSPort.Text;
                Cluster.ClusterVTS_ID = TxtLoginID.Text;
                Cluster.ClusterVTS_PWD = TxtLoginPwd.Text;
                // The decimal becomes text such as "3", since the control shows no decimal places.
                Cluster.ClusterVTS_PORT_A = CmbPrimary.Value + "";
                Cluster.ClusterVTS_PORT_B = CmbSecond.Value + "";
                Cluster.ClusterVTS_A = TxtPrimaryVTS.Text;
                Cluster.ClusterVTS_B = TxtSecondVTS.Text;
                Cluster.ClusterVTS_IsOn = "A";
            }
            else
            {
                // Turning clustering off stores an all-empty cluster record.
                Cluster.ClusterVTS_Ip = "";
                Cluster.ClusterVTS_Port = "";
                Cluster.ClusterVTS_ID = "";
                Cluster.ClusterVTS_PWD = "";
                Cluster.ClusterVTS_PORT_A = "";
                Cluster.ClusterVTS_PORT_B = "";
                Cluster.ClusterVTS_A = "";
                Cluster.ClusterVTS_B = "";
                Cluster.ClusterVTS_IsOn = "";
            }
            // The local copy is updated before sending, so the device view and a later Reset show
            // the applied values.
            mSelectedDevice.DeviceCluster = Cluster;
            // The following cast requires this panel to sit two levels below a CMConfigureDlg.
            CMConnection.GetInstance().SetClustering(mSelectedDevice.DeviceNo, Cluster);
            ((Dialog.CMConfigureDlg)Parent.Parent).DeviceView.ChangeDeviceInfo(mSelectedDevice);
            // Shown only after the send and the view update return without throwing.
            MessageBox.Show("적용이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void BtnReset_Click(object sender, EventArgs e)
        {
            // This reloads the selected device's stored settings. It does nothing while no device
            // is selected.
            CmbDevice_SelectedIndexChanged(this, new EventArgs());
        }
    }
}
