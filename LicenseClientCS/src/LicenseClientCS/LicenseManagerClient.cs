/*
 * Manages software licenses on the client. It calls the license web API, decodes and checks
 * license keys, request codes and activation codes offline, and keeps licenses in a local master
 * file. Host, Username, Password and UriScheme are the only instance state. Every server operation
 * other than the nonce calls first requests a nonce, then builds a second client from the nonce's
 * ClientId and ClientSecret for the real request. Keys are upper-cased, decoded with LicenseHelper
 * and checked for creation date, product and partial-id agreement before an activation request or
 * manual activation. Stored entries hold AES-encrypted JSON in Base64, which the conversion
 * helpers turn back into LicenseInfoModel, and each change to the master file is followed by Save.
 */
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Dto;
using LicenseWebAPI.Local;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;

namespace LicenseClientCS
{
    /// <summary>
    /// The only instance state is the connection data. Each method that touches stored licenses
    /// opens its own LicenseMasterFile through Create, so no stored license is held in this object
    /// between calls.
    /// </summary>
    class LicenseManagerClient : IDisposable
    {
        /// <summary>
        /// Every LicenseWebAPIClient.Create call in this class reads this at call time. SetHost and
        /// SetConnectionSetting change it for later requests.
        /// </summary>
        string Host { get; set; }
        /// <summary>
        /// Username and Password are sent only on the nonce request. The follow-up request of each
        /// operation authenticates with the ClientId and ClientSecret that the nonce returned.
        /// GetLicenses ignores both and sends empty strings.
        /// </summary>
        string Username { get; set; }
        string Password { get; set; }
        /// <summary>
        /// Passed unchanged as the last argument of every client created here. The setter stores
        /// any string, including null or an unsupported scheme, without checking it.
        /// </summary>
        public string UriScheme
        {
            get { return _UriScheme; }
            set
            {
                _UriScheme = value;
            }
        }
        /// <summary>
        /// HTTPS is the default. The constructor overwrites this with its own argument, which also
        /// defaults to "https".
        /// </summary>
        private string _UriScheme = Uri.UriSchemeHttps;
        /// <summary>
        /// Credentials start empty. Calls that pass Username and Password rely on
        /// SetConnectionSetting having been called first.
        /// </summary>
        public LicenseManagerClient(string host, string uriScheme = "https")
        {
            Host = host;
            Username = "";
            Password = "";

            // The field is written directly, so the Uri.UriSchemeHttps initializer only lasts
            // until this line. A caller that passes null explicitly leaves the scheme null.
            _UriScheme = uriScheme;
        }
        /// <summary>
        /// Holds no unmanaged resources; web clients are created per call and not kept.
        /// </summary>
        public void Dispose()
        {
        }
        /// <summary>
        /// Replaces the host and both credentials together without contacting anything. The new
        /// values are read from the next server call onward. A client already built from an earlier
        /// nonce is not affected.
        /// </summary>
        public void SetConnectionSetting(string host, string username, string password)
        {
            Host = host;
            Username = username;
            Password = password;
        }
        /// <summary>
        /// Changes only the host. Username, Password and UriScheme keep their current values.
        /// </summary>
        public void SetHost(string host)
        {
            Host = host;
        }
        /// <summary>
        /// Turns a stored entry into display data using only the request and activation codes. It
        /// skips the machine, serial and partial-id checks made by LicenseFileModelValidationEx. It
        /// returns null at the first stage that yields nothing, and it overwrites x.LicenseStatus
        /// as a side effect.
        /// </summary>
        static readonly Func<LicenseFileInfo, LicenseInfoModel> ToLicenseInfo = x =>
        {

            byte[] licenseFile;
            string nonDecodeString;
            LicenseFileModel fileModel;
            RequestCodeModel requestCodeModel;
            ActiveCodeDecodeInfo activeCodeDecodeInfo;


            // Convert.FromBase64String throws on malformed text rather than returning null. The
            // emptiness check below only catches an empty string.
            licenseFile = Convert.FromBase64String(x.LicenseFile);

            // An empty LicenseFile string decodes to a zero-length array and ends here with null,
            // before any decryption is attempted.
            if (licenseFile == null || licenseFile.Length == 0)
                return null;

            // The Base64 string, not the decoded bytes, is passed to the string overload of the
            // decryption. The byte array above serves only as a format and emptiness check.
            nonDecodeString = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, x.LicenseFile);

            if (string.IsNullOrWhiteSpace(nonDecodeString))
                return null;

            // JSON that deserializes to null also gives null. The caller gets the same null from
            // every failed stage and cannot tell which one failed.
            fileModel = nonDecodeString.FromJson<LicenseFileModel>();
            if (fileModel == null)
                return null;

            // The request code is decoded first because DecodeActivationCode takes the decoded
            // request model as its second argument. An activation code cannot be read without it.
            var helper = new LicenseHelper();
            requestCodeModel = helper.DecodeRequestCode(fileModel.RequestCode);
            if (requestCodeModel == null)
                return null;

            activeCodeDecodeInfo = helper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);
            if (activeCodeDecodeInfo == null)
                return null;


            // Status is derived from the activation code's expiry, not from the file's ExpireDate.
            // The two can disagree if the file was edited.
            x.LicenseStatus = LicenseClientStatus.Expired.ToString();
            // The comparison is strictly greater, so an expiry equal to the current instant counts
            // as Expired. The value is compared with UtcNow and is therefore read as UTC. For
            // example, an expiry at tomorrow's 00:00 gives Activated today and Expired the day
            // after.
            if (activeCodeDecodeInfo.ExpireDate > DateTime.UtcNow)
            {
                x.LicenseStatus = LicenseClientStatus.Activated.ToString();
            }

