/*
 * Keeps the server's license records in memory as one shared instance and stores them as XML in a
 * fixed file under the common application data folder. Create builds that instance on its first
 * call, loads the file, and returns the same object after that; Save or Dispose writes the list
 * and its creation time back. Every access to the list goes through one lock object. Enumeration
 * hands out copies, so callers iterate outside the lock. A validation routine decodes a license
 * key, request code and activation code with LicenseHelper, then checks them against each other
 * and against this machine's network addresses and hardware serial.
 */
using LicenseClientCS;
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Serialization;

namespace LicenseWebAPI.Local
{
    /// <summary>
    /// Wraps a private List of LicenseFileInfo, and each IList member takes objLock before touching
    /// it. Single calls are atomic, but a sequence such as reading Count and then indexing is not.
    /// </summary>
    class LicenseMasterFile : IList<LicenseFileInfo>, IDisposable
    {
        /// <summary>
        /// Shared instance returned by Create; it stays null until the first call.
        /// </summary>
        static LicenseMasterFile _Instance;

        /// <summary>
        /// The first call constructs the instance and loads the file. Later calls return the same
        /// object without rereading, so the file is read once per process.
        /// </summary>
        public static LicenseMasterFile Create()
        {
            {
                if (_Instance == null)
                {
                    _Instance = new LicenseMasterFile();
                    _Instance.Read();
                }
                return _Instance;
            }
        }
        /// <summary>
        /// Guards Licenses for every member, including Save.
        /// </summary>
        private object objLock = new object();

        const string filename = "hta.lic";
        /// <summary>
        /// Full path of the master file, set once by the constructor.
        /// </summary>
        private string filepath = "";

        List<LicenseFileInfo> Licenses = new List<LicenseFileInfo>();

        /// <summary>
        /// Starts as construction time, and Read replaces it with the value stored in the file.
        /// Save writes it back unchanged, so once the file exists this value carries over from one
        /// run to the next.
        /// </summary>
        private DateTime _Created = DateTime.UtcNow;

        public LicenseMasterFile()
        {
            // The folder is created if it is missing, so the later File.Create in WriteXML has a
            // directory to write into.
            var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Elmebex");

            Console.WriteLine(path);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            filepath = System.IO.Path.Combine(path, filename);
        }

        /// <summary>
        /// Disposing only persists the current list.
        /// </summary>
        public void Dispose()
        {
            Save();
        }

        /// <summary>
        /// An index at or beyond Count yields null from the getter instead of throwing.
        /// </summary>
        public LicenseFileInfo this[int index]
        {
            get
            {
                LicenseFileInfo info1 = null;
                lock (objLock)
                {
                    if (Licenses.Count > index)
                    {
                        info1 = Licenses[index];
                    }
                }
                return info1;
            }
            set
            {
                lock (this.objLock)
                {
                    this.Licenses[index] = value;
                }
            }
        }
        /// <summary>
        /// Finds the entry with an exactly equal LicenseKey, or returns null when none matches.
        /// </summary>
        public LicenseFileInfo this[string key]
        {
            get
            {
                LicenseFileInfo findingInfo = null;
                lock (objLock)
                {
                    findingInfo = Licenses.FirstOrDefault(l => l.LicenseKey == key);
                }
                return findingInfo;
            }
        }
        public IEnumerable<LicenseFileInfo> GetEnumerable()
        {
            // Copies the list under the lock, so a later Add or Delete does not change what the
            // caller iterates.
            List<LicenseFileInfo> L = new List<LicenseFileInfo>();
            lock (objLock)
            {
                L.AddRange(Licenses);
            }
            return L;
        }

        public ICollection<LicenseFileInfo> GetCollection()
        {
            List<LicenseFileInfo> L = new List<LicenseFileInfo>();
            lock (objLock)
            {
                L.AddRange(Licenses);
            }
            return L;
        }

