/*
 * Manages software licenses on the client. It keeps a local master file of license entries, each
 * holding Base64 text of an AES-encrypted JSON license file, and checks entries against their
 * license key, request code, activation code and this machine's network addresses and serial
 * number. It also calls a license web service to list products, create, activate, verify and
 * release licenses. Each server request other than the nonce request first fetches a nonce with
 * the stored host, username and password, then builds a second client from the nonce's ClientId
 * and ClientSecret for the real request. Static converters decrypt stored entries into
 * LicenseInfoModel views whose Activated or Expired status is computed against the current UTC
 * time. Blank arguments and nonce failures mostly throw LicenseScriptException, while failed
 * checks during activation come back as Error and ErrorMessage on the result object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Dto;
using LicenseWebAPI.Local;
using AppClassLibrary;
using System.IO;
using LicenseClientCS.Local;

namespace LicenseClientCS
{
    /// <summary>
    /// Holds only connection settings. Each API method creates new web clients for each call, so
    /// one instance can be reused after SetConnectionSetting or SetHost changes the target. The
    /// static members need no instance and read the shared LicenseEnvironment machine codes and
    /// device IDs.
    /// </summary>
    class LicenseController : IDisposable
    {
        /// <summary>
        /// Host, Username and Password are private auto-properties. Username and Password are the
        /// credentials for the first, nonce-fetching request only; the requests that follow use the
        /// nonce's ClientId and ClientSecret instead.
        /// </summary>
        string Host { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        /// <summary>
        /// Scheme passed to every LicenseWebAPIClient.Create call. The constructor overwrites this
        /// initial value with its uriScheme argument.
        /// </summary>
        private string _UriScheme = Uri.UriSchemeHttps;

        public string UriScheme
        {
            get { return _UriScheme; }
            set { _UriScheme = value; }
        }

        /// <summary>
        /// Starts with an empty username and password, so nonce requests go out with blank
        /// credentials until SetConnectionSetting is called. uriScheme defaults to the literal
        /// "https" and is stored as given, without checking.
        /// </summary>
        public LicenseController(string host, string uriScheme = "https")
        {
            Host = host;
            Username = "";
            Password = "";
            _UriScheme = uriScheme;
        }

        /// <summary>
        /// Nothing to release: the instance holds only strings, and web clients are created and
        /// dropped inside each method.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Replaces all three connection values at once. The change takes effect on the next API
        /// call because no client is cached.
        /// </summary>
        public void SetConnectionSetting(string host, string username, string password)
        {
            Host = host;
            Username = username;
            Password = password;
        }

        public void SetHost(string host)
        {
            Host = host;
        }

        /// <summary>
        /// Builds a display model from an already decrypted license file; LicenseFileAdd uses it.
        /// It decodes the request code, then decodes the activation code against it, and returns
        /// null if either step fails. No hardware checks run here. Channels and license type come
        /// from the decoded activation code, while the dates, key and product come from the file.
        /// </summary>
        static readonly Func<LicenseFileModel, LicenseInfoModel> AsLicenseInfo = (x) =>
        {

            LicenseWebAPI.Local.LicenseHelper licenseHelper = new LicenseWebAPI.Local.LicenseHelper();

            // The activation decoder takes the decoded request model as input, so the request code
            // must be decoded first.
            var requestModel = licenseHelper.DecodeRequestCode(x.RequestCode);
            if (requestModel == null)
            {
                return null;
            }

            var activationInfo = licenseHelper.DecodeActivationCode(x.ActivationCode, requestModel);
            if (activationInfo == null)
            {
                return null;
            }

            // Status defaults to Expired and becomes Activated only when the decoded expiry is
            // strictly after the current UTC time, so an expiry equal to now counts as Expired.
            string licenseStatus = LicenseClientStatus.Expired.ToString();
            if (activationInfo.ExpireDate > DateTime.UtcNow)
            {
                licenseStatus = LicenseClientStatus.Activated.ToString();
            }

            // ExpireDate is the text "Lifetime" when the activation's expire type is Lifetime.
            // Otherwise it is the file's ExpireDate in the current culture's short date form, or
            // an empty string when the file has none. LicenseType is the name of the
            // LicenseClientType member for the decoded type id, or the number itself if no member
            // has that value.
            var info = new LicenseInfoModel()
            {
                ActivatedDate = x.ActivatedDate,
                ExpireDate = activationInfo.ExpireTypeId == (int)enumExpireType.Lifetime ? "Lifetime" : ((x.ExpireDate.HasValue ? x.ExpireDate.Value.ToShortDateString() : "")),
                LicenseKey = x.LicenseKey,
                Product = x.Product,
                ProductCode = x.ProductCode,
                Channels = activationInfo.Channels,
                LicenseStatus = licenseStatus,
                RequestCode = x.RequestCode,
                ActivationCode = x.ActivationCode,
                LicenseType = ((LicenseClientType)activationInfo.LicenseTypeId).ToString(),
            };
            return info;
        };

        /// <summary>
        /// Turns a stored master-file entry into a display model. It Base64-decodes and
        /// AES-decrypts the LicenseFile text with the shared SecureKey, parses the JSON, then
        /// decodes the request and activation codes; any step that yields nothing returns null. It
        /// writes the computed status back into x.LicenseStatus, so the caller's entry object
        /// changes as a side effect. The online, manual and file-free activation paths use it to
        /// return the license they just stored.
        /// </summary>
        static readonly Func<LicenseFileInfo, LicenseInfoModel> ToLicenseInfo = (x) =>
        {
            // Convert.FromBase64String throws FormatException on text that is not Base64, and that
            // exception propagates to the caller.
            byte[] encryptedByte = System.Convert.FromBase64String(x.LicenseFile);
            if (encryptedByte == null || encryptedByte.Length == 0)
            {
                return null;
            }

            string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, x.LicenseFile);
            if (string.IsNullOrWhiteSpace(fileContents))
            {
                return null;
            }

            // A null parse result ends the conversion; the decrypted text must be the JSON of a
            // LicenseFileModel.
            var fileModel = fileContents.FromJson<LicenseFileModel>();
            if (fileModel == null)
            {
                return null;
            }

            LicenseHelper licenseHelper = new LicenseHelper();

            var requestModel = licenseHelper.DecodeRequestCode(fileModel.RequestCode);
            if (requestModel == null)
            {
                return null;
            }

            var activationInfo = licenseHelper.DecodeActivationCode(fileModel.ActivationCode, requestModel);
            if (activationInfo == null)
            {
                return null;
            }

            // The status is stored on the entry x before the model is built, and the model then
            // copies it from there.
            x.LicenseStatus = LicenseClientStatus.Expired.ToString();
            if (activationInfo.ExpireDate > DateTime.UtcNow)
            {
                x.LicenseStatus = LicenseClientStatus.Activated.ToString();
            }

            return new LicenseInfoModel()
            {
                ActivatedDate = fileModel.ActivatedDate,
                ExpireDate = activationInfo.ExpireTypeId == (int)enumExpireType.Lifetime ? "Lifetime" : (fileModel.ExpireDate.HasValue ? fileModel.ExpireDate.Value.ToShortDateString() : ""),
                LicenseKey = fileModel.LicenseKey,
                Product = fileModel.Product,
                ProductCode = fileModel.ProductCode,
                Channels = activationInfo.Channels,
                LicenseStatus = x.LicenseStatus,
                RequestCode = fileModel.RequestCode,
                ActivationCode = fileModel.ActivationCode,
                LicenseType = ((LicenseClientType)activationInfo.LicenseTypeId).ToString(),
            };
        };

        /// <summary>
        /// Performs the same conversion as ToLicenseInfo, but runs the full
        /// LicenseFileModelValidationEx check against the supplied system information: network
        /// entries plus an entry named SerialNumber. Any validation exception is caught, the key is
        /// written to the trace log and null is returned, so callers cannot tell which check
        /// failed.
        /// </summary>
        static readonly Func<LicenseFileInfo, IEnumerable<NameParameter>, LicenseInfoModel> ToLicenseInfoEx = (x, sysInfos) =>
        {
            byte[] encryptedByte = System.Convert.FromBase64String(x.LicenseFile);
            if (encryptedByte == null || encryptedByte.Length == 0)
            {
                return null;
            }

            string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, x.LicenseFile);
            if (string.IsNullOrWhiteSpace(fileContents))
            {
                return null;
            }

            var fileModel = fileContents.FromJson<LicenseFileModel>();
            if (fileModel == null)
            {
                return null;
            }

            // The validation method either returns true or throws. Reaching the next line
            // therefore means all three out values were decoded and are non-null.
            try
            {
                LicenseDecodeInfo licenseDecodeInfo;
                RequestCodeModel requestCodeModel;
                ActiveCodeDecodeInfo activeCodeDecodeInfo;
                LicenseFileModelValidationEx(fileModel, sysInfos, out licenseDecodeInfo, out requestCodeModel, out activeCodeDecodeInfo);

                x.LicenseStatus = LicenseClientStatus.Expired.ToString();
                if (activeCodeDecodeInfo.ExpireDate > DateTime.UtcNow)
                {
                    x.LicenseStatus = LicenseClientStatus.Activated.ToString();
                }

                return new LicenseInfoModel()
                {
                    ActivatedDate = fileModel.ActivatedDate,
                    ExpireDate = activeCodeDecodeInfo.ExpireTypeId == (int)enumExpireType.Lifetime ? "Lifetime" : (fileModel.ExpireDate.HasValue ? fileModel.ExpireDate.Value.ToShortDateString() : ""),
                    LicenseKey = fileModel.LicenseKey,
                    Product = fileModel.Product,
                    ProductCode = fileModel.ProductCode,
                    Channels = activeCodeDecodeInfo.Channels,
                    LicenseStatus = x.LicenseStatus,
                    RequestCode = fileModel.RequestCode,
                    ActivationCode = fileModel.ActivationCode,
                    LicenseType = ((LicenseClientType)activeCodeDecodeInfo.LicenseTypeId).ToString(),
                };
            }
            catch (Exception)
            {
                // fileModel is non-null here because the null case returned before the try block.
                TraiceLog(string.Format("INVALID: KEY:{0}", fileModel.LicenseKey));
            }
            return null;
        };

        /// <summary>
        /// Lists the licenses in the local master file without contacting the server, optionally
        /// filtered by product code. Each entry is decrypted and checked against this machine. The
        /// result holds one LicenseInfoModel per listed entry plus counts of Activated and Expired
        /// entries. Entries with a missing file, blank decrypted text or a thrown exception appear
        /// as Unknown placeholders, but only when their key still decodes. Entries whose JSON
        /// parses to null, or that fail the product filter, are skipped.
        /// </summary>
        public static LicenseEntireResource GetLicenses(string productCode = "")
        {
            var entireResource = new LicenseEntireResource();

            // System information list: the network entries from NetworkUtil plus a SerialNumber
            // entry appended below. LicenseFileModelValidationEx looks up the serial by that exact
            // name.
            var sysInfos = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
            string serialNo = HardwareInfo.GetOSSerialNumber();
            // When device IDs are set in LicenseEnvironment, their bytes decoded as UTF-8 replace
            // the OS serial number. ManualLicenseActive and LicenseFileModelValidation apply the
            // same rule, so every serial check compares the same value.
            if (LicenseClientCS.LicenseEnvironment.ByteDeviceIds.Count > 0)
            {
                serialNo = Encoding.UTF8.GetString(LicenseClientCS.LicenseEnvironment.ByteDeviceIds.ToArray());
            }
            sysInfos.Add(new NameParameter() { Name = "SerialNumber", Value = serialNo });

            LicenseMasterFile masterFile = LicenseMasterFile.Create();
            entireResource.Created = masterFile.Created;

            foreach (var fileInfo in masterFile.GetEnumerable())
            {
                // The entry lacks a file or a key. It is logged and, if the key still decodes,
                // listed as an Unknown placeholder. This branch does not increment Expired, so
                // Licenses.Count can be larger than Activated plus Expired.
                if (string.IsNullOrWhiteSpace(fileInfo.LicenseFile) || string.IsNullOrWhiteSpace(fileInfo.LicenseKey))
                {
                    TraiceLog(string.Format("INVALID: KEY:{0}", fileInfo.LicenseKey));
                    LicenseHelper helper0 = new LicenseHelper();
                    var licenseDecodeInfo = helper0.DecodeLicenseKey(fileInfo.LicenseKey);
                    if (licenseDecodeInfo != null)
                    {
                        var fileModel = new LicenseInfoModel()
                        {
                            ActivatedDate = null,
                            ExpireDate = "",
                            LicenseKey = fileInfo.LicenseKey,
                            Product = new LicenseFileProduct { Title = "Unknown", Name = "Unknown", Description = "Unknown" },
                            ProductCode = "",
                            Channels = 0,
                            LicenseStatus = LicenseClientStatus.Expired.ToString(),
                            RequestCode = "",
                            ActivationCode = "",
                            LicenseType = "",
                        };
                        entireResource.Licenses.Add(fileModel);
                    }
                    continue;
                }

                try
                {
                    byte[] encryptedByte = System.Convert.FromBase64String(fileInfo.LicenseFile);
                    // Here the already decoded bytes are decrypted. If the result is blank, the
                    // entry becomes a placeholder, provided its key decodes.
                    string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, encryptedByte);
                    if (string.IsNullOrWhiteSpace(fileContents))
                    {
                        TraiceLog(string.Format("INVALID: KEY:{0}", fileInfo.LicenseKey));
                        LicenseHelper helper0 = new LicenseHelper();
                        var keyInfo = helper0.DecodeLicenseKey(fileInfo.LicenseKey);
                        if (keyInfo != null)
                        {
                            var invalidModel = new LicenseInfoModel()
                            {
                                ActivatedDate = null,
                                ExpireDate = "",
                                LicenseKey = fileInfo.LicenseKey,
                                Product = new LicenseFileProduct { Title = "Unknown", Name = "Unknown", Description = "Unknown" },
                                ProductCode = "",
                                Channels = 0,
                                LicenseStatus = LicenseClientStatus.Expired.ToString(),
                                RequestCode = "",
                                ActivationCode = "",
                                LicenseType = "",
                            };
                            // This placeholder is counted as Expired, unlike the missing-file case
                            // above.
                            entireResource.Expired++;
                            entireResource.Licenses.Add(invalidModel);
                        }
                        continue;
                    }

                    // JSON that does not parse drops the entry: it is logged, but no placeholder
                    // is added and no counter changes.
                    var fileModel2 = fileContents.FromJson<LicenseFileModel>();
                    if (fileModel2 == null)
                    {
                        TraiceLog(string.Format("INVALID: KEY:{0}", fileInfo.LicenseKey));
                        continue;
                    }
                    // The key inside the decrypted file, upper-cased, must equal the master
                    // entry's key exactly. For entry key "ABC", a file key of "abc" passes and
                    // "ABD" fails. A mismatch throws, so the catch block below lists the entry as
                    // an Expired placeholder.
                    if (fileModel2.LicenseKey.ToUpper() != fileInfo.LicenseKey)
                    {
                        throw new Exception("Invalid contents");
                    }

                    LicenseDecodeInfo licenseDecodeInfo;
                    LicenseWebAPI.Controllers.Models.RequestCodeModel requestCodeModel;
                    LicenseWebAPI.Controllers.Models.ActiveCodeDecodeInfo activeCodeDecodeInfo;
                    // Validation throws on any failed check, including a machine code or serial
                    // mismatch, and that also lands in the catch block as a placeholder. A
                    // product-filter mismatch below instead skips the entry without a placeholder.
                    LicenseFileModelValidationEx(fileModel2, sysInfos, out licenseDecodeInfo, out requestCodeModel, out activeCodeDecodeInfo);
                    if (licenseDecodeInfo == null)
                    {
                        continue;
                    }
                    if (requestCodeModel == null)
                    {
                        continue;
                    }
                    if (activeCodeDecodeInfo == null)
                    {
                        continue;
                    }

                    // The filter is case-insensitive and ignored when empty or whitespace. Entries
                    // for other products are skipped without being counted. For example, the
                    // filter "abc" keeps a key whose decoded product code is "ABC".
                    if (!string.IsNullOrWhiteSpace(productCode))
                    {
                        if (productCode.ToLower() != licenseDecodeInfo.ProductCode.ToLower())
                        {
                            continue;
                        }
                    }

                    // The counters and status follow the activation code's decoded expiry, not the
                    // file's ExpireDate. The status is written into the master entry object, but
                    // GetLicenses never calls Save.
                    if (activeCodeDecodeInfo.ExpireDate > DateTime.UtcNow)
                    {
                        fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                        entireResource.Activated++;
                    }
                    else
                    {
                        fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                        entireResource.Expired++;
                    }

                    // For lifetime licenses this writes the name of the enumExpireType.Lifetime
                    // member, which is the same text "Lifetime" that the other converters use.
                    var fileModel = new LicenseInfoModel()
                    {
                        ActivatedDate = fileModel2.ActivatedDate,
                        ExpireDate = activeCodeDecodeInfo.ExpireTypeId == (int)enumExpireType.Lifetime ? enumExpireType.Lifetime.ToString() : (fileModel2.ExpireDate.HasValue ? fileModel2.ExpireDate.Value.ToShortDateString() : ""),
                        LicenseKey = fileModel2.LicenseKey,
                        Product = fileModel2.Product,
                        ProductCode = fileModel2.ProductCode,
                        Channels = activeCodeDecodeInfo.Channels,
                        LicenseStatus = fileInfo.LicenseStatus,
                        RequestCode = fileModel2.RequestCode,
                        ActivationCode = fileModel2.ActivationCode,
                        LicenseType = ((LicenseClientType)activeCodeDecodeInfo.LicenseTypeId).ToString(),
                    };
                    entireResource.Licenses.Add(fileModel);
                }
                catch (Exception ex)
                {
                    // Any exception from Base64 decoding, decryption, the key comparison or
                    // validation is logged in full. The entry is then listed and counted as an
                    // Expired placeholder, provided its key decodes.
                    TraiceLog(ex.ToString());
                    TraiceLog(string.Format("INVALID: KEY:{0}", fileInfo.LicenseKey));
                    LicenseHelper helper0 = new LicenseHelper();
                    var licenseDecodeInfo = helper0.DecodeLicenseKey(fileInfo.LicenseKey);
                    if (licenseDecodeInfo != null)
                    {
                        var fileModel = new LicenseInfoModel()
                        {
                            ActivatedDate = null,
                            ExpireDate = "",
                            LicenseKey = fileInfo.LicenseKey,
                            Product = new LicenseFileProduct { Title = "Unknown", Name = "Unknown", Description = "Unknown" },
                            ProductCode = "",
                            Channels = 0,
                            LicenseStatus = LicenseClientStatus.Expired.ToString(),
                            RequestCode = "",
                            ActivationCode = "",
                            LicenseType = "",
                        };
                        entireResource.Expired++;
                        entireResource.Licenses.Add(fileModel);
                    }
                }
            }
            return entireResource;
        }

        /// <summary>
        /// Builds a query string for offline activation. The upper-cased key and its AES-encrypted
        /// request info go into a QRLicenseActiveRequest, which is serialized to JSON, UTF-8
        /// encoded and Base64 encoded. Trailing '=' padding is stripped and its count is appended,
        /// giving "v=" + text + one digit. Every failed check throws LicenseScriptException with
        /// error entry 112's message.
        /// </summary>
        public static string GetQRCodeQuery(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            var inputKey = licenseKey;
            // Upper-casing first means the same key typed in lowercase gives the same query.
            inputKey = inputKey.ToUpper();

            LicenseHelper helper = new LicenseHelper();

            LicenseDecodeInfo licenseInfo = helper.DecodeLicenseKey(inputKey);
            if (licenseInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            // Rejects keys whose decoded creation time is before the fixed cutoff or more than one
            // day ahead of the current UTC time. A key stamped 23 hours ahead passes; one stamped
            // 25 hours ahead fails. Every key check in this class uses the same window.
            if (licenseInfo.Created < new DateTime(2020, 01, 01) ||
                licenseInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            // A null request info also throws with entry 112.
            RequestInfo requestInfo = helper.EncodeRequestCode(licenseInfo);
            if (requestInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            var jsonRequestInfo = requestInfo.ToJson();

            var queryModel = new QRLicenseActiveRequest();
            queryModel.K = inputKey;
            // K carries the key in clear text. Q carries the JSON request info, encrypted with the
            // shared SecureKey and returned as a string.
            queryModel.Q = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, jsonRequestInfo);

            var padding = "";
            var json = queryModel.ToJson();
            var base64 = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));
            var padCount = 0;

            // Strips the trailing '=' characters and counts them, so the receiver can restore the
            // padding by appending that many '='. Example: 10 bytes of UTF-8 JSON encode to 16
            // Base64 characters ending in "==". The loop runs twice, and the result is "v=" + the
            // first 14 characters + "2". With no padding the suffix is "0".
            padding = base64;
            while (padding.EndsWith("="))
            {
                padding = base64.Substring(0, padding.Length - 1);
                padCount++;
            }

            return "v=" + padding + padCount;
        }


        /// <summary>
        /// API 사용을 위한 일반적인 서비스키를 확보합니다.
        /// </summary>
        /// <returns></returns>
        public GetNonceResult getNonce()
        {
            // Creates a new client for each call from Host, the stored username and password, the
            // environment machine codes and device IDs, and UriScheme. The nonce is returned
            // unchecked, so callers must test its Error.
            return LicenseWebAPIClient
                        .Create(Host, Username, Password, LicenseClientCS.LicenseEnvironment.ByteMachineCodes, LicenseClientCS.LicenseEnvironment.ByteDeviceIds, UriScheme)
                        .getNonce();
        }


        /// <summary>
        /// API 사용을 위한 일반적인 서비스키를 확보 - 비동기 전용
        /// </summary>
        /// <returns></returns>
        public async Task<GetNonceResult> getNonceAsync()
        {
            // Async form of getNonce with the same credentials. The awaited result is also
            // returned without checking Error.
            return await LicenseWebAPIClient
                          .Create(Host, Username, Password, LicenseClientCS.LicenseEnvironment.ByteMachineCodes, LicenseClientCS.LicenseEnvironment.ByteDeviceIds, UriScheme)
                          .getNonceAsync();
        }


        /// <summary>
        /// Uses the two-step pattern shared by the server methods here. A nonce is fetched with the
        /// stored credentials, and only if its Error is 0 is a second client built with the nonce's
        /// ClientId and ClientSecret for the real request. A blank product code or a nonce error
        /// throws LicenseScriptException. The product result itself is returned without checking
        /// its Error.
        /// </summary>
        public LicenseWebAPI.Controllers.Models.LicenseProductResult GetLicenseProducts(string productCode)
        {
            if (string.IsNullOrWhiteSpace(productCode))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(728));
            }
            var nonce = LicenseWebAPIClient
                .Create(Host, Username, Password, LicenseClientCS.LicenseEnvironment.ByteMachineCodes, LicenseClientCS.LicenseEnvironment.ByteDeviceIds, UriScheme)
                .getNonce();
            // A non-zero nonce Error is turned into an exception carrying that code's message, so
            // no result object is returned for a failed nonce.
            if (nonce.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonce.Error));
            }
            var result = LicenseWebAPIClient
                            .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseClientCS.LicenseEnvironment.ByteMachineCodes, LicenseClientCS.LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .GetLicenseProducts(productCode);
            return result;
        }

        /// <summary>
        /// Async version of GetLicenseProducts: both the nonce request and the product request are
        /// awaited, with the same checks.
        /// </summary>
        public async Task<LicenseProductResult> GetLicenseProductsAsync(string productCode)
        {
            if (string.IsNullOrWhiteSpace(productCode))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(728));
            }
            var nonce = await LicenseWebAPIClient
                        .Create(Host, Username, Password, LicenseClientCS.LicenseEnvironment.ByteMachineCodes, LicenseClientCS.LicenseEnvironment.ByteDeviceIds, UriScheme)
                        .getNonceAsync();
            if (nonce.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonce.Error));
            }
            var result = await LicenseWebAPIClient
                            .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseClientCS.LicenseEnvironment.ByteMachineCodes, LicenseClientCS.LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .GetLicenseProductsAsync(productCode);
            return result;
        }

        /// <summary>
        /// Asks the server to create a license for productName using the nonce two-step. A blank
        /// name throws with error entry 728's message, the same entry used for a blank product
        /// code.
        /// </summary>
        public LicenseCreateResult LicenseCreate(string productName)
        {
            if (string.IsNullOrWhiteSpace(productName))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(728));
            }
            var nonce = LicenseWebAPIClient
                .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                .getNonce();
            if (nonce.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonce.Error));
            }
            var result = LicenseWebAPIClient
                            .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .LicenseCreate(productName);
            return result;
        }
          
        /// <summary>
        /// Awaits both requests; otherwise it matches LicenseCreate step for step.
        /// </summary>
        public async Task<LicenseCreateResult> LicenseCreateAsync(string productName)
        {
            if (string.IsNullOrWhiteSpace(productName))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(728));
            }
            var nonce = await LicenseWebAPIClient
                        .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                        .getNonceAsync();
            if (nonce.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonce.Error));
            }
            var result = await LicenseWebAPIClient
                            .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .LicenseCreateAsync(productName);
            return result;
        }

        /// <summary>
        /// Online activation. Blank key or product code throws. An error result is returned if the
        /// key is already stored, fails to decode, falls outside the creation window, belongs to
        /// another product or yields no request info. Only then is a nonce fetched (throwing on
        /// failure) and the encrypted request sent. On success the returned license file is stored
        /// locally with method Internet and its decoded view is returned.
        /// </summary>
        public LicenseInfoResult LicenseActive(string licenseKey, string productCode)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }
            if (string.IsNullOrWhiteSpace(productCode))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(642));
            }

            var inputKey = licenseKey;
            inputKey = inputKey.ToUpper();

            var resultModel = new LicenseInfoResult();

            LicenseMasterFile masterFile = LicenseMasterFile.Create();
            // Keys are stored upper-cased, so the lookup upper-cases the input first.
            // SingleOrDefault throws if the master file holds the same key twice.
            var licenseFileInfo = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == inputKey);
            if (licenseFileInfo != null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheLicenseRoleAlreadyExists];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            LicenseHelper helper = new LicenseHelper();

            LicenseDecodeInfo licenseInfo = helper.DecodeLicenseKey(inputKey);
            if (licenseInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (licenseInfo.Created < new DateTime(2020, 01, 01) ||
                licenseInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            // Product codes are compared with plain, case-sensitive string equality, so a key
            // whose decoded code is "ABC" does not activate with productCode "abc".
            if (licenseInfo.ProductCode != productCode)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[642];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            // A null request info becomes error entry 3047 instead of a thrown exception.
            RequestInfo requestInfo = helper.EncodeRequestCode(licenseInfo);
            if (requestInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[3047];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            // The nonce is requested only after all local checks pass, so a rejected key causes no
            // network traffic. A nonce failure throws rather than filling resultModel.
            var nonce = LicenseWebAPIClient
                .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                .getNonce();
            if (nonce.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonce.Error));
            }

            var jsonRequest = requestInfo.ToJson();

            var req = new LicenseActiveRequest();
            req.LicenseKey = inputKey;
            // The request JSON is AES-encrypted with the shared SecureKey, and the key itself is
            // sent beside it in clear text.
            req.RequestString = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, jsonRequest);

            var actResult = LicenseWebAPIClient
                            .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .LicenseActive(req);
            // ResultUtil.Copy carries the server's outcome into resultModel. When the server's
            // Error is non-zero, the method returns that outcome with no local changes. On
            // success, the checks below can still turn the result into error entry 642.
            LicenseWebAPI.Controllers.Models.ResultUtil.Copy(actResult, resultModel);
            if (actResult.Error == 0)
            {
                if (actResult.LicenseActive == null)
                {
                    var errorInfo = LicenseErrorHelper.GetInstance()[642];
                    resultModel.Error = errorInfo.Error;
                    resultModel.ErrorMessage = errorInfo.Description;
                    return resultModel;
                }

                // Only the returned file whose key equals the upper-cased input is used; a missing
                // entry or a blank file becomes error entry 642.
                var file = actResult.LicenseActive.FirstOrDefault(x => x.LicenseKey == inputKey);
                if (file == null || string.IsNullOrWhiteSpace(file.LicenseFile))
                {
                    var errorInfo = LicenseErrorHelper.GetInstance()[642];
                    resultModel.Error = errorInfo.Error;
                    resultModel.ErrorMessage = errorInfo.Description;
                    return resultModel;
                }
                else
                {
                    byte[] encryptedByte = System.Convert.FromBase64String(file.LicenseFile);
                    string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, file.LicenseFile);
                    var fileModel = fileContents.FromJson<LicenseFileModel>();
                    // The stored entry keeps the server's Base64 text unchanged. Its status starts
                    // as the server's status and is replaced only when the decrypted file has an
                    // ExpireDate: Activated, or Expired once that date is before the current UTC
                    // time.
                    var finfo = new LicenseFileInfo
                    {
                        LicenseKey = file.LicenseKey,
                        LicenseFile = file.LicenseFile,
                        LicenseStatus = file.LicenseStatus,
                        ActiveMethod = LicenseActiveMethod.Internet,
                    };
                    if (fileModel.ExpireDate.HasValue)
                    {
                        finfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                        if (fileModel.ExpireDate.Value < DateTime.UtcNow)
                        {
                            finfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                        }
                    }
                    // The entry is added and saved before the view is built, so it stays stored
                    // even if ToLicenseInfo returns null. ToLicenseInfo then recomputes finfo's
                    // status from the activation code, after the save.
                    masterFile.Add(finfo);
                    masterFile.Save();
                    resultModel.LicenseInfo = ToLicenseInfo(finfo);
                }
            }
            return resultModel;
        }


        /// <summary>
        /// Follows the same flow as LicenseActive, but a file without ExpireDate is stored as
        /// Initialized rather than with the server's status.
        /// </summary>
        public async Task<LicenseInfoResult>LicenseActiveAsync(string licenseKey, string productCode)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }
            if (string.IsNullOrWhiteSpace(productCode))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(642));
            }

            var inputKey = licenseKey;
            inputKey = inputKey.ToUpper();

            var resultModel = new LicenseInfoResult();

            LicenseMasterFile masterFile = LicenseMasterFile.Create();
            var licenseFileInfo = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == inputKey);
            if (licenseFileInfo != null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheLicenseRoleAlreadyExists];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            LicenseHelper helper = new LicenseHelper();

            LicenseDecodeInfo licenseInfo = helper.DecodeLicenseKey(inputKey);
            if (licenseInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (licenseInfo.Created < new DateTime(2020, 01, 01) ||
                licenseInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (licenseInfo.ProductCode != productCode)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[642];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            RequestInfo requestInfo = helper.EncodeRequestCode(licenseInfo);
            if (requestInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[3047];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            // Fetched synchronously even in this async method; only the activation request below
            // is awaited.
            var nonce = LicenseWebAPIClient
                .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                .getNonce();
            if (nonce.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonce.Error));
            }

            var jsonRequest = requestInfo.ToJson();

            var req = new LicenseActiveRequest();
            req.LicenseKey = inputKey;
            req.RequestString = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, jsonRequest);

            var actResult = await LicenseWebAPIClient
                            .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .LicenseActiveAsync(req);

            LicenseWebAPI.Controllers.Models.ResultUtil.Copy(actResult, resultModel);
            if (actResult.Error == 0)
            {
                if (actResult.LicenseActive == null)
                {
                    var errorInfo = LicenseErrorHelper.GetInstance()[642];
                    resultModel.Error = errorInfo.Error;
                    resultModel.ErrorMessage = errorInfo.Description;
                    return resultModel;
                }

                var file = actResult.LicenseActive.FirstOrDefault(x => x.LicenseKey == inputKey);
                if (file == null || string.IsNullOrWhiteSpace(file.LicenseFile))
                {
                    var errorInfo = LicenseErrorHelper.GetInstance()[642];
                    resultModel.Error = errorInfo.Error;
                    resultModel.ErrorMessage = errorInfo.Description;
                    return resultModel;
                }
                else
                {
                    byte[] encryptedByte = System.Convert.FromBase64String(file.LicenseFile);
                    string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, file.LicenseFile);
                    var fileModel = fileContents.FromJson<LicenseFileModel>();
                    var finfo = new LicenseFileInfo
                    {
                        LicenseKey = file.LicenseKey,
                        LicenseFile = file.LicenseFile,
                        LicenseStatus = file.LicenseStatus,
                        ActiveMethod = LicenseActiveMethod.Internet,
                    };
                    // Initialized is the starting status, so a file without ExpireDate is stored
                    // as Initialized.
                    finfo.LicenseStatus = LicenseClientStatus.Initialized.ToString();
                    if (fileModel.ExpireDate.HasValue)
                    {
                        finfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                        if (fileModel.ExpireDate.Value < DateTime.UtcNow)
                        {
                            finfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                        }
                    }
                    masterFile.Add(finfo);
                    masterFile.Save();
                    resultModel.LicenseInfo = ToLicenseInfo(finfo);
                }
            }
            return resultModel;
        }

        /// <summary>
        /// 라이선스 키로 리퀘스트 코드를 받아냅니다.
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
        public LicenseResult GetRequestCode(string licenseKey)
        {
            // Works offline: there is no master-file lookup, product check or server call. After
            // the same key decoding and creation-window checks that activation uses, the request
            // code is returned in Value. A blank key throws; the other failures return an error
            // result.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            var inputKey = licenseKey;
            inputKey = inputKey.ToUpper();

            LicenseResult resultModel = new LicenseResult();

            LicenseHelper helper = new LicenseHelper();

            LicenseDecodeInfo licenseInfo = helper.DecodeLicenseKey(inputKey);
            if (licenseInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (licenseInfo.Created < new DateTime(2020, 01, 01) ||
                licenseInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            RequestInfo requestInfo = helper.EncodeRequestCode(licenseInfo);
            if (requestInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[3047];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            resultModel.Value = requestInfo.RequestCode;
            return resultModel;
        }

        /// <summary>
        /// 수동으로 인식한 액티베이션 코드로 라이선스를 활성화 합니다.
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <param name="requestCode"></param>
        /// <param name="activationCode"></param>
        /// <param name="productInfoDto"></param>
        public  LicenseInfoResult ManualLicenseActive(string licenseKey, string requestCode, string activationCode, ProductInfoDto productInfoDto)
        {
            // Checks run in a fixed order, and the first failure is returned as an error result
            // rather than thrown. The order is: blank codes (638), missing product info (642), key
            // already stored, key decoding and creation window, product match, request decoding
            // (645), activation decoding and date (1143), product and partial-id agreement, then
            // this machine's network address and serial. On success a license file is built,
            // encrypted and stored with method Manual.
            LicenseInfoResult resultModel = new LicenseInfoResult();

            if (string.IsNullOrWhiteSpace(licenseKey) || string.IsNullOrWhiteSpace(requestCode) || string.IsNullOrWhiteSpace(activationCode))
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[638];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (productInfoDto == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[642];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            // All three codes are upper-cased, so lowercase input is stored and compared in upper
            // case.
            licenseKey = licenseKey.ToUpper();
            requestCode = requestCode.ToUpper();
            activationCode = activationCode.ToUpper();

            var masterFile = LicenseMasterFile.Create();

            var licenseFileInfo = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == licenseKey);
            if (licenseFileInfo != null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheLicenseRoleAlreadyExists];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }


            LicenseHelper licenseHelper = new LicenseHelper();

            //라이선스 번호 확인
            var licenseKeyInfo = licenseHelper.DecodeLicenseKey(licenseKey);
            if (licenseKeyInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (licenseKeyInfo.Created < new DateTime(2020, 01, 01) ||
                licenseKeyInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }
            //상품코드와 정보로 만들어진 라이선스 번호와 상이함
            if (licenseKeyInfo.ProductCode != productInfoDto.ProductCode)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[642];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            //Request Code 확인
            RequestCodeModel requestInfo = licenseHelper.DecodeRequestCode(requestCode);
            if (requestInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[645];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            ActiveCodeDecodeInfo activationCodeInfo = licenseHelper.DecodeActivationCode(activationCode, requestInfo);
            if (activationCodeInfo == null)
            {
                //유효한 활성화 번호(1143)
                var errorInfo = LicenseErrorHelper.GetInstance()[1143];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            //활성화 일시가  라이선스 생성 일시보다 이전인 경우  유효한 활성화 번호(1143)
            if (activationCodeInfo.ActiveDate < licenseKeyInfo.Created.AddDays(-1))
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[1143];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            //요청 코드에서 추출한 상품코드와 
            if (licenseKeyInfo.ProductCode != requestInfo.ProductCode)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[645];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            // The first two bytes of the partial id must agree between key and request code
            // (otherwise 645) and between key and activation code (otherwise 642). Later bytes are
            // not compared.
            if (licenseKeyInfo.btPartialId[0] != requestInfo.btPartialId[0] || licenseKeyInfo.btPartialId[1] != requestInfo.btPartialId[1])
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[645];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (licenseKeyInfo.btPartialId[0] != activationCodeInfo.btPartialId[0] || licenseKeyInfo.btPartialId[1] != activationCodeInfo.btPartialId[1])
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[642];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }


            //시스템 인포가 있으면 실제 설치되어 있는 하드웨어 정보와 비교
            var systemInfos = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
            var machineCode = requestInfo.MachineCode.ToUpper();   //기계견제코드값
            if (systemInfos.SingleOrDefault(x => x.Value == machineCode) == null)
            {
                if (!systemInfos.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode))
                {
                    var errorInfo = LicenseErrorHelper.GetInstance()[645];
                    resultModel.Error = errorInfo.Error;
                    resultModel.ErrorMessage = errorInfo.Description;
                    return resultModel;
                }
            }

            string serialNo = HardwareInfo.GetOSSerialNumber();
            if (LicenseClientCS.LicenseEnvironment.ByteDeviceIds.Count > 0)
            {
                serialNo = Encoding.UTF8.GetString(LicenseClientCS.LicenseEnvironment.ByteDeviceIds.ToArray());
            }
            // Only the last three characters of the serial are compared with the request's
            // TargetSerialNo; serial "XY12345" gives "345". The serial must have at least three
            // characters for Substring to succeed.
            if (serialNo.Substring(serialNo.Length - 3, 3) != requestInfo.TargetSerialNo)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[645];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            // The file model stores the upper-cased codes, the key's partner code and creation
            // time, the product texts from productInfoDto, and the activation's date and expiry.
            // LicenseId is left empty.
            var licenseFileModel = new LicenseFileModel();
            licenseFileModel.LicenseKey = licenseKey;
            licenseFileModel.LicenseId = "";
            licenseFileModel.MachineCode = requestInfo.MachineCode;
            licenseFileModel.Partner = new LicenseFilePartner
            {
                Code = licenseKeyInfo.PartnerCode,
            };
            licenseFileModel.Product = new LicenseFileProduct
            {
                Title = productInfoDto.Title,
                Name = productInfoDto.Name,
                Description = productInfoDto.Description
            };
            licenseFileModel.ProductCode = licenseKeyInfo.ProductCode;
            licenseFileModel.RequestCode = requestCode;
            licenseFileModel.ActivatedDate = activationCodeInfo.ActiveDate;
            licenseFileModel.ActivationCode = activationCode;
            licenseFileModel.CreateDate = licenseKeyInfo.Created;
            licenseFileModel.ExpireDate = activationCodeInfo.ExpireDate;

            string jsonString = licenseFileModel.ToJson();

            // The model is serialized to JSON, AES-encrypted into bytes and kept as Base64, the
            // format that ToLicenseInfo reads back.
            var encryptedBytes = SecureExtension.GetAesEncryptByteArray(SecureExtension.SecureKey, jsonString);


            LicenseFileInfo fileInfo = new LicenseFileInfo
            {
                LicenseKey = licenseKey,
                LicenseFile = System.Convert.ToBase64String(encryptedBytes),
                LicenseStatus = LicenseClientStatus.Activated.ToString(),
                ActiveMethod = LicenseActiveMethod.Manual,
            };

            // Replaces the Activated value from the initializer: Initialized without ExpireDate,
            // otherwise Activated or Expired by comparing ExpireDate with the current UTC time.
            fileInfo.LicenseStatus = LicenseClientStatus.Initialized.ToString();
            if (licenseFileModel.ExpireDate.HasValue)
            {
                fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                if (licenseFileModel.ExpireDate.Value < DateTime.UtcNow)
                {
                    fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                }
            }

            masterFile.Add(fileInfo);
            masterFile.Save();
            // The result is read back from the stored entry through ToLicenseInfo, which also
            // recomputes the entry's status from the activation code.
            resultModel.LicenseInfo = ToLicenseInfo(fileInfo);

            return resultModel;
        }

        /// <summary>
        /// 라이선스 파일에 대한 검증을 수행합니다.
        /// </summary>
        /// <param name="fileModel"></param>
        /// <param name="systemInfos"></param>
        /// <param name="licenseDecodeInfo"></param>
        /// <param name="requestCodeModel"></param>
        /// <param name="activeCodeDecodeInfo"></param>
        /// <returns></returns>
        static bool LicenseFileModelValidationEx(LicenseFileModel fileModel, IEnumerable<NameParameter>systemInfos, out LicenseDecodeInfo licenseDecodeInfo, out RequestCodeModel requestCodeModel, out ActiveCodeDecodeInfo activeCodeDecodeInfo)
        {
            // GetLicenses, ToLicenseInfoEx and GetLicenseInfo share this check. It returns true or
            // throws LicenseScriptException with the description of the first failed check; it
            // never returns false. The hardware checks use only the supplied systemInfos,
            // including its SerialNumber entry, rather than reading the machine again.
            LicenseHelper licenseHelper = new LicenseHelper();

            licenseDecodeInfo = licenseHelper.DecodeLicenseKey(fileModel.LicenseKey);
            if (licenseDecodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }
            if (licenseDecodeInfo.Created < new DateTime(2020, 01, 01) ||
                licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            // The request and activation codes are decoded in this order because the activation
            // decoder needs the request model.
            requestCodeModel = licenseHelper.DecodeRequestCode(fileModel.RequestCode);
            if (requestCodeModel == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }

            activeCodeDecodeInfo = licenseHelper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);
            if (activeCodeDecodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.SpecifyValidActivationCode].Description);
            }
            // Same one-day rule as ManualLicenseActive: the activation date may come at most one
            // day before the key's creation time.
            if (activeCodeDecodeInfo.ActiveDate < licenseDecodeInfo.Created.AddDays(-1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.SpecifyValidActivationCode].Description);
            }
            if (licenseDecodeInfo.ProductCode != requestCodeModel.ProductCode)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }
            if (licenseDecodeInfo.btPartialId[0] != requestCodeModel.btPartialId[0] || licenseDecodeInfo.btPartialId[1] != requestCodeModel.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }
            // A partial-id mismatch with the activation code reports NoProductAvailable, while a
            // mismatch with the request code reports TheRequestCodeIsNotValid.
            if (licenseDecodeInfo.btPartialId[0] != activeCodeDecodeInfo.btPartialId[0] || licenseDecodeInfo.btPartialId[1] != activeCodeDecodeInfo.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.NoProductAvailable].Description);
            }

            // With an empty systemInfos, both the machine-code check and the serial check are
            // skipped.
            if (systemInfos.Count() > 0)
            {
                var machineCode = requestCodeModel.MachineCode.ToUpper();   //기계견제코드값
                if (systemInfos.SingleOrDefault(x => x.Value == machineCode) == null)
                {
                    if (!systemInfos.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode))
                    {
                        throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
                    }
                }

                // The serial comes from the entry named SerialNumber that GetLicenses appends. Its
                // last three characters must equal TargetSerialNo.
                var serialNoPair = systemInfos.SingleOrDefault(x => x.Name == "SerialNumber");
                if (serialNoPair.Value.Substring(serialNoPair.Value.Length - 3, 3) != requestCodeModel.TargetSerialNo)
                {
                    throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the same checks as LicenseFileModelValidationEx, but gathers the network entries
        /// itself and derives the serial from the device IDs or the OS serial number. The network
        /// check is skipped when no entries are found, yet the serial check always runs.
        /// LicenseFileAdd uses this form.
        /// </summary>
        static bool LicenseFileModelValidation(LicenseFileModel fileModel, out LicenseDecodeInfo licenseDecodeInfo, out RequestCodeModel requestCodeModel, out ActiveCodeDecodeInfo activeCodeDecodeInfo)
        {
            LicenseHelper licenseHelper = new LicenseHelper();

            licenseDecodeInfo = licenseHelper.DecodeLicenseKey(fileModel.LicenseKey);
            if (licenseDecodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }
            if (licenseDecodeInfo.Created < new DateTime(2020, 01, 01) ||
                licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            requestCodeModel = licenseHelper.DecodeRequestCode(fileModel.RequestCode);
            if (requestCodeModel == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }

            activeCodeDecodeInfo = licenseHelper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);
            if (activeCodeDecodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.SpecifyValidActivationCode].Description);
            }
            if (activeCodeDecodeInfo.ActiveDate < licenseDecodeInfo.Created.AddDays(-1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.SpecifyValidActivationCode].Description);
            }
            if (licenseDecodeInfo.ProductCode != requestCodeModel.ProductCode)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }
            if (licenseDecodeInfo.btPartialId[0] != requestCodeModel.btPartialId[0] || licenseDecodeInfo.btPartialId[1] != requestCodeModel.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }
            if (licenseDecodeInfo.btPartialId[0] != activeCodeDecodeInfo.btPartialId[0] || licenseDecodeInfo.btPartialId[1] != activeCodeDecodeInfo.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.NoProductAvailable].Description);
            }

            var sysInfos = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
            if (sysInfos.Count > 0)
            {
                var machineCode = requestCodeModel.MachineCode.ToUpper();   //기계견제코드값
                if (sysInfos.SingleOrDefault(x => x.Value == machineCode) == null)
                {
                    if (!sysInfos.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode))
                    {
                        throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
                    }
                }
            }

            string serialNo = HardwareInfo.GetOSSerialNumber();
            if (LicenseClientCS.LicenseEnvironment.ByteDeviceIds.Count > 0)
            {
                serialNo = Encoding.UTF8.GetString(LicenseClientCS.LicenseEnvironment.ByteDeviceIds.ToArray());
            }
            if (serialNo.Substring(serialNo.Length - 3, 3) != requestCodeModel.TargetSerialNo)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }

            return true;
        }

        /// <summary>
        /// Imports a license file from disk. It reads all the bytes, decrypts them, parses the JSON
        /// and requires the key to decode. It also requires a matching AppClass library whose
        /// Find() returns true, and then runs LicenseFileModelValidation. Finally it replaces any
        /// stored entry with the same key and saves. The stored LicenseFile is the Base64 of the
        /// raw file bytes.
        /// </summary>
        public LicenseInfoResult LicenseFileAdd(string filePath)
        {
            var resultModel = new LicenseInfoResult();

            //라이선스 파일을 지정해 주십시요.(812)
            if (string.IsNullOrWhiteSpace(filePath))
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[812];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (!File.Exists(filePath))
            {
                //라이선스 파일을 지정해 주십시요.(812)
                var errorInfo = LicenseErrorHelper.GetInstance()[812];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            LicenseFileInfo fileInfo = null;

            LicenseFileModel fileModel = null;

            try
            {
                // Errors are reported at three levels. The inner catch reports error entry 16 with
                // the exception text. The fileModel check below reports entry 812 when no model
                // was parsed. The outer catch reports the exception's HResult with its message.
                using (FileStream fs = File.OpenRead(filePath))
                {
                    long lenFile = fs.Length;
                    if (lenFile > 0)
                    {
                        using (BinaryReader br = new BinaryReader(fs))
                        {
                            try
                            {
                                // The whole file is read at once. An empty file skips this block
                                // and ends with error 812.
                                byte[] encryptedByte = br.ReadBytes((int)lenFile);
                                string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, encryptedByte);
                                if (!string.IsNullOrWhiteSpace(fileContents))
                                {
                                    fileModel = fileContents.FromJson<LicenseFileModel>();
                                    if (fileModel != null)
                                    {
                                        string inputKey = fileModel.LicenseKey;
                                        LicenseHelper licenseHelper = new LicenseHelper();
                                        LicenseDecodeInfo licenseInfo = licenseHelper.DecodeLicenseKey(inputKey);
                                        if (licenseInfo == null)
                                        {
                                            throw new Exception("Invalid license key");
                                        }
                                        else
                                        {
                                            // The product code from the key is upper-cased and
                                            // matched against AppClass.AppClassLibraries. No
                                            // match, or a library whose Find() returns false,
                                            // throws and becomes error 16 with that message.
                                            IAppClass appClass = AppClass.AppClassLibraries.FirstOrDefault(x => x.ProductCode == licenseInfo.ProductCode.ToUpper());
                                            if (appClass == null)
                                            {
                                                throw new Exception("Invalid license key");
                                            }
                                            else
                                            {
                                                if (!appClass.Find())
                                                {
                                                    throw new Exception($"{appClass.AppTitle} is not ready.");
                                                }
                                            }
                                        }

                                        LicenseDecodeInfo licenseDecodeInfo;
                                        RequestCodeModel requestCodeModel;
                                        ActiveCodeDecodeInfo activeCodeDecodeInfo;
                                        LicenseFileModelValidation(fileModel, out licenseDecodeInfo, out requestCodeModel, out activeCodeDecodeInfo);

                                        fileInfo = new LicenseFileInfo()
                                        {
                                            LicenseKey = fileModel.LicenseKey,
                                            LicenseFile = System.Convert.ToBase64String(encryptedByte),
                                            LicenseStatus = LicenseClientStatus.Initialized.ToString(),
                                        };
                                        // Initialized without ExpireDate, otherwise Activated or
                                        // Expired against the current UTC time, the same rule as
                                        // the other activation paths.
                                        if (fileModel.ExpireDate.HasValue)
                                        {
                                            fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                                            if (fileModel.ExpireDate.Value < DateTime.UtcNow)
                                            {
                                                fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                            }
                                        }
                                        fileInfo.ActiveMethod = LicenseActiveMethod.File;

                                        var masterFile = LicenseMasterFile.Create();
                                        // An existing entry with this key is deleted before
                                        // adding, so importing a file twice replaces the entry
                                        // instead of returning the already-exists error that
                                        // LicenseActive gives.
                                        var info = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == fileModel.LicenseKey);
                                        if (info != null)
                                        {
                                            masterFile.Delete(info);
                                        }
                                        masterFile.Add(fileInfo);
                                        masterFile.Save();

                                        // AsLicenseInfo's own Activated or Expired value is
                                        // overwritten with the stored status, so a license without
                                        // ExpireDate shows Initialized.
                                        resultModel.LicenseInfo = AsLicenseInfo(fileModel);
                                        resultModel.LicenseInfo.LicenseStatus = fileInfo.LicenseStatus;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                var errorInfo = LicenseErrorHelper.GetInstance()[16];
                                resultModel.Error = errorInfo.Error;
                                resultModel.ErrorMessage = ex.Message;
                            }
                        }
                    }
                    // If decryption throws before fileModel is set, the inner catch records error
                    // 16 and this check then replaces it with 812. If the failure came after
                    // parsing, error 16 stands.
                    if (fileModel == null)
                    {
                        var errorInfo = LicenseErrorHelper.GetInstance()[812];
                        resultModel.Error = errorInfo.Error;
                        resultModel.ErrorMessage = errorInfo.Description;
                        return resultModel;
                    }
                }

            }
            catch (Exception ex)
            {
                TraiceLog(ex.ToString());
                resultModel.Error = ex.HResult;
                resultModel.ErrorMessage = ex.Message;
            }
            return resultModel;
        }

        /// <summary>
        /// Removes a license from the local master file, and also releases it on the server when it
        /// is not expired and has request and activation codes. An unknown key returns an empty,
        /// successful result. The local entry is kept only when the server answers with an error
        /// other than 0 or 14. An expired license, a failed nonce, a blank stored file or a file
        /// that parses to null all lead to local deletion.
        /// </summary>
        public LicenseResult LicenseRemove(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            var resultModel = new LicenseResult();

            var inputKey = licenseKey;
            inputKey = inputKey.ToUpper();

            var masterFile = LicenseMasterFile.Create();
            var fileInfo = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == inputKey);
            if (fileInfo == null)
            {
                return resultModel;
            }

            // With no stored file there are no codes to send, so the entry is only deleted
            // locally.
            if (!string.IsNullOrWhiteSpace(fileInfo.LicenseFile))
            {
                string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, fileInfo.LicenseFile);
                var fileModel = fileContents.FromJson<LicenseFileModel>();
                if (fileModel != null)
                {
                    bool isExpire = false;
                    // Expiry is compared with midnight of today's UTC date. A license expiring at
                    // 08:00 today is not yet expired at 15:00, because 08:00 is not before 00:00,
                    // so it is still released on the server.
                    if (fileModel.ExpireDate.HasValue)
                    {
                        if (fileModel.ExpireDate.Value < DateTime.UtcNow.Date)
                        {
                            isExpire = true;
                        }
                    }
                    if (isExpire)
                    {
                        // Expired licenses are removed locally without contacting the server.
                        masterFile.Delete(inputKey);
                        masterFile.Save();
                    }
                    else if (!string.IsNullOrWhiteSpace(fileModel.RequestCode) && !string.IsNullOrWhiteSpace(fileModel.ActivationCode))
                    {
                        var nonce = LicenseWebAPIClient
                            .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .getNonce();
                        if (nonce.Error == 0)
                        {
                            var actionResult = LicenseWebAPIClient
                                .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                                .LicenseRemove(fileModel.LicenseKey, fileModel.RequestCode, fileModel.ActivationCode);
                            // Server error 0 or 14 both allow the local entry to be deleted. Any
                            // other error is copied into the result and the entry stays.
                            if (actionResult.Error == 0 || actionResult.Error == 14)
                            {
                                masterFile.Delete(inputKey);
                                masterFile.Save();
                            }
                            else
                            {
                                LicenseWebAPI.Controllers.Models.ResultUtil.Copy(actionResult, resultModel);
                            }
                        }
                        else
                        {
                            // If no nonce can be obtained, the entry is still deleted locally and
                            // the result reports success.
                            masterFile.Delete(inputKey);
                            masterFile.Save();
                        }
                    }
                    else
                    {
                        masterFile.Delete(inputKey);
                        masterFile.Save();
                    }
                }
                else
                {
                    masterFile.Delete(inputKey);
                    masterFile.Save();
                }
            }
            else
            {
                masterFile.Delete(inputKey);
                masterFile.Save();
            }
            return resultModel;
        }

        /// <summary>
        /// Same flow as LicenseRemove; the nonce is fetched synchronously and only the removal
        /// request is awaited.
        /// </summary>
        public async Task<LicenseResult> LicenseRemoveAsync(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            var resultModel = new LicenseResult();
            var inputKey = licenseKey;
            inputKey = inputKey.ToUpper();

            var masterFile = LicenseMasterFile.Create();
            var fileInfo = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == inputKey);
            if (fileInfo == null)
            {
                return resultModel;
            }

            if (!string.IsNullOrWhiteSpace(fileInfo.LicenseFile))
            {
                string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, fileInfo.LicenseFile);
                var fileModel = fileContents.FromJson<LicenseFileModel>();
                if (fileModel != null)
                {
                    bool isExpire = false;
                    if (fileModel.ExpireDate.HasValue)
                    {
                        if (fileModel.ExpireDate.Value < DateTime.UtcNow.Date)
                        {
                            isExpire = true;
                        }
                    }
                    if (isExpire)
                    {
                        masterFile.Delete(inputKey);
                        masterFile.Save();
                    }
                    else if (!string.IsNullOrWhiteSpace(fileModel.RequestCode) && !string.IsNullOrWhiteSpace(fileModel.ActivationCode))
                    {
                        var nonce = LicenseWebAPIClient
                            .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .getNonce();
                        if (nonce.Error == 0)
                        {
                            var actionResult = await LicenseWebAPIClient
                                .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                                .LicenseRemoveAsync(fileModel.LicenseKey, fileModel.RequestCode, fileModel.ActivationCode);
                            if (actionResult.Error == 0 || actionResult.Error == 14)
                            {
                                masterFile.Delete(inputKey);
                                masterFile.Save();
                            }
                            else
                            {
                                LicenseWebAPI.Controllers.Models.ResultUtil.Copy(actionResult, resultModel);
                            }
                        }
                        else
                        {
                            masterFile.Delete(inputKey);
                            masterFile.Save();
                        }
                    }
                    else
                    {
                        masterFile.Delete(inputKey);
                        masterFile.Save();
                    }
                }
                else
                {
                    masterFile.Delete(inputKey);
                    masterFile.Save();
                }
            }
            else
            {
                masterFile.Delete(inputKey);
                masterFile.Save();
            }
            return resultModel;
        }



        /// <summary>
        /// Deletes the local entry whenever it exists, whatever the server says. It tries a server
        /// release when the file has request and activation codes, including for expired licenses,
        /// and when a nonce succeeds the result carries the server's outcome. An unknown key
        /// returns a TheInputStringIsNotValid error rather than the silent success of
        /// LicenseRemove.
        /// </summary>
        public LicenseResult LicenseRemoveForce(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            var resultModel = new LicenseResult();
            var inputKey = licenseKey;
            inputKey = inputKey.ToUpper();

            var masterFile = LicenseMasterFile.Create();
            var fileInfo = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == inputKey);
            if (fileInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (!string.IsNullOrWhiteSpace(fileInfo.LicenseFile))
            {
                string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, fileInfo.LicenseFile);
                var fileModel = fileContents.FromJson<LicenseFileModel>();
                if (!string.IsNullOrWhiteSpace(fileModel.RequestCode) && !string.IsNullOrWhiteSpace(fileModel.ActivationCode))
                {
                    var nonce = LicenseWebAPIClient
                        .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                        .getNonce();
                    if (nonce.Error == 0)
                    {
                        var actionResult = LicenseWebAPIClient
                            .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .LicenseRemove(fileModel.LicenseKey, fileModel.RequestCode, fileModel.ActivationCode);
                        LicenseWebAPI.Controllers.Models.ResultUtil.Copy(actionResult, resultModel);
                    }
                }
            }
            // Deletion happens after the server attempt, regardless of its result or of a failed
            // nonce.
            masterFile.Delete(inputKey);
            masterFile.Save();

            return resultModel;
        }

        /// <summary>
        /// Async form of LicenseRemoveForce with the same always-delete rule; only the removal
        /// request is awaited.
        /// </summary>
        public async Task<LicenseResult> LicenseRemoveForceAsync(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            var resultModel = new LicenseResult();

            var inputKey = licenseKey;
            inputKey = inputKey.ToUpper();

            var masterFile = LicenseMasterFile.Create();
            var fileInfo = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == inputKey);
            if (fileInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            if (!string.IsNullOrWhiteSpace(fileInfo.LicenseFile))
            {
                string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, fileInfo.LicenseFile);
                var fileModel = fileContents.FromJson<LicenseFileModel>();
                if (!string.IsNullOrWhiteSpace(fileModel.RequestCode) && !string.IsNullOrWhiteSpace(fileModel.ActivationCode))
                {
                    var nonce = LicenseWebAPIClient
                        .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                        .getNonce();
                    if (nonce.Error == 0)
                    {
                        var actionResult = await LicenseWebAPIClient
                            .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                            .LicenseRemoveAsync(fileModel.LicenseKey, fileModel.RequestCode, fileModel.ActivationCode);
                        LicenseWebAPI.Controllers.Models.ResultUtil.Copy(actionResult, resultModel);
                    }
                }
            }
            masterFile.Delete(inputKey);
            masterFile.Save();
            return resultModel;
        }


        /// <summary>
        /// Asks the server to check a stored license by sending the entry's Base64 license file
        /// unchanged. Blank keys throw. A key that is not stored, or an entry without a file, gives
        /// an error result without any network call.
        /// </summary>
        public LicenseInfoGetResult LicenseVerify(string licenseKey)
        {
            var result = new LicenseInfoGetResult();
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            var inputKey = licenseKey;
            inputKey = inputKey.ToUpper();

            LicenseFileInfo fileInfo = LicenseMasterFile.Create().GetEnumerable().SingleOrDefault(x => x.LicenseKey == inputKey);
            if (fileInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorInfo.Error;
                result.ErrorMessage = errorInfo.Description;
                return result;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(fileInfo.LicenseFile))
                {
                    var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.CouldNotFindTheActivationDetails];
                    result.Error = errorInfo.Error;
                    result.ErrorMessage = errorInfo.Description;
                    return result;
                }
                else
                {
                    var nonce = LicenseWebAPIClient
                        .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                        .getNonce();
                    // Copying the nonce first means a nonce failure is returned as the result. On
                    // success the assignment below replaces the whole result object with the
                    // server's reply.
                    LicenseWebAPI.Controllers.Models.ResultUtil.Copy(nonce, result);
                    if (nonce.Error == 0)
                    {
                        result = LicenseWebAPIClient
                        .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                        .LicenseVerify(fileInfo.LicenseFile);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Async form of LicenseVerify; the nonce is fetched synchronously and only the
        /// verification request is awaited.
        /// </summary>
        public async Task<LicenseInfoGetResult> LicenseVerifyAsync(string licenseKey)
        {
            var result = new LicenseInfoGetResult();
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            var inputKey = licenseKey;
            inputKey = inputKey.ToUpper();

            LicenseFileInfo fileInfo = LicenseMasterFile.Create().GetEnumerable().SingleOrDefault(x => x.LicenseKey == inputKey);
            if (fileInfo == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorInfo.Error;
                result.ErrorMessage = errorInfo.Description;
                return result;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(fileInfo.LicenseFile))
                {
                    var errorInfo = LicenseErrorHelper.GetInstance()[EmumLicenseError.CouldNotFindTheActivationDetails];
                    result.Error = errorInfo.Error;
                    result.ErrorMessage = errorInfo.Description;
                    return result;
                }
                else
                {
                    var nonce = LicenseWebAPIClient
                        .Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                        .getNonce();
                    LicenseWebAPI.Controllers.Models.ResultUtil.Copy(nonce, result);
                    if (nonce.Error == 0)
                    {
                        result = await LicenseWebAPIClient
                        .Create(Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme)
                        .LicenseVerifyAsync(fileInfo.LicenseFile);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the display model for one master entry against the given system information,
        /// using the same decryption and LicenseFileModelValidationEx steps as GetLicenses. Unlike
        /// GetLicenses it returns a model in every case: Unknown placeholders stand in for blank
        /// decrypted text or any exception. An entry whose JSON parses to null leaves the model
        /// that was created before the try block.
        /// </summary>
        private LicenseInfoModel GetLicenseInfo(List<NameParameter> lsSystemInfo, LicenseFileInfo fileInfo)
        {
            var licenseInfo = new LicenseInfoModel();

            // The try block below still runs after this placeholder. When LicenseFile is null,
            // Base64 decoding throws and the catch replaces the placeholder with one whose
            // ActivatedDate is null.
            if (string.IsNullOrWhiteSpace(fileInfo.LicenseFile) || string.IsNullOrWhiteSpace(fileInfo.LicenseKey))
            {
                TraiceLog(string.Format("INVALID: KEY:{0}", fileInfo.LicenseKey));
                licenseInfo = new LicenseInfoModel()
                {
                    ActivatedDate = new DateTime(),
                    ExpireDate = "",
                    LicenseKey = fileInfo.LicenseKey,
                    Product = new LicenseFileProduct { Title = "Unknown", Name = "Unknown", Description = "Unknown" },
                    ProductCode = "",
                    Channels = 0,
                    LicenseStatus = LicenseClientStatus.Expired.ToString(),
                    RequestCode = "",
                    ActivationCode = "",
                    LicenseType = "Unknown",
                };
            }

            try
            {
                byte[] encryptedByte = System.Convert.FromBase64String(fileInfo.LicenseFile);
                string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, encryptedByte);
                if (! string.IsNullOrWhiteSpace(fileContents))
                {
                    var fileModel = fileContents.FromJson<LicenseFileModel>();
                    if (fileModel != null)
                    {
                        LicenseDecodeInfo licenseDecodeInfo;
                        LicenseWebAPI.Controllers.Models.RequestCodeModel requestCodeModel;
                        LicenseWebAPI.Controllers.Models.ActiveCodeDecodeInfo activeCodeDecodeInfo;
                        LicenseFileModelValidationEx(fileModel, lsSystemInfo, out licenseDecodeInfo, out requestCodeModel, out activeCodeDecodeInfo);

                        // The status is written back to fileInfo and follows the activation code's
                        // expiry, not the file's ExpireDate.
                        fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                        if (activeCodeDecodeInfo.ExpireDate > DateTime.UtcNow)
                        {
                            fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                        }

                        licenseInfo = new LicenseInfoModel()
                        {
                            ActivatedDate = fileModel.ActivatedDate,
                            ExpireDate = activeCodeDecodeInfo.ExpireTypeId == (int)enumExpireType.Lifetime ? "Lifetime" : (fileModel.ExpireDate.HasValue ? fileModel.ExpireDate.Value.ToShortDateString() : ""),
                            LicenseKey = fileModel.LicenseKey,
                            Product = fileModel.Product,
                            ProductCode = fileModel.ProductCode,
                            Channels = activeCodeDecodeInfo.Channels,
                            LicenseStatus = fileInfo.LicenseStatus,
                            RequestCode = fileModel.RequestCode,
                            ActivationCode = fileModel.ActivationCode,
                            LicenseType = ((LicenseClientType)activeCodeDecodeInfo.LicenseTypeId).ToString(),
                        };
                    }
                }
                else
                {
                    // Decryption gave blank text, so an Unknown placeholder with Expired status is
                    // returned.
                    licenseInfo = new LicenseInfoModel()
                    {
                        ActivatedDate = null,
                        ExpireDate = "",
                        LicenseKey = fileInfo.LicenseKey,
                        Product = new LicenseFileProduct { Title = "Unknown", Name = "Unknown", Description = "Unknown" },
                        ProductCode = "",
                        Channels = 0,
                        LicenseStatus = LicenseClientStatus.Expired.ToString(),
                        RequestCode = "",
                        ActivationCode = "",
                        LicenseType = "Unknown",
                    };
                }
            }
            catch (Exception ex)
            {
                TraiceLog(ex.ToString());
                TraiceLog(string.Format("INVALID: KEY:{0}", fileInfo.LicenseKey));
                licenseInfo = new LicenseInfoModel()
                {
                    ActivatedDate = null,
                    ExpireDate = "",
                    LicenseKey = fileInfo.LicenseKey,
                    Product = new LicenseFileProduct { Title = "Unknown", Name = "Unknown", Description = "Unknown" },
                    ProductCode = "",
                    Channels = 0,
                    LicenseStatus = LicenseClientStatus.Expired.ToString(),
                    RequestCode = "",
                    ActivationCode = "",
                    LicenseType = "Unknown",
                };
            }
            return licenseInfo;
        }

        /// <summary>
        /// Creates or returns a local 30-day demo license for a product, with no server call. If a
        /// readable demo entry already exists, its stored dates are returned unchanged, so repeated
        /// calls do not extend the period. An unreadable entry is removed and a new license
        /// replaces it.
        /// </summary>
        public LicenseInfoResult GenerateDemoLicense(ProductInfoDto productInfoDto)
        {
            var resultModel = new LicenseInfoResult();

            if (productInfoDto == null)
            {
                var errorInfo = LicenseErrorHelper.GetInstance()[642];
                resultModel.Error = errorInfo.Error;
                resultModel.ErrorMessage = errorInfo.Description;
                return resultModel;
            }

            // The key and the activation code share the same text, and the request code is empty.
            // The product code is used as given, so product codes that differ only in case produce
            // different demo keys.
            var licenseKey = "DEMO-" + productInfoDto.ProductCode;

            var requestCode = "";
            var activationCode = "DEMO-" + productInfoDto.ProductCode;

            var createDate = DateTime.UtcNow;
            // The expiry is exactly 30 days after the UTC creation time: created at 10:00 on day
            // D, it expires at 10:00 on day D+30.
            var expireDate = createDate.AddDays(30);

            var masterFile = LicenseMasterFile.Create();
            // Matches any stored key that contains the demo key text, not only keys equal to it.
            var licenseFileInfo = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey.Contains(licenseKey));
            if (licenseFileInfo != null)
            {

                if (!string.IsNullOrWhiteSpace(licenseFileInfo.LicenseFile) && !string.IsNullOrWhiteSpace(licenseFileInfo.LicenseKey))
                {
                    try
                    {
                        byte[] encryptedByte = System.Convert.FromBase64String(licenseFileInfo.LicenseFile);
                        string fileContents = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, encryptedByte);
                        if (!string.IsNullOrWhiteSpace(fileContents))
                        {
                            var demoFileModel = fileContents.FromJson<LicenseFileModel>();
                            // The existing entry's status follows its stored ExpireDate against
                            // the current UTC time. A missing ExpireDate makes the lifted
                            // comparison false and gives Expired.
                            if (demoFileModel.ExpireDate > DateTime.UtcNow)
                            {
                                licenseFileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                            }
                            else
                            {
                                licenseFileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                            }
                            if (demoFileModel != null)
                            {
                                var fileModel = new LicenseInfoModel()
                                {
                                    ActivatedDate = demoFileModel.ActivatedDate,
                                    ExpireDate = (demoFileModel.ExpireDate.HasValue ? demoFileModel.ExpireDate.Value.ToShortDateString() : ""),
                                    LicenseKey = demoFileModel.LicenseKey,
                                    Product = demoFileModel.Product,
                                    ProductCode = demoFileModel.ProductCode,
                                    Channels = 1,
                                    LicenseStatus = licenseFileInfo.LicenseStatus,
                                    RequestCode = demoFileModel.RequestCode,
                                    ActivationCode = demoFileModel.ActivationCode,
                                    LicenseType = LicenseClientType.Demonstration.ToString(),
                                };
                                //DemoLicense 이미 생성되어 있음.
                                resultModel.LicenseInfo = fileModel;
                                return resultModel;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TraiceLog(ex.ToString());
                        TraiceLog(string.Format("INVALID: KEY:{0}", licenseFileInfo.LicenseKey));
                    }
                }

                // Reached when the existing demo entry could not be read; it is removed and the
                // change saved before the new entry is added.
                masterFile.Remove(licenseFileInfo);
                masterFile.Save();
            }

            var licenseFileModel = new LicenseFileModel();
            licenseFileModel.LicenseKey = licenseKey;
            licenseFileModel.LicenseId = "";
            // No machine code or request code is recorded, and the partner code comes from
            // LicenseClientDefine, so the demo file records no hardware binding.
            licenseFileModel.MachineCode = "";
            licenseFileModel.Partner = new LicenseFilePartner
            {
                Code = LicenseClientDefine.PartnerCode,
            };
            licenseFileModel.Product = new LicenseFileProduct
            {
                Title = productInfoDto.Title,
                Name = productInfoDto.Name,
                Description = productInfoDto.Description
            };
            licenseFileModel.ProductCode = productInfoDto.ProductCode;
            licenseFileModel.RequestCode = requestCode;
            licenseFileModel.ActivatedDate = createDate;
            licenseFileModel.ActivationCode = activationCode;
            licenseFileModel.CreateDate = createDate;
            licenseFileModel.ExpireDate = expireDate;

            string jsonString = licenseFileModel.ToJson();

            var encryptedBytes = SecureExtension.GetAesEncryptByteArray(SecureExtension.SecureKey, jsonString);


            LicenseFileInfo fileInfo = new LicenseFileInfo
            {
                LicenseKey = licenseKey,
                LicenseFile = System.Convert.ToBase64String(encryptedBytes),
                LicenseStatus = LicenseClientStatus.Activated.ToString(),
                ActiveMethod = LicenseActiveMethod.Manual,
            };

            // With the expiry 30 days ahead, this resolves to Activated at creation.
            fileInfo.LicenseStatus = LicenseClientStatus.Initialized.ToString();
            if (licenseFileModel.ExpireDate.HasValue)
            {
                fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                if (licenseFileModel.ExpireDate.Value < DateTime.UtcNow)
                {
                    fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                }
            }

            masterFile.Add(fileInfo);
            masterFile.Save();

            // The returned view is built directly, with one channel and the Demonstration type,
            // rather than by decoding the stored codes.
            var licInfo = new LicenseInfoModel()
            {
                ActivatedDate = licenseFileModel.ActivatedDate,
                ExpireDate = (licenseFileModel.ExpireDate.HasValue ? licenseFileModel.ExpireDate.Value.ToShortDateString() : ""),
                LicenseKey = licenseFileModel.LicenseKey,
                Product = licenseFileModel.Product,
                ProductCode = licenseFileModel.ProductCode,
                Channels = 1,
                LicenseStatus = fileInfo.LicenseStatus,
                RequestCode = licenseFileModel.RequestCode,
                ActivationCode = licenseFileModel.ActivationCode,
                LicenseType = LicenseClientType.Demonstration.ToString(),
            };

            resultModel.LicenseInfo = licInfo;

            return resultModel;
        }


        static void DebugLog(string txt)
        {
        }

        /// <summary>
        /// Writes to the System.Diagnostics trace listeners with a fixed bracketed prefix, so these
        /// lines can be picked out of the trace output.
        /// </summary>
        static void TraiceLog(string txt)
        {
            Trace.WriteLine("[ClientManageProcess]" + txt);
        }
    }
}
