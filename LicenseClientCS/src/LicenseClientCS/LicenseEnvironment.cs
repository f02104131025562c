/*
 * Holds process-wide byte lists of machine codes and device ids, filled once by LicenseHandler's
 * constructor.
 */
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using Newtonsoft.Json;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Local;

namespace LicenseClientCS
{
    internal class LicenseEnvironment
    {
        /// <summary>
        /// Returns the live static list, so callers that add to it change the shared state.
        /// </summary>
        public static List<byte> ByteMachineCodes
        {
            get { return byteMachineCodes; }
        }
        private static List<byte> byteMachineCodes = new List<byte>();
        public static List<byte> ByteDeviceIds
        {
            get { return byteDeviceIds; }
        }
        private static List<byte> byteDeviceIds = new List<byte>();
    }
}
