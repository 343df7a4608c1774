/*
 * Shows the ports of a chosen real device and lets the user edit each port's destination IP, port
 * and protocol before sending all rows to CMConnection. Load fills CmbDevice with the REAL_DEV
 * devices only and keeps DeviceList in the same order, so a combo index is also a list index. It
 * preselects the device whose DeviceNo equals the DeviceID of the port given to SetPort, so
 * SetPort has to run before Load to have any effect. Each row carries its PORT_INFO in Tag. Modify
 * and Delete change only the row and its Tag, Apply sends every row, and Reset reloads the rows
 * from CMConnection. Protocol combo indexes 0, 1 and 2 (Telnet, SSH, Raw) map to the codes "0",
 * "3" and "4".
 */
#region import

using System;
using System.Collections;
using System.Windows.Forms;
using CMControl.Dialog;

#endregion

namespace CMControl.Panel
{
    public partial class CMPSetDevice : UserControl
    {
        #region Member Variable
        
        /// <summary>
        /// Holds exactly the devices shown in CmbDevice, in the same order.
        /// </summary>
        private ArrayList DeviceList;
        private DEVICE_INFO mSelectedDevice;
        /// <summary>
        /// Read only by Load, to choose which device to select first.
        /// </summary>
        private PORT_INFO Port;
        /// <summary>
        /// The row last clicked; it is null until a row is chosen and again after each port reload.
        /// </summary>
        private ListViewItem mSelectedItem;

        #endregion

        #region Method

        /// <summary>
        /// CMPSetDevice_Load.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void CMPSetDevice_Load(object sender, EventArgs e)
        {
            // The query asks for "REAL" devices, but only entries whose DeviceType is "REAL_DEV"
            // are kept below.
            ArrayList deviceList = CMConnection.GetInstance().GetDeviceList("REAL");

            // selectedindex 삽입
            DeviceList = new ArrayList();            
            int nextIndex = -1;
            for (int i = 0; i < deviceList.Count; ++i)
            {
                DEVICE_INFO device = (DEVICE_INFO)deviceList[i];
                if (device.DeviceType.Equals("REAL_DEV"))
                {
                    this.CmbDevice.Items.Add(device.DeviceName);
                    if (Port.PortNo != null)
                    {
                        // DeviceList.Count, read before the Add, equals this device's combo index;
                        // e.g. the third kept device gives 2. If several devices match, the last
                        // one wins.
                        if (device.DeviceNo.Equals(Port.DeviceID))
                            nextIndex = DeviceList.Count;
                    }
                    DeviceList.Add(device);
                }
            }

            if (nextIndex > -1)
                CmbDevice.SelectedIndex = nextIndex;
            // With no match the index stays -1 and the handler returns at once, leaving the list
            // empty; otherwise the ports may load twice, which is harmless because each load
            // clears the list first.
            CmbDevice_SelectedIndexChanged(this, new EventArgs());
        }

        /// <summary>
        /// CmbDevice_SelectedIndexChanged.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void CmbDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing is selected yet, e.g. on Load when no device matched.
            if (this.CmbDevice.SelectedIndex < 0)
                return;

            // The combo index is also the index into DeviceList, so among devices sharing a name
            // the one chosen is taken.
            mSelectedDevice = (DEVICE_INFO)DeviceList[CmbDevice.SelectedIndex];

            // The old rows are about to vanish, so the selection and the buttons that act on it
            // are reset.
            this.ListPort.Items.Clear();
            this.mSelectedItem = null;
            this.BtnDelete.Enabled = false;
            this.BtnModify.Enabled = false;
            
