/*
 * Gathers machine identity bytes into the shared LicenseEnvironment lists when they are empty, and
 * validates a license file. Validation decodes the license key, the request code and the
 * activation code, then cross-checks them against each other and, optionally, against the supplied
 * system information. Every failed check throws LicenseScriptException. Singletone hands out one
 * lazily created instance, and Release drops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Diagnostics;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Local;
using LicenseClientCS.Local;

namespace LicenseClientCS
{
    internal class LicenseHandler
    {
        /// <summary>
        /// Creates the instance on first call and returns the same object on later calls, until
        /// Release clears it.
        /// </summary>
        public static LicenseHandler Singletone()
        {
            if (_instance == null)
            {
                _instance = new LicenseHandler();
            }
            return _instance;
        }
        private static LicenseHandler _instance;

        /// <summary>
        /// Clears only the instance reference; the static byte lists keep their contents, so a
        /// later instance skips collection.
        /// </summary>
        public static void Release()
        {
            if (_instance != null)
            {
                _instance = null;
            }
        }

        public event EventHandler<LicenseStatusChangedEventArg> StatusChanged;

        public LicenseHandler()
        {
            // Filling only when empty stops repeated construction from appending duplicate bytes.
            if (LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                Dictionary<string, byte[]> results = null;
                // Tries three address queries in turn, moving to the next only when the previous
                // one returned null or nothing.
                results = LicenseWebAPI.Local.NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                if (results == null || results.Count == 0)
                {
                    results = LicenseWebAPI.Local.NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (results == null || results.Count == 0)
                    {
                        results = LicenseWebAPI.Local.NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }
                if (results != null
                    && results.Count > 0)
                {
                    // Only the first entry's value bytes are stored. If all three queries come
                    // back empty, the list stays empty and the next construction tries again.
                    var ipAddress = results.First().Key;
                    var physicalAddress = results.First().Value;

                    LicenseEnvironment.ByteMachineCodes.AddRange(physicalAddress);
                }
            }
            if (LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                string sNo = LicenseWebAPI.Local.HardwareInfo.GetOSSerialNumber();
                // Hyphens are removed before ASCII encoding, so "AB-12" becomes "AB12" and is
                // stored as the bytes 0x41 0x42 0x31 0x32.
                sNo = sNo.Replace("-", "");
                var physicalAddress = System.Text.Encoding.ASCII.GetBytes(sNo);

                LicenseEnvironment.ByteDeviceIds.AddRange(physicalAddress);
            }
        }

        string Host { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        /// <summary>
        /// Only stores the values; nothing here opens a connection.
        /// </summary>
        public void ConnectString(string host, string user, string pass)
        {
            this.Host = host;
            this.Username = user;
            this.Password = pass;
        }

        protected void DebugLog(string txt)
        {
            Trace.WriteLine(txt, "[LicenseHandler]");
        }

        /// <summary>
        /// Returns true only when every check passes; a failure throws, so false is never returned.
        /// The out values are assigned in decode order.
        /// </summary>
        private static bool LicenseFileModelValidationEx(LicenseFileModel fileModel, IEnumerable<NameParameter> systemInfos,
            out LicenseDecodeInfo licenseDecodeInfo,
            out RequestCodeModel requestCodeModel,
            out ActiveCodeDecodeInfo activeCodeDecodeInfo)
        {
            LicenseHelper helper = new LicenseHelper();
            licenseDecodeInfo = helper.DecodeLicenseKey(fileModel.LicenseKey);
            if(licenseDecodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }
            // Accepts a creation time only from the fixed lower bound up to one day past the
            // current UTC time.
            if(licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }
            requestCodeModel = helper.DecodeRequestCode(fileModel.RequestCode);
            if(requestCodeModel == null)
            {
                // Error descriptions here are looked up by numeric code rather than by enum.
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[645].Description);
            }
            activeCodeDecodeInfo = helper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);
            if (activeCodeDecodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[1143].Description);
            }
            if (licenseDecodeInfo.ProductCode != requestCodeModel.ProductCode)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[645].Description);
            }
            // Only the first two bytes of each btPartialId are compared, so each decoded array
            // needs at least two elements.
            if (licenseDecodeInfo.btPartialId[0] != requestCodeModel.btPartialId[0]
                || licenseDecodeInfo.btPartialId[1] != requestCodeModel.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[645].Description);
            }
            if(licenseDecodeInfo.btPartialId[0] != activeCodeDecodeInfo.btPartialId[0]
                || licenseDecodeInfo.btPartialId[1] != activeCodeDecodeInfo.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[642].Description);
            }
            // Allows activation up to one day before creation: with Created on day 10, an
            // ActiveDate on day 9 passes and an earlier one throws.
            if (activeCodeDecodeInfo.ActiveDate < licenseDecodeInfo.Created.AddDays(-1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[1143].Description);
            }
            // An empty systemInfos skips the machine code and serial number checks entirely.
            if(systemInfos.Count() > 0)
            {
                // The upper-cased machine code is first matched exactly, then against values with
                // '-' and ':' removed, so "00-1A-2B" matches "001A2B". SingleOrDefault throws if
                // more than one value matches exactly.
                string machineCode = requestCodeModel.MachineCode.ToUpper();
                //MAC Address 로 check
                var found = systemInfos.SingleOrDefault(x=>x.Value == machineCode);

                if (found == null)
                {
                    if (systemInfos.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode) == false)
                    {
                        throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[645].Description);
                    }
                }

                // Needs exactly one SerialNumber entry at least three characters long. Its last
                // three characters must equal TargetSerialNo; for example, "ABC12345" gives "345".
                NameParameter serialNumberParameter = systemInfos.SingleOrDefault(x=>x.Name == "SerialNumber");

                if (serialNumberParameter.Value.Substring(serialNumberParameter.Value.Length - 3, 3) != requestCodeModel.TargetSerialNo)
                {
                    throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[645].Description);
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Carries an error code and a message for StatusChanged subscribers.
    /// </summary>
    public class LicenseStatusChangedEventArg : EventArgs
    {
        public int error { get; set; }
        public string ErrorMsg { get; set; }
    }
}
