/*
 * Probes the local machine for another installed application. S2NetboxFinder checks whether a
 * process with a given name is running. SymmetryFinder reads a DatabaseInstance setting, either
 * from a 32-bit registry view or from an ini file, and reduces it to a bare host. Both
 * SymmetryFinder readers apply the same parsing: the text before a comma, or else the host part of
 * the value read as an http URI.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;

using System.Management;
using System.ServiceProcess;
using System.IO;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Utility;
using Utility.Debug;

namespace LicenseClientCS
{
    class S2NetboxFinder
    {
        static public bool ServiceExists(string serviceName)
        {
            return false;
        }

        /// <summary>
        /// The name is matched as Process.GetProcessesByName expects it, without the .exe
        /// extension; only the first match is reported, and any exception is printed to the console
        /// and yields false.
        /// </summary>
        static public bool FindProcess(string name)
        {
            bool ret = false;
            try
            {
                Process[] prs = Process.GetProcessesByName(name);
                if (prs.Length > 0)
                {
                    ret = true;
                    Console.WriteLine("{0}:ID: {1} {2}", name, prs[0].Id, prs[0].ProcessName);
                    Log.DebugLog("{0}:ID: {1} {2}", name, prs[0].Id, prs[0].ProcessName);
                }
                else
                {
                    Log.DebugLog("{0} Not Found", name);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return ret;
        }

        static public string Address_FromRegistry()
        {
            string ip = "";
            return ip;
        }

        static public string Addres_FromInstalledFile()
        {
            string ip = "";
            return ip;
        }
    }


    class SymmetryFinder
    {
        public string Address_FromRegistry()
        {
            string ip = "";

            // Opens the key under WOW6432Node, the view that 32-bit programs see on 64-bit
            // Windows; a missing key gives null and leads to the else branch, leaving the result
            // empty.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Group4\Multimax\Multimax"))
            {
                if (key != null)
                {
                    Log.TraceLog("Symmetry installed");
                    // Every value under the key is traced, not just DatabaseInstance, so the trace
                    // log shows the whole configuration.
                    foreach (String s in key.GetValueNames())
                    {
                        Log.TraceLog(String.Format("{0,-8}: {1}", s, key.GetValue(s).ToString()));
                        if (s == "DatabaseInstance")
                        {
                            string uri = key.GetValue(s).ToString();
                            if (uri.Contains(","))
                            {
                                // address,port
                                ip = uri.Split(',')[0];
                            }
                            else if (uri.Contains(":"))
                            {
                                // http://192.168.219.106:8080
                                Uri _uri = new Uri(string.Format("http://{0}", uri));
                                ip = _uri.Host;
                            }
                            else
                            {
                                // http://192.168.219.106
                                Uri _uri = new Uri(string.Format("http://{0}", uri));
                                ip = _uri.Host;
                            }
                        }
                    }
                }
                else
                {
                    Log.TraceLog("Symmetry is not exist. ");
                }
            }

            return ip;
        }

        /// <summary>
        /// Same parsing as Address_FromRegistry, but the value comes from the DatabaseInstance
        /// entry in the multimax section of the ini file. Returns "" if the file or the entry does
        /// not exist.
        /// </summary>
        public string Addres_FromInstalledFile()
        {
            string ip = "";
            // Fixed path under C:\ProgramData; no other location is checked.
            string symmetryFile = @"C:\ProgramData\Security Management System\multimax.ini";
            if (File.Exists(symmetryFile))
            {
                // address,port
                IniFile ini = new IniFile(symmetryFile);
                string uri = ini.Read("DatabaseInstance", "multimax");
                // An empty value matches none of the branches, since it contains neither separator
                // and fails the uri != "" check, so ip stays empty.
                if (uri.Contains(","))
                {
                    // address,port
                    ip = uri.Split(',')[0];
                }
                else if (uri.Contains(":"))
                {
                    // http://192.168.219.106:8080
                    Uri _uri = new Uri(string.Format("http://{0}", uri));
                    ip = _uri.Host;
                }
                else if (uri != "")
                {
                    // http://192.168.219.106
                    Uri _uri = new Uri(string.Format("http://{0}", uri));
                    ip = _uri.Host;
                }
            }

            return ip;
        }
    }
}