            // A device with an empty DeviceNo shows no ports and is not queried.
            if (!mSelectedDevice.DeviceNo.Equals(""))
            {
                ArrayList portList = CMConnection.GetInstance().GetDevicePort(this.mSelectedDevice.DeviceNo);
                for (int i = 0; i < portList.Count; i++)
                {
                    PORT_INFO p = (PORT_INFO)portList[i];
                    // Column order is name, local port, destination IP, destination port and
                    // protocol name; Modify, Delete and MouseDown depend on indexes 2 to 4.
                    ListViewItem item = new ListViewItem(p.PortName);
                    item.SubItems.Add(p.LocalPort);
                    item.SubItems.Add(p.DestIP);
                    item.SubItems.Add(p.DestPort);
                    item.SubItems.Add(GetProtocolName(p.DestProtocol));
                    item.Tag = p;
                    this.ListPort.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// GetProtocol.
        /// </summary>
        /// <param name="protocol">protocol.</param>
        /// <returns></returns>
        private int GetProtocol(string protocol)
        {
            // Turns a protocol name into its combo index; any other text, including "" after a
            // Delete, gives 0 (Telnet).
            int nIndex = 0;

            switch (protocol)
            {
                case "SSH": nIndex = 1; break;
                case "Telnet": nIndex = 0; break;
                case "Raw": nIndex = 2; break;
            }

            return nIndex;
        }

        /// <summary>
        /// GetProtocolInfo.
        /// </summary>
        /// <param name="idx">idx.</param>
        /// <returns></returns>
        private int GetProtocolInfo(int idx)
        {
            // Turns a combo index into a protocol code; -1 or any unknown index gives code 0
            // (Telnet).
            int code = 0;

            switch (idx)
            {
                case 0: code = 0; break;
                case 1: code = 3; break;
                case 2: code = 4; break;
            }

            return code;
        }

        /// <summary>
        /// GetProtocolName.
        /// </summary>
        /// <param name="protocol">protocol.</param>
        /// <returns></returns>
        private string GetProtocolName(string protocol)
        {
            // Turns a protocol code into its name; unknown or empty codes give "Telnet". Round
            // trip: "3" gives "SSH", then index 1, then code 3.
            string name = "Telnet";

            switch (protocol)
            {
                case "3": name = "SSH"; break;
                case "0": name = "Telnet"; break;
                case "4": name = "Raw"; break;
            }

            return name;
        }

        /// <summary>
        /// BtnModify_Click.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void BtnModify_Click(object sender, EventArgs e)
        {
            if (this.CmbDevice.SelectedIndex < 0)
            {
                MessageBox.Show("Device를 선택하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.CmbDevice.Focus();
                return;
            }

            if (this.mSelectedItem == null)
            {
                MessageBox.Show("수정할 Port를 선택해 주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            this.mSelectedItem.SubItems[2].Text = this.TxtRemote.Text;
            this.mSelectedItem.SubItems[3].Text = this.TxtPort.Text;
            this.mSelectedItem.SubItems[4].Text = this.CmbProtocol.Items[this.CmbProtocol.SelectedIndex].ToString();

            PORT_INFO port = (PORT_INFO)this.mSelectedItem.Tag;
            port.DestIP = this.TxtRemote.Text;
            // The port is stored from the numeric value as text, e.g. 22 becomes "22".
            port.DestPort = this.TxtPort.Value + "";
            port.DestProtocol = GetProtocolInfo(this.CmbProtocol.SelectedIndex) + "";
            // The hidden CmbLocalProtocol was set from this row's LocalProtocol on click, so the
            // code normally returns unchanged: "4" gives "Raw", then index 2, then 4.
            port.LocalProtocol = GetProtocolInfo(this.CmbLocalProtocol.SelectedIndex) + "";
            this.mSelectedItem.Tag = port;
        }

        /// <summary>
        /// BtnDelete_Click.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            if (this.CmbDevice.SelectedIndex < 0)
            {
                MessageBox.Show("Device를 선택하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.CmbDevice.Focus();
                return;
            }

            if (this.mSelectedItem != null)
            {
                PORT_INFO port = (PORT_INFO)this.mSelectedItem.Tag;
                // Only the destination fields are cleared; the row, its local port and its
                // LocalProtocol stay, and Apply sends the empty strings.
                port.DestIP = "";
                port.DestPort = "";
                port.DestProtocol = "";

                this.mSelectedItem.SubItems[2].Text = "";
                this.mSelectedItem.SubItems[3].Text = "";
                this.mSelectedItem.SubItems[4].Text = "";
                this.mSelectedItem.Tag = port;
            }
            else
            {
                MessageBox.Show("삭제할 Port를 선택해 주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// BtnApply_Click.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void BtnApply_Click(object sender, EventArgs e)
        {
            if (this.CmbDevice.SelectedIndex < 0)
            {
                MessageBox.Show("Device를 선택하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.CmbDevice.Focus();
                return;
            }

            // Every row is sent, edited or not; afterwards the panel must sit two levels below a
            // CMConfigureDlg, or the cast throws.
            for (int i = 0; i < this.ListPort.Items.Count; ++i)
            {
                PORT_INFO port = (PORT_INFO)this.ListPort.Items[i].Tag;
                CMConnection.GetInstance().ChangePortInfo(port);
            }

            ((CMConfigureDlg)this.Parent.Parent).DeviceView.SetDeviceChange(false);
            
            MessageBox.Show("적용이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// BtnReset_Click.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void BtnReset_Click(object sender, EventArgs e)
        {
            // Reloads the ports from CMConnection, which drops any edits not yet applied, since
            // they live only in the rows' Tags.
            CmbDevice_SelectedIndexChanged(this, new EventArgs());
        }

        /// <summary>
        /// ListPort_MouseDown.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void ListPort_MouseDown(object sender, MouseEventArgs e)
        {
            // A click on empty space leaves the previous selection and the editor fields as they
            // were.
            if (this.ListPort.GetItemAt(e.X, e.Y) != null)
            {
                this.mSelectedItem = this.ListPort.GetItemAt(e.X, e.Y);
                this.TxtRemote.Text = this.mSelectedItem.SubItems[2].Text;
                string port = this.mSelectedItem.SubItems[3].Text;
                // A cleared destination port, e.g. after Delete, is shown as 23.
                if (this.mSelectedItem.SubItems[3].Text.Equals(""))
                {
                    port = "23";
                }
                int nIndex = GetProtocol(this.mSelectedItem.SubItems[4].Text);
                PORT_INFO pi = (PORT_INFO)this.mSelectedItem.Tag;
                this.CmbLocalProtocol.SelectedIndex = GetProtocol(GetProtocolName(pi.LocalProtocol));
                // The handler below runs only if the index changes, and then replaces TxtPort with
                // that protocol's default port, so the row's own port is set after it.
                this.CmbProtocol.SelectedIndex = nIndex;
                this.TxtPort.Value = Int32.Parse(port);
                this.BtnDelete.Enabled = true;
                this.BtnModify.Enabled = true;
            }
        }

        /// <summary>
        /// CmbProtocol_SelectedIndexChanged.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void CmbProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Sets the default port for the chosen protocol; an index of -1 leaves TxtPort
            // unchanged.
            switch (this.CmbProtocol.SelectedIndex)
            {
                case 0: TxtPort.Value = 23; break;
                case 1: TxtPort.Value = 22; break;
                case 2: TxtPort.Value = 80; break;
            }
        }

        /// <summary>
        /// SetPort.
        /// </summary>
        /// <param name="tPort">tPort.</param>
        internal void SetPort(PORT_INFO tPort)
        {
            // Only Load reads this, so calling it after Load changes nothing on screen.
            Port = tPort;
        }

        #endregion
    }
}
