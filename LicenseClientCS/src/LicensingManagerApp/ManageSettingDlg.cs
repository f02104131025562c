using System;
using System.Configuration;
using System.Windows.Forms;
using LicenseClientCS;

namespace LicensingManagerApp
{
    public partial class ManageSettingDlg : Form
    {
        public ManageSettingDlg()
        {
            InitializeComponent();

            textBox_DataHostAddress.Text = LicenseClientDefine.DataHostAddress;
            Btn_OK.Click += Btn_OK_Click;
        }

        /// <summary>
        /// The running program uses the address from now on, and App.config keeps it for the next
        /// start. Cancel closes without either.
        /// </summary>
        private void Btn_OK_Click(object sender, EventArgs e)
        {
            LicenseClientDefine.DataHostAddress = textBox_DataHostAddress.Text.Trim();

            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("DataHostAddress");
            config.AppSettings.Settings.Add("DataHostAddress", LicenseClientDefine.DataHostAddress);
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
