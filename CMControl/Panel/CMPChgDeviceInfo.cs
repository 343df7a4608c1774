/*
 * Lets the user pick a real device, change its IP address, protocol and port, and apply the
 * change. Load fills DeviceList and the device combo in the same order. Choosing a device copies
 * its stored values into the fields through SelectProtocol. Apply validates the fields, writes
 * them into mSelectedDevice and DeviceList, and hands the record to the parent dialog's device
 * view. Reset replays the selection to restore the stored values.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CMControl.Dialog;
using CMControlEx;

namespace CMControl.Panel
{
    public partial class CMPChgDeviceInfo : UserControl
    {
        /// <summary>
        /// Holds only the REAL_DEV entries, in the same order as the CmbDevice items.
        /// </summary>
        ArrayList DeviceList;
        DEVICE_INFO mSelectedDevice;

        public CMPChgDeviceInfo()
        {
            InitializeComponent();
        }

        private void CMPChgDeviceInfo_Load(object sender, EventArgs e)
        {
            ArrayList DevList = CMConnection.GetInstance().GetDeviceList("REAL");
            DeviceList = new ArrayList();
            for (int i = 0; i < DevList.Count; i++)
            {
                DEVICE_INFO DevInfo = (DEVICE_INFO)DevList[i];

                // Entries of other types get no combo item, which keeps both lists aligned.
                if (DevInfo.DeviceType.Equals("REAL_DEV"))
                {
                    DeviceList.Add(DevInfo);
                    CmbDevice.Items.Add(DevInfo.DeviceName);
                }
            }
        }

        private void CmbDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Combo position i is DeviceList[i], so of two devices sharing a name the one chosen
            // is taken.
            mSelectedDevice = (DEVICE_INFO)DeviceList[CmbDevice.SelectedIndex];

            TxtBeforeIP.Text = mSelectedDevice.DeviceIP;
            TxtNewIP.Text = mSelectedDevice.DeviceIP;
            SelectProtocol(mSelectedDevice.DeviceEx2, mSelectedDevice.DeviceEx4);
        }

        private void SelectProtocol(string protocol , string portno)
        {
            // Missing values fall back to protocol "0", which selects Telnet, and to port 23.
            if (protocol.Equals(""))
                protocol = "0";
            if (portno.Equals(""))
                portno = "23";

            // Codes "3" and "4" map to SSH and Raw, and any other code selects Telnet; Apply uses
            // the reverse mapping.
            switch (protocol)
            {
                case "3":
                    CmbProtocol.SelectedIndex = 1;
                    break;
                case "4":
                    CmbProtocol.SelectedIndex = 2;
                    break;
                default :
                    CmbProtocol.SelectedIndex = 0;
                    break;
            }

            // The port is set after the protocol so it overrides the default port that the
            // protocol handler writes. For example, code "3" with port "2222" gives SSH, then 22,
            // then 2222. A non-numeric port throws in int.Parse.
            PortNo.Value = int.Parse(portno);
        }

        private void CmbProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the protocol replaces the port with that protocol's default; index -1
            // leaves the port unchanged.
            switch (CmbProtocol.SelectedIndex)
            {
                case 0:
                    PortNo.Value = 23;
                    break;
                case 1:
                    PortNo.Value = 22;
                    break;
                case 2:
                    PortNo.Value = 80;
                    break;
            }

        }

        private void BtnApply_Click(object sender, EventArgs e)
        {
            if (CmbDevice.SelectedIndex < 0 || CmbProtocol.SelectedIndex < 0)
            {
                MessageBox.Show(this, "Device를 선택하여주세요.", "VTS Manager", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                CmbDevice.Focus();
                return;
            }

            //IP 입력을 체크한다.
            String[] split = CMSystem.Split(TxtNewIP.Text, ".");
            // Any empty part left after splitting on "." makes the address invalid, so "10..0.1"
            // is rejected.
            bool isValid = true;
            for (int i = 0; i < split.Length; i++)
            {
                if (split[i].Equals(""))
                    isValid = false;
            }

            if (isValid == false)
            {
                MessageBox.Show(this, "IP 주소가 정확하지 않습니다.", "VTS Manager", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                TxtNewIP.Focus();
                return;
            }

            //IP를 체크한다.
            for (int i = 0; i < DeviceList.Count; i++)
            {
                DEVICE_INFO pDeviceInfo = (DEVICE_INFO)DeviceList[i];
                // Another device that already holds the new IP blocks the change. The selected
                // device keeping its own IP passes, because its DeviceNo matches.
                if (pDeviceInfo.DeviceIP.Equals(TxtNewIP.Text))
                {
                    if (!pDeviceInfo.DeviceNo.Equals(mSelectedDevice.DeviceNo))
                    {
                        MessageBox.Show(this, "IP 주소가 이미 등록되어있습니다.", "VTS Manager", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        return;
                    }
                }
            }

            //프로토콜 인덱스 변경...
            if (CmbProtocol.SelectedIndex > -1)
            {
                string protocolCode = "0";
                if (CmbProtocol.SelectedIndex == 2)
                    protocolCode = "4";
                else if (CmbProtocol.SelectedIndex == 1)
                    protocolCode = "3";

                mSelectedDevice.DeviceEx2 = protocolCode;
            }

            mSelectedDevice.DeviceIP = TxtNewIP.Text;
            mSelectedDevice.DeviceEx4 = PortNo.Value + "";

            // Storing the edited record back means a later Reset shows the applied values.
            DeviceList[CmbDevice.SelectedIndex] = mSelectedDevice;

            // The panel must sit two levels below a CMConfigureDlg, or the cast throws.
            CMConfigureDlg parent = (CMConfigureDlg)this.Parent.Parent;
            parent.DeviceView.SetDeviceInfoChange(mSelectedDevice);

            MessageBox.Show("적용이 완료되었습니다.", "VTS Manager", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        private void BtnReset_Click(object sender, EventArgs e)
        {
            if (CmbDevice.SelectedIndex < 0)
                return;

            // Replays the selection handler to reload the fields from DeviceList, dropping unsaved
            // edits.
            CmbDevice_SelectedIndexChanged(this, new EventArgs());
        }
    }
}
