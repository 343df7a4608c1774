/*
 * Edits the list of servers, each a name and an IP, attached to one device of type "NTXP_DEV". On
 * Load, the combo box is filled from CMConnection and preselects the device chosen in the given
 * CMDeviceView. Choosing a device loads its ports into LstPort. Add, Modify and Delete change only
 * LstPort. Save then writes the whole list back: it removes all of the device's ports and adds
 * each row again. Rows loaded from the connection carry their PORT_INFO in Tag, while rows added
 * here have none.
 */
namespace CMControl.Dialog
{
    using System;
    using System.Windows.Forms;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
	
	using CMControlEx;
    using CMControl.Controls;

    public class CMWindowServerDlg : CMControl.Controls.FormEx
	{		
		#region Standard Var
		private System.ComponentModel.IContainer components = null;
		#endregion
		
		private System.Windows.Forms.ListView LstPort;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ComboBox CmbDevice;
		
		/// <summary>
		/// Holds DEVICE_INFO entries in the same order as CmbDevice.Items, so a combo index picks
		/// the matching device.
		/// </summary>
		private System.Collections.ArrayList DeviceList;   
		
		private System.Windows.Forms.TextBox	TxtTitle;
		private CMControlEx.IPAddressControl    TxtServerIP;
		/// <summary>
		/// Row last clicked in LstPort; null after a click on empty space, which makes Modify do
		/// nothing, as does a row no longer in LstPort.
		/// </summary>
		private System.Windows.Forms.ListViewItem mSelectedItem;
		
		private CMBitmapButton	BtnDelete;
		private CMBitmapButton	BtnModify;
		private CMBitmapButton	BtnAdd;
		
		private CMBitmapButton	BtnSave;
		private CMBitmapButton	BtnClose;
	