        public void Add(LicenseFileInfo licenseFileInfo)
        {
            // The duplicate check and the add share one lock, so two threads cannot both add the
            // same key.
            lock (this.objLock)
            {
                if (this.Licenses.FirstOrDefault(x => x.LicenseKey == licenseFileInfo.LicenseKey) != null)
                {
                    // A second entry with an existing LicenseKey is rejected with the
                    // already-existed message.
                    throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message((int)EmumLicenseError.AlreadyExistedLicense));
                }
                this.Licenses.Add(licenseFileInfo);
            }
        }
        public void RemoveAt(int index)
        {
            lock (this.objLock)
            {
                // An index past the end is ignored rather than thrown.
                if (this.Licenses.Count > index)
                {
                    this.Licenses.RemoveAt(index);
                }
            }
        }
        public void Delete(LicenseFileInfo info)
        {
            lock (this.objLock)
            {
                this.Licenses.Remove(info);
            }
        }
        public void Delete(string licenseKey)
        {
            lock (this.objLock)
            {
                // Removes only the first entry with the key; an unknown key does nothing.
                var delItem = Licenses.FirstOrDefault(x => x.LicenseKey == licenseKey);
                if (delItem != null)
                {
                    Licenses.Remove(delItem);
                }
            }
        }

        public System.DateTime Created => _Created;


        /// <summary>
        /// Called only from Create, before the instance is returned, so it runs without the lock.
        /// If the file is missing, the list stays empty and Created keeps its construction time.
        /// </summary>
        private void Read()
        {
            if (File.Exists(filepath))
            {
                // The list is cleared before deserializing, so a failed read leaves it empty and
                // the error only reaches Trace.
                Licenses.Clear();
                using (StreamReader reader = new StreamReader(filepath))
                {
                    try
                    {
                        // The root type matches the one Save writes, so Created and Licenses
                        // round-trip through the file.
                        var serializer = new XmlSerializer(typeof(LicenseMasterResource));
                        var masterFile = (LicenseMasterResource)serializer.Deserialize(reader);
                        this.Licenses.AddRange(masterFile.Licenses);
                        _Created = masterFile.Created;
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("LicenseMasterFile Read: " + ex.ToString());
                    }
                }
            }

            if (Licenses == null)
            {
                Licenses = new List<LicenseFileInfo>();
            }
        }

