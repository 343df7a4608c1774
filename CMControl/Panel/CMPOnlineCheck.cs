/*
 * Edits the device online-check settings held in CMSystem: whether devices are checked, and how
 * often. Load reads both values into the checkbox and the minute and second boxes, Reset reloads
 * them, and Apply validates the boxes, writes them back, logs the previous status and refreshes
 * the configure dialog's device view.
 */
using System;
using System.Windows.Forms;

namespace CMControl.Panel {
    /// <summary>
    /// Online check 환경설정
    /// </summary>
    public partial class CMPOnlineCheck : UserControl {
        public CMPOnlineCheck() {
            InitializeComponent();
        }

        /// <summary>
        /// Online check 환경설정 로딩 이벤트
        /// </summary>
        private void CMPOnlineCheck_Load(object sender, EventArgs e) {
            BtnOnlineCheck.Checked = CMSystem.SYSTEM_CHECK_DEVICE;
            // Called directly because assigning an unchanged Checked value raises no
            // CheckedChanged, and the minute and second boxes must still be enabled or disabled to
            // match.
            BtnOnlineCheck_CheckedChanged(this, new EventArgs());

            int interval = CMSystem.SYSTEM_CHECK_INTERVAL;

            // The interval is stored in milliseconds; 185000 becomes 185 s, shown as 3 minutes and
            // 5 seconds.
            TxtMinute.Value = (interval / 1000) / 60;
            TxtSecond.Value = (interval / 1000) % 60;
        }

        /// <summary>
        /// Online check 환경설정 reset 버튼 이벤트
        /// </summary>
        private void BtnReset_Click(object sender, EventArgs e) {
            // Reset reloads from CMSystem, discarding any edits that were not applied.
            CMPOnlineCheck_Load(this, new EventArgs());
        }

        /// <summary>
        /// Online check 환경설정 apply 버튼 이벤트
        /// </summary>
        private void BtnApply_Click(object sender, EventArgs e) {
            int interval = (int)((TxtMinute.Value * 60) + TxtSecond.Value) * 1000;
            // The minimum is 180000 ms (3 minutes) and holds even when checking is switched off; 2
            // min 30 s gives 150000 and is rejected.
            if (interval < 180000) {
                MessageBox.Show("Device 상태체크 주기는 3분 이상의 값이어야 합니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            // The status before the change is captured here, because CMSystem is overwritten
            // below; the log records only this old value.
            String oldStt = "";
            if (CMSystem.SYSTEM_CHECK_DEVICE) oldStt = "Check Status";
            else oldStt = "Non-Check Status ";

            CMSystem.SYSTEM_CHECK_DEVICE = BtnOnlineCheck.Checked;
            CMSystem.SYSTEM_CHECK_INTERVAL = (int)((TxtMinute.Value * 60) + TxtSecond.Value) * 1000;

            CMLogManager.GetInstance().SetLog("Change Check Status Info : " + oldStt);

            ((Dialog.CMConfigureDlg)(this.Parent.Parent)).DeviceView.SetCheckDevice();

            MessageBox.Show("적용이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void BtnOnlineCheck_CheckedChanged(object sender, EventArgs e) {
            TxtMinute.Enabled = BtnOnlineCheck.Checked;
            TxtSecond.Enabled = BtnOnlineCheck.Checked;
        }
    }
}
