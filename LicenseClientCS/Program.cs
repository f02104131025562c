using System;
using System.Windows.Forms;

namespace LicensingManagerApp
{
    /// <summary>
    /// The start of both programs: LicensingManagerApp runs LicenseManageForm, and LicenseRemoteApp,
    /// built with REMOTE, runs LicenseRemoteForm.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            LicenseWebAPI.Local.NetworkUtil.Initialize();
            Application.EnableVisualStyles();
            // Under Mono, HttpWebRequest completes on the UI thread's synchronization context, so
            // the blocking web calls the windows make would wait on themselves until they time out.
            WindowsFormsSynchronizationContext.AutoInstall = false;
#if REMOTE
            Application.Run(new LicenseRemoteForm());
#else
            Application.Run(new LicenseManageForm());
#endif
        }
    }
}
