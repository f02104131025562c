using System;
using System.Windows.Forms;

namespace LicensingManagerApp
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            LicenseWebAPI.Local.NetworkUtil.Initialize();
            Application.EnableVisualStyles();
            Application.Run(new LicenseManageForm());
        }
    }
}
