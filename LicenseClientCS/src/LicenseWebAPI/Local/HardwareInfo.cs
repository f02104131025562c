using System;
using Microsoft.Win32;

namespace LicenseWebAPI.Local
{
    static class HardwareInfo
    {
        /// <summary>
        /// The OS serial number as Windows reports it: ProductId under
        /// HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion. "" when it can't be read.
        /// </summary>
        public static string GetOSSerialNumber()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    return key?.GetValue("ProductId")?.ToString() ?? "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
