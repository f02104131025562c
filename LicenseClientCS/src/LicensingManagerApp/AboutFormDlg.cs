/*
 * Shows the About box, whose label text comes from AppExtension.ProductInfo when the dialog is
 * constructed.
 */
using System.Windows.Forms;
using Utility;

namespace LicensingManagerApp
{
    public partial class AboutFormDlg : Form
    {
        public AboutFormDlg()
        {
            InitializeComponent();

            label_ProductInfo.Text = AppExtension.ProductInfo();
        }
    }
}
