/*
 * Changes the protocol of a real device's ports. Load fills the device combo, and selecting a
 * device lists its ports from CMConnection, each row carrying its PORT_INFO as Tag. Apply writes
 * the chosen protocol into the checked rows' tags only. Save sends every row's tag to CMConnection
 * and refreshes the device view. The combo's indexes 0, 1 and 2 (Telnet, SSH, Raw) are stored as
 * the codes "0", "3" and "4".
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace CMControl.Panel {
    /// <summary>
    /// 시리얼 프로토콜 변경 환경설정
    /// </summary>
    public partial class CMPSerialProtocolDlg : UserControl {
        /// <summary>
        /// Kept parallel to CmbDevice.Items: entry n is the DEVICE_INFO for combo item n.
        /// </summary>
        private ArrayList DeviceList;
        DEVICE_INFO mSelectedDevice;

        public CMPSerialProtocolDlg() {
            InitializeComponent();
        }

        /// <summary>
        /// 시리얼 프로토콜 변경 환경설정 리셋 버튼 이벤트
        /// </summary>
        private void BtnReset_Click(object sender, EventArgs e) {
            // Re-reads the ports from CMConnection, so protocol changes applied but not saved are
            // lost.
            CmbDevice_SelectedIndexChanged(this, new EventArgs());
        }

        /// <summary>
        /// 시리얼 프로토콜 변경 환경설정 저장 버튼 이벤트
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e) {
            if (CmbDevice.SelectedIndex < 0) {
                MessageBox.Show("Device를 선택하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                CmbDevice.Focus();
                return;
            }

            // Every row is sent, checked or not; unchanged rows go back with their loaded values.
            for (int i = 0; i < LstSerial.Items.Count; i++) {
                PORT_INFO oTag = (PORT_INFO)LstSerial.Items[i].Tag;

                CMConnection.GetInstance().ChangePortInfo(oTag);
            }

            ((Dialog.CMConfigureDlg)(this.Parent.Parent)).DeviceView.SetDeviceChange(false);

            MessageBox.Show("저장이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 시리얼 프로토콜 변경 환경설정 적용 버튼 이벤트
        /// </summary>
        private void BtnApply_Click(object sender, EventArgs e) {
            if (CmbDevice.SelectedIndex < 0) {
                MessageBox.Show("Device를 선택하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                CmbDevice.Focus();
                return;
            }

            if (CmbLocalProtocol.SelectedIndex < 0) {
                MessageBox.Show("Portocol을 선택하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                CmbLocalProtocol.Focus();
                return;
            }

            for (int i = 0; i < LstSerial.Items.Count; i++) {
                if (LstSerial.Items[i].Checked) {
                    // SubItems[3] is the Protocol column, so the displayed name matches the new
                    // tag.
                    LstSerial.Items[i].SubItems[3].Text = CmbLocalProtocol.Items[CmbLocalProtocol.SelectedIndex].ToString();

                    PORT_INFO oTag = (PORT_INFO)LstSerial.Items[i].Tag;
                    // The combo index becomes a stored code, then a string: SSH is index 1, code
                    // 3, stored as "3".
                    oTag.LocalProtocol = GetProtocolInfo(CmbLocalProtocol.SelectedIndex) + "";
                    // The tag is assigned back so the change holds even if PORT_INFO is a value
                    // type, whose cast yields a copy.
                    LstSerial.Items[i].Tag = oTag;
                }
            }

            MessageBox.Show("적용이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 시리얼 프로토콜 변경 환경설정 Device 선택변경 이벤트
        /// </summary>
        private void CmbDevice_SelectedIndexChanged(object sender, EventArgs e) {
            // With nothing selected (-1) the list is left as it is.
            if (CmbDevice.SelectedIndex < 0) return;

            // DeviceList holds the combo's devices in its order, so of two devices sharing a name
            // the one chosen is taken.
            int i = 0;
            mSelectedDevice = (DEVICE_INFO)DeviceList[CmbDevice.SelectedIndex];

            LstSerial.Items.Clear();

            // A device with an empty DeviceNo leaves the list cleared.
            if (!mSelectedDevice.DeviceNo.Equals("")) {
                ArrayList oArrList = CMConnection.GetInstance().GetDevicePort(mSelectedDevice.DeviceNo);

                for (i = 0; i < oArrList.Count; i++) {
                    PORT_INFO oInfo = (PORT_INFO)oArrList[i];
                    ListViewItem oItem = new ListViewItem(oInfo.PortName);

                    oItem.SubItems.Add(oInfo.LocalPort);
                    oItem.SubItems.Add(oInfo.LocalIP);
                    // Codes other than "3" and "4" display as Telnet.
                    oItem.SubItems.Add(GetProtocolName(oInfo.LocalProtocol));
                    oItem.Tag = oInfo;

                    LstSerial.Items.Add(oItem);
                }
            }
        }

        /// <summary>
        /// 시리얼 프로토콜 변경 환경설정 로딩 이벤트
        /// </summary>
        private void CMPSerialProtocolDlg_Load(object sender, EventArgs e) {
            ArrayList oArrList = CMConnection.GetInstance().GetDeviceList("REAL");

            DeviceList = new ArrayList();

            for (int i = 0; i < oArrList.Count; i++) {
                DEVICE_INFO oInfo = (DEVICE_INFO)oArrList[i];

                // Only REAL_DEV entries are added, and they go into both lists together so that
                // their indexes stay aligned.
                if (oInfo.DeviceType.Equals("REAL_DEV")) {
                    DeviceList.Add(oInfo);
                    CmbDevice.Items.Add(oInfo.DeviceName);
                }
            }
        }

        #region private method

        /// <summary>
        /// Maps a protocol name to its combo index; an unknown name gives 0.
        /// </summary>
        private int GetProtocol(string protocol) {
            int value = 0;

            switch (protocol) {
                case "Telnet":
                    value = 0;
                    break;
                case "SSH":
                    value = 1;
                    break;
                case "Raw":
                    value = 2;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Maps a combo index to its stored code; an index outside 0 to 2 gives 0.
        /// </summary>
        private int GetProtocolInfo(int idx) {
            int value = 0;

            switch (idx) {
                case 0:
                    value = 0;
                    break;
                case 1:
                    value = 3;
                    break;
                case 2:
                    value = 4;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Reverses GetProtocolInfo's codes; "0" and any unknown code give "Telnet".
        /// </summary>
        private string GetProtocolName(string protocol) {
            string value = "Telnet";

            switch (protocol) {
                case "0":
                    value = "Telnet";
                    break;
                case "3":
                    value = "SSH";
                    break;
                case "4":
                    value = "Raw";
                    break;
            }

            return value;
        }

        #endregion
    }
}
