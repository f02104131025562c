/*
 * Read-only dialog that lists the fields of one license, one per line. It fills them when the form
 * loads, from the LicenseInfo the caller set.
 */
using System;
using System.Windows.Forms;
using LicenseWebAPI.Controllers.Models;

namespace LicensingManagerApp
{
    public partial class LicenseDetailDlg : Form
    {
        /// <summary>
        /// May be null when the selected row carries nothing usable; the fields then stay empty.
        /// </summary>
        public LicenseInfoModel LicenseInfo { get; set; }

        public LicenseDetailDlg()
        {
            InitializeComponent();

            // Filling at Load rather than in the constructor lets a caller set LicenseInfo after
            // construction, for example in an object initializer, as long as it does so before
            // Show.
            Load += LicenseDetailDlg_Load;
        }

        private void LicenseDetailDlg_Load(object sender, EventArgs e)
        {
            if (LicenseInfo == null)
            {
                return;
            }
            // Each line is a label plus the value's default text. A null Product or ActivatedDate
            // therefore leaves only the label, and Channels 4 reads "Channels: 4".
            textBox_Detail.Lines = new[]
            {
                "License key: " + LicenseInfo.LicenseKey,
                "Product title: " + LicenseInfo.Product?.Title,
                "Product name: " + LicenseInfo.Product?.Name,
                "Product description: " + LicenseInfo.Product?.Description,
                "Product code: " + LicenseInfo.ProductCode,
                "License type: " + LicenseInfo.LicenseType,
                "Channels: " + LicenseInfo.Channels,
                "Status: " + LicenseInfo.LicenseStatus,
                "Activated date: " + LicenseInfo.ActivatedDate,
                "Expire date: " + LicenseInfo.ExpireDate,
                "Request code: " + LicenseInfo.RequestCode,
                "Activation code: " + LicenseInfo.ActivationCode,
            };
        }
    }
}
