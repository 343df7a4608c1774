/*
 * Lets the user copy ports from a real or NTXP device into a VTAL group device, then save the
 * group's resulting port set. On load, the device combo gets REAL_DEV and then NTXP_DEV entries,
 * and the group combo gets VTAL_DEV entries. Each combo has a parallel ArrayList of DEVICE_INFO
 * indexed like its items, and the group matching the view's selected device is preselected.
 * Choosing an entry in either combo lists that device's ports, and each row is tagged with its
 * PORT_INFO. Add copies checked device ports into the group list after duplicate checks, Delete
 * drops checked group rows, and Save replaces the group's stored ports with the rows in the group
 * list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DalvaNor;
using CMControl.Controls;

namespace CMControl.Dialog
{
	public class CMGroupPortDlg : CMControl.Controls.FormEx
	{
		private System.Windows.Forms.ComboBox CmbDevice;
		private System.Windows.Forms.ComboBox CmbGroup;
		private System.Windows.Forms.ListView ListDevice;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ListView LstGroup;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;

		#region 소스 추가
		private CMControl.Controls.CMBitmapButton BtnDelete;
		private CMControl.Controls.CMBitmapButton BtnAdd;
		private CMControl.Controls.CMBitmapButton BtnClose;
		private CMControl.Controls.CMBitmapButton BtnSave;
		/// <summary>
		/// Holds the DEVICE_INFO for each CmbDevice entry at the same index; rebuilt on every Load.
		/// </summary>
		private ArrayList DeviceList;
		/// <summary>
		/// Holds the DEVICE_INFO for each CmbGroup entry at the same index, so group selection and
		/// Save read the group's DeviceNo from here.
		/// </summary>
		private ArrayList GroupList;
		/// <summary>
		/// Supplies the device to preselect on Load and is told of changes after Save.
		/// </summary>
		private CMDeviceView DeviceView;
		#endregion

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다.
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMGroupPortDlg));
			this.CmbDevice = new System.Windows.Forms.ComboBox();
			this.CmbGroup = new System.Windows.Forms.ComboBox();
			this.ListDevice = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.LstGroup = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.BtnDelete = new CMControl.Controls.CMBitmapButton();
			this.BtnAdd = new CMControl.Controls.CMBitmapButton();
			this.BtnClose = new CMControl.Controls.CMBitmapButton();
			this.BtnSave = new CMControl.Controls.CMBitmapButton();
			this.SuspendLayout();
			// 
			// CmbDevice
			// 
			this.CmbDevice.FormattingEnabled = true;
			this.CmbDevice.Location = new System.Drawing.Point(25, 117);
			this.CmbDevice.Name = "CmbDevice";
			this.CmbDevice.Size = new System.Drawing.Size(221, 20);
			this.CmbDevice.TabIndex = 1;
			this.CmbDevice.Text = "Select Device";
			this.CmbDevice.SelectedIndexChanged += new System.EventHandler(this.CmbDevice_SelectedIndexChanged);
			// 
			// CmbGroup
			// 
			this.CmbGroup.FormattingEnabled = true;
			this.CmbGroup.Location = new System.Drawing.Point(339, 117);
			this.CmbGroup.Name = "CmbGroup";
			this.CmbGroup.Size = new System.Drawing.Size(221, 20);
			this.CmbGroup.TabIndex = 2;
			this.CmbGroup.Text = "Select Device";
			this.CmbGroup.SelectedIndexChanged += new System.EventHandler(this.CmbGroup_SelectedIndexChanged);
			// 
			// ListDevice
			// 
			this.ListDevice.CheckBoxes = true;
			this.ListDevice.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
			this.ListDevice.FullRowSelect = true;
			this.ListDevice.HideSelection = false;
			this.ListDevice.Location = new System.Drawing.Point(25, 143);
			this.ListDevice.MultiSelect = false;
			this.ListDevice.Name = "ListDevice";
			this.ListDevice.Size = new System.Drawing.Size(285, 219);
			this.ListDevice.TabIndex = 3;
			this.ListDevice.UseCompatibleStateImageBehavior = false;
			this.ListDevice.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Port Title";
			this.columnHeader1.Width = 140;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Port";
			this.columnHeader2.Width = 53;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Device IP";
			this.columnHeader3.Width = 86;
			// 
			// LstGroup
			// 
			this.LstGroup.CheckBoxes = true;
			this.LstGroup.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader6,
            this.columnHeader5});
			this.LstGroup.FullRowSelect = true;
			this.LstGroup.HideSelection = false;
			this.LstGroup.Location = new System.Drawing.Point(339, 143);
			this.LstGroup.MultiSelect = false;
			this.LstGroup.Name = "LstGroup";
			this.LstGroup.Size = new System.Drawing.Size(285, 219);
			this.LstGroup.TabIndex = 4;
			this.LstGroup.UseCompatibleStateImageBehavior = false;
			this.LstGroup.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Port Title";
			this.columnHeader4.Width = 140;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Port";
			this.columnHeader6.Width = 53;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Device IP";
			this.columnHeader5.Width = 86;
			// 
			// BtnDelete
			// 
			this.BtnDelete.BackgroundImage = global::CMControl.Properties.Resources.btn_delete1_off;
			this.BtnDelete.Font = new System.Drawing.Font("굴림", 9F);
			this.BtnDelete.Location = new System.Drawing.Point(563, 112);
			this.BtnDelete.MouseClickImage = global::CMControl.Properties.Resources.btn_delete1_click;
			this.BtnDelete.MouseDisableImage = global::CMControl.Properties.Resources.btn_delete1_disable;
			this.BtnDelete.MouseOffImage = global::CMControl.Properties.Resources.btn_delete1_off;
			this.BtnDelete.MouseOverImage = global::CMControl.Properties.Resources.btn_delete1_over;
			this.BtnDelete.Name = "BtnDelete";
			this.BtnDelete.Size = new System.Drawing.Size(61, 30);
			this.BtnDelete.TabIndex = 20;
			this.BtnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
			// 
			// BtnAdd
			// 
			this.BtnAdd.BackgroundImage = global::CMControl.Properties.Resources.btn_add2_off;
			this.BtnAdd.Font = new System.Drawing.Font("굴림", 9F);
			this.BtnAdd.Location = new System.Drawing.Point(252, 112);
			this.BtnAdd.MouseClickImage = global::CMControl.Properties.Resources.btn_add2_click;
			this.BtnAdd.MouseDisableImage = global::CMControl.Properties.Resources.btn_add2_disable;
			this.BtnAdd.MouseOffImage = global::CMControl.Properties.Resources.btn_add2_off;
			this.BtnAdd.MouseOverImage = global::CMControl.Properties.Resources.btn_add2_over;
			this.BtnAdd.Name = "BtnAdd";
			this.BtnAdd.Size = new System.Drawing.Size(58, 30);
			this.BtnAdd.TabIndex = 21;
			this.BtnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
			// 
			// BtnClose
			// 
			this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close_off;
			this.BtnClose.Font = new System.Drawing.Font("굴림", 9F);
			this.BtnClose.Location = new System.Drawing.Point(339, 368);
			this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close_click;
			this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close_disable;
			this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close_off;
			this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close_over;
			this.BtnClose.Name = "BtnClose";
			this.BtnClose.Size = new System.Drawing.Size(61, 30);
			this.BtnClose.TabIndex = 24;
			this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
			// 
			// BtnSave
			// 
			this.BtnSave.BackgroundImage = global::CMControl.Properties.Resources.btn_save_off;
			this.BtnSave.Font = new System.Drawing.Font("굴림", 9F);
			this.BtnSave.Location = new System.Drawing.Point(252, 368);
			this.BtnSave.MouseClickImage = global::CMControl.Properties.Resources.btn_save_click;
			this.BtnSave.MouseDisableImage = global::CMControl.Properties.Resources.btn_save_disable;
			this.BtnSave.MouseOffImage = global::CMControl.Properties.Resources.btn_save_off;
			this.BtnSave.MouseOverImage = global::CMControl.Properties.Resources.btn_save_over;
			this.BtnSave.Name = "BtnSave";
			this.BtnSave.Size = new System.Drawing.Size(61, 30);
			this.BtnSave.TabIndex = 25;
			this.BtnSave.Click += new System.EventHandler(this.BtnSave_Click);
			// 
			// CMGroupPortDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(640, 428);
			this.Controls.Add(this.BtnSave);
			this.Controls.Add(this.BtnClose);
			this.Controls.Add(this.BtnAdd);
			this.Controls.Add(this.BtnDelete);
			this.Controls.Add(this.LstGroup);
			this.Controls.Add(this.ListDevice);
			this.Controls.Add(this.CmbGroup);
			this.Controls.Add(this.CmbDevice);
			this.Name = "CMGroupPortDlg";
			this.Text = "Group Device - Add Port";
			this.Load += new System.EventHandler(this.CMGroupPortDlg_Load);
			this.ResumeLayout(false);

		}
		#endregion
		#region 소스 추가

		public CMGroupPortDlg(CMDeviceView DV)
			: base()
		{
			// Stored before InitializeComponent because Load reads DeviceView.mSelectedDevice.Tag,
			// so the view needs a selected device carrying a DEVICE_INFO tag by the time the form
			// loads.
			DeviceView=DV;

			InitializeComponent();
		}

		private void CmbDevice_SelectedIndexChanged(object sender, EventArgs e)
		{
			// DeviceList is filled in the same order as CmbDevice.Items, so the combo index is also the
			// index of that device's DEVICE_INFO.
			DEVICE_INFO Device=(DEVICE_INFO)DeviceList[CmbDevice.SelectedIndex];
			// The port list is rebuilt from the connection on every selection; the columns are
			// port name, local port and local IP, matching the Port Title, Port and Device IP
			// headers.
			ArrayList Ports=CMConnection.GetInstance().GetDevicePort(Device.DeviceNo);
			ListDevice.Items.Clear();

			for(int i=0 ; i<Ports.Count ; i++)
			{
				PORT_INFO PORT=(PORT_INFO)Ports[i];
				ListViewItem item=new ListViewItem(PORT.PortName);
                item.SubItems.Add(PORT.LocalPort);
				item.SubItems.Add(PORT.LocalIP);
				// BtnAdd_Click reads this tag when copying a checked port into the group list.
				item.Tag=PORT;

				ListDevice.Items.Add(item);
			}

			ListDevice.Refresh();
		}

		private void CmbGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			// GroupList parallels CmbGroup.Items the same way DeviceList parallels CmbDevice.Items.
			DEVICE_INFO Device=(DEVICE_INFO)GroupList[CmbGroup.SelectedIndex];
			// Ports read here keep the PortID the connection returned, so Save sends them through
			// AddPort unless that ID is empty.
			ArrayList Ports=CMConnection.GetInstance().GetDevicePort(Device.DeviceNo);
			LstGroup.Items.Clear();

			for(int i=0 ; i<Ports.Count ; i++)
			{
				PORT_INFO PORT=(PORT_INFO)Ports[i];
				ListViewItem item=new ListViewItem(PORT.PortName);
                item.SubItems.Add(PORT.LocalPort);
				item.SubItems.Add(PORT.LocalIP);
				item.Tag=PORT;

				LstGroup.Items.Add(item);
			}

			LstGroup.Refresh();
		}

		private void BtnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void CMGroupPortDlg_Load(object sender, EventArgs e)
		{
			DeviceList=new ArrayList();
			GroupList=new ArrayList();

			// Real devices come first, then NTXP devices, both into the same combo. DeviceList must be
			// appended in exactly the same order to keep indexes aligned.
			ArrayList List=CMConnection.GetInstance().GetDeviceList("REAL");
			int cnt=0;
			for(int i=0 ; i<List.Count ; i++)
			{
                DEVICE_INFO DEV = (DEVICE_INFO)List[i];

				if(DEV.DeviceType.Equals("REAL_DEV"))
				{
					CmbDevice.Items.Add(DEV.DeviceName);
					DeviceList.Add(DEV);
					cnt++;
				}
			}

			List=CMConnection.GetInstance().GetDeviceList("NTXP");
			for(int i=0 ; i<List.Count ; i++)
			{
                DEVICE_INFO DEV = (DEVICE_INFO)List[i];

				if(DEV.DeviceType.Equals("NTXP_DEV"))
				{
					CmbDevice.Items.Add(DEV.DeviceName);
					DeviceList.Add(DEV);
					cnt++;
				}
			}

			List=CMConnection.GetInstance().GetDeviceList("VTAL");
            // Used only to find which VTAL group to preselect.
            DEVICE_INFO SELECTED = (DEVICE_INFO)DeviceView.mSelectedDevice.Tag;
			cnt=0;
			int parentIndex=-1;

			for(int i=0 ; i<List.Count ; i++)
			{
				DEVICE_INFO DEV=(DEVICE_INFO)List[i];

				if(DEV.DeviceType.Equals("VTAL_DEV"))
				{
					// parentIndex takes GroupList.Count before the Add, which is the index this
					// device is about to get in both GroupList and CmbGroup; the third VTAL_DEV
					// found, for example, gets index 2.
					if(SELECTED.DeviceNo != null)
						if(SELECTED.DeviceNo.Equals(DEV.DeviceNo))
							parentIndex=GroupList.Count;

					CmbGroup.Items.Add(DEV.DeviceName);
					GroupList.Add(DEV);
					cnt++;
				}
			}

			// Setting SelectedIndex raises CmbGroup_SelectedIndexChanged, which fills LstGroup;
			// with no match the group combo stays unselected and LstGroup stays empty.
			if(parentIndex>-1)
				CmbGroup.SelectedIndex=parentIndex;
		}

		private void BtnAdd_Click(object sender, EventArgs e)
		{
			// Checks run in order: device, then group, then at least one checked port. Each
			// failure warns, focuses the control at fault and adds nothing.
			if(CmbDevice.SelectedIndex<0)
			{
				MessageBox.Show("Device를 선택하여 주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				CmbDevice.Focus();
				return;
			}
			else if(CmbGroup.SelectedIndex<0)
			{
				MessageBox.Show("Port를 추가할 Device Group을 선택하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				CmbGroup.Focus();
				return;
			}

			int count=0;
			for(int i=0 ; i<ListDevice.Items.Count ; i++)
			{
                if (ListDevice.Items[i].Checked) count++;
			}

			if(count<=0)
			{
				MessageBox.Show("추가할 포트를 선택하여 주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				ListDevice.Focus();
				return;
			}

			for(int i=0 ; i<ListDevice.Items.Count ; i++)
			{
                if (ListDevice.Items[i].Checked)
                {
					// CheckPortInfo returns an empty PortName when this port is already the parent
					// of a group row; otherwise the name may come back renamed to avoid a clash.
					PORT_INFO Port=CheckPortInfo((PORT_INFO)ListDevice.Items[i].Tag);

					if(!Port.PortName.Equals(""))
					{
						ListViewItem item=new ListViewItem(Port.PortName);
                        item.SubItems.Add(ListDevice.Items[i].SubItems[1].Text);
                        item.SubItems.Add(ListDevice.Items[i].SubItems[2].Text);
						// A copied row points back to its source through PortParentID and has no
						// PortID of its own; the empty PortID routes it to AddVtalPort on Save,
						// and the parent ID lets CheckPortInfo reject the same source port later.
						Port.PortParentID=Port.PortID;
						Port.PortID="";
						item.Tag=Port;
						LstGroup.Items.Add(item);
					}
					else
					{
						// 포트 이름 중복시 메세지
						MessageBox.Show(this, "["+ListDevice.Items[i].SubItems[0].Text+"] 이미 등록되어있는 포트 입니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
			}
		}

		/// <summary>
		/// A parent-ID match blanks the name and stops the scan, even if an earlier row already
		/// caused a rename. A name match appends " (n)" from RecursivePortName, and later rows are
		/// then compared against the new name.
		/// </summary>
		private PORT_INFO CheckPortInfo(PORT_INFO Port)
		{
			for(int i=0 ; i<LstGroup.Items.Count ; i++)
			{
				if( ((PORT_INFO)LstGroup.Items[i].Tag).PortParentID.Equals(Port.PortID) )
				{
					Port.PortName="";
					break;
				}

				if(LstGroup.Items[i].SubItems[0].Text.Equals(Port.PortName))
				{
					// 이름 바꾸기
					int index=1;
					
					index=RecursivePortName(Port.PortName, index);
					
					Port.PortName=Port.PortName+" ("+index+")";
				}
			}
			return Port;
		}

		/// <summary>
		/// Tries BaseName + " (index)" against every group row and, on a hit, bumps index and
		/// rescans recursively. With rows "A" and "A (1)" and index 1, "A (1)" matches, the call
		/// with 2 finds nothing and returns 2, so the port becomes "A (2)".
		/// </summary>
		private int RecursivePortName(string BaseName, int index)
		{
			for(int i=0 ; i<LstGroup.Items.Count ; i++)
			{
                string NAME = BaseName + " (" + index + ")";
				if(LstGroup.Items[i].SubItems[0].Text.Equals(NAME))
				{
					index++;
					index=RecursivePortName(BaseName, index);
				}
			}
			return index;
		}

		private void BtnDelete_Click(object sender, EventArgs e)
		{
			// Walks backwards so removing a row does not shift the indexes still to be visited.
			for(int i=LstGroup.Items.Count-1 ; i>=0 ; i--)
			{
                if (LstGroup.Items[i].Checked)
                {
					LstGroup.Items[i].Remove();
				}
			}
		}

		private void BtnSave_Click(object sender, EventArgs e)
		{
			if(CmbGroup.SelectedIndex<0)
			{
				MessageBox.Show("저장할 Device Group이 선택되어있지 않습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				CmbGroup.Focus();
			}
			else
			{
				DEVICE_INFO DEV=(DEVICE_INFO)GroupList[CmbGroup.SelectedIndex];
				// Every stored port of the group is removed first and each row is then written
				// back, so the group ends up holding exactly the rows in LstGroup, unchanged ones
				// included.
				CMConnection.GetInstance().RemoveDevicePort(DEV.DeviceNo);

				for(int i=0 ; i<LstGroup.Items.Count ; i++)
				{
					PORT_INFO PORT=(PORT_INFO)LstGroup.Items[i].Tag;
					
					if(PORT.PortID.Equals(""))
					{
						CMConnection.GetInstance().AddVtalPort(DEV.DeviceNo, PORT);
					}
					else
					{
						CMConnection.GetInstance().AddPort(PORT);
					}
				}

				DeviceView.SetDeviceChange(true);
				// Reloads LstGroup from the connection so the rows show the stored state; the
				// handler ignores its arguments, so null is accepted.
				CmbGroup_SelectedIndexChanged(this, null);
				MessageBox.Show("저장이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}
		#endregion
	}
}
