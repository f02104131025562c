using System.Configuration;

namespace LicenseClientCS
{
    static class LicenseClientDefine
    {
        public const string PartnerCode = "HWTW";
        public const int DemoMaxDays = 30;

        /// <summary>
        /// The licence server's host[:port], read from the App.config appSettings key
        /// "DataHostAddress". ManageSettingDlg changes it.
        /// </summary>
        public static string DataHostAddress { get; set; } = ConfigurationManager.AppSettings["DataHostAddress"];
    }
}
