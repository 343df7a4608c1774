/*
 * A panel that either copies the program's .vme data file out to a chosen path or replaces it with
 * a chosen file. Two radio buttons pick the mode, and their handlers swap which action button
 * shows and reset the path and progress bar. The Find button fills the read-only path box through
 * a dialog that matches the mode, and the Import and Export buttons then act on that path. Import
 * moves the current file to a timestamped backup, copies the chosen file in, reconnects, logs and
 * ends the program; Export only copies the file out.
 */
using System;
using System.Windows.Forms;
using System.IO;

using CMControl;
using CMControl.Properties;


namespace CMControl.Panel
{
    public partial class CMPImportExport : UserControl
    {
        public CMPImportExport()
        {
            InitializeComponent();
            // Both action buttons sit at the same spot (384,170), so both start hidden and the
            // mode handlers show exactly one.
            this.BtnImport.Visible = false;
            this.BtnExport.Visible = false;
        }

        private void ChkExport_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ChkExport.Checked)
            {
                // Clearing the other button keeps the modes exclusive, and clearing the path stops
                // a path picked in one mode from being used by the other.
                this.ChkImport.Checked = false;
                this.BtnImport.Visible = false;
                this.BtnExport.Visible = true;
                this.TxtPath.Text = "";
                this.ProgStatus.Value = 0;
            }
        }

        private void ChkImport_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ChkImport.Checked)
            {
                this.ChkExport.Checked = false;
                this.BtnImport.Visible = true;
                this.BtnExport.Visible = false;
                this.TxtPath.Text = "";
                this.ProgStatus.Value = 0;
            }
        }

        private void BtnFind_Click(object sender, EventArgs e)
        {
            // With neither mode checked, the button does nothing.
            if (this.ChkExport.Checked)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Files (*.vme)|*.vme";
                dlg.Title = "Save Export File";
                if(dlg.ShowDialog() == DialogResult.OK)
                {
                    this.TxtPath.Text = dlg.FileName;
                }
            }
            else if(this.ChkImport.Checked)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Files (*.vme)|*.vme";
                dlg.Title = "Open Import File";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    this.TxtPath.Text = dlg.FileName;
                }
            }
        }

        private void BtnImport_Click(object sender, EventArgs e)
        {
            DialogResult ret = MessageBox.Show("Import 작업 후에는 프로그램이 자동 종료되며, 재실행 하셔야합니다.\n작업을 계속 진행하시겠습니까?", "VTS Manager", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            if (ret == DialogResult.Cancel)
                return;
            
            // Both paths sit in the data folder under SYSTEM_PATH; the backup name carries a
            // 14-digit year-to-second stamp.
            this.ProgStatus.Value = 0;
            string strPathDat = CMSystem.SYSTEM_PATH + @"data\CM_DATA.vme";
            string strPathBack = CMSystem.SYSTEM_PATH + @"data\BD_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".vme";
            int i;

            if (!this.TxtPath.Text.Equals(""))
            {
                this.ProgStatus.Value = 0;
                // Two imports within the same second build the same backup name; deleting it first
                // lets File.Move succeed, since Move throws when the target exists.
                if (File.Exists(strPathBack))
                    File.Delete(strPathBack);
                
                try
                {
                    // If there is no current data file the error is swallowed and the copy below
                    // makes one; no backup exists then although the log names one. A data file
                    // that is there but can't be moved (locked) is not overwritten.
                    File.Move(strPathDat, strPathBack);
                }
                catch (Exception)
                {
                    if (File.Exists(strPathDat))
                    {
                        MessageBox.Show("현재 데이타 파일을 백업할 수 없어 Import 작업을 중단합니다.\n" + strPathDat, "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // Overwrite is allowed because the copy must replace the data file even when the
                // earlier move did not remove it.
                File.Copy(this.TxtPath.Text, strPathDat, true);
                CMConnection.GetInstance().ReConnection();            
                // The log names the backup path, not the imported file.
                CMLogManager.GetInstance().SetLog("Import Data : " + strPathBack);
                // Ten steps of 200 ms fill the bar in about two seconds after the copy has already
                // finished; the bar does not track the copy.
                for (i = 0; i < 10; i++)
                {
                    this.ProgStatus.Value = (i + 1) * 10;
                    System.Threading.Thread.Sleep(200);
                }
            }
            else
            {
                MessageBox.Show("Import 파일을 선택하여주세요.");
                return;
            }
            this.ProgStatus.Value = 100;
            MessageBox.Show("Import 작업을 완료하였습니다.\n프로그램이 자동 종료되며, 프로그램을 재실행하여주세요.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // The program ends here, as the warning shown before the import said it would.
            Application.Exit();
        }

        private void BtnExport_Click(object sender, EventArgs e)
        {
            this.ProgStatus.Value = 0;
            string strPathDat = CMSystem.SYSTEM_PATH + @"data\CM_DATA.vme";
            int i;

            if (!this.TxtPath.Text.Equals(""))
            {
                File.Copy(strPathDat, this.TxtPath.Text, true);
                // Unlike import, nothing is backed up and the program keeps running.
                CMLogManager.GetInstance().SetLog("Export Data : " + strPathDat);
                for (i = 0; i < 10; i++)
                {
                    this.ProgStatus.Value = (i + 1) * 10;
                    System.Threading.Thread.Sleep(200);
                }
            }
            else
            {
                MessageBox.Show("Export 파일을 선택하여주세요.");
                return;
            }
            this.ProgStatus.Value = 100;
            MessageBox.Show("Export 작업이 완료되었습니다.", "VTS Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ProgTimer_Tick(object sender, EventArgs e)
        {
            
        }

        private void CMPImportExport_Load(object sender, EventArgs e)
        {
            // Setting Checked raises CheckedChanged only when the value changes, so the direct
            // call makes sure export mode is applied; running the handler twice is harmless.
            this.ChkExport.Checked = true;
            this.ChkExport_CheckedChanged(this, new EventArgs());
        }
    }
}
