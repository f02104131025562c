/*
 * Holds a fixed registry of five integration descriptors plus a static helper for inspecting
 * processes and Windows services. Each descriptor returns constant strings and a Find result
 * through IAppClass, and AppClass.AppClassLibraries keeps one instance of each in a set order.
 * ServiceControl reports process and service lookups on the console. It can start or stop services
 * in two ways: through ServiceController with a one-minute wait, or by launching the sc or net
 * tool with the RunAs verb. SymmetryApp wraps some ServiceControl lookups in private helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;

namespace AppClassLibrary
{
    /// <summary>
    /// Every implementer shown returns constant strings from these properties and true from Find.
    /// </summary>
    public interface IAppClass
    {
        string AppTitle { get; } 
        string Name { get; }
        string Title { get; }
        string Description { get; }
        string ProductCode { get; }
        string PartnerCode { get; }
        bool Find();
    }
    static public class AppClass
    {
        /// <summary>
        /// Built once, on first use of AppClass. Callers see the entries in this order. Because it
        /// is a public static mutable list, any added or removed entry is seen by every later
        /// reader.
        /// </summary>
        static public List<IAppClass> AppClassLibraries = new List<IAppClass>()
        {
            new SymmetryApp(),
            new S2NetboxApp(),
            new TycoCCUREApp(),
            new LenelOpenVideoApp(),
            new LenelEventTransactionApp()
        };
    }
    /// <summary>
    /// AppTitle, Name and Title return the same text. Across the five descriptors, ProductCode is
    /// the only code that differs, since all share one PartnerCode.
    /// </summary>
    class LenelEventTransactionApp : IAppClass
    {

        public string AppTitle => "Lenel OnGuard Event Transaction Integration";

        public string Name => "Lenel OnGuard Event Transaction Integration";

        public string Title => "Lenel OnGuard Event Transaction Integration";

        public string Description => "Lenel OnGuard Event Transaction Integration for Wisenet WAVE VMS";

        public string ProductCode => "SSIG";

        public string PartnerCode => "HWTW";

        /// <summary>
        /// Returns true with no check, so this descriptor always counts as found.
        /// </summary>
        public bool Find()
        {
            return true;
        }
    }
    class LenelOpenVideoApp : IAppClass
    {

        public string AppTitle => "Lenel OnGuard OpenVideo Integration";

        public string Name => "Lenel OnGuard OpenVideo Integration";

        public string Title => "Lenel OnGuard OpenVideo Integration";

        public string Description => "Lenel OnGuard OpenVideo Integration for Wisenet WAVE VMS";

        public string ProductCode => "SSIF";

        public string PartnerCode => "HWTW";

        public bool Find()
        {
            return true;
        }
    }
    class S2NetboxApp : IAppClass
    {

        public string AppTitle => "Lenel S2 Netbox Integration";

        public string Name => "Lenel S2 Netbox Integration";

        public string Title => "Lenel S2 Netbox Integration";

        public string Description => "Lenel S2 Netbox Integration for Wisenet WAVE VMS";

        public string ProductCode => "SSID";

        public string PartnerCode => "HWTW";

        public bool Find()
        {
            return true;
        }
    }


    /// <summary>
    /// The static helpers here report mostly through Console output. Only the existence checks
    /// return a result.
    /// </summary>
    public class ServiceControl
    {
        /// <summary>
        /// The service of the local licence Web API.
        /// </summary>
        public const string ServiceName = "LicenseWebAPILocal";

        public static void GetProcess()
        {
            Process[] processes = Process.GetProcesses();

            foreach (Process p in processes)
            {
                // The format puts the Id first, right-aligned in six columns. For example, Id 42
                // prints as "Process:ID:     42 " followed by the name.
                Console.WriteLine("Process:ID: {1,6} {0} ",p.ProcessName,p.Id);
            }
        }
        /// <summary>
        /// Returns true when at least one process has this name, and logs only the first match. Any
        /// exception is printed and yields false.
        /// </summary>
        public static bool FindProcess(string name)
        {
            bool find = false;
            try
            {
                // Process names are matched without the ".exe" extension, so "symmetry" matches
                // symmetry.exe.
                Process[] Processes = Process.GetProcessesByName(name);

                if (Processes.Length > 0)
                {
                    find = true;
                    Console.WriteLine(name + ":ID: " + Processes[0].Id + " " + Processes[0].ProcessName);
                }
                else
                {
                    Console.WriteLine(name + " Not Found"); 

                }

            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());

            }
            return find;
        }
        /// <summary>
        /// Returns true only after all five properties have been read. Creating the controller does
        /// not contact the service manager, but reading a property of a missing service throws. The
        /// catch turns that into false.
        /// </summary>
        public static bool ServiceExists(string serviceName)
        {
            bool ret = false;
            try
            {
                using (ServiceController myService = new ServiceController(serviceName))
                {

                    if (myService == null)
                    {
                        Console.WriteLine("No service: " + serviceName);
                    }
                    else
                    {
                        Console.WriteLine("ServiceName: " + myService.ServiceName);
                        Console.WriteLine("DisplayName: " + myService.DisplayName);
                        Console.WriteLine("ServiceType : " + myService.ServiceType.ToString());
                        Console.WriteLine("StartType : " + myService.StartType.ToString());
                        Console.WriteLine("Status: " + myService.Status.ToString());
                        ret = true;
                    }
                }

            }
            catch (Exception)
            {
                Console.WriteLine("No service: " + serviceName);
                ret = false;

            }
            return ret;
        }
        /// <summary>
        /// Does nothing if the service is already stopped. Errors are not caught here: a missing
        /// service throws on the Status read, and WaitForStatus throws if the service is not
        /// stopped within one minute.
        /// </summary>
        public static void StopService3(string serviceName)
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                if (service != null)
                {
                    TimeSpan timeout = TimeSpan.FromMinutes(1);
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors StopService3 for the Running state, with the same one-minute limit and uncaught
        /// errors.
        /// </summary>
        public static void StartService3(string serviceName)
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                if (service != null)
                {
                    TimeSpan timeout = TimeSpan.FromMinutes(1);
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    }
                }
            }
        }

        /// <summary>
        /// Strips embedded double quotes and then wraps the value in quotes, so the name stays one
        /// command-line argument. For example, My"Svc becomes "MySvc", and null becomes "".
        /// </summary>
        static string QuoteArgument(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "") + "\"";
        }

        public static void ServiceStart2(string serviceName)
        {
            using (Process p = new Process())
            {
                // Shell execute is required for the RunAs verb, which asks Windows for elevation.
                // If the user declines, Start throws.
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "sc";
                p.StartInfo.Arguments = "start " + QuoteArgument(serviceName);
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                // Blocks until sc exits. Its exit code is not read, so a failed start goes
                // unreported.
                p.WaitForExit();
            }
        }
        public static void ServiceStop2(string serviceName)
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "sc";
                // Uses the same elevated sc launch as ServiceStart2 but sends a stop request.
                p.StartInfo.Arguments = "stop " + QuoteArgument(serviceName);
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }
        public static void ServiceStart1(string serviceName)
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                // Unlike sc start, net start waits for the service to reach the started state
                // before it exits.
                p.StartInfo.FileName = "net";
                p.StartInfo.Arguments = "start " + QuoteArgument(serviceName);
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }
    }
    /// <summary>
    /// Find returns true without calling the private helpers below.
    /// </summary>
    public class SymmetryApp : IAppClass
    {
        public string AppTitle => "AMAG Symmetry";
        public string Name => "AMAG Integration Plugin";
        public string Title => "AMAG Integration Plugin";
        public string Description => "Elmebex AMAG Symmetry Integration Plugin";
        public string ProductCode => "SSIC";
        public string PartnerCode => "HWTW";
        public bool Find()
        {
            bool ret = true;
            return ret;
        }
        /// <summary>
        /// Checks for the service through ServiceControl.ServiceExists, which also prints its
        /// details.
        /// </summary>
        bool FindService()
        {
            return ServiceControl.ServiceExists("IntegrationServer");
        }
        bool FindSymmetry()
        {
            // Process lookup by name without extension, which logs the result to the console.
            return ServiceControl.FindProcess("symmetry");
        }

        bool FindIntegrationServer()
        {
            return ServiceControl.FindProcess("SMSIntegrationServer");
        }
    }
    class TycoCCUREApp : IAppClass
    {
        public string AppTitle => "Tyco C-CURE 9000 Integration";
        public string Name => "Tyco C-CURE 9000 Integration";
        public string Title => "Tyco C-CURE 9000 Integration";
        public string Description => "Tyco C-CURE 9000 Integration for Wisenet WAVE VMS";
        public string ProductCode => "SSIE";
        public string PartnerCode => "HWTW";
        /// <summary>
        /// Returns true unconditionally, like the other descriptors.
        /// </summary>
        public bool Find()
        {
            return true;
        }
    }
}