            // ExpireDate text is "Lifetime" when the activation code's expire type is Lifetime.
            // Otherwise it is the file's date in the current culture's short date format, or empty
            // when the file has none. LicenseType casts the numeric id to LicenseClientType, and
            // an id with no matching member prints as its digits.
            return new LicenseInfoModel
            {
                ActivatedDate = fileModel.ActivatedDate,
                ExpireDate = activeCodeDecodeInfo.ExpireTypeId == (int)enumExpireType.Lifetime ? "Lifetime" : fileModel.ExpireDate.HasValue ? fileModel.ExpireDate.Value.ToShortDateString() : "",
                LicenseKey = fileModel.LicenseKey,
                Product = fileModel.Product,
                ProductCode = fileModel.ProductCode,
                Channels = activeCodeDecodeInfo.Channels,
                LicenseStatus = x.LicenseStatus,
                RequestCode = fileModel.RequestCode,
                ActivationCode = fileModel.ActivationCode,
                LicenseType = ((LicenseClientType)activeCodeDecodeInfo.LicenseTypeId).ToString()
            };
        };
        /// <summary>
        /// This is the same mapping as ToLicenseInfo, but it also runs the full validation against
        /// the supplied system info. Any validation exception is logged to the console and turns
        /// into null instead of propagating.
        /// </summary>
        static readonly Func<LicenseFileInfo, IEnumerable<NameParameter>, LicenseInfoModel> ToLicenseInfoEx = (x, sysInfos) =>
        {

            byte[] licenseFile;
            string nonDecodeString;
            LicenseFileModel fileModel;
            LicenseDecodeInfo licenseDecodeInfo;
            RequestCodeModel requestCodeModel;
            ActiveCodeDecodeInfo activeCodeDecodeInfo;


            // These decode steps sit outside the try block. A FormatException from malformed
            // Base64, or an exception thrown by decryption or parsing, therefore reaches the
            // caller instead of being logged and turned into null.
            licenseFile = Convert.FromBase64String(x.LicenseFile);

            if (licenseFile == null || licenseFile.Length == 0)
                return null;

            nonDecodeString = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, x.LicenseFile);

            if (string.IsNullOrWhiteSpace(nonDecodeString))
                return null;

            fileModel = nonDecodeString.FromJson<LicenseFileModel>();
            if (fileModel == null)
                return null;

            try
            {
                // The out values are reused below for the status and the display fields, so each
                // code is decoded only once here. A throw from any check goes straight to the
                // catch block.
                LicenseFileModelValidationEx(fileModel, sysInfos, out licenseDecodeInfo, out requestCodeModel, out activeCodeDecodeInfo);

                // Status is written only after validation passes, so a rejected entry keeps its
                // previous LicenseStatus.
                x.LicenseStatus = LicenseClientStatus.Expired.ToString();
                if (activeCodeDecodeInfo.ExpireDate > DateTime.UtcNow)
                {
                    x.LicenseStatus = LicenseClientStatus.Activated.ToString();
                }

                return new LicenseInfoModel
                {
                    ActivatedDate = fileModel.ActivatedDate,
                    ExpireDate = activeCodeDecodeInfo.ExpireTypeId == (int)enumExpireType.Lifetime ? "Lifetime" : fileModel.ExpireDate.HasValue ? fileModel.ExpireDate.Value.ToShortDateString() : "",
                    LicenseKey = fileModel.LicenseKey,
                    Product = fileModel.Product,
                    ProductCode = fileModel.ProductCode,
                    Channels = activeCodeDecodeInfo.Channels,
                    LicenseStatus = x.LicenseStatus,
                    RequestCode = fileModel.RequestCode,
                    ActivationCode = fileModel.ActivationCode,
                    LicenseType = ((LicenseClientType)activeCodeDecodeInfo.LicenseTypeId).ToString()
                };
            }
            catch (Exception)
            {
                // fileModel cannot be null here, because the try is entered only after the null
                // check above. Only the key is logged, not the exception itself.
                Console.WriteLine("INVALID: KEY:{0}", fileModel.LicenseKey);
            }

            return null;
        };
        /// <summary>
        /// Builds display data from an already decrypted model. Only the codes are decoded here, so
        /// callers must validate first if they need the machine checks.
        /// </summary>
        static LicenseInfoModel AsLicenseInfo(LicenseFileModel fileModel)
        {
            // Uses the same two-stage decode as ToLicenseInfo. It returns null if either code
            // fails to decode, so callers that read fields of the result must handle null.
            var helper = new LicenseHelper();
            RequestCodeModel requestCodeModel = helper.DecodeRequestCode(fileModel.RequestCode);
            if (requestCodeModel == null)
                return null;

            ActiveCodeDecodeInfo activeCodeDecodeInfo = helper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);
            if (activeCodeDecodeInfo == null)
                return null;

            // The status is kept in a local rather than written onto a LicenseFileInfo, so unlike
            // ToLicenseInfo this method changes no input object.
            string licenseStatus = LicenseClientStatus.Expired.ToString();
            if (activeCodeDecodeInfo.ExpireDate > DateTime.UtcNow)
            {
                licenseStatus = LicenseClientStatus.Activated.ToString();
            }

            return new LicenseInfoModel
            {
                ActivatedDate = fileModel.ActivatedDate,
                ExpireDate = activeCodeDecodeInfo.ExpireTypeId == (int)enumExpireType.Lifetime ? "Lifetime" : fileModel.ExpireDate.HasValue ? fileModel.ExpireDate.Value.ToShortDateString() : "",
                LicenseKey = fileModel.LicenseKey,
                Product = fileModel.Product,
                ProductCode = fileModel.ProductCode,
                Channels = activeCodeDecodeInfo.Channels,
                LicenseStatus = licenseStatus,
                RequestCode = fileModel.RequestCode,
                ActivationCode = fileModel.ActivationCode,
                LicenseType = ((LicenseClientType)activeCodeDecodeInfo.LicenseTypeId).ToString()
            };
        }
        public LicenseEntireResourceResult GetLicenses(string productCode = "")
        {
            // Returned as it stands only when the nonce request fails. On success it is replaced
            // by the server's result.
            LicenseEntireResourceResult result = new LicenseEntireResourceResult();

            // The nonce is requested with empty credentials. The returned ClientId and
            // ClientSecret then authenticate the actual request.
            var nonceResult = LicenseWebAPIClient.Create(Host, "", "", LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();
            // Any non-zero nonce Error ends the call. ResultUtil.Copy is applied from the nonce
            // result onto the empty result, which is then returned. No exception is thrown here,
            // unlike GetLicenseProducts and LicenseCreate.
            if (nonceResult.Error != 0)
            {
                ResultUtil.Copy(nonceResult, result);
                return result;
            }

            // The productCode argument is not forwarded; an empty string is always sent.
            result = LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getLicenseEntireResponse("");

            return result;
        }

        /// <summary>
        /// Builds the offline QR activation query for a license key. It performs the same key
        /// checks as online activation but makes no server call. Every rejection throws with
        /// message 112 rather than returning an error result.
        /// </summary>
        public static string GetQRCodeQuery(string licenseKey)
        {
            // Whitespace-only text counts as blank, so a key of spaces throws here before any
            // LicenseHelper is created.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            // Upper-casing happens before decoding and before K is set. A key typed in lower case
            // therefore produces the same query as its upper-case form.
            licenseKey = licenseKey.ToUpper();
            var helper = new LicenseHelper();
            // DecodeLicenseKey signals an unreadable key by returning null, and the next check
            // turns that null into an exception.
            LicenseDecodeInfo licenseDecodeInfo = helper.DecodeLicenseKey(licenseKey);
            if (licenseDecodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            // Keys whose decoded creation time is before 2020-01-01, or more than one day after
            // the current UTC time, are treated as malformed. The one-day margin tolerates clock
            // skew between the issuer and this machine. The same window is applied in every method
            // that decodes a key.
            if (licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }


            // The request info is built from the decoded key, not from the raw string. A null
            // result means no request info could be produced for this key.
            RequestInfo requestInfo = helper.EncodeRequestCode(licenseDecodeInfo);
            if (requestInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            // RequestInfo is serialized to JSON before encryption, so whoever reads Q must decrypt
            // it with SecureKey and then parse JSON.
            string json = requestInfo.ToJson();

            QRLicenseActiveRequest request = new QRLicenseActiveRequest();
            request.K = licenseKey;
            // Q holds the AES-encrypted request JSON and K holds the upper-cased key, so a scanner
            // can read the key without decrypting Q.
            request.Q = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, json);

            string inputPayload = "";
            string qrString = request.ToJson();

            // The JSON is Base64-encoded so the QR query carries only Base64 characters. The '='
            // padding is then moved out of the value by the loop below.
            string qrCode = Convert.ToBase64String(Encoding.UTF8.GetBytes(qrString));

            int paddingCount = 0;
            inputPayload = qrCode;

            // Trailing '=' padding is stripped and its count appended as one digit, so a Base64
            // text of "ABCDEF==" becomes "v=ABCDEF2". The reader must strip the final digit and
            // append that many '=' before decoding. Each pass takes a prefix of qrCode one shorter
            // than the current payload, so the count is 0, 1 or 2.
            while (inputPayload.EndsWith("="))
            {
                inputPayload = qrCode.Substring(0, inputPayload.Length - 1);
                paddingCount++;
            }

            // The result is a query fragment of the form "v=<payload><padding count>". It has no
            // leading '?' or '&', so the caller supplies the separator.
            return String.Format("v={0}{1}", inputPayload, paddingCount);
        }

        /// <summary>
        /// Uses the stored Username and Password, which are empty unless SetConnectionSetting was
        /// called.
        /// </summary>
        public GetNonceResult getNonce()
        {
            // This is a single request. Its ClientId and ClientSecret are what the other
            // operations pass to their second client. A caller building its own follow-up request
            // should check Error first, as those methods do.
            return LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();
        }


        //──────────────────────────────────────────────────────────
        public async Task<GetNonceResult> getNonceAsync()
        {
            // Awaits the client's asynchronous nonce request with the same inputs as getNonce. Its
            // result must likewise be checked for a non-zero Error before ClientId is used.
            return await LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonceAsync();
        }

        public LicenseProductResult GetLicenseProducts(string productCode)
        {
            // The check throws before any network traffic. Message 728 is also used by
            // LicenseCreate for a blank product name.
            if (string.IsNullOrWhiteSpace(productCode))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(728));
            }

            // Every server operation is two requests: one for a nonce, then a second client built
            // from the nonce's ClientId and ClientSecret.
            var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();

            // Any non-zero nonce Error stops the operation with an exception before the second
            // client is built.
            if (nonceResult.Error != 0)
            {
                // Only the message text looked up for the nonce's error number goes into the
                // exception. The number itself is not passed to LicenseScriptException.
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonceResult.Error));
            }

            // The second client is built from the nonce credentials, not from Username and
            // Password. Its result, including any server error, is returned without further
            // checks.
            return LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).GetLicenseProducts(productCode);
        }


        //──────────────────────────────────────────────────────────
        public async Task<LicenseProductResult> GetLicenseProductsAsync(string productCode)
        {
            if (string.IsNullOrWhiteSpace(productCode))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(728));
            }

            // Both requests are awaited in order. The second client cannot be built until the
            // nonce's ClientId and ClientSecret are known.
            var nonceResult = await LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonceAsync();

            if (nonceResult.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonceResult.Error));
            }


            return await LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).GetLicenseProductsAsync(productCode);
        }

        //──────────────────────────────────────────────────────────
        public LicenseCreateResult LicenseCreate(string productName)
        {
            // A blank name throws 728 before the nonce is fetched, so invalid input causes no
            // server traffic.
            if (string.IsNullOrWhiteSpace(productName))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(728));
            }

            var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();

            if (nonceResult.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonceResult.Error));
            }

            // The server's result is returned unchanged, and this method adds no check of its
            // Error.
            return LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseCreate(productName);
        }

        //──────────────────────────────────────────────────────────
        public async Task<LicenseCreateResult> LicenseCreateAsync(string productName)
        {
            if (string.IsNullOrWhiteSpace(productName))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(728));
            }


            // Here the nonce request is awaited. LicenseActiveAsync and the async remove and
            // verify methods fetch their nonce synchronously.
            var nonceResult = await LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonceAsync();

            if (nonceResult.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonceResult.Error));
            }

            return await LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseCreateAsync(productName);
        }

        //──────────────────────────────────────────────────────────
        public LicenseInfoResult LicenseActive(string licenseKey, string productCode)
        {
            // Argument errors throw, while problems found after decoding the key are returned in
            // the result, so callers need to handle both. A blank key gives message 112.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            // A blank product code throws message 642, the same number that is returned later when
            // the key's product does not match.
            if (string.IsNullOrWhiteSpace(productCode))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(642));
            }

            // The key is upper-cased once here. The same value is sent to the server and is used
            // to pick the matching file from the response.
            licenseKey = licenseKey.ToUpper();

            LicenseInfoResult result = new LicenseInfoResult();

            var helper = new LicenseHelper();
            // A key that cannot be decoded is reported in the result as TheInputStringIsNotValid
            // rather than thrown, unlike GetQRCodeQuery.
            LicenseDecodeInfo licenseDecodeInfo = helper.DecodeLicenseKey(licenseKey);
            if (licenseDecodeInfo == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            if (licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // The key must belong to the product the caller expects. This is checked before any
            // network call.
            if (licenseDecodeInfo.ProductCode != productCode)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[642];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // EncodeRequestCode turns the decoded key into the request info whose JSON is sent to
            // the server. A null result is reported as 3047.
            RequestInfo requestInfo = helper.EncodeRequestCode(licenseDecodeInfo);
            if (requestInfo == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[3047];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // A nonce failure throws, while the key-format failures above are returned in the
            // result.
            var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();

            // The nonce is requested only after all local checks pass, so a bad key is reported
            // without any network request.
            if (nonceResult.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonceResult.Error));
            }

            string requestString = requestInfo.ToJson();

            LicenseActiveRequest request = new LicenseActiveRequest();
            request.LicenseKey = licenseKey;
            // Only the request JSON is encrypted with SecureKey. LicenseKey is set beside it in
            // its upper-cased form.
            request.RequestString = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, requestString);

            // The second client, built from the nonce credentials, performs the activation
            // request.
            var licenseActiveResult = LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseActive(request);
            // The server's error fields are copied first, so a server failure is returned
            // unchanged. A success with no matching file is turned into error 642 below.
            ResultUtil.Copy(licenseActiveResult, result);
            // An Error of 0 does not guarantee a usable file. The branches below turn a missing
            // list, a missing entry or a blank file into 642.
            if (licenseActiveResult.Error == 0)
            {
                if (licenseActiveResult.LicenseActive == null)
                {
                    var errorMessage = LicenseErrorHelper.GetInstance()[642];
                    result.Error = errorMessage.Error;
                    result.ErrorMessage = errorMessage.Description;
                }
                else
                {
                    // The server may return several files. Only the one whose key equals the
                    // upper-cased input is used.
                    var foundFile = licenseActiveResult.LicenseActive.FirstOrDefault(x => x.LicenseKey == licenseKey);
                    // An entry for this key whose LicenseFile is blank is treated the same as no
                    // entry at all.
                    if (foundFile == null || string.IsNullOrWhiteSpace(foundFile.LicenseFile))
                    {
                        var errorMessage = LicenseErrorHelper.GetInstance()[642];
                        result.Error = errorMessage.Error;
                        result.ErrorMessage = errorMessage.Description;
                    }
                    else
                    {
                        byte[] licenseFile = Convert.FromBase64String(foundFile.LicenseFile);

                        // The server's LicenseFile is decrypted in its Base64 form, matching how
                        // ToLicenseInfo reads it later in this branch.
                        var jsonString = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, foundFile.LicenseFile);

                        var licenseFileModel = jsonString.FromJson<LicenseFileModel>();

                        // This info is built only to produce the returned LicenseInfo. This method
                        // does not add it to the master file or call Save.
                        LicenseFileInfo fileInfo = new LicenseFileInfo();
                        fileInfo.LicenseKey = foundFile.LicenseKey;
                        fileInfo.LicenseFile = foundFile.LicenseFile;
                        fileInfo.LicenseStatus = foundFile.LicenseStatus;
                        // Internet marks an entry obtained from a server response.
                        // ManualLicenseActive and GenerateDemoLicense use Manual, and
                        // LicenseFileAdd uses File.
                        fileInfo.ActiveMethod = LicenseActiveMethod.Internet;

                        // For example, an ExpireDate of yesterday gives Expired and one of next
                        // week gives Activated.
                        if (licenseFileModel.ExpireDate.HasValue)
                        {
                            fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                            if (licenseFileModel.ExpireDate.Value < DateTime.UtcNow)
                            {
                                fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                            }
                        }

                        // ToLicenseInfo recomputes the status from the activation code, so the
                        // status set above only survives if decoding fails.
                        result.LicenseInfo = ToLicenseInfo(fileInfo);
                    }
                }
            }

            return result;
        }


        //──────────────────────────────────────────────────────────
        public async Task<LicenseInfoResult> LicenseActiveAsync(string licenseKey, string productCode)
        {
            // The checks and error numbers match LicenseActive. A blank key throws 112 and a blank
            // product code throws 642.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            if (string.IsNullOrWhiteSpace(productCode))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(642));
            }

            licenseKey = licenseKey.ToUpper();


            LicenseInfoResult result = new LicenseInfoResult();
            var helper = new LicenseHelper();
            // Key checks run before any network call and are reported in the result, not thrown.
            LicenseDecodeInfo licenseDecodeInfo = helper.DecodeLicenseKey(licenseKey);
            if (licenseDecodeInfo == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            if (licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            if (licenseDecodeInfo.ProductCode != productCode)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[642];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // Null request info is again reported as 3047 in the result.
            RequestInfo requestInfo = helper.EncodeRequestCode(licenseDecodeInfo);
            if (requestInfo == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[3047];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // The nonce request here is synchronous even in the async method; only the activation
            // call is awaited.
            var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();

            if (nonceResult.Error != 0)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(nonceResult.Error));
            }

            string requestString = requestInfo.ToJson();

            LicenseActiveRequest request = new LicenseActiveRequest();
            request.LicenseKey = licenseKey;
            request.RequestString = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, requestString);


            // Only this activation request is awaited. Its result is processed the same way as in
            // the synchronous method, apart from the starting status below.
            var licenseActiveResult = await LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseActiveAsync(request);
  
            // The server outcome is copied onto the result first, so a non-zero server Error is
            // returned without the 642 mapping below.
            ResultUtil.Copy(licenseActiveResult, result);
            if (licenseActiveResult.Error == 0)
            {
                if (licenseActiveResult.LicenseActive == null)
                {
                    var errorMessage = LicenseErrorHelper.GetInstance()[642];
                    result.Error = errorMessage.Error;
                    result.ErrorMessage = errorMessage.Description;
                }
                else
                {
                    // The match is an exact string comparison with the upper-cased key. A key
                    // returned by the server in another case is not found, and 642 follows.
                    var foundFile = licenseActiveResult.LicenseActive.FirstOrDefault(x => x.LicenseKey == licenseKey);
                    if (foundFile == null || string.IsNullOrWhiteSpace(foundFile.LicenseFile))
                    {
                        var errorMessage = LicenseErrorHelper.GetInstance()[642];
                        result.Error = errorMessage.Error;
                        result.ErrorMessage = errorMessage.Description;
                    }
                    else
                    {
                        byte[] licenseFile = Convert.FromBase64String(foundFile.LicenseFile);

                        // Decrypted here only to read ExpireDate for the provisional status.
                        var jsonString = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, foundFile.LicenseFile);

                        var licenseFileModel = jsonString.FromJson<LicenseFileModel>();

                        LicenseFileInfo fileInfo = new LicenseFileInfo();
                        fileInfo.LicenseKey = foundFile.LicenseKey;
                        fileInfo.LicenseFile = foundFile.LicenseFile;
                        fileInfo.LicenseStatus = foundFile.LicenseStatus;
                        fileInfo.ActiveMethod = LicenseActiveMethod.Internet;

                        // This async path starts from Initialized before applying the expiry,
                        // unlike the synchronous path, which keeps the server's status when there
                        // is no ExpireDate.
                        fileInfo.LicenseStatus = LicenseClientStatus.Initialized.ToString();
                        if (licenseFileModel.ExpireDate.HasValue)
                        {
                            fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                            if (licenseFileModel.ExpireDate.Value < DateTime.UtcNow)
                            {
                                // For example, an ExpireDate one day in the past gives Expired.
                                // With no ExpireDate at all, the status stays Initialized.
                                fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                            }
                        }

                        // ToLicenseInfo returns null when the stored codes do not decode.
                        // LicenseInfo is then null while Error keeps the value copied from the
                        // server.
                        result.LicenseInfo = ToLicenseInfo(fileInfo);
                    }
                }
            }

            return result;
        }

        //──────────────────────────────────────────────────────────
        public LicenseResult GetRequestCode(string licenseKey)
        {
            // Works offline: no nonce or server call is made in this method. A blank key throws
            // 112, and later failures are returned in the result.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            licenseKey = licenseKey.ToUpper();
            LicenseResult result = new LicenseResult();
            var helper = new LicenseHelper();
            // There is no product-code check here, unlike LicenseActive. Any decodable key inside
            // the creation-date window yields a request code.
            LicenseDecodeInfo licenseDecodeInfo = helper.DecodeLicenseKey(licenseKey);
            if (licenseDecodeInfo == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            if (licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // The result carries 3047 when no request info can be produced.
            RequestInfo requestInfo = helper.EncodeRequestCode(licenseDecodeInfo);
            if (requestInfo == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[3047];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // This is the code the user passes on to obtain an activation code.
            // ManualLicenseActive later needs the same value back.
            result.Value = requestInfo.RequestCode;

            return result;
        }

        //──────────────────────────────────────────────────────────
        public LicenseInfoResult ManualLicenseActive(string licenseKey, string requestCode, string activationCode, ProductInfoDto productInfoDto)
        {
            // Input problems are returned in this result rather than thrown, unlike the argument
            // checks in LicenseActive.
            LicenseInfoResult result = new LicenseInfoResult();

            // Any of the three codes being blank gives 638. The product info is checked separately
            // and gives 642.
            if (string.IsNullOrWhiteSpace(licenseKey) ||
                string.IsNullOrWhiteSpace(requestCode) ||
                string.IsNullOrWhiteSpace(activationCode))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[638];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            if (productInfoDto == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[642];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // Codes are compared in upper case, so the user may enter them in any case.
            licenseKey = licenseKey.ToUpper();
            requestCode = requestCode.ToUpper();
            activationCode = activationCode.ToUpper();


            // A key already present in the master file is refused, so manual activation never
            // overwrites an entry. The file-import path replaces entries instead.
            LicenseMasterFile masterFile = LicenseMasterFile.Create();

            // SingleOrDefault throws if the master file already holds the same key twice. Add must
            // therefore keep keys unique.
            var foundFile = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == licenseKey);

            // An existing entry stops activation before any decoding. Even an expired stored
            // license must be removed before the same key can be activated manually again.
            if (foundFile != null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheLicenseRoleAlreadyExists];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }


            var helper = new LicenseHelper();
            LicenseDecodeInfo licenseDecodeInfo = helper.DecodeLicenseKey(licenseKey);
            if (licenseDecodeInfo == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            if (licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // The key's product must equal the dto's ProductCode. The dto also supplies the Title,
            // Name and Description written into the stored record.
            if (licenseDecodeInfo.ProductCode != productInfoDto.ProductCode)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[642];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // The request code typed by the user is decoded, not regenerated, so it must agree
            // with this key. The product and partial-id checks below compare the two.
            RequestCodeModel requestCodeModel = helper.DecodeRequestCode(requestCode);
            if (requestCodeModel == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[645];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }


            // The activation code is decoded against the request model. A null result means it
            // cannot be read for this request and is reported as 1143.
            ActiveCodeDecodeInfo activeCodeDecodeInfo = helper.DecodeActivationCode(activationCode, requestCodeModel);
            if (activeCodeDecodeInfo == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[1143];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // The activation date may be at most one day earlier than the key's creation time. For
            // example, a key created on the 10th accepts activation codes dated from the 9th
            // onward.
            if (activeCodeDecodeInfo.ActiveDate < licenseDecodeInfo.Created.AddDays(-1))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[1143];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // The request code must carry the same product code as the key. A mismatch gives 645,
            // the number also used for the request-code partial-id, machine and serial checks that
            // follow.
            if (licenseDecodeInfo.ProductCode != requestCodeModel.ProductCode)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[645];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // The first two bytes of btPartialId link the key, the request code and the activation
            // code together. Any mismatch means the codes were issued for a different key.
            if (licenseDecodeInfo.btPartialId[0] != requestCodeModel.btPartialId[0]
                      || licenseDecodeInfo.btPartialId[1] != requestCodeModel.btPartialId[1])
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[645];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // A partial-id mismatch with the activation code reports 642, not the 645 used for the
            // request code.
            if (licenseDecodeInfo.btPartialId[0] != activeCodeDecodeInfo.btPartialId[0]
                      || licenseDecodeInfo.btPartialId[1] != activeCodeDecodeInfo.btPartialId[1])
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[642];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }


            // The interface list is read fresh on each call, so the check reflects the interfaces
            // present when activation runs.
            IEnumerable<NameParameter> systemInfos = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();

            // Only the machine code is upper-cased. Interface values are compared exactly as
            // NetworkUtil returns them, first as they are and then with separators removed.
            var machineCode = requestCodeModel.MachineCode.ToUpper();

            // The machine code matches if it equals an interface value exactly, or equals one with
            // '-' and ':' removed. For example, a value "00-1A-2B-3C-4D-5E" matches the machine
            // code "001A2B3C4D5E". SingleOrDefault throws if two interfaces report the same value.
            if (systemInfos.SingleOrDefault(x => x.Value == machineCode) == null)
            {
               
                // This fallback comparison runs only after the exact match fails. Each interface
                // value has '-' and ':' removed before Contains is checked.
                if (!systemInfos.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode))
                {
                    var errorMessage = LicenseErrorHelper.GetInstance()[645];
                    result.Error = errorMessage.Error;
                    result.ErrorMessage = errorMessage.Description;
                    return result;
                }

                
            }

            // ByteDeviceIds, when non-empty, overrides the OS serial number, so the serial check
            // uses the same device identity that is sent to the server.
            string deviceSN = HardwareInfo.GetOSSerialNumber();
            if (LicenseEnvironment.ByteDeviceIds.Count > 0)
            {
                // The device id bytes are read as UTF-8 text. This is the value whose last three
                // characters are compared below.
                deviceSN = Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
            }

            // Only the last three characters of the device serial are compared with
            // TargetSerialNo. For example, a serial "XYZ12345" must carry "345". This needs a
            // serial of at least three characters, or Substring throws.
            if (deviceSN.Substring(deviceSN.Length - 3, 3) != requestCodeModel.TargetSerialNo)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[645];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // The stored record combines three sources. The key, partner code, product code and
            // creation date come from the decoded key; the title and names come from the dto; the
            // activation and expiry dates come from the activation code. LicenseId is left empty.
            LicenseFileModel model = new LicenseFileModel();
            model.LicenseKey = licenseKey;
            model.LicenseId = "";
            // The stored machine code is the one carried by the request code, not a value read
            // from this machine.
            model.MachineCode = requestCodeModel.MachineCode;
            model.Partner = new LicenseFilePartner { Code = licenseDecodeInfo.PartnerCode };
            model.Product = new LicenseFileProduct { Title = productInfoDto.Title, Name = productInfoDto.Name, Description = productInfoDto.Description };
            model.ProductCode = licenseDecodeInfo.ProductCode;
            model.RequestCode = requestCode;
            model.ActivatedDate = activeCodeDecodeInfo.ActiveDate;
            model.ActivationCode = activationCode;
            model.CreateDate = licenseDecodeInfo.Created;
            model.ExpireDate = activeCodeDecodeInfo.ExpireDate;

            string modelString = model.ToJson();
            // The record is AES-encrypted and then Base64-encoded. This is the same form that
            // ToLicenseInfo, GetLicenseInfo and the remove methods decode from LicenseFile.
            string encString = Convert.ToBase64String(SecureExtension.GetAesEncryptByteArray(SecureExtension.SecureKey, modelString));


            // RequestCode and ActivationCode stay inside the encrypted record. LicenseRemove later
            // reads them from there to ask the server to release the license.
            LicenseFileInfo fileInfo = new LicenseFileInfo();
            fileInfo.LicenseKey = licenseKey;
            fileInfo.LicenseFile = encString;
            fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
            // Manual separates these entries from Internet entries made by LicenseActive and File
            // entries made by LicenseFileAdd. GenerateDemoLicense also uses Manual.
            fileInfo.ActiveMethod = LicenseActiveMethod.Manual;

            // The Activated status set just above is overwritten here. The final status depends
            // only on ExpireDate: no date gives Initialized, a future date gives Activated, and a
            // past date gives Expired.
            fileInfo.LicenseStatus = LicenseClientStatus.Initialized.ToString();
            if (model.ExpireDate.HasValue)
            {
                fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();

                if (model.ExpireDate.Value < DateTime.UtcNow)
                {
                    fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                }
            }


            // Save must follow Add, or the new entry exists only in this in-memory instance.
            masterFile.Add(fileInfo);

            masterFile.Save();

            // ToLicenseInfo recomputes the status from the activation code's ExpireDate and writes
            // it back onto fileInfo. The value returned can therefore differ from the one just
            // saved.
            result.LicenseInfo = ToLicenseInfo(fileInfo);

            return result;
        }
        /// <summary>
        /// This variant takes the machine's identity from the caller's list. It reads the serial
        /// from the entry named "SerialNumber" and not from HardwareInfo. Each failed check throws
        /// LicenseScriptException. The return value is always true, so success is signalled by the
        /// absence of an exception.
        /// </summary>
        static bool LicenseFileModelValidationEx(LicenseFileModel fileModel, IEnumerable<NameParameter> systemInfos, out LicenseDecodeInfo licenseDecodeInfo, out RequestCodeModel requestCodeModel, out ActiveCodeDecodeInfo activeCodeDecodeInfo)
        {

            // The checks run in a fixed order and stop at the first failure: key, creation window,
            // request code, activation code, activation date, product, partial ids, and finally
            // machine code and serial.
            var helper = new LicenseHelper();
            licenseDecodeInfo = helper.DecodeLicenseKey(fileModel.LicenseKey);
            if (licenseDecodeInfo == null)
            {
                // Messages come from named errors rather than numbers. The exception carries only
                // the description text.
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            if (licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            requestCodeModel = helper.DecodeRequestCode(fileModel.RequestCode);
            if (requestCodeModel == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }


            activeCodeDecodeInfo = helper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);
            if (activeCodeDecodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.SpecifyValidActivationCode].Description);
            }

            // This uses the same one-day allowance as ManualLicenseActive: an activation dated
            // more than a day before the key's creation is rejected.
            if (activeCodeDecodeInfo.ActiveDate < licenseDecodeInfo.Created.AddDays(-1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.SpecifyValidActivationCode].Description);
            }

            if (licenseDecodeInfo.ProductCode != requestCodeModel.ProductCode)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }

            if (licenseDecodeInfo.btPartialId[0] != requestCodeModel.btPartialId[0]
                || licenseDecodeInfo.btPartialId[1] != requestCodeModel.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }

            // A partial-id mismatch with the activation code throws NoProductAvailable. The
            // request-code mismatches throw TheRequestCodeIsNotValid.
            if (licenseDecodeInfo.btPartialId[0] != activeCodeDecodeInfo.btPartialId[0]
                || licenseDecodeInfo.btPartialId[1] != activeCodeDecodeInfo.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.NoProductAvailable].Description);
            }

            // With an empty list, both the machine-code and serial checks are skipped entirely.
            // This lets validation run when no system info was collected.
            if (systemInfos.Count() > 0)
            {
                // The machine code is matched first exactly and then against values with '-' and
                // ':' removed, as in ManualLicenseActive.
                var machineCode = requestCodeModel.MachineCode.ToUpper();

                if (systemInfos.SingleOrDefault(x => x.Value == machineCode) == null)
                {

                    if (!systemInfos.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode))
                    {
                        throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
                    }


                }

                // An entry named "SerialNumber" must exist whenever the list is non-empty.
                // Otherwise deviceSN is null and the next line throws.
                var deviceSN = systemInfos.SingleOrDefault(x => x.Name == "SerialNumber");


                // A Value shorter than three characters makes Substring throw
                // ArgumentOutOfRangeException rather than LicenseScriptException.
                if (deviceSN.Value.Substring(deviceSN.Value.Length - 3, 3) != requestCodeModel.TargetSerialNo)
                {
                    throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
                }
            }

            // The callers in this class discard this value. Reaching this line is what signals
            // success.
            return true;
        }


        //──────────────────────────────────────────────────────────
        static bool LicenseFileModelValidation(LicenseFileModel fileModel, out LicenseDecodeInfo licenseDecodeInfo, out RequestCodeModel requestCodeModel, out ActiveCodeDecodeInfo activeCodeDecodeInfo)
        {

            // The order of checks matches LicenseFileModelValidationEx, but the machine identity
            // comes from this computer: NetworkUtil for the interfaces, and HardwareInfo or
            // ByteDeviceIds for the serial.
            var helper = new LicenseHelper();
            licenseDecodeInfo = helper.DecodeLicenseKey(fileModel.LicenseKey);
            if (licenseDecodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            if (licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            requestCodeModel = helper.DecodeRequestCode(fileModel.RequestCode);
            if (requestCodeModel == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }


            activeCodeDecodeInfo = helper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);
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

            if (licenseDecodeInfo.btPartialId[0] != requestCodeModel.btPartialId[0]
                || licenseDecodeInfo.btPartialId[1] != requestCodeModel.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }

            if (licenseDecodeInfo.btPartialId[0] != activeCodeDecodeInfo.btPartialId[0]
                || licenseDecodeInfo.btPartialId[1] != activeCodeDecodeInfo.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.NoProductAvailable].Description);
            }

            // Interfaces are read at validation time. An imported file therefore passes only on a
            // machine with a matching interface, unless no interfaces are reported.
            IEnumerable<NameParameter> systemInfos = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();


            // When no interfaces are reported, the machine-code check is skipped, but the serial
            // check below still applies.
            if (systemInfos.Count() > 0)
            {
                var machineCode = requestCodeModel.MachineCode.ToUpper();

                if (systemInfos.SingleOrDefault(x => x.Value == machineCode) == null)
                {

                    if (!systemInfos.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode))
                    {
                        throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
                    }


                }
            }

            // The serial is chosen as in ManualLicenseActive: ByteDeviceIds as UTF-8 text when
            // non-empty, otherwise the OS serial number.
            string deviceSN = HardwareInfo.GetOSSerialNumber();
            if (LicenseEnvironment.ByteDeviceIds.Count > 0)
            {
                deviceSN = Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
            }

            // Unlike in the Ex variant, this check is not guarded by the interface count and runs
            // on every validation.
            if (deviceSN.Substring(deviceSN.Length - 3, 3) != requestCodeModel.TargetSerialNo)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheRequestCodeIsNotValid].Description);
            }

            return true;
        }

        //──────────────────────────────────────────────────────────
        public LicenseInfoResult LicenseFileAdd(string filePath)
        {
            // Error 812 covers a blank path, a missing file, and contents that decrypt or parse to
            // nothing. Exceptions are reported with their own HResult and message.
            LicenseInfoResult result = new LicenseInfoResult();

            if (string.IsNullOrWhiteSpace(filePath))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[812];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            // File.Exists also returns false for a path it cannot access, so an unreadable
            // location gives 812 as well.
            if (!File.Exists(filePath))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[812];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            LicenseFileInfo fileInfo = null;
            LicenseFileModel fileModel = null;

            try
            {
                using (var fs = File.OpenRead(filePath))
                {
                    long fileLength = fs.Length;
                    // A zero-length file skips decryption and leaves fileModel null, which gives
                    // 812 below.
                    if (fileLength > 0)
                    {
                        using (var br = new BinaryReader(fs))
                        {
                            // The cast to int limits the file to 2 GB. License files are expected
                            // to be far smaller.
                            byte[] licenseFileBytes = br.ReadBytes((int)fileLength);
                            // The file bytes are decrypted as they are, so a license file on disk
                            // holds the raw encrypted bytes. Master-file entries hold those same
                            // bytes in Base64.
                            string jsonString = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, licenseFileBytes);
                            if (!string.IsNullOrWhiteSpace(jsonString))
                            {
                                // JSON that parses to null leaves fileModel null, and the check
                                // after the reader block turns that into 812.
                                fileModel = jsonString.FromJson<LicenseFileModel>();
                                if (fileModel != null)
                                {
                                    LicenseDecodeInfo licenseDecodeInfo;
                                    RequestCodeModel requestCodeInfo;
                                    ActiveCodeDecodeInfo activeCodeDecodeInfo;


                                    // Validation throws on failure, which jumps to the catch
                                    // block. Nothing is written to the master file unless every
                                    // check passes.
                                    LicenseFileModelValidation(fileModel, out licenseDecodeInfo, out requestCodeInfo, out activeCodeDecodeInfo);

                                    fileInfo = new LicenseFileInfo();
                                    fileInfo.LicenseKey = fileModel.LicenseKey;
                                    // The raw file bytes are stored as Base64, so the entry
                                    // decrypts the same way as entries produced by activation.
                                    fileInfo.LicenseFile = Convert.ToBase64String(licenseFileBytes);
                                    // The status starts as Initialized and changes only when the
                                    // file has an ExpireDate. For example, an ExpireDate of last
                                    // month gives Expired.
                                    fileInfo.LicenseStatus = LicenseClientStatus.Initialized.ToString();

                                    if (fileModel.ExpireDate.HasValue)
                                    {
                                        fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                                        if (fileModel.ExpireDate.Value < DateTime.UtcNow)
                                        {
                                            fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                        }
                                    }

                                    fileInfo.ActiveMethod = LicenseActiveMethod.File;

                                    // The master file is opened only after validation has
                                    // succeeded.
                                    LicenseMasterFile masterFile = LicenseMasterFile.Create();

                                    // Unlike manual activation, an import replaces an existing
                                    // entry with the same key. Delete then Add keeps the key
                                    // unique in the master file.
                                    var foundFile = masterFile.SingleOrDefault(x => x.LicenseKey == fileModel.LicenseKey);

                                    if (foundFile != null)
                                    {
                                        masterFile.Delete(foundFile);
                                    }

                                    masterFile.Add(fileInfo);

                                    masterFile.Save();

                                    // AsLicenseInfo derives status from the activation code. It is
                                    // overwritten with the status computed from the file's
                                    // ExpireDate so that the result matches what was saved.
                                    result.LicenseInfo = AsLicenseInfo(fileModel);

                                    result.LicenseInfo.LicenseStatus = fileInfo.LicenseStatus;
                                }
                            }
                        }
                    }

                    // An empty file, an empty decryption or JSON that parses to null all end here
                    // with error 812.
                    if (fileModel == null)
                    {
                        var errorMessage = LicenseErrorHelper.GetInstance()[812];
                        result.Error = errorMessage.Error;
                        result.ErrorMessage = errorMessage.Description;
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception is written to the console before it is reduced to its HResult
                // and message.
                Console.WriteLine(ex);

                // Error then holds the exception's HResult, not a number from LicenseErrorHelper,
                // and LicenseInfo stays unset.
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
            }

            return result;
        }


        //──────────────────────────────────────────────────────────
        public LicenseResult LicenseRemove(string licenseKey)
        {
            // A blank key throws. A key that is not stored is treated as already removed.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            licenseKey = licenseKey.ToUpper();

            LicenseResult result = new LicenseResult();

            LicenseMasterFile masterFile = LicenseMasterFile.Create();

            // SingleOrDefault throws if the key appears twice. The comparison uses the upper-cased
            // key.
            var foundFile = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == licenseKey);

            if (foundFile == null)
            {
                // Nothing was stored, so the new result is returned without any error being set.
                return result;
            }


            if (!string.IsNullOrWhiteSpace(foundFile.LicenseFile))
            {

                // The stored Base64 string is decrypted and parsed. A null model leads to local
                // deletion further down.
                var licenseFileModel = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, foundFile.LicenseFile).FromJson<LicenseFileModel>();

                if (licenseFileModel != null)
                {
                    bool isRemove = false;

                    // A license without an ExpireDate is not treated as expired here and goes on
                    // to the server release.
                    if (licenseFileModel.ExpireDate.HasValue)
                    {
                        // The comparison is against today's date at UTC midnight. A license
                        // expiring earlier today is therefore not yet considered expired and still
                        // goes through the server release.
                        if (licenseFileModel.ExpireDate.Value < DateTime.UtcNow.Date)
                        {
                            isRemove = true;
                        }
                    }

                    // Expired licenses are dropped locally without contacting the server.
                    if (isRemove)
                    {
                        // Expired entries are removed by key without a server call, and the result
                        // carries no error.
                        masterFile.Delete(licenseKey);
                        masterFile.Save();
                    }
                    else
                    {
                        // Entries without both a request code and an activation code cannot be
                        // identified to the server, so they are deleted locally only.
                        if (!string.IsNullOrWhiteSpace(licenseFileModel.RequestCode) && !string.IsNullOrWhiteSpace(licenseFileModel.ActivationCode))
                        {
                            // When both codes are present, the server is asked to release the
                            // activation before the entry is deleted.
                            var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();

                            if (nonceResult.Error == 0)
                            {
                                // The key, request code and activation code sent are those read
                                // from the stored record, not the caller's argument.
                                var removeResult = LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseRemove(licenseFileModel.LicenseKey, licenseFileModel.RequestCode, licenseFileModel.ActivationCode);

                                // Error 14 from the server is treated the same as success, and the
                                // local entry is deleted.
                                if (removeResult.Error == 0 || removeResult.Error == 14)
                                {
                                    masterFile.Delete(licenseKey);
                                    masterFile.Save();
                                }
                                else
                                {
                                    // On any other server error, the entry stays in the master
                                    // file and the server's outcome is returned to the caller.
                                    ResultUtil.Copy(removeResult, result);
                                }
                            }
                            else
                            {
                                // If no nonce can be obtained, the entry is still deleted locally
                                // and the result reports success. The server is never told of the
                                // removal.
                                masterFile.Delete(licenseKey);
                                masterFile.Save();
                            }
                        }
                        else
                        {
                            masterFile.Delete(licenseKey);
                            masterFile.Save();
                        }
                    }


                }
                else
                {
                    // An entry whose contents do not parse is deleted without contacting the
                    // server.
                    masterFile.Delete(licenseKey);

                    masterFile.Save();
                }
            }
            else
            {
                // An entry with a blank LicenseFile has nothing to send to the server and is
                // deleted locally.
                masterFile.Delete(licenseKey);
                masterFile.Save();
            }
            // The result carries an error only when the server answered the release with something
            // other than 0 or 14.
            return result;
        }


        //──────────────────────────────────────────────────────────
        public async Task<LicenseResult> LicenseRemoveAsync(string licenseKey)
        {
            // This follows the same decision tree as LicenseRemove. Only the server release is
            // awaited; the nonce request runs synchronously.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            licenseKey = licenseKey.ToUpper();

            LicenseResult result = new LicenseResult();

            LicenseMasterFile masterFile = LicenseMasterFile.Create();

            // Looks up the upper-cased key. A missing entry returns an empty result, as in
            // LicenseRemove.
            var foundFile = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == licenseKey);

            if (foundFile == null)
            {
                return result;
            }


            if (!string.IsNullOrWhiteSpace(foundFile.LicenseFile))
            {

                var licenseFileModel = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, foundFile.LicenseFile).FromJson<LicenseFileModel>();

                if (licenseFileModel != null)
                {
                    bool isRemove = false;

                    if (licenseFileModel.ExpireDate.HasValue)
                    {
                        // Expiry is compared with today's UTC date at midnight, as in
                        // LicenseRemove.
                        if (licenseFileModel.ExpireDate.Value < DateTime.UtcNow.Date)
                        {
                            isRemove = true;
                        }
                    }

                    if (isRemove)
                    {
                        masterFile.Delete(licenseKey);
                        masterFile.Save();
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(licenseFileModel.RequestCode) && !string.IsNullOrWhiteSpace(licenseFileModel.ActivationCode))
                        {
                            var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();

                            if (nonceResult.Error == 0)
                            {
                                var removeResult = await LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseRemoveAsync(licenseFileModel.LicenseKey, licenseFileModel.RequestCode, licenseFileModel.ActivationCode);

                                // Errors 0 and 14 both delete the entry locally. Other errors keep
                                // the entry and are copied into the result.
                                if (removeResult.Error == 0 || removeResult.Error == 14)
                                {
                                    masterFile.Delete(licenseKey);
                                    masterFile.Save();
                                }
                                else
                                {
                                    ResultUtil.Copy(removeResult, result);
                                }
                            }
                            else
                            {
                                // A failed nonce still deletes the entry locally, and the result
                                // reports no error.
                                masterFile.Delete(licenseKey);
                                masterFile.Save();
                            }
                        }
                        else
                        {
                            masterFile.Delete(licenseKey);
                            masterFile.Save();
                        }
                    }


                }
                else
                {
                    // Contents that do not parse are deleted locally without a server call.
                    masterFile.Delete(licenseKey);

                    masterFile.Save();
                }
            }
            else
            {
                // With a blank LicenseFile the entry is deleted locally only.
                masterFile.Delete(licenseKey);
                masterFile.Save();
            }
            return result;
        }
        //──────────────────────────────────────────────────────────
        public LicenseResult LicenseRemoveForce(string licenseKey)
        {
            // A blank key throws 112. Unlike LicenseRemove, a key that is not stored is reported
            // as TheInputStringIsNotValid.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            licenseKey = licenseKey.ToUpper();

            LicenseResult result = new LicenseResult();

            LicenseMasterFile masterFile = LicenseMasterFile.Create();

            var foundFile = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == licenseKey);

            if (foundFile == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }


            // With a blank LicenseFile the server is skipped and the entry is deleted below.
            if (!string.IsNullOrWhiteSpace(foundFile.LicenseFile))
            {

                // No expiry check is made here. Even an expired license is offered to the server
                // for release when both codes exist.
                var licenseFileModel = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, foundFile.LicenseFile).FromJson<LicenseFileModel>();

                // A null model from FromJson would make this line throw, because there is no null
                // check before the fields are read.
                if (!string.IsNullOrWhiteSpace(licenseFileModel.RequestCode) && 
                    !string.IsNullOrWhiteSpace(licenseFileModel.ActivationCode))
                {
                    var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();

                    // A failed nonce is silent: no error is set, and deletion still follows.
                    if (nonceResult.Error == 0)
                    {
                        var removeResult = LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseRemove(licenseFileModel.LicenseKey, licenseFileModel.RequestCode, licenseFileModel.ActivationCode);

                        // The server's outcome is copied into the result but does not decide
                        // whether the entry is deleted.
                        ResultUtil.Copy(removeResult, result);
                    }
                }
            }

            // Runs after the server call whether or not it succeeded, which is what makes this
            // variant forced.
            masterFile.Delete(licenseKey);
            masterFile.Save();

            // The result can report a server error even though the local entry is already gone.
            return result;
        }
        //──────────────────────────────────────────────────────────
        public async Task<LicenseResult> LicenseRemoveForceAsync(string licenseKey)
        {
            // Behaves like LicenseRemoveForce. Only the server release is awaited.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            licenseKey = licenseKey.ToUpper();

            LicenseResult result = new LicenseResult();

            LicenseMasterFile masterFile = LicenseMasterFile.Create();

            var foundFile = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == licenseKey);

            // A key that is not stored is an error here too, as in the synchronous forced removal.
            if (foundFile == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }

            if (!string.IsNullOrWhiteSpace(foundFile.LicenseFile))
            {
                var licenseFileModel = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, foundFile.LicenseFile).FromJson<LicenseFileModel>();

                if (!string.IsNullOrWhiteSpace(licenseFileModel.RequestCode) &&
                    !string.IsNullOrWhiteSpace(licenseFileModel.ActivationCode))
                {
                    // The nonce is fetched synchronously even in this async method.
                    var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();


                    if (nonceResult.Error == 0)
                    {
                        var removeResult = await LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseRemoveAsync(licenseFileModel.LicenseKey, licenseFileModel.RequestCode, licenseFileModel.ActivationCode);

                        ResultUtil.Copy(removeResult, result);

                    }
                }

            }

            // The entry is deleted whatever the server returned.
            masterFile.Delete(licenseKey);
            masterFile.Save();

            return result;
        }

        //──────────────────────────────────────────────────────────
        public LicenseInfoGetResult LicenseVerify(string licenseKey)
        {
            // The result is created before the key check, but a blank key still throws instead of
            // being reported in it.
            LicenseInfoGetResult result = new LicenseInfoGetResult();

            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            licenseKey = licenseKey.ToUpper();

            LicenseMasterFile masterFile = LicenseMasterFile.Create();

            // Only licenses already stored in the master file can be verified.
            var foundFile = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == licenseKey);

            if (foundFile == null)
            {
                // A key that is not stored is reported as TheInputStringIsNotValid.
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }


            // A stored entry without file contents gives CouldNotFindTheActivationDetails without
            // contacting the server.
            if (string.IsNullOrWhiteSpace(foundFile.LicenseFile))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.CouldNotFindTheActivationDetails];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;

            }

            var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();

            // The nonce outcome is copied first, so a nonce failure is returned as this method's
            // result.
            ResultUtil.Copy(nonceResult, result);
            // On success the stored Base64 LicenseFile is sent as it is. Nothing is decrypted or
            // checked locally.
            if (nonceResult.Error == 0)
            {
                // The server's result replaces the whole object, so the fields copied from the
                // nonce are discarded on success.
                result = LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseVerify(foundFile.LicenseFile);
            }

            return result;
        }

        //──────────────────────────────────────────────────────────
        public async Task<LicenseInfoGetResult> LicenseVerifyAsync(string licenseKey)
        {
            // Same flow as LicenseVerify. The nonce request is synchronous and only the
            // verification call is awaited.
            LicenseInfoGetResult result = new LicenseInfoGetResult();

            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(112));
            }

            licenseKey = licenseKey.ToUpper();

            LicenseMasterFile masterFile = LicenseMasterFile.Create();

            var foundFile = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey == licenseKey);

            if (foundFile == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }


            if (string.IsNullOrWhiteSpace(foundFile.LicenseFile))
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.CouldNotFindTheActivationDetails];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;

            }

            var nonceResult = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).getNonce();

            // A nonce failure reaches the caller through these copied fields.
            ResultUtil.Copy(nonceResult, result);
            if (nonceResult.Error == 0)
            {
                result = await LicenseWebAPIClient.Create(Host, nonceResult.ClientId, nonceResult.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, UriScheme).LicenseVerifyAsync(foundFile.LicenseFile);
            }

            return result;
        }
        //──────────────────────────────────────────────────────────
        LicenseInfoModel GetLicenseInfo(List<NameParameter> lsSystemInfo, LicenseFileInfo fileInfo)
        {
            // Starts as an empty model. It is returned unchanged when the decrypted JSON parses to
            // null.
            LicenseInfoModel licenseInfoModel = new LicenseInfoModel();

            // Execution does not return here. The try below still runs and may replace this
            // placeholder.
            if (string.IsNullOrWhiteSpace(fileInfo.LicenseFile) || string.IsNullOrWhiteSpace(fileInfo.LicenseKey))
            {
                Console.WriteLine("INVALID: KEY:{0}", fileInfo.LicenseKey);
                licenseInfoModel = new LicenseInfoModel
                {
                    ActivatedDate = default(DateTime),
                    ExpireDate = "",
                    LicenseKey = fileInfo.LicenseKey,
                    Product = new LicenseFileProduct { Name = "", Title = "", Description = "" },
                    ProductCode = "",
                    Channels = 0,
                    LicenseStatus = fileInfo.LicenseStatus,
                    RequestCode = "",
                    ActivationCode = "",
                    LicenseType = LicenseClientType.Unknown.ToString()
                };
            }

            try
            {
                // A null LicenseFile throws here, and the catch builds an Unknown-type model
                // instead.
                byte[] licenseFile = Convert.FromBase64String(fileInfo.LicenseFile);
                // Here the decoded bytes are passed to the byte-array overload, unlike
                // ToLicenseInfo, which passes the Base64 string.
                string jsonString = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, licenseFile);

                if (!string.IsNullOrWhiteSpace(jsonString))
                {

                    LicenseFileModel fileModel = jsonString.FromJson<LicenseFileModel>();
                    if (fileModel != null)
                    {
                        LicenseDecodeInfo licenseDecodeInfo;
                        RequestCodeModel requestCodeModel;
                        ActiveCodeDecodeInfo activeCodeDecodeInfo;

                        // Uses the caller's system-info list. Passing an empty list skips the
                        // machine and serial checks.
                        LicenseFileModelValidationEx(fileModel, lsSystemInfo, out licenseDecodeInfo, out requestCodeModel, out activeCodeDecodeInfo);

                        // The status is written back onto the caller's fileInfo object as well as
                        // into the returned model.
                        fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                        if (activeCodeDecodeInfo.ExpireDate > DateTime.UtcNow)
                        {
                            fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                        }

                        // The field mapping matches ToLicenseInfo, including the Lifetime text and
                        // the enum cast for LicenseType.
                        licenseInfoModel = new LicenseInfoModel
                        {
                            ActivatedDate = fileModel.ActivatedDate,
                            ExpireDate = activeCodeDecodeInfo.ExpireTypeId == (int)enumExpireType.Lifetime ? "Lifetime" : fileModel.ExpireDate.HasValue ? fileModel.ExpireDate.Value.ToShortDateString() : "",
                            LicenseKey = fileModel.LicenseKey,
                            Product = fileModel.Product,
                            ProductCode = fileModel.ProductCode,
                            Channels = activeCodeDecodeInfo.Channels,
                            LicenseStatus = fileInfo.LicenseStatus,
                            RequestCode = fileModel.RequestCode,
                            ActivationCode = fileModel.ActivationCode,
                            LicenseType = ((LicenseClientType)activeCodeDecodeInfo.LicenseTypeId).ToString()
                        };
                    }
                }
                else
                {
                    // Decryption that yields blank text gives a model with the key and stored
                    // status but no product data.
                    licenseInfoModel = new LicenseInfoModel
                    {
                        ActivatedDate = null,
                        ExpireDate = "",
                        LicenseKey = fileInfo.LicenseKey,
                        Product = new LicenseFileProduct(),
                        ProductCode = "",
                        Channels = 0,
                        LicenseStatus = fileInfo.LicenseStatus,
                        RequestCode = "",
                        ActivationCode = "",
                        LicenseType = LicenseClientType.Unknown.ToString()
                    };
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a validation throw, is logged together with the key and
                // replaced by an Unknown-type model that keeps the entry's stored status.
                Console.WriteLine(ex);
                Console.WriteLine("INVALID: KEY:{0}", fileInfo.LicenseKey);
                licenseInfoModel = new LicenseInfoModel
                {
                    ActivatedDate = null,
                    ExpireDate = "",
                    LicenseKey = fileInfo.LicenseKey,
                    Product = new LicenseFileProduct(),
                    ProductCode = "",
                    Channels = 0,
                    LicenseStatus = fileInfo.LicenseStatus,
                    RequestCode = "",
                    ActivationCode = "",
                    LicenseType = LicenseClientType.Unknown.ToString()
                };
            }
            return licenseInfoModel;
        }
        /// <summary>
        /// Returns the existing demo license for the product if it still decodes. Otherwise it
        /// replaces it with a new 30-day demo whose key and activation code are both
        /// "DEMO-&lt;ProductCode&gt;". Each call after expiry issues a fresh 30 days, because an
        /// expired but readable demo is returned as-is only while it still decodes.
        /// </summary>
        public LicenseInfoResult GenerateDemoLicense(ProductInfoDto productInfoDto)
        {
            LicenseInfoResult result = new LicenseInfoResult();
            // A null dto gives 642 in the result, the same number ManualLicenseActive uses for
            // this case.
            if (productInfoDto == null)
            {
                var errorMessage = LicenseErrorHelper.GetInstance()[642];
                result.Error = errorMessage.Error;
                result.ErrorMessage = errorMessage.Description;
                return result;
            }
            // The key depends only on ProductCode, so each product has a single demo entry.
            string licenseKey = $"DEMO-{productInfoDto.ProductCode}";


            // RequestCode stays empty. LicenseRemove therefore deletes a demo entry locally
            // without a server call, since it needs both codes to contact the server.
            string requestCode = "";
            string activationCode = $"DEMO-{productInfoDto.ProductCode}";

            // One UtcNow reading serves as ActivatedDate, CreateDate and the base of the expiry,
            // so all three agree.
            DateTime activatedDate = DateTime.UtcNow;
            // The demo ends 30 days after creation in UTC. For example, a demo created on 1 March
            // at 10:00 UTC expires on 31 March at 10:00 UTC.
            DateTime expireDate = activatedDate.AddDays(30);

            LicenseMasterFile masterFile = LicenseMasterFile.Create();
            // Contains rather than equality is used, so any key containing "DEMO-<code>" matches.
            // Two such entries would make SingleOrDefault throw.
            var foundFile = masterFile.GetEnumerable().SingleOrDefault(x => x.LicenseKey.Contains(licenseKey));

            if (foundFile != null)
            {
                // An entry with a blank file or key skips reading and falls through to removal and
                // regeneration.
                if (!string.IsNullOrWhiteSpace(foundFile.LicenseFile) && !string.IsNullOrWhiteSpace(foundFile.LicenseKey))
                {
                    try
                    {
                        byte[] licenseFile = Convert.FromBase64String(foundFile.LicenseFile);
                        // The stored Base64 is decoded first and the bytes are passed to the
                        // byte-array decrypt, as in GetLicenseInfo.
                        string jsonString = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, licenseFile);
                        if (!string.IsNullOrWhiteSpace(jsonString))
                        {
                            LicenseFileModel fileModel = jsonString.FromJson<LicenseFileModel>();

                            // A null ExpireDate compares as false and is reported as Expired.
                            if (fileModel.ExpireDate > DateTime.UtcNow)
                            {
                                // For example, a demo created 10 days ago has 20 days left and is
                                // reported as Activated. One created 31 days ago is reported as
                                // Expired and is still returned.
                                foundFile.LicenseStatus = LicenseClientStatus.Activated.ToString();
                            }
                            else
                            {
                                foundFile.LicenseStatus = LicenseClientStatus.Expired.ToString();
                            }

                            if (fileModel != null)
                            {
                                // The returned model uses a fixed Channels value of 1 and the
                                // Demonstration type rather than decoding the stored codes.
                                LicenseInfoModel licenseInfoModel = new LicenseInfoModel
                                {
                                    ActivatedDate = fileModel.ActivatedDate,
                                    ExpireDate = fileModel.ExpireDate == null ? "" : fileModel.ExpireDate.Value.ToShortDateString(),
                                    LicenseKey = fileModel.LicenseKey,
                                    Product = fileModel.Product,
                                    ProductCode = fileModel.ProductCode,
                                    Channels = 1,
                                    LicenseStatus = foundFile.LicenseStatus,
                                    RequestCode = fileModel.RequestCode,
                                    ActivationCode = fileModel.ActivationCode,
                                    LicenseType = LicenseClientType.Demonstration.ToString()
                                };
                                // A readable stored demo is returned without Save. Its updated
                                // status is set only on the in-memory entry.
                                result.LicenseInfo = licenseInfoModel;
                                return result;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // After a failure, execution falls through to removal of the entry and
                        // creation of a new demo.
                        Console.WriteLine(ex);
                        Console.WriteLine("INVALID: KEY:{0}", foundFile.LicenseKey);
                    }
                }
                // This is reached when the stored demo cannot be decoded. The unreadable entry is
                // removed before a new one is created, so the key stays unique.
                masterFile.Remove(foundFile);

                masterFile.Save();

            }


            LicenseFileModel model = new LicenseFileModel();
            model.LicenseKey = licenseKey;
            model.LicenseId = "";
            // MachineCode is empty, so the demo record is not tied to any network interface.
            model.MachineCode = "";
            // The partner code comes from LicenseClientDefine, not from a decoded key.
            model.Partner = new LicenseFilePartner { Code = LicenseClientDefine.PartnerCode };
            model.Product = new LicenseFileProduct { Title = productInfoDto.Title, Name = productInfoDto.Name, Description = productInfoDto.Description };
            model.ProductCode = productInfoDto.ProductCode;
            model.RequestCode = requestCode;
            model.ActivatedDate = activatedDate;
            model.ActivationCode = activationCode;
            model.CreateDate = activatedDate;
            model.ExpireDate = expireDate;

            string modelString = model.ToJson();
            // The record is encrypted and Base64-encoded the same way as manual activation
            // records.
            string encString = Convert.ToBase64String(SecureExtension.GetAesEncryptByteArray(SecureExtension.SecureKey, modelString));



            LicenseFileInfo fileInfo = new LicenseFileInfo();
            fileInfo.LicenseKey = licenseKey;
            fileInfo.LicenseFile = encString;
            fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
            // The demo is recorded as manually activated because no server is involved.
            fileInfo.ActiveMethod = LicenseActiveMethod.Manual;

            // The status is reset before the expiry check. With an expiry 30 days ahead, it ends
            // as Activated.
            fileInfo.LicenseStatus = LicenseClientStatus.Initialized.ToString();
            if (model.ExpireDate.HasValue)
            {
                fileInfo.LicenseStatus = LicenseClientStatus.Activated.ToString();

                if (model.ExpireDate.Value < DateTime.UtcNow)
                {
                    fileInfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                }
            }


            // Added after any unreadable demo was removed, so there is one entry per demo key.
            masterFile.Add(fileInfo);

            // Saved before the model is returned, so the demo persists even if the caller discards
            // the result.
            masterFile.Save();

            // Built directly from the new model. No request or activation code is decoded for a
            // demo.
            LicenseInfoModel licenseInfo = new LicenseInfoModel
            {
                ActivatedDate = model.ActivatedDate,
                ExpireDate = model.ExpireDate == null ? "" : model.ExpireDate.Value.ToShortDateString(),
                LicenseKey = model.LicenseKey,
                Product = model.Product,
                ProductCode = model.ProductCode,
                Channels = 1,
                LicenseStatus = fileInfo.LicenseStatus,
                RequestCode = model.RequestCode,
                ActivationCode = model.ActivationCode,
                LicenseType = LicenseClientType.Demonstration.ToString()
            };

            result.LicenseInfo = licenseInfo;

            return result;
        }
    }
}