        /// <summary>
        /// Throws LicenseScriptException at the first failed check and returns normally only when
        /// every check passes. The license key must decode with a plausible Created date, the
        /// request code must decode, and the activation code must decode against the request code.
        /// After that, product code and partial id must agree, and the machine code and serial must
        /// match this computer.
        /// </summary>
        private void LicenseFileModelValidation(LicenseFileModel fileModel)
        {
            var helper = new LicenseHelper();

            var decodedLicenseInfo = helper.DecodeLicenseKey(fileModel.LicenseKey);

            if (decodedLicenseInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            // Rejects keys created before a fixed lower bound or more than one day past the
            // current UTC time.
            if (decodedLicenseInfo.Created < new DateTime(2020, 1, 1) || decodedLicenseInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            var reqCode = helper.DecodeRequestCode(fileModel.RequestCode);

            if (reqCode == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.LicenseIsIncorrect].Description);
            }
            var activateCodeInfo = helper.DecodeActivationCode(fileModel.ActivationCode, reqCode);

            if (activateCodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.VerificationKeyIsIncorrect].Description);
            }
            // Product code is compared between license key and request code only.
            if (decodedLicenseInfo.ProductCode != reqCode.ProductCode)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.LicenseIsIncorrect].Description);
            }

            // Only the first two bytes of btPartialId are compared, here between license key and
            // request code.
            if ((decodedLicenseInfo.btPartialId[0] != reqCode.btPartialId[0]) || (decodedLicenseInfo.btPartialId[1] != reqCode.btPartialId[1]))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.LicenseIsIncorrect].Description);
            }

            // The same two bytes must also match the activation code, which ties all three codes
            // to one license.
            if ((decodedLicenseInfo.btPartialId[0] != activateCodeInfo.btPartialId[0]) || (decodedLicenseInfo.btPartialId[1] != activateCodeInfo.btPartialId[1]))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.ActivationCodeIsIncorrect].Description);
            }

            var physicalAddress = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
            // The machine code is uppercased and first matched against the address values as
            // returned. If none is equal, separators are stripped before comparing, so
            // 001A2B3C4D5E matches an address listed as 00-1A-2B-3C-4D-5E.
            var machineCode = reqCode.MachineCode.ToUpper();
            if (physicalAddress.SingleOrDefault(x => x.Value == machineCode) == null)
            {
                if (!physicalAddress.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode))
                {
                    throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.LicenseIsIncorrect].Description);
                }
            }

            var hardwareInfo = HardwareInfo.GetOSSerialNumber();
            // Device ids from LicenseEnvironment, when any are set, replace the OS serial number
            // and are read as UTF-8 text.
            if (LicenseEnvironment.ByteDeviceIds.Count > 0)
            {
                hardwareInfo = Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
            }
            // The last three characters are compared with the request code's TargetSerialNo; for
            // ABC12345 that is 345.
            var serialNo = hardwareInfo.Substring(hardwareInfo.Length - 3, 3);

            if (serialNo != reqCode.TargetSerialNo)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.LicenseIsIncorrect].Description);
            }
        }

        /// <summary>
        /// Serializes the live list inside the lock, so no Add or Delete lands mid-write.
        /// </summary>
        public void Save()
        {
            lock (objLock)
            {
                var resource = new LicenseMasterResource();
                resource.Created = _Created;
                resource.Licenses = this.Licenses;
                WriteXML(typeof(LicenseMasterResource), resource);
            }
        }
        /// <summary>
        /// File.Create overwrites any existing file. Serializer errors are traced and not rethrown,
        /// so callers of Save and Dispose get no error.
        /// </summary>
        private void WriteXML(Type type, object data)
        {
            // hta.lic

            using (FileStream filestream = File.Create(filepath))
            {
                try
                {
                    var serializer = new XmlSerializer(type);
                    serializer.Serialize(filestream, data);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("LicenseMasterFile WriteXML: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Uses List.IndexOf, so it returns -1 when the item is absent.
        /// </summary>
        public int IndexOf(LicenseFileInfo item)
        {
            var idx = -1;
            lock (objLock)
            {
                idx = Licenses.IndexOf(item);
            }
            return idx;
        }

        public void Insert(int index, LicenseFileInfo item)
        {
            lock (objLock)
            {
                Licenses.Insert(index, item);
            }
        }

        public void Clear()
        {
            lock (objLock)
            {
                Licenses.Clear();
            }
        }

        public bool Contains(LicenseFileInfo item)
        {
            var contain = false;
            lock (objLock)
            {
                contain = Licenses.Contains(item);
            }

            return contain;
        }

        public void CopyTo(LicenseFileInfo[] array, int arrayIndex)
        {
            lock (objLock)
            {
                Licenses.CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(LicenseFileInfo item)
        {
            var removed = false;
            lock (objLock)
            {
                removed = Licenses.Remove(item);
            }

            return removed;
        }

        /// <summary>
        /// Returns an enumerator over a copy, so iterating never holds the lock and never sees
        /// changes made after this call.
        /// </summary>
        public IEnumerator<LicenseFileInfo> GetEnumerator()
        {
            List<LicenseFileInfo> L = new List<LicenseFileInfo>();
            lock (objLock)
            {
                L.AddRange(Licenses);
            }
            return L.GetEnumerator();
        }
        /// <summary>
        /// Non-generic form with the same copy semantics as the generic enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            List<LicenseFileInfo> L = new List<LicenseFileInfo>();
            lock (objLock)
            {
                L.AddRange(Licenses);
            }
            return L.GetEnumerator();
        }

        /// <summary>
        /// The value can be stale as soon as the lock is released.
        /// </summary>
        public int Count
        {
            get
            {
                int nCount = 0;
                lock (objLock)
                {
                    nCount = Licenses.Count;
                }
                return nCount;
            }
        }

        public bool IsReadOnly => false;

        /// <summary>
        /// Explicit interface indexer with the same behavior as the public int indexer, so callers
        /// through IList also get null past the end.
        /// </summary>
        LicenseFileInfo IList<LicenseFileInfo>.this[int index]
        {
            get
            {
                LicenseFileInfo info1 = null;
                lock (objLock)
                {
                    if (Licenses.Count > index)
                    {
                        info1 = Licenses[index];
                    }
                }
                return info1;
            }
            set
            {
                lock (this.objLock)
                {
                    this.Licenses[index] = value;
                }
            }
        }

    }
}
