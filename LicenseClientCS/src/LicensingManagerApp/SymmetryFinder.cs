using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Utility;
using static System.Net.WebRequestMethods;

namespace LicensingManagerApp
{
    internal class SymmetryFinder
    {
        public string Address_FromRegistry()
        {
            string rst = "";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Group4\Multimax\Multimax"))
            {
                if (key != null)
                {
                    TraiceLog("Symmetry installed");
                    // Every value under the key is traced, not just the one parsed, so the log
                    // shows the full set of settings.
                    var valueNames = key.GetValueNames();
                    foreach (var valueName in valueNames)
                    {
                        TraiceLog(string.Format("{0,-8}: {1}", valueName, key.GetValue(valueName).ToString()));
                        if (valueName == "DatabaseInstance")
                        {
                            string parseValue = key.GetValue(valueName).ToString();
                            // A comma form such as "db01,1433" yields "db01" from Split. A colon
                            // form such as "db01:1433" goes through Uri, whose Host drops the port
                            // and also gives "db01".
                            if (parseValue.Contains(","))
                            {
                                rst = parseValue.Split(',')[0];
                            }
                            else if (parseValue.Contains(":"))
                            {
                                Uri uri = new Uri(@"http://" + parseValue);
                                rst = uri.Host;
                            }
                            else
                            {
                                Uri uri = new Uri(@"http://" + parseValue);
                                rst = uri.Host;
                            }
                        }
                    }
                }
                else
                {
                    TraiceLog("Symmetry is not exist. ");
                }
            }
            return rst;
        }
        public string Addres_FromInstalledFile()
        {
            string rst = "";
            string filePath = @"C:\ProgramData\Security Management System\multimax.ini";
            // If the file does not exist, nothing is read and the empty string is returned.
            if (System.IO.File.Exists(filePath))
            {
                var ini = new IniFile(filePath);
                string dbInst = ini.Read("DatabaseInstance", "multimax");
                if (dbInst.Contains(","))
                {
                    rst = dbInst.Split(',')[0];
                }
                else if (dbInst.Contains(":"))
                {
                    Uri uri = new Uri(@"http://" + dbInst);
                    rst = uri.Host;
                }
                else if (dbInst != "")
                {
                    Uri uri = new Uri(@"http://" + dbInst);
                    rst = uri.Host;
                }
            }
            return rst;
        }
        private void TraiceLog(string txt)
        {
            // Each message gets the same bracketed tag, so these lines can be picked out of mixed
            // trace output.
            Trace.WriteLine("[ManageSettingDlg]" + txt);
        }
        private void DebugLog(string txt)
        {
        }
    }
}