        private CMDeviceView DeviceView;
        /// <summary>
        /// Load reads the DEVICE_INFO in DV.mSelectedDevice.Tag, so a device must be selected in DV
        /// before this dialog loads.
        /// </summary>
        public CMWindowServerDlg(CMDeviceView DV)
        {
            DeviceView = DV;
            InitializeComponent();
        }
		

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
    
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMWindowServerDlg));
            this.LstPort = new System.Windows.Forms.ListView();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.CmbDevice = new System.Windows.Forms.ComboBox();
            this.TxtTitle = new System.Windows.Forms.TextBox();
            this.TxtServerIP = new CMControlEx.IPAddressControl();
            this.BtnDelete = new CMControl.Controls.CMBitmapButton();
            this.BtnModify = new CMControl.Controls.CMBitmapButton();
            this.BtnAdd = new CMControl.Controls.CMBitmapButton();
            this.BtnSave = new CMControl.Controls.CMBitmapButton();
            this.BtnClose = new CMControl.Controls.CMBitmapButton();
            this.SuspendLayout();
            // 
            // LstPort
            // 
            this.LstPort.CheckBoxes = true;
            this.LstPort.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader5,
            this.columnHeader4});
            this.LstPort.FullRowSelect = true;
            this.LstPort.HideSelection = false;
            this.LstPort.Location = new System.Drawing.Point(302, 135);
            this.LstPort.MultiSelect = false;
            this.LstPort.Name = "LstPort";
            this.LstPort.Size = new System.Drawing.Size(278, 134);
            this.LstPort.TabIndex = 5;
            this.LstPort.UseCompatibleStateImageBehavior = false;
            this.LstPort.View = System.Windows.Forms.View.Details;
            this.LstPort.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LstPort_MouseDown);
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Server Name";
            this.columnHeader5.Width = 133;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Server IP";
            this.columnHeader4.Width = 140;
            // 
            // CmbDevice
            // 
            this.CmbDevice.FormattingEnabled = true;
            this.CmbDevice.Location = new System.Drawing.Point(302, 109);
            this.CmbDevice.Name = "CmbDevice";
            this.CmbDevice.Size = new System.Drawing.Size(211, 20);
            this.CmbDevice.TabIndex = 6;
            this.CmbDevice.SelectedIndexChanged += new System.EventHandler(this.CmbDevice_SelectedIndexChanged);
            // 
            // TxtTitle
            // 
            this.TxtTitle.Location = new System.Drawing.Point(109, 145);
            this.TxtTitle.Name = "TxtTitle";
            this.TxtTitle.Size = new System.Drawing.Size(167, 21);
            this.TxtTitle.TabIndex = 7;
            // 
            // TxtServerIP
            // 
            this.TxtServerIP.BackColor = System.Drawing.SystemColors.Window;
            this.TxtServerIP.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TxtServerIP.Location = new System.Drawing.Point(109, 183);
            this.TxtServerIP.Name = "TxtServerIP";
            this.TxtServerIP.ReadOnly = false;
            this.TxtServerIP.Size = new System.Drawing.Size(167, 19);
            this.TxtServerIP.TabIndex = 8;
            // 
            // BtnDelete
            // 
            this.BtnDelete.BackgroundImage = global::CMControl.Properties.Resources.btn_delete1_off;
            this.BtnDelete.Location = new System.Drawing.Point(519, 99);
            this.BtnDelete.MouseClickImage = global::CMControl.Properties.Resources.btn_delete1_click;
            this.BtnDelete.MouseDisableImage = global::CMControl.Properties.Resources.btn_delete1_disable;
            this.BtnDelete.MouseOffImage = global::CMControl.Properties.Resources.btn_delete1_off;
            this.BtnDelete.MouseOverImage = global::CMControl.Properties.Resources.btn_delete1_over;
            this.BtnDelete.Name = "BtnDelete";
            this.BtnDelete.Size = new System.Drawing.Size(61, 30);
            this.BtnDelete.TabIndex = 23;
            this.BtnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // BtnModify
            // 
            this.BtnModify.BackgroundImage = global::CMControl.Properties.Resources.btn_modify_off;
            this.BtnModify.Location = new System.Drawing.Point(215, 221);
            this.BtnModify.MouseClickImage = global::CMControl.Properties.Resources.btn_modify_click;
            this.BtnModify.MouseDisableImage = global::CMControl.Properties.Resources.btn_modify_disable;
            this.BtnModify.MouseOffImage = global::CMControl.Properties.Resources.btn_modify_off;
            this.BtnModify.MouseOverImage = global::CMControl.Properties.Resources.btn_modify_over;
            this.BtnModify.Name = "BtnModify";
            this.BtnModify.Size = new System.Drawing.Size(61, 30);
            this.BtnModify.TabIndex = 24;
            this.BtnModify.Click += new System.EventHandler(this.BtnModify_Click);
            // 
            // BtnAdd
            // 
            this.BtnAdd.BackgroundImage = global::CMControl.Properties.Resources.btn_add1_off;
            this.BtnAdd.Location = new System.Drawing.Point(109, 221);
            this.BtnAdd.MouseClickImage = global::CMControl.Properties.Resources.btn_add1_click;
            this.BtnAdd.MouseDisableImage = global::CMControl.Properties.Resources.btn_add1_disable;
            this.BtnAdd.MouseOffImage = global::CMControl.Properties.Resources.btn_add1_off;
            this.BtnAdd.MouseOverImage = global::CMControl.Properties.Resources.btn_add1_over;
            this.BtnAdd.Name = "BtnAdd";
            this.BtnAdd.Size = new System.Drawing.Size(61, 30);
            this.BtnAdd.TabIndex = 25;
            this.BtnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
            // 
            // BtnSave
            // 
            this.BtnSave.BackgroundImage = global::CMControl.Properties.Resources.btn_save_off;
            this.BtnSave.Location = new System.Drawing.Point(222, 285);
            this.BtnSave.MouseClickImage = global::CMControl.Properties.Resources.btn_save_click;
            this.BtnSave.MouseDisableImage = global::CMControl.Properties.Resources.btn_save_disable;
            this.BtnSave.MouseOffImage = global::CMControl.Properties.Resources.btn_save_off;
            this.BtnSave.MouseOverImage = global::CMControl.Properties.Resources.btn_save_over;
            this.BtnSave.Name = "BtnSave";
            this.BtnSave.Size = new System.Drawing.Size(61, 30);
            this.BtnSave.TabIndex = 27;
            this.BtnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.Location = new System.Drawing.Point(309, 285);
            this.BtnClose.MouseClickImage = global::CMControl.Properties.Resources.btn_close_click;
            this.BtnClose.MouseDisableImage = global::CMControl.Properties.Resources.btn_close_disable;
            this.BtnClose.MouseOffImage = global::CMControl.Properties.Resources.btn_close_off;
            this.BtnClose.MouseOverImage = global::CMControl.Properties.Resources.btn_close_over;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(61, 30);
            this.BtnClose.TabIndex = 26;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // CMWindowServerDlg
            // 
            this.Font = new System.Drawing.Font("굴림", 9F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(592, 336);
            this.Controls.Add(this.BtnSave);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.BtnAdd);
            this.Controls.Add(this.BtnModify);
            this.Controls.Add(this.BtnDelete);
            this.Controls.Add(this.TxtServerIP);
            this.Controls.Add(this.TxtTitle);
            this.Controls.Add(this.CmbDevice);
            this.Controls.Add(this.LstPort);
            this.Name = "CMWindowServerDlg";
            this.Text = "Windows Device - Add Server";
            this.Load += new System.EventHandler(this.CMWindowServerDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}


    			
		private void BtnAdd_Click(object sender, System.EventArgs e)
		{
			if( CmbDevice.SelectedIndex < 0 ) 
				return;
			// CanAdd returns true only when the input is valid and neither name nor IP is
			// already listed, so true means the row may be added.
			if (CanAdd(TxtServerIP.Text, TxtTitle.Text))
			{
				// The new row has no Tag, so Save sends it through AddNTPort as a new port.
				ListViewItem item = new ListViewItem(TxtTitle.Text);
				item.SubItems.Add(TxtServerIP.Text);
				LstPort.Items.Add(item);
			}
			else
			{
				MessageBox.Show("장비명이 이미 등록되어있습니다. ",
					"VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);	
			}
			// The input boxes are cleared whether the row was added or rejected.
			LstPort.Refresh();
			TxtTitle.Text = "";
			TxtServerIP.Text = "";
		}

	  	private bool CanAdd(string ip, string name)
	  	{
			bool ret = true;
			/* 입력값 처리 */
			if( TxtTitle.Text.Equals("") || 
				!CMSystem.IsVaild(TxtServerIP.Text))
			{
				return false;
			}
			// Input is trimmed before the comparison, but rows keep the text as typed. So a name "
			// A " is rejected when a row "A" exists, and it is stored untrimmed when no such row
			// exists.
			for( int i = 0; i < LstPort.Items.Count; i++)
			{
				/* 입력값과 같은것이 있으면 처리하지 않음*/
				if( LstPort.Items[i].SubItems[1].Text.Equals(ip.Trim()) || 
					LstPort.Items[i].SubItems[0].Text.Equals(name.Trim()))
				{
					ret = false;
				}
			}
			return ret; 
		}

		private void BtnModify_Click(object sender, System.EventArgs e)
		{
            // A removed row, or one cleared by reloading the list, no longer belongs to LstPort
            // and is ignored. Unlike Add, Modify makes no validity or duplicate check.
            if (CmbDevice.SelectedIndex < 0 || mSelectedItem == null || mSelectedItem.ListView != LstPort)
                return;

			mSelectedItem.SubItems[0].Text = TxtTitle.Text;
			mSelectedItem.SubItems[1].Text = TxtServerIP.Text;
			TxtTitle.Text = "";
			TxtServerIP.Text = "";
		}


		private void BtnDelete_Click(object sender, System.EventArgs e)
		{
			if( CmbDevice.SelectedIndex < 0 ) 
				return;
			// Going backwards keeps unvisited indexes stable. Forwards, removing checked row 1 of
			// three would shift row 2 into index 1, and that row would be skipped.
			for( int i = LstPort.Items.Count - 1; i >= 0; i--)
			{
				if( LstPort.Items[i].Checked )
					LstPort.Items[i].Remove();
			}
			LstPort.Refresh();
		}

		private void CMWindowServerDlg_Load(object sender, System.EventArgs e)
		{
			ArrayList list = CMConnection.GetInstance().GetDeviceList("NTXP");
			DeviceList = new ArrayList();
			CmbDevice.Items.Clear();
			int selidx = -1;
			DEVICE_INFO sel = (DEVICE_INFO)DeviceView.mSelectedDevice.Tag;
			for( int i = 0; i < list.Count; i++)
			{
				DEVICE_INFO data = (DEVICE_INFO) list[i];
				if( data.DeviceType.Equals("NTXP_DEV") )
				{
					if(sel.DeviceNo != null)
						if( sel.DeviceNo.Equals(data.DeviceNo) )
							selidx = DeviceList.Count;
					CmbDevice.Items.Add( data.DeviceName );
					DeviceList.Add ( data );
				}
			}
			// Setting SelectedIndex raises SelectedIndexChanged, which loads the ports. Without a
			// match, the list stays empty and the buttons do nothing.
			if( selidx > -1 )
				CmbDevice.SelectedIndex = selidx;
		}

		private void CmbDevice_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LstPort.Items.Clear();
			// This needs SelectedIndex of 0 or higher; Save also calls this method directly.
			ArrayList list = CMConnection.GetInstance().GetDevicePort( ((DEVICE_INFO)DeviceList[ CmbDevice.SelectedIndex ]).DeviceNo );
			for( int i = 0; i < list.Count; i ++)
			{
				PORT_INFO data = (PORT_INFO) list[i];
				ListViewItem item = new ListViewItem ( data.PortName );
                item.SubItems.Add(data.DestIP);
				item.Tag = data;
				LstPort.Items.Add( item );
			}
			LstPort.Refresh();
		}

		private void LstPort_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mSelectedItem = null;
			if (LstPort.GetItemAt(e.X, e.Y) != null)
			{
			
				mSelectedItem = LstPort.GetItemAt(e.X, e.Y);
				mSelectedItem.Selected = true;
				ShowSelectedServer();
			}
			else
			{
				mSelectedItem = null;
			}
		}
   		
		private void ShowSelectedServer()
		{
            if (mSelectedItem == null)
                return; 

			TxtTitle.Text = mSelectedItem.SubItems[0].Text;
            TxtServerIP.Text = mSelectedItem.SubItems[1].Text;
			
		}
      
		private void BtnSave_Click(object sender, System.EventArgs e)
		{
			if( CmbDevice.SelectedIndex < 0 ) 
				return;
			// Because every port is removed first, rows deleted from LstPort disappear from the
			// connection. Existing rows reuse their PORT_INFO, updated from the row text.
			CMConnection.GetInstance().RemoveDevicePort( ((DEVICE_INFO)DeviceList[ CmbDevice.SelectedIndex ]).DeviceNo );
            for( int i = 0; i < LstPort.Items.Count; i ++)
			{
				if( LstPort.Items[i].Tag == null )
				{
					CMConnection.GetInstance().AddNTPort( ((DEVICE_INFO)DeviceList[ CmbDevice.SelectedIndex ]).DeviceNo,
						LstPort.Items[i].SubItems[0].Text,
						LstPort.Items[i].SubItems[1].Text);
				}
				else
				{
					PORT_INFO data = (PORT_INFO) LstPort.Items[i].Tag;
					data.PortName = LstPort.Items[i].SubItems[0].Text;
					data.DestIP = LstPort.Items[i].SubItems[1].Text;
					data.PortType = "NTXP";
					CMConnection.GetInstance().AddPort(data);
					
				}
			}
			DeviceView.SetDeviceChange(true);
			// Reloading gives every row a fresh PORT_INFO Tag. It also empties the old rows, so
			// Modify waits for a new click.
			CmbDevice_SelectedIndexChanged(this, null);
			MessageBox.Show("저장이 완료되었습니다."
				, "VTS Manager"
				, MessageBoxButtons.OK
				, MessageBoxIcon.Information);
		}

		private void BtnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
       
}
