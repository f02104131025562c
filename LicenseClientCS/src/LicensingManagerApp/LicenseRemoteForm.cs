/*
 * Builds a remote licensing console: the constructor fills the shared machine and device identity
 * byte lists once, clears the designer's sample texts and wires the buttons. Each server button
 * builds a fresh client from the host text box, so whatever host is typed is used on the next
 * click. The check flow needs two calls in order: a nonce request with empty credentials, then a
 * second client built from the returned client id and secret. The license list refresh fills a
 * binding list shown by the grid and summarises license statuses in the status label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using Microsoft.Win32;
using LicenseClientCS;
using LicenseWebAPI.Controllers.Models;
using Utility.Debug;

namespace LicensingManagerApp
{
    public partial class LicenseRemoteForm : Form
    {
        /// <summary>
        /// Bound to the grid through bindingSource_ActiveLicenses; the grid's columns read
        /// LicenseKey, Product, ExpireDate and LicenseStatus from each model by property name.
        /// </summary>
        BindingList<LicenseWebAPI.Controllers.Models.LicenseInfoModel> activeLicensesBindingList = new BindingList<LicenseInfoModel>();
        public LicenseRemoteForm()
        {
            InitializeComponent();

            // The identity lists are static and shared, so they are filled only while empty;
            // without this guard a second form would append a second copy of the bytes.
            if ( LicenseEnvironment.ByteMachineCodes.Count == 0 )
            {
                Log.DebugLog("ByteMachineCodes generate");
                Dictionary<string, byte[]> dict = null;
                dict = LicenseWebAPI.Local.NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                // Tries three address lookups in turn, moving on only when the previous one
                // returned null or nothing.
                if ( dict == null || dict.Count == 0 )
                {
                    dict = LicenseWebAPI.Local.NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if ( dict == null || dict.Count == 0 )
                    {
                        dict = LicenseWebAPI.Local.NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }

                if ( dict != null && dict.Count > 0 )
                {
                    // Only the first entry's physical address bytes become the machine code; the
                    // IPv4 key is not used further.
                    string keyIp4 = dict.First().Key;
                    byte[] valueMac = dict.First().Value;
                    LicenseEnvironment.ByteMachineCodes.AddRange(valueMac);
                }
            }

            if ( LicenseEnvironment.ByteDeviceIds.Count == 0 )
            {
                Log.DebugLog("ByteDeviceIds generate");
                string os_serialnumber = LicenseWebAPI.Local.HardwareInfo.GetOSSerialNumber();
                // Dashes are stripped before encoding, so a serial like "AB-12" becomes the four
                // ASCII bytes of "AB12".
                os_serialnumber = os_serialnumber.Replace("-", "");
                byte[] valueOsSerial = System.Text.Encoding.ASCII.GetBytes(os_serialnumber);

                LicenseEnvironment.ByteDeviceIds.AddRange(valueOsSerial);
            }

            // Clears the sample values the designer puts into the key, code and file fields and
            // the status label.
            maskedTextBox_Internet_LicenseKey.Text = "";
            maskedTextBox_Manual_ActiveCode.Text = "";
            maskedTextBox_Manual_LicenseKey.Text = "";
            maskedTextBox_Manual_RequestCode.Text = "";
            textBox_LicenseFile_Filename.Text = "";

            label_License_Status_Message.Text = "";

            bindingSource_ActiveLicenses.DataSource = activeLicensesBindingList;

            textBox_Client_HostAddress.Text = "localhost:7111";

            BTN_getPing.Click += BTN_getPing_Click;
            BTN_getNonce.Click += BTN_getNonce_Click;
            BTN_SymmetryFind.Click += BTN_SymmetryFind_Click;
            BTN_getLicenseEntireResource.Click += BTN_getLicenseEntireResource_Click;

            Btn_License_Detail.Click += Btn_License_Detail_Click;

            Btn_LicenseFile_Browse.Click += Btn_LicenseFile_Browse_Click;

            BTN_getCheck.Click += BTN_getCheck_Click;

            Load += LicenseRemoteForm_Load;

            aboutToolStripMenuItem.Click += AboutToolStripMenuItem_Click;
            exitToolStripMenuItem.Click += ExitToolStripMenuItem_Click;
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutFormDlg form = new AboutFormDlg();
            form.ShowDialog();
            form.Dispose();
        }

        private void LicenseRemoteForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The client id and secret come only from the nonce reply; if the nonce call reports an
        /// error the check call is never made.
        /// </summary>
        private void BTN_getCheck_Click(object sender, EventArgs e)
        {
            GetNonceResult tmpResult = LicenseWebAPIClient.Create(
                    textBox_Client_HostAddress.Text,
                    "",
                    "",
                    LicenseEnvironment.ByteMachineCodes,
                    LicenseEnvironment.ByteDeviceIds,
                    Uri.UriSchemeHttp).getNonce();

            if ( tmpResult.Error != 0 )
            {
                MessageBoxShow(tmpResult.ErrorMessage);
                return;
            }

            LicenseWebAPIClient apiClient = 
                LicenseWebAPIClient.Create(
                    textBox_Client_HostAddress.Text,
                    tmpResult.ClientId,
                    tmpResult.ClientSecret,
                    LicenseEnvironment.ByteMachineCodes,
                    LicenseEnvironment.ByteDeviceIds,
                    Uri.UriSchemeHttp);

            apiClient.getLicenseCheck("SSIC");
        }

        private void Btn_LicenseFile_Browse_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "License File(*.enc)|*.enc";
            DialogResult dlgResult = openFileDlg.ShowDialog();

            // Both Yes and OK count as a confirmed file choice; any other result leaves the
            // filename box unchanged.
            if ( dlgResult == DialogResult.Yes || dlgResult == DialogResult.OK )
            {
                this.textBox_LicenseFile_Filename.Text = openFileDlg.FileName;
            }
        }

        private void Btn_License_Detail_Click(object sender, EventArgs e)
        {
            // Only the first selected row is shown; the grid selects full rows, so this is the
            // first highlighted license.
            if ( dataGridView_ActiveLicenses.SelectedRows != null && dataGridView_ActiveLicenses.SelectedRows.Count > 0 )
            {
                var dataGridViewRow = dataGridView_ActiveLicenses.SelectedRows[0];
                // The as-cast yields null when the row is not bound to a LicenseInfoModel, and
                // that null is passed to the dialog.
                LicenseWebAPI.Controllers.Models.LicenseInfoModel selectedModel = dataGridViewRow.DataBoundItem as LicenseWebAPI.Controllers.Models.LicenseInfoModel;
                LicenseDetailDlg dlg = new LicenseDetailDlg();
                dlg.LicenseInfo = selectedModel;
                dlg.ShowDialog(this);
            }
        }

        private void BTN_getLicenseEntireResource_Click(object sender, EventArgs e)
        {
            RefreshLicenseList();
        }

        private void BTN_SymmetryFind_Click(object sender, EventArgs e)
        {
            RetriveAMAGServerAddress();
        }

        private void BTN_getNonce_Click(object sender, EventArgs e)
        {
            LicenseWebAPIClient apiClient =
                LicenseWebAPIClient.Create(
                    textBox_Client_HostAddress.Text,
                    "",
                    "",
                    LicenseEnvironment.ByteMachineCodes,
                    LicenseEnvironment.ByteDeviceIds,
                    Uri.UriSchemeHttp);

            GetNonceResult tmpResult = apiClient.getNonce();
        }

        private void BTN_getPing_Click(object sender, EventArgs e)
        {
            LicenseWebAPIClient apiClient =
                LicenseWebAPIClient.Create(
                    textBox_Client_HostAddress.Text,
                    "",
                    "",
                    LicenseEnvironment.ByteMachineCodes,
                    LicenseEnvironment.ByteDeviceIds,
                    Uri.UriSchemeHttp);

            apiClient.getPing();
        }

        /// <summary>
        /// Reloads the grid from the license manager and rewrites the status label from per-status
        /// counts.
        /// </summary>
        private void RefreshLicenseList()
        {
            int countExpired = 0;
            int countActive = 0;
            int countOtherStatus = 0;

            // Cleared before the request, so a failed request leaves the grid empty rather than
            // showing stale licenses.
            activeLicensesBindingList.Clear();

            LicenseManagerClient manager = new LicenseManagerClient(textBox_Client_HostAddress.Text, "http");
            LicenseEntireResourceResult tmpResult = manager.GetLicenses("");

            if ( tmpResult.Error != 0 )
            {
                MessageBoxShow(tmpResult.ErrorMessage);
                return;
            }

            LicenseEntireResource resource = tmpResult.Resource;
            
            foreach ( LicenseInfoModel model in resource.Licenses )
            {
                // Statuses arrive as strings, so they are compared against the enum names; any
                // other text, including null, is counted as other.
                if ( model.LicenseStatus == LicenseClientStatus.Expired.ToString() )
                {
                    countExpired++;
                }
                else if ( model.LicenseStatus == LicenseClientStatus.Activated.ToString() )
                {
                    countActive++;
                }
                else
                {
                    countOtherStatus++;
                }
                
                activeLicensesBindingList.Add(model);
            }

            // With no licenses the label reports an end date, except when the resource's creation
            // date equals today's UTC date, where no date is shown.
            if ( resource.Licenses.Count == 0 )
            {
                if ( resource.Created.Date != DateTime.UtcNow.Date )
                {
                    // End date is creation time plus DemoMaxDays; with DemoMaxDays of N, a
                    // resource created on day D shows D + N.
                    DateTime endDate = resource.Created.AddDays(LicenseClientDefine.DemoMaxDays);
                    label_License_Status_Message.Text = "No activated license. This software is expired by "+endDate.ToShortDateString();
                }
                else
                {
                    label_License_Status_Message.Text = "No activated license.";
                }
            }
            else
            {
                // Lines are joined with a newline only after the message is non-blank, so with 1
                // expired, 2 activated and 0 other the label reads "1 expired license(s)" then "2
                // activated license(s)" on the next line.
                string statusCountMessage = "";

                if ( countExpired > 0 )
                {
                    statusCountMessage = (string.IsNullOrWhiteSpace(statusCountMessage) ? "" : statusCountMessage + Environment.NewLine) +
                        string.Format("{0} expired license(s)", countExpired);
                }

                if ( countActive > 0 )
                {
                    statusCountMessage = (string.IsNullOrWhiteSpace(statusCountMessage) ? "" : statusCountMessage + Environment.NewLine) +
                        string.Format("{0} activated license(s)", countActive);
                }

                if ( countOtherStatus > 0 )
                {
                    statusCountMessage = (string.IsNullOrWhiteSpace(statusCountMessage) ? "" : statusCountMessage + Environment.NewLine) +
                        string.Format("{0} license(s)", countOtherStatus);
                }

                label_License_Status_Message.Text = statusCountMessage;
            }
        }

        /// <summary>
        /// Looks the server host up in the registry first and falls back to the installed file only
        /// when the registry gives nothing.
        /// </summary>
        private void RetriveAMAGServerAddress()
        {
            string addressText = "";
            SymmetryFinder finder = new SymmetryFinder();
            addressText = finder.Address_FromRegistry();

            if ( string.IsNullOrWhiteSpace(addressText) )
            {
                addressText = finder.Addres_FromInstalledFile();
            }

            if ( string.IsNullOrWhiteSpace(addressText) )
            {
                MessageBoxShow("Symmetry is not installed");
                return;
            }

            // The fixed port 7111 is appended, so a found host "srv01" yields "srv01:7111".
            textBox_Client_HostAddress.Text = string.Format("{0}:7111", addressText);
        }

        /// <summary>
        /// The box is owned by this form, so it shows above the form and blocks it until dismissed.
        /// </summary>
        private void MessageBoxShow(string message)
        {
            MessageBox.Show(this, message);
        }
    }
}
