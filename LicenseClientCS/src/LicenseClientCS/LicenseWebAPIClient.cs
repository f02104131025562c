/*
 * Wraps a license web service behind one client object. Create normalizes the host and stores the
 * credentials and hardware identifiers. Each request method then builds a URI from UriScheme, Host
 * and a fixed api path, sends one request, and turns the reply or a network failure into a result
 * object carrying Error and ErrorMessage. Most operations come in two forms. The blocking form
 * uses HttpWebRequest Begin/End calls, where a ManualResetEvent holds the caller until a response
 * callback or a thread-pool timeout callback signals it. The async form uses a new HttpClient per
 * call. The static ConnectionTimeout is shared by every instance and feeds every request,
 * read/write and wait limit.
 */
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Utility.Debug;

namespace LicenseClientCS
{
    /// <summary>
    /// Holds the connection settings, credentials and identifier bytes for one license server. Each
    /// call builds its own request object from these, so one configured instance serves any number
    /// of calls.
    /// </summary>
    class LicenseWebAPIClient
    {
        /// <summary>
        /// Milliseconds, shared by all instances. The default 60 * 1000 is 60000 ms; the blocking
        /// methods double it to 120000 ms for their wait registrations, and the async methods turn
        /// it into 60 whole seconds.
        /// </summary>
        static int _ConnectionTimeout = 60 * 1000;

        /// <summary>
        /// Placed before "://" whenever a request URI is built. It defaults to https, and Create
        /// overwrites it with its uriScheme argument.
        /// </summary>
        string _UriScheme = Uri.UriSchemeHttps;

        /// <summary>
        /// Base address without a scheme, such as "server:8080/lic/". Create guarantees a trailing
        /// slash so relative api paths resolve beneath it.
        /// </summary>
        string Host { get; set; }
        /// <summary>
        /// Static, so a value set through any instance applies to every request created afterwards
        /// by every instance, including the second-stage wait registrations of the POST calls.
        /// </summary>
        public static int ConnectionTimeout
        {
            get
            {
                return LicenseWebAPIClient._ConnectionTimeout;
            }

            set
            {
                LicenseWebAPIClient._ConnectionTimeout = value;
            }
        }
        public string UriScheme
        {
            get
            {
                return _UriScheme;
            }

            set
            {
                _UriScheme = value;
            }
        }

        /// <summary>
        /// Sent as the ClientId header by the credentialed calls, and used as the user part of the
        /// Basic parameter.
        /// </summary>
        string Username { get; set; }
        /// <summary>
        /// Sent as the ClientSecret header by the credentialed calls, and used as the password part
        /// of the Basic parameter.
        /// </summary>
        string Password { get; set; }
        /// <summary>
        /// Holds at most six bytes, enforced by SetMachineCodeByteArray. The nonce calls send them
        /// hex-encoded as the mac query value.
        /// </summary>
        List<Byte> byteMachineCodes { get; set; }
        /// <summary>
        /// Holds every byte given to SetDeviceIdByteArray. The nonce calls send them hex-encoded as
        /// the deviceId query value.
        /// </summary>
        List<Byte> byteDeviceIds { get; set; }
        /// <summary>
        /// The constructor sets this to "Basic". GetAuthorizationParam yields a value only while it
        /// equals "Basic" exactly, case included.
        /// </summary>
        public string AuthType { get; set; }

        /// <summary>
        /// Returns AuthType unchanged, so it pairs with GetAuthorizationParam. For Username "u" and
        /// Password "p" the two give "Basic" and "dTpw".
        /// </summary>
        public string GetAuthScheme()
        {
            return AuthType;
        }

        /// <summary>
        /// Builds the Basic credential as Base64 of the ASCII bytes of "Username:Password". For
        /// example, "u" and "p" give "u:p", bytes 75 3A 70, encoded as "dTpw". Any other AuthType
        /// returns the empty string. Encoding.ASCII turns characters outside ASCII into '?', and a
        /// null Username or Password concatenates as empty text, giving ":p" or "u:".
        /// </summary>
        public string GetAuthorizationParam()
        {
            String Parameter = "";

            if (AuthType == "Basic")
            {
                Parameter = Convert.ToBase64String(Encoding.ASCII.GetBytes(Username + ":" + Password));
            }
            return Parameter;
        }

        /// <summary>
        /// Creates empty identifier lists so the nonce calls can hex-encode them even if no setter
        /// is ever called. Host, Username and Password stay null until Create assigns them.
        /// </summary>
        public LicenseWebAPIClient()
        {
            this.AuthType = "Basic";
            byteMachineCodes = new List<byte>();
            byteDeviceIds = new List<byte>();
        }

        /// <summary>
        /// Fills the private Host, Username and Password through an object initializer, which only
        /// code inside the class can do, then copies the identifier bytes through the two setters.
        /// A null host throws NullReferenceException at EndsWith. uriScheme defaults to "https",
        /// matching the field default.
        /// </summary>
        public static LicenseWebAPIClient Create(string host, string username, string password, IEnumerable<byte> btMacs, IEnumerable<byte> btDeviceIds, string uriScheme = "https")
        {

            if (!host.EndsWith("/"))
            {
                host = host + "/";
            }

            LicenseWebAPIClient item = new LicenseWebAPIClient()
            {
                Host = host,
                UriScheme = uriScheme,
                Password = password,
                Username = username
            };
            // Both setters clear their list first, so calling them again later replaces these
            // bytes rather than appending to them.
            item.SetMachineCodeByteArray(btMacs);
            item.SetDeviceIdByteArray(btDeviceIds);

            return item;
        }

        /// <summary>
        /// Keeps only the first six bytes. Eight bytes 01..08 store 01..06, three bytes store all
        /// three, and null or empty input leaves the list empty. Count() and ElementAt are
        /// evaluated against the sequence on each pass, so a lazily produced sequence is enumerated
        /// several times.
        /// </summary>
        public void SetMachineCodeByteArray(IEnumerable<byte> btArray)
        {
            this.byteMachineCodes.Clear();
            if (btArray != null && btArray.Count() > 0)
            {
                for (int i = 0; i < 6 && i < btArray.Count(); i++)
                {
                    this.byteMachineCodes.Add(btArray.ElementAt(i));
                }
            }
        }

        /// <summary>
        /// Unlike the machine code, no length limit applies and every byte is copied in order. Null
        /// or empty input leaves the list cleared.
        /// </summary>
        public void SetDeviceIdByteArray(IEnumerable<byte> btArray)
        {
            this.byteDeviceIds.Clear();
            if (btArray != null && btArray.Count() > 0)
            {
                this.byteDeviceIds.AddRange(btArray);
            }
        }

        /// <summary>
        /// Blocking GET to api/ping. The returned object carries information only in Error and
        /// ErrorMessage. When the call succeeds, it is the object constructed at the start.
        /// </summary>
        public LicenseResult getPing()
        {
            LicenseResult result = new LicenseResult();
            string method = "GET";
            string apiPath = "api/ping";
            string param = "";

            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            // WebRequest.Create returns an HttpWebRequest for http and https URIs. Another scheme
            // produces a different request type, and the cast then throws InvalidCastException on
            // the calling thread.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(combineUri.ToString());
            request.Method = method;
            // DefaultCredentials are the process user's credentials. They are offered only when
            // the server answers with an authentication challenge.
            request.Credentials = CredentialCache.DefaultCredentials;
            // This per-request certificate check accepts the server certificate only when the
            // platform reports SslPolicyErrors.None. A name mismatch or an untrusted chain
            // therefore fails the request, and the failure reaches the response callback as a
            // WebException.
            request.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(
                                delegate (
                                    object requestMessage,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    System.Net.Security.SslPolicyErrors sslErrors)
                                {
                                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                                });
            // Timeout applies to the synchronous GetResponse, and ReadWriteTimeout bounds stream
            // reads and writes. The asynchronous Begin calls used here are bounded instead by the
            // wait registered below, which is why that registration exists.
            request.Timeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ContinueTimeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ReadWriteTimeout = LicenseWebAPIClient.ConnectionTimeout;

            // Signalled by whichever callback ends the call, the response callback or the timeout
            // callback, while the caller blocks on it below. Because it is manual-reset, a second
            // Set after both callbacks run changes nothing.
            ManualResetEvent allDone = new ManualResetEvent(false);
            // BeginGetResponse starts the request and returns an IAsyncResult whose
            // AsyncWaitHandle is signalled on completion. The wait registered on that handle uses
            // ConnectionTimeout * 2, 120000 ms by default, with executeOnlyOnce true. Its callback
            // therefore runs once: with timedOut false on completion, or true if the limit passes
            // first. The request is passed as state to both callbacks.
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse((asyncResult) =>
            {
                // AsyncState is the request passed as the last argument of BeginGetResponse. The
                // callback needs it to call EndGetResponse.
                HttpWebRequest r = (HttpWebRequest)asyncResult.AsyncState;
                try
                {

                    // EndGetResponse throws WebException for transport failures, for non-success
                    // HTTP status codes (status ProtocolError) and for a request aborted by the
                    // timeout callback (status RequestCanceled).
                    HttpWebResponse _Response = (HttpWebResponse)r.EndGetResponse(asyncResult);
                    //取得網路資訊
                    using (Stream responseStream = _Response.GetResponseStream())
                    {
                        String UserAgent_Header = _Response.Headers["Server"];
                        //取得網路上的資料
                        using (StreamReader sr = new StreamReader(responseStream))
                        {
                            String resultStr = sr.ReadToEnd();
                        }

                    }
                    _Response.Close();
                }
                catch (WebException ex)
                {
                    // For ProtocolError, Error first holds the numeric WebExceptionStatus and is
                    // then replaced by the HTTP status code when a response is attached. A 404
                    // reply gives Error 404 and keeps the WebException message.
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;

                        if (ex.Response != null)
                        {
                            // Closing the error response releases the connection it holds.
                            HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
                            HttpStatusCode sCode = httpResponse.StatusCode;
                            result.Error = (int)sCode;
                            httpResponse.Close();
                        }
                    }
                    else if (ex.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                    }

                }
                catch (Exception ex)
                {
                    // Any other exception, for example one thrown while reading the body, maps to
                    // ErrorUnknown with the exception's message.
                    result.Error = (int)EmumLicenseError.ErrorUnknown;
                    result.ErrorMessage = ex.Message;

                }

                // Placed after the try so that every outcome of the response callback releases the
                // blocked caller.
                allDone.Set();

            }, request).AsyncWaitHandle, (state, timedOut) =>
            {

                // If the handle is signalled first, this runs with timedOut false and does
                // nothing. Otherwise the request is aborted, which makes the pending response
                // callback end with RequestCanceled.
                if (timedOut)
                {
                    HttpWebRequest r = state as HttpWebRequest;
                    if (r != null)
                    {
                        r.Abort();
                    }

                    result.Error = (int)EmumLicenseError.Timeout;
                    // The timeout text comes from the shared LicenseErrorHelper table, not from an
                    // exception. Every timeout in this class therefore reports the same message.
                    result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                    allDone.Set();
                }


            }, request, ConnectionTimeout * 2, true);
            // Blocks the calling thread with no limit of its own. The registered timeout is what
            // bounds this wait.
            allDone.WaitOne();
            request.Abort();
            request = null;
            // A successful ping returns the object created at the top, because the response
            // callback reads the body without storing anything in result.
            return result;
        }

        /// <summary>
        /// Blocking GET to api/getnonce that sends both identifier lists as uppercase hex. It
        /// returns the deserialized GetNonceResult, or the initial object with Error set when the
        /// call fails.
        /// </summary>
        public GetNonceResult getNonce()
        {
            GetNonceResult result = new GetNonceResult();
            string method = "GET";
            string apiPath = "api/getnonce";
            string param = "";

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // X2 writes two uppercase hex digits per byte, so bytes 00 1A 2B become "001A2B". An
            // empty list gives an empty value.
            parameters.Add("mac", string.Join("", this.byteMachineCodes.Select(x => x.ToString("X2"))));
            parameters.Add("deviceId", string.Join("", this.byteDeviceIds.Select(x => x.ToString("X2"))));


            // Both keys are always added, so this branch always runs here. The query becomes, for
            // example, "?mac=001A2B&deviceId=0F", and hex digits need no escaping.
            if (parameters.Count() > 0)
            {
                param = param + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            // Request setup, certificate rule, timeouts and callback pair are the same as in
            // getPing. Only the query and the handling of the reply differ.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(combineUri.ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(
                                delegate (
                                    object requestMessage,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    System.Net.Security.SslPolicyErrors sslErrors)
                                {
                                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                                });
            request.Timeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ContinueTimeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ReadWriteTimeout = LicenseWebAPIClient.ConnectionTimeout;

            ManualResetEvent allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse((asyncResult) =>
            {
                HttpWebRequest r = (HttpWebRequest)asyncResult.AsyncState;
                try
                {

                    HttpWebResponse _Response = (HttpWebResponse)r.EndGetResponse(asyncResult);
                    //取得網路資訊
                    using (Stream responseStream = _Response.GetResponseStream())
                    {
                        //取得網路上的資料
                        using (StreamReader sr = new StreamReader(responseStream))
                        {
                            String resultStr = sr.ReadToEnd();
                            // Assigning the captured local replaces the whole result with the
                            // server's reply, so Error and ErrorMessage then come from the JSON.
                            // If the body fails to parse, the general catch below writes
                            // ErrorUnknown into the original object.
                            result = JsonExtension.FromJson<GetNonceResult>(resultStr);
                        }

                    }
                    _Response.Close();
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;

                        if (ex.Response != null)
                        {
                            HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
                            HttpStatusCode sCode = httpResponse.StatusCode;
                            result.Error = (int)sCode;
                            httpResponse.Close();
                        }
                    }
                    else if (ex.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                    }

                }
                catch (Exception ex)
                {
                    result.Error = (int)EmumLicenseError.ErrorUnknown;
                    result.ErrorMessage = ex.Message;

                }

                allDone.Set();

            }, request).AsyncWaitHandle, (state, timedOut) =>
            {

                // Same timeout handling as getPing. Only an expiry before the response handle is
                // signalled aborts the request and writes Timeout.
                if (timedOut)
                {
                    HttpWebRequest r = state as HttpWebRequest;
                    if (r != null)
                    {
                        r.Abort();
                    }
                    result.Error = (int)EmumLicenseError.Timeout;
                    result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                    allDone.Set();
                }


            }, request, ConnectionTimeout * 2, true);
            // The caller resumes after the response callback or the timeout callback sets the
            // event, at most about ConnectionTimeout * 2 ms after the request starts.
            allDone.WaitOne();
            request.Abort();
            request = null;
            return result;
        }

        /// <summary>
        /// Async counterpart of getNonce, built on a new HttpClient for this call only. The query
        /// is built the same way. Failures caught below come back in the result instead of being
        /// thrown.
        /// </summary>
        public async Task<GetNonceResult> getNonceAsync()
        {
            GetNonceResult result = new GetNonceResult();
            string apiPath = "api/getnonce";
            string param = "";

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("mac", string.Join("", this.byteMachineCodes.Select(x => x.ToString("X2"))));
            parameters.Add("deviceId", string.Join("", this.byteDeviceIds.Select(x => x.ToString("X2"))));

            if (parameters.Count() > 0)
            {
                param = param + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            // UriKind.Absolute makes a malformed scheme or host throw UriFormatException here,
            // before the try. Because the method is async, the exception reaches the caller
            // through the returned task.
            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host), UriKind.Absolute);
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpClientHandler handler = new HttpClientHandler();
            // Lets the handler answer an authentication challenge with the process user's
            // credentials, matching DefaultCredentials in the blocking calls.
            handler.UseDefaultCredentials = true;
            // Same certificate rule as the HttpWebRequest calls: the certificate is accepted only
            // when sslErrors is None.
            handler.ServerCertificateCustomValidationCallback = (
                HttpRequestMessage requestMessage,
                X509Certificate2 certificate,
                X509Chain chain,
                System.Net.Security.SslPolicyErrors sslErrors
                ) => { return sslErrors == System.Net.Security.SslPolicyErrors.None; };
            HttpClient client = new HttpClient(handler);
            try
            {
                // Converts milliseconds to whole seconds. 60000 gives 60 s, 1500 gives 1 s by
                // integer division, and anything below 1000 gives zero, which HttpClient rejects
                // with ArgumentOutOfRangeException. Here that exception lands in the general catch
                // as ErrorUnknown.
                client.Timeout = new TimeSpan(0, 0, LicenseWebAPIClient.ConnectionTimeout / 1000);

                // GetStringAsync throws HttpRequestException for a non-success status. HttpClient
                // reports its own timeout as TaskCanceledException. The catches below rely on this
                // difference to tell the two apart.
                result = JsonExtension.FromJson<GetNonceResult>(await client.GetStringAsync(combineUri.ToString()));

            }
            catch (HttpRequestException ex)
            {
                // HResult is a generic exception code, not an HTTP status. The scan below replaces
                // it when a status number can be found in the message text.
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    // Appending the inner message keeps transport detail, such as a socket or TLS
                    // failure, in the single text field the result offers.
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                // Enum.GetValues returns members in ascending numeric order, so among the
                // EmumLicenseError values from 200 to 505 the smallest whose digits occur anywhere
                // in the message wins. A message containing "404 (Not Found)" sets Error to 404 if
                // the enum defines that value. With no match, HResult stays.
                var httpError = Enum.GetValues(typeof(EmumLicenseError)).Cast<EmumLicenseError>().Where(x => ((int)x >= 200 && (int)x <= 505)).ToList();
                foreach (var item in httpError)
                {
                    String errorCode = ((int)item).ToString();
                    if (result.ErrorMessage.Contains(errorCode))
                    {
                        result.Error = (int)item;
                        break;
                    }
                }

            }
            catch (TaskCanceledException)
            {
                // No cancellation token is passed to the request, so a TaskCanceledException here
                // comes from the client's Timeout elapsing.
                result.Error = (int)EmumLicenseError.Timeout;
                result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
            }
            catch (Exception ex)
            {
                // Any other exception, including one from JsonExtension.FromJson on an unreadable
                // body, becomes ErrorUnknown with its message.
                result.Error = (int)EmumLicenseError.ErrorUnknown;
                result.ErrorMessage = ex.Message;
            }

            // Reached on every path, since each exception type is caught above. Disposing the
            // client also disposes the handler it was built with.
            client.Dispose();

            return result;

        }

        /// <summary>
        /// Blocking GET to api/check, optionally filtered by a product code. The reply replaces
        /// result as a LicenseCheckInfoResult. Like the ping and nonce calls, it sends no ClientId
        /// or ClientSecret header.
        /// </summary>
        public LicenseCheckInfoResult getLicenseCheck(string productCode)
        {
            LicenseCheckInfoResult result = new LicenseCheckInfoResult();

            string method = "GET";
            string apiPath = "api/check";
            string param = "";

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            // A null, empty or whitespace code adds nothing, so the request goes to plain
            // api/check. Otherwise "P01" gives "?productcode=P01", with the value appended as
            // given.
            if (!string.IsNullOrWhiteSpace(productCode))
            {
                parameters.Add("productcode", productCode);
            }


            // The dictionary holds zero or one entry here, so the "?" is added only when a code
            // was supplied.
            if (parameters.Count() > 0)
            {
                param = param + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(combineUri.ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(
                                delegate (
                                    object requestMessage,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    System.Net.Security.SslPolicyErrors sslErrors)
                                {
                                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                                });
            request.Timeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ContinueTimeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ReadWriteTimeout = LicenseWebAPIClient.ConnectionTimeout;

            ManualResetEvent allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse((asyncResult) =>
            {
                HttpWebRequest r = (HttpWebRequest)asyncResult.AsyncState;
                try
                {

                    HttpWebResponse _Response = (HttpWebResponse)r.EndGetResponse(asyncResult);
                    //取得網路資訊
                    using (Stream responseStream = _Response.GetResponseStream())
                    {
                        //取得網路上的資料
                        using (StreamReader sr = new StreamReader(responseStream))
                        {
                            String resultStr = sr.ReadToEnd();
                            // The server's JSON replaces the whole result object, so a successful
                            // reply sets Error itself.
                            result = JsonExtension.FromJson<LicenseCheckInfoResult>(resultStr);
                        }

                    }
                    _Response.Close();
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;

                        if (ex.Response != null)
                        {
                            HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
                            HttpStatusCode sCode = httpResponse.StatusCode;
                            result.Error = (int)sCode;
                            httpResponse.Close();
                        }
                    }
                    else if (ex.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                    }

                }
                catch (Exception ex)
                {
                    result.Error = (int)EmumLicenseError.ErrorUnknown;
                    result.ErrorMessage = ex.Message;

                }

                allDone.Set();

            }, request).AsyncWaitHandle, (state, timedOut) =>
            {

                if (timedOut)
                {
                    HttpWebRequest r = state as HttpWebRequest;
                    if (r != null)
                    {
                        r.Abort();
                    }
                    result.Error = (int)EmumLicenseError.Timeout;
                    result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                    allDone.Set();
                }


            }, request, ConnectionTimeout * 2, true);
            allDone.WaitOne();
            request.Abort();
            request = null;

            return result;
        }

        /// <summary>
        /// Blocking GET to api/LicenseEntireResource that sends the client credentials as headers.
        /// The JSON reply is deserialized as a LicenseEntireResource into result.Resource, while
        /// Error and ErrorMessage stay on the wrapper. productCode is optional and defaults to
        /// empty.
        /// </summary>
        public LicenseEntireResourceResult getLicenseEntireResponse(string productCode = "")
        {
            LicenseEntireResourceResult result = new LicenseEntireResourceResult();

            string method = "GET";
            string apiPath = "api/LicenseEntireResource";
            string param = "";

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            if (!string.IsNullOrWhiteSpace(productCode))
            {
                // The key is spelled productCode here, while getLicenseCheck sends productcode.
                // Each call keeps its own spelling.
                parameters.Add("productCode", productCode);
            }


            if (parameters.Count() > 0)
            {
                param = param + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(combineUri.ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(
                                delegate (
                                    object requestMessage,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    System.Net.Security.SslPolicyErrors sslErrors)
                                {
                                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                                });
            request.Timeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ContinueTimeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ReadWriteTimeout = LicenseWebAPIClient.ConnectionTimeout;
            // ClientId and ClientSecret carry Username and Password as custom headers. They are
            // added before BeginGetResponse because headers can no longer change once the request
            // has started.
            request.Headers.Add("ClientId", this.Username);
            request.Headers.Add("ClientSecret", this.Password);

            ManualResetEvent allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse((asyncResult) =>
            {
                HttpWebRequest r = (HttpWebRequest)asyncResult.AsyncState;
                try
                {

                    HttpWebResponse _Response = (HttpWebResponse)r.EndGetResponse(asyncResult);
                    //取得網路資訊
                    using (Stream responseStream = _Response.GetResponseStream())
                    {
                        //取得網路上的資料
                        using (StreamReader sr = new StreamReader(responseStream))
                        {
                            String resultStr = sr.ReadToEnd();

                            // Only Resource is assigned, so unlike the other calls a successful
                            // reply leaves Error and ErrorMessage at the values the constructor
                            // gave them.
                            result.Resource = JsonExtension.FromJson<LicenseEntireResource>(resultStr);
                        }

                    }
                    _Response.Close();
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;

                        if (ex.Response != null)
                        {
                            HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
                            HttpStatusCode sCode = httpResponse.StatusCode;
                            result.Error = (int)sCode;
                            httpResponse.Close();
                        }
                    }
                    else if (ex.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                    }

                }
                catch (Exception ex)
                {
                    result.Error = (int)EmumLicenseError.ErrorUnknown;
                    result.ErrorMessage = ex.Message;

                }

                allDone.Set();

            }, request).AsyncWaitHandle, (state, timedOut) =>
            {

                // Same timeout rule as the other GET calls. On expiry the abort and the Timeout
                // error land on the wrapper, and Resource stays unset.
                if (timedOut)
                {
                    HttpWebRequest r = state as HttpWebRequest;
                    if (r != null)
                    {
                        r.Abort();
                    }
                    result.Error = (int)EmumLicenseError.Timeout;
                    result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                    allDone.Set();
                }


            }, request, ConnectionTimeout * 2, true);
            allDone.WaitOne();
            request.Abort();
            request = null;

            return result;
        }

        /// <summary>
        /// Blocking GET to api/LicenseProducts with credentials in headers. The reply replaces
        /// result as a LicenseProductResult. The query is built directly as a string instead of
        /// through a dictionary.
        /// </summary>
        public LicenseProductResult GetLicenseProducts(string productCode)
        {
            LicenseProductResult result = new LicenseProductResult();

            string method = "GET";
            string apiPath = "api/LicenseProducts";
            string param = "";

            if (!string.IsNullOrWhiteSpace(productCode))
            {
                // "P01" gives api/LicenseProducts?productCode=P01. A blank code sends no query.
                param = "?productCode=" + productCode;
            }
            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));


            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(combineUri.ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(
                                delegate (
                                    object requestMessage,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    System.Net.Security.SslPolicyErrors sslErrors)
                                {
                                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                                });
            request.Timeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ContinueTimeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ReadWriteTimeout = LicenseWebAPIClient.ConnectionTimeout;
            request.Headers.Add("ClientId", this.Username);
            request.Headers.Add("ClientSecret", this.Password);
            ManualResetEvent allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse((asyncResult) =>
            {
                HttpWebRequest r = (HttpWebRequest)asyncResult.AsyncState;
                try
                {

                    HttpWebResponse _Response = (HttpWebResponse)r.EndGetResponse(asyncResult);
                    //取得網路資訊
                    using (Stream responseStream = _Response.GetResponseStream())
                    {
                        //取得網路上的資料
                        using (StreamReader sr = new StreamReader(responseStream))
                        {
                            string jsonResult = sr.ReadToEnd();
                            // On success the deserialized LicenseProductResult becomes the
                            // returned object, replacing the empty one created at the start.
                            result = JsonExtension.FromJson<LicenseProductResult>(jsonResult);
                        }
                    }
                    _Response.Close();
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;

                        if (ex.Response != null)
                        {
                            HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
                            HttpStatusCode sCode = httpResponse.StatusCode;
                            result.Error = (int)sCode;
                            httpResponse.Close();
                        }
                    }
                    else if (ex.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                    }

                }
                catch (Exception ex)
                {
                    result.Error = (int)EmumLicenseError.ErrorUnknown;
                    result.ErrorMessage = ex.Message;

                }

                allDone.Set();

            }, request).AsyncWaitHandle, (state, timedOut) =>
            {

                if (timedOut)
                {
                    HttpWebRequest r = state as HttpWebRequest;
                    if (r != null)
                    {
                        r.Abort();
                    }
                    result.Error = (int)EmumLicenseError.Timeout;
                    result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                    allDone.Set();
                }


            }, request, ConnectionTimeout * 2, true);
            allDone.WaitOne();
            request = null;
            return result;
        }

        /// <summary>
        /// Async counterpart of GetLicenseProducts. It uses the same URI and credential headers, an
        /// HttpClient with a default-credential handler, and the same HttpRequestException, timeout
        /// and general error mapping as getNonceAsync.
        /// </summary>
        public async Task<LicenseProductResult> GetLicenseProductsAsync(string productCode)
        {
            LicenseProductResult result = new LicenseProductResult();
            string apiPath = "api/LicenseProducts";
            string param = "";

            if (!string.IsNullOrWhiteSpace(productCode))
            {
                param = "?productCode=" + productCode;
            }
            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host), UriKind.Absolute);
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);

            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            handler.ServerCertificateCustomValidationCallback = (
                HttpRequestMessage requestMessage,
                X509Certificate2 certificate,
                X509Chain chain,
                System.Net.Security.SslPolicyErrors sslErrors
                ) => { return sslErrors == System.Net.Security.SslPolicyErrors.None; };
            HttpClient client = new HttpClient(handler);
            try
            {
                client.Timeout = new TimeSpan(0, 0, LicenseWebAPIClient.ConnectionTimeout / 1000);
                // DefaultRequestHeaders apply to every request this client sends, which here is
                // only the single GET below.
                client.DefaultRequestHeaders.Add("ClientId", this.Username);
                client.DefaultRequestHeaders.Add("ClientSecret", this.Password);
                result = JsonExtension.FromJson<LicenseProductResult>(await client.GetStringAsync(combineUri.ToString()));

            }
            catch (HttpRequestException ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                // Same status recovery as getNonceAsync: the lowest EmumLicenseError value from
                // 200 to 505 whose digits appear in the combined message replaces HResult.
                var httpError = Enum.GetValues(typeof(EmumLicenseError)).Cast<EmumLicenseError>().Where(x => ((int)x >= 200 && (int)x <= 505)).ToList();
                foreach (var item in httpError)
                {
                    String errorCode = ((int)item).ToString();
                    if (result.ErrorMessage.Contains(errorCode))
                    {
                        result.Error = (int)item;
                        break;
                    }
                }

            }
            catch (TaskCanceledException)
            {
                result.Error = (int)EmumLicenseError.Timeout;
                result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
            }
            catch (Exception ex)
            {
                result.Error = (int)EmumLicenseError.ErrorUnknown;
                result.ErrorMessage = ex.Message;
            }

            client.Dispose();

            return result;
        }

        /// <summary>
        /// Blocking POST to api/LicenseAsserts with a JSON body holding productName. It runs in two
        /// stages, each with its own wait registration. First, BeginGetRequestStream obtains the
        /// body stream and the JSON is written. Then, inside that callback, BeginGetResponse reads
        /// the reply into a LicenseCreateResult. allDone is set by whichever stage ends the call,
        /// so the caller waits across both.
        /// </summary>
        public LicenseCreateResult LicenseCreate(string productName)
        {
            LicenseCreateResult result = new LicenseCreateResult();

            string method = "POST";
            string apiPath = "api/LicenseAsserts";
            string param = "";

            // A blank productName throws ArgumentNullException, with no parameter name, before any
            // URI or request is built.
            if (string.IsNullOrWhiteSpace(productName))
            {
                throw new ArgumentNullException();
            }

            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(combineUri.ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(
                                delegate (
                                    object requestMessage,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    System.Net.Security.SslPolicyErrors sslErrors)
                                {
                                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                                });
            request.Timeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ContinueTimeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ReadWriteTimeout = LicenseWebAPIClient.ConnectionTimeout;
            // The content type and the headers are set before the request stream is requested,
            // because HttpWebRequest rejects header changes once writing has started.
            request.ContentType = "application/json";
            request.Headers.Add("ClientId", this.Username);
            request.Headers.Add("ClientSecret", this.Password);
            ManualResetEvent allDone = new ManualResetEvent(false);
            // Stage one: this callback receives the request as AsyncState and writes the body. Its
            // wait registration acts only if the stream does not arrive in time.
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetRequestStream(new AsyncCallback((asyncResult1) =>
            {
                HttpWebRequest r = (HttpWebRequest)asyncResult1.AsyncState;
                try
                {

                    // For a POST, connection and TLS failures first appear here. They then fall to
                    // the general catch, since the filtered catch takes only RequestCanceled.
                    Stream reqStream = r.EndGetRequestStream(asyncResult1);

                    // The body is serialized inside the callback, so an exception from the
                    // serializer lands in the general catch below and ends the call as
                    // ErrorUnknown.
                    string requestStr = JsonExtension.ToJson(new LicenseCreateRequest() { ProductName = productName });
                    Byte[] byteArray = Encoding.UTF8.GetBytes(requestStr);
                    reqStream.Write(byteArray, 0, byteArray.Length);
                    // Bytes are UTF-8, so a non-ASCII character such as "é" takes two bytes.
                    // Closing the stream completes the body, which must happen before the response
                    // is requested.
                    reqStream.Close();
                    // Stage two is registered from inside stage one with a fresh ConnectionTimeout
                    // * 2 limit. The total wait can therefore reach about four times
                    // ConnectionTimeout, 240000 ms with the default.
                    ThreadPool.RegisterWaitForSingleObject(r.BeginGetResponse(new AsyncCallback((asyncResult2) =>
                    {

                        HttpWebRequest q = (HttpWebRequest)asyncResult2.AsyncState;
                        try
                        {

                            HttpWebResponse _Response = (HttpWebResponse)q.EndGetResponse(asyncResult2);
                            //取得網路資訊
                            using (Stream responseStream = _Response.GetResponseStream())
                            {
                                //取得網路上的資料
                                using (StreamReader sr = new StreamReader(responseStream))
                                {
                                    String resultStr = sr.ReadToEnd();
                                    // The reply replaces the captured result, which the outer
                                    // method returns after the wait.
                                    result = JsonExtension.FromJson<LicenseCreateResult>(resultStr);
                                }
                            }
                            _Response.Close();
                        }
                        catch (WebException ex)
                        {
                            if (ex.Status == WebExceptionStatus.ProtocolError)
                            {
                                result.Error = (int)ex.Status;
                                result.ErrorMessage = ex.Message;

                                if (ex.Response != null)
                                {
                                    HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
                                    HttpStatusCode sCode = httpResponse.StatusCode;
                                    result.Error = (int)sCode;
                                    httpResponse.Close();
                                }
                            }
                            else if (ex.Status != WebExceptionStatus.RequestCanceled)
                            {
                                result.Error = (int)ex.Status;
                                result.ErrorMessage = ex.Message;
                            }

                        }
                        catch (Exception ex)
                        {
                            result.Error = (int)EmumLicenseError.ErrorUnknown;
                            result.ErrorMessage = ex.Message;

                        }
                        // Stage two signals on every outcome. Stage one signals only on its own
                        // failures, so a successful call always ends here.
                        allDone.Set();

                    }), request).AsyncWaitHandle, (state, timedOut) =>
                    {

                        if (timedOut)
                        {
                            HttpWebRequest q = state as HttpWebRequest;
                            if (q != null)
                            {
                                q.Abort();
                            }
                            result.Error = (int)EmumLicenseError.Timeout;
                            result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                            allDone.Set();
                        }


                    }, request, ConnectionTimeout * 2, true);



                }
                catch (WebException ex) when (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    // The timeout callback's Abort lands here; that callback reports the timeout.
                }
                catch (Exception ex)
                {
                    result.Error = (int)EmumLicenseError.ErrorUnknown;
                    result.ErrorMessage = ex.Message;
                    // This Set ends the call when the body could not be written, because stage two
                    // was never started and no other callback would signal.
                    allDone.Set();
                }


            }), request).AsyncWaitHandle, (state, timedOut) =>
            {

                // Acts only when the body stream is not obtained within ConnectionTimeout * 2 ms,
                // 120000 by default. When the stream arrives first, this runs with timedOut false
                // and does nothing, leaving stage two to finish the call.
                if (timedOut)
                {
                    HttpWebRequest r = state as HttpWebRequest;
                    if (r != null)
                    {
                        r.Abort();
                    }
                    result.Error = (int)EmumLicenseError.Timeout;
                    result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                    allDone.Set();
                }


            }, request, ConnectionTimeout * 2, true);
            // This wait has no limit of its own. It relies on one of the stage callbacks or
            // timeout callbacks setting allDone.
            allDone.WaitOne();
            request = null;
            return result;
        }

        /// <summary>
        /// Async counterpart of LicenseCreate: it posts the same JSON with HttpClient, checks the
        /// status and deserializes the body. Because the method is async, the ArgumentNullException
        /// for a blank name reaches the caller when the returned task is awaited.
        /// </summary>
        public async Task<LicenseCreateResult> LicenseCreateAsync(string productName)
        {
            LicenseCreateResult result = new LicenseCreateResult();
            string apiPath = "api/LicenseAsserts";
            string param = "";

            if (string.IsNullOrWhiteSpace(productName))
            {
                throw new ArgumentNullException();
            }


            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            handler.ServerCertificateCustomValidationCallback = (
                HttpRequestMessage requestMessage,
                X509Certificate2 certificate,
                X509Chain chain,
                System.Net.Security.SslPolicyErrors sslErrors
                ) => { return sslErrors == System.Net.Security.SslPolicyErrors.None; };

            string requestStr = JsonExtension.ToJson(new LicenseCreateRequest() { ProductName = productName });
            HttpClient client = new HttpClient(handler);
            client.Timeout = new TimeSpan(0, 0, LicenseWebAPIClient.ConnectionTimeout / 1000);
            // This adds a request header literally named ContentType. The body's Content-Type
            // comes from the StringContent below.
            client.DefaultRequestHeaders.Add("ContentType", "application/json");
            client.DefaultRequestHeaders.Add("ClientId", this.Username);
            client.DefaultRequestHeaders.Add("ClientSecret", this.Password);
            try
            {
                // StringContent encodes the JSON as UTF-8 and labels it application/json with
                // charset utf-8.
                HttpContent requestContent = new StringContent(requestStr, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(combineUri.ToString(), requestContent);

                // Turns any non-2xx status into HttpRequestException. An error reply's body is
                // therefore never parsed, and the catch below derives Error from the status number
                // in the message.
                response.EnsureSuccessStatusCode();

                string retString = await response.Content.ReadAsStringAsync();

                // Only a success reply reaches this line. Its JSON replaces result entirely.
                result = JsonExtension.FromJson<LicenseCreateResult>(retString);
                
            }
            catch (HttpRequestException ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                
                if(ex.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                var httpError = Enum.GetValues(typeof(EmumLicenseError)).Cast<EmumLicenseError>().Where(x => ((int)x >= 200 && (int)x <= 505)).ToList();
                foreach (var item in httpError)
                {
                    String errorCode = ((int)item).ToString();
                    if(result.ErrorMessage.Contains(errorCode))
                    {
                        result.Error = (int)item;
                        break;
                    }
                }
                
            }
            catch (TaskCanceledException)
            {
                // HttpClient's own timeout surfaces as TaskCanceledException, reported with the
                // same Timeout code and text as the blocking calls.
                result.Error = (int)EmumLicenseError.Timeout;
                result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
            }
            catch (Exception ex)
            {
                result.Error = (int)EmumLicenseError.ErrorUnknown;
                result.ErrorMessage = ex.Message;
            }

            client.Dispose();

            return result;
        }

        /// <summary>
        /// Blocking POST to api/LicenseActive that serializes the caller's LicenseActiveRequest as
        /// the body. It follows the same two-stage request-stream and response flow as
        /// LicenseCreate. Because the parameter is named request, the web request is named
        /// webApiRequest.
        /// </summary>
        public LicenseActiveResult LicenseActive(LicenseActiveRequest request)
        {
            LicenseActiveResult result = new LicenseActiveResult();
            string method = "POST";
            string apiPath = "api/LicenseActive";
            string param = "";

            // Null is the only input rejected here. The object's contents are sent as they are.
            if (request == null)
            {
                throw new ArgumentNullException();
            }
            

            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpWebRequest webApiRequest = (HttpWebRequest)WebRequest.Create(combineUri.ToString());
            webApiRequest.Method = method;
            webApiRequest.Credentials = CredentialCache.DefaultCredentials;
            webApiRequest.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(
                                delegate (
                                    object requestMessage,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    System.Net.Security.SslPolicyErrors sslErrors)
                                {
                                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                                });
            webApiRequest.Timeout = LicenseWebAPIClient.ConnectionTimeout;
            webApiRequest.ContinueTimeout = LicenseWebAPIClient.ConnectionTimeout;
            webApiRequest.ReadWriteTimeout = LicenseWebAPIClient.ConnectionTimeout;
            webApiRequest.ContentType = "application/json";
            webApiRequest.Headers.Add("ClientId", this.Username);
            webApiRequest.Headers.Add("ClientSecret", this.Password);
            ManualResetEvent allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(webApiRequest.BeginGetRequestStream(new AsyncCallback((asyncResult1) =>
            {
                HttpWebRequest r = (HttpWebRequest)asyncResult1.AsyncState;
                try
                {

                    Stream reqStream = r.EndGetRequestStream(asyncResult1);

                    // The object is serialized only once the stream is ready, on a thread-pool
                    // thread, while the caller's thread stays blocked on allDone.
                    string requestStr = JsonExtension.ToJson(request);
                    Byte[] byteArray = Encoding.UTF8.GetBytes(requestStr);
                    reqStream.Write(byteArray, 0, byteArray.Length);
                    reqStream.Close();

                    // Stage two for activation, with its own ConnectionTimeout * 2 limit. The
                    // reply is read as a LicenseActiveResult.
                    ThreadPool.RegisterWaitForSingleObject(r.BeginGetResponse(new AsyncCallback((asyncResult2) =>
                    {

                        HttpWebRequest q = (HttpWebRequest)asyncResult2.AsyncState;
                        try
                        {

                            HttpWebResponse _Response = (HttpWebResponse)q.EndGetResponse(asyncResult2);
                            //取得網路資訊
                            using (Stream responseStream = _Response.GetResponseStream())
                            {
                                //取得網路上的資料
                                using (StreamReader sr = new StreamReader(responseStream))
                                {
                                    String resultStr = sr.ReadToEnd();
                                    // The activation reply replaces result, so the server's Error
                                    // and ErrorMessage are what the caller sees.
                                    result = JsonExtension.FromJson<LicenseActiveResult>(resultStr);
                                }
                            }
                            _Response.Close();
                        }
                        catch (WebException ex)
                        {
                            if (ex.Status == WebExceptionStatus.ProtocolError)
                            {
                                result.Error = (int)ex.Status;
                                result.ErrorMessage = ex.Message;

                                if (ex.Response != null)
                                {
                                    HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
                                    HttpStatusCode sCode = httpResponse.StatusCode;
                                    result.Error = (int)sCode;
                                    httpResponse.Close();
                                }
                            }
                            else if (ex.Status != WebExceptionStatus.RequestCanceled)
                            {
                                result.Error = (int)ex.Status;
                                result.ErrorMessage = ex.Message;
                            }

                        }
                        catch (Exception ex)
                        {
                            result.Error = (int)EmumLicenseError.ErrorUnknown;
                            result.ErrorMessage = ex.Message;

                        }
                        allDone.Set();

                    }), webApiRequest).AsyncWaitHandle, (state, timedOut) =>
                    {

                        if (timedOut)
                        {
                            HttpWebRequest q = state as HttpWebRequest;
                            if (q != null)
                            {
                                q.Abort();
                            }
                            result.Error = (int)EmumLicenseError.Timeout;
                            result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                            allDone.Set();
                        }


                    }, webApiRequest, ConnectionTimeout * 2, true);



                }
                catch (WebException ex) when (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    // The timeout callback's Abort lands here; that callback reports the timeout.
                }
                catch (Exception ex)
                {
                    // Besides filling the result fields, the full exception text, stack included,
                    // is written to the console.
                    Console.WriteLine(ex.ToString());
                    result.Error = (int)EmumLicenseError.ErrorUnknown;
                    result.ErrorMessage = ex.Message;
                    allDone.Set();
                }


            }), webApiRequest).AsyncWaitHandle, (state, timedOut) =>
            {

                // Stage-one expiry aborts webApiRequest. The RequestCanceled that follows is
                // swallowed by the filtered catch above, so only this callback's Timeout error
                // remains.
                if (timedOut)
                {
                    HttpWebRequest r = state as HttpWebRequest;
                    if (r != null)
                    {
                        r.Abort();
                    }
                    result.Error = (int)EmumLicenseError.Timeout;
                    result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                    allDone.Set();
                }


            }, webApiRequest, ConnectionTimeout * 2, true);
            allDone.WaitOne();
            webApiRequest = null;
            return result;
        }

        /// <summary>
        /// Async counterpart of LicenseActive. It also writes the target URI and the JSON body to
        /// the debug log before sending.
        /// </summary>
        public async Task<LicenseActiveResult> LicenseActiveAsync(LicenseActiveRequest request)
        {
            LicenseActiveResult result = new LicenseActiveResult();
            string apiPath = "api/LicenseActive";
            string param = "";

            if (request == null)
            {
                throw new ArgumentNullException();
            }


            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            handler.ServerCertificateCustomValidationCallback = (
                HttpRequestMessage requestMessage,
                X509Certificate2 certificate,
                X509Chain chain,
                System.Net.Security.SslPolicyErrors sslErrors
                ) => { return sslErrors == System.Net.Security.SslPolicyErrors.None; };

            // The body is serialized once, before the client is created. The same string is logged
            // and posted.
            string requestStr = JsonExtension.ToJson(request);

            Log.DebugLog(combineUri.ToString());
            Log.DebugLog(requestStr);

            HttpClient client = new HttpClient(handler);
            client.Timeout = new TimeSpan(0, 0, LicenseWebAPIClient.ConnectionTimeout / 1000);
            client.DefaultRequestHeaders.Add("ContentType", "application/json");
            client.DefaultRequestHeaders.Add("ClientId", this.Username);
            client.DefaultRequestHeaders.Add("ClientSecret", this.Password);
            try
            {

                //create StringContent

                HttpContent requestContent = new StringContent(requestStr, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(combineUri.ToString(), requestContent);

                // A non-2xx reply throws here, and its status number is recovered from the
                // exception message in the catch below.
                response.EnsureSuccessStatusCode();

                string retString = await response.Content.ReadAsStringAsync();

                result = JsonExtension.FromJson<LicenseActiveResult>(retString);

            }
            catch (HttpRequestException ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                // As in the other async calls, a match replaces HResult with the EmumLicenseError
                // value found in the message. With no match, HResult is kept.
                var httpError = Enum.GetValues(typeof(EmumLicenseError)).Cast<EmumLicenseError>().Where(x => ((int)x >= 200 && (int)x <= 505)).ToList();
                foreach (var item in httpError)
                {
                    String errorCode = ((int)item).ToString();
                    if (result.ErrorMessage.Contains(errorCode))
                    {
                        result.Error = (int)item;
                        break;
                    }
                }

            }
            catch (TaskCanceledException)
            {
                result.Error = (int)EmumLicenseError.Timeout;
                result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
            }
            catch (Exception ex)
            {
                result.Error = (int)EmumLicenseError.ErrorUnknown;
                result.ErrorMessage = ex.Message;
            }

            client.Dispose();

            return result;
        }

        /// <summary>
        /// Blocking POST to api/LicenseRemove. The three strings are copied into a
        /// LicenseRemoveRequest and sent as JSON through the same two-stage flow as LicenseCreate.
        /// The reply is read as a plain LicenseResult.
        /// </summary>
        public LicenseResult LicenseRemove(String licenseKey, String requestCode, String activationCode)
        {
            LicenseResult result = new LicenseResult();


            string method = "POST";
            string apiPath = "api/LicenseRemove";
            string param = "";

            // All three values must be non-blank. A single null, empty or whitespace value throws
            // ArgumentNullException before anything is sent.
            if (string.IsNullOrWhiteSpace(licenseKey) ||
                string.IsNullOrWhiteSpace(requestCode) ||
                string.IsNullOrWhiteSpace(activationCode))
            {
                throw new ArgumentNullException();
            }


            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            // The request object is captured by the stage-one callback and serialized there once
            // the body stream is available.
            LicenseRemoveRequest request = new LicenseRemoveRequest();
            request.LicenseKey = licenseKey;
            request.RequestCode = requestCode;
            request.ActivationCode = activationCode;
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpWebRequest webApiRequest = (HttpWebRequest)WebRequest.Create(combineUri.ToString());
            webApiRequest.Method = method;
            webApiRequest.Credentials = CredentialCache.DefaultCredentials;
            webApiRequest.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(
                                delegate (
                                    object requestMessage,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    System.Net.Security.SslPolicyErrors sslErrors)
                                {
                                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                                });
            webApiRequest.Timeout = LicenseWebAPIClient.ConnectionTimeout;
            webApiRequest.ContinueTimeout = LicenseWebAPIClient.ConnectionTimeout;
            webApiRequest.ReadWriteTimeout = LicenseWebAPIClient.ConnectionTimeout;
            webApiRequest.ContentType = "application/json";
            webApiRequest.Headers.Add("ClientId", this.Username);
            webApiRequest.Headers.Add("ClientSecret", this.Password);
            ManualResetEvent allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(webApiRequest.BeginGetRequestStream(new AsyncCallback((asyncResult1) =>
            {
                HttpWebRequest r = (HttpWebRequest)asyncResult1.AsyncState;
                try
                {

                    Stream reqStream = r.EndGetRequestStream(asyncResult1);

                    string requestStr = JsonExtension.ToJson(request);
                    Byte[] byteArray = Encoding.UTF8.GetBytes(requestStr);
                    reqStream.Write(byteArray, 0, byteArray.Length);
                    reqStream.Close();

                    // Stage two for removal, registered on webApiRequest with a fresh
                    // ConnectionTimeout * 2 limit.
                    ThreadPool.RegisterWaitForSingleObject(r.BeginGetResponse(new AsyncCallback((asyncResult2) =>
                    {

                        HttpWebRequest q = (HttpWebRequest)asyncResult2.AsyncState;
                        try
                        {

                            HttpWebResponse _Response = (HttpWebResponse)q.EndGetResponse(asyncResult2);
                            //取得網路資訊
                            using (Stream responseStream = _Response.GetResponseStream())
                            {
                                //取得網路上的資料
                                using (StreamReader sr = new StreamReader(responseStream))
                                {
                                    String resultStr = sr.ReadToEnd();
                                    // A success reply replaces result as a LicenseResult
                                    // deserialized from the server's JSON.
                                    result = JsonExtension.FromJson<LicenseResult>(resultStr);
                                }
                            }
                            _Response.Close();
                        }
                        catch (WebException ex)
                        {
                            if (ex.Status == WebExceptionStatus.ProtocolError)
                            {
                                result.Error = (int)ex.Status;
                                result.ErrorMessage = ex.Message;

                                if (ex.Response != null)
                                {
                                    HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
                                    HttpStatusCode sCode = httpResponse.StatusCode;
                                    result.Error = (int)sCode;
                                    httpResponse.Close();
                                }
                            }
                            else if (ex.Status != WebExceptionStatus.RequestCanceled)
                            {
                                result.Error = (int)ex.Status;
                                result.ErrorMessage = ex.Message;
                            }

                        }
                        catch (Exception ex)
                        {
                            result.Error = (int)EmumLicenseError.ErrorUnknown;
                            result.ErrorMessage = ex.Message;

                        }
                        allDone.Set();

                    }), webApiRequest).AsyncWaitHandle, (state, timedOut) =>
                    {

                        if (timedOut)
                        {
                            HttpWebRequest q = state as HttpWebRequest;
                            if (q != null)
                            {
                                q.Abort();
                            }
                            result.Error = (int)EmumLicenseError.Timeout;
                            result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                            allDone.Set();
                        }


                    }, webApiRequest, ConnectionTimeout * 2, true);



                }
                catch (WebException ex) when (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    // The timeout callback's Abort lands here; that callback reports the timeout.
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    result.Error = (int)EmumLicenseError.ErrorUnknown;
                    result.ErrorMessage = ex.Message;
                    allDone.Set();
                }


            }), webApiRequest).AsyncWaitHandle, (state, timedOut) =>
            {

                // Stage-one expiry for removal. It aborts the request, writes the shared Timeout
                // error and releases the caller.
                if (timedOut)
                {
                    HttpWebRequest r = state as HttpWebRequest;
                    if (r != null)
                    {
                        r.Abort();
                    }
                    result.Error = (int)EmumLicenseError.Timeout;
                    result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                    allDone.Set();
                }


            }, webApiRequest, ConnectionTimeout * 2, true);
            allDone.WaitOne();
            webApiRequest = null;
            return result;
        }

        /// <summary>
        /// Async counterpart of LicenseRemove with the same three-value check. The body, headers
        /// and error mapping match LicenseCreateAsync.
        /// </summary>
        public async Task<LicenseResult> LicenseRemoveAsync(String licenseKey, String requestCode, String activationCode)
        {
            LicenseResult result = new LicenseResult();
            string apiPath = "api/LicenseRemove";
            string param = "";

            if (string.IsNullOrWhiteSpace(licenseKey) ||
                string.IsNullOrWhiteSpace(requestCode) ||
                string.IsNullOrWhiteSpace(activationCode))
            {
                throw new ArgumentNullException();
            }


            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            // The request object is built only after the URI, so a bad scheme or host throws
            // before any body exists.
            LicenseRemoveRequest request = new LicenseRemoveRequest();
            request.LicenseKey = licenseKey;
            request.RequestCode = requestCode;
            request.ActivationCode = activationCode;

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            handler.ServerCertificateCustomValidationCallback = (
                HttpRequestMessage requestMessage,
                X509Certificate2 certificate,
                X509Chain chain,
                System.Net.Security.SslPolicyErrors sslErrors
                ) => { return sslErrors == System.Net.Security.SslPolicyErrors.None; };

            string requestStr = JsonExtension.ToJson(request);
            HttpClient client = new HttpClient(handler);
            client.Timeout = new TimeSpan(0, 0, LicenseWebAPIClient.ConnectionTimeout / 1000);
            client.DefaultRequestHeaders.Add("ContentType", "application/json");
            client.DefaultRequestHeaders.Add("ClientId", this.Username);
            client.DefaultRequestHeaders.Add("ClientSecret", this.Password);
            try
            {
                //create StringContent
                HttpContent requestContent = new StringContent(requestStr, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(combineUri.ToString(), requestContent);

                // Non-2xx replies throw HttpRequestException here and are mapped below.
                response.EnsureSuccessStatusCode();

                string retString = await response.Content.ReadAsStringAsync();

                result = JsonExtension.FromJson<LicenseResult>(retString);

            }
            catch (HttpRequestException ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                // The lowest EmumLicenseError value from 200 to 505 found as text in the message
                // becomes Error.
                var httpError = Enum.GetValues(typeof(EmumLicenseError)).Cast<EmumLicenseError>().Where(x => ((int)x >= 200 && (int)x <= 505)).ToList();
                foreach (var item in httpError)
                {
                    String errorCode = ((int)item).ToString();
                    if (result.ErrorMessage.Contains(errorCode))
                    {
                        result.Error = (int)item;
                        break;
                    }
                }

            }
            catch (TaskCanceledException)
            {
                result.Error = (int)EmumLicenseError.Timeout;
                result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
            }
            catch (Exception ex)
            {
                result.Error = (int)EmumLicenseError.ErrorUnknown;
                result.ErrorMessage = ex.Message;
            }

            client.Dispose();

            return result;
        }

        /// <summary>
        /// Blocking GET to api/LicenseActive, the same path LicenseActive posts to, carrying value
        /// Base64-encoded in the v query parameter. The reply replaces result as a
        /// LicenseInfoGetResult. Credentials go in headers, as in the other credentialed calls.
        /// </summary>
        public LicenseInfoGetResult LicenseVerify(String value)
        {
            LicenseInfoGetResult result = new LicenseInfoGetResult();
            string method = "GET";
            string apiPath = "api/LicenseActive";
            string param = "";

            // A blank value throws ArgumentNullException before any encoding or request work.
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentNullException();
            }

            // Example: "abc" gives "YWJj". Base64 output can contain '+', '/' and '=', which are
            // escaped for the query.
            string base64Str = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));

            // "abcd" encodes to "YWJjZA==", which is sent as "YWJjZA%3D%3D". Any '+' and '/'
            // become %2B and %2F.
            param = "?v=" + Uri.EscapeDataString(base64Str);

            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(combineUri.ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(
                                delegate (
                                    object requestMessage,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    System.Net.Security.SslPolicyErrors sslErrors)
                                {
                                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                                });
            request.Timeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ContinueTimeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ReadWriteTimeout = LicenseWebAPIClient.ConnectionTimeout;
            request.ContentType = "application/json";
            request.Headers.Add("ClientId", this.Username);
            request.Headers.Add("ClientSecret", this.Password);
            ManualResetEvent allDone = new ManualResetEvent(false);

            // Single-stage flow, as in the other GET calls: one response callback and one timeout
            // registration share allDone.
            ThreadPool.RegisterWaitForSingleObject(
                request.BeginGetResponse((asyncResult) =>
                    {

                        HttpWebRequest q = (HttpWebRequest)asyncResult.AsyncState;
                        try
                        {

                            HttpWebResponse response = (HttpWebResponse)q.EndGetResponse(asyncResult);
                            //取得網路資訊
                            using (Stream responseStream = response.GetResponseStream())
                            {
                                //取得網路上的資料
                                using (StreamReader sr = new StreamReader(responseStream))
                                {
                                    String resultStr = sr.ReadToEnd();
                                    // A success reply replaces result as the deserialized
                                    // LicenseInfoGetResult.
                                    result = JsonExtension.FromJson<LicenseInfoGetResult>(resultStr);
                                }
                            }
                            response.Close();
                        }
                        catch (WebException ex)
                        {
                            if (ex.Status == WebExceptionStatus.ProtocolError)
                            {
                                result.Error = (int)ex.Status;
                                result.ErrorMessage = ex.Message;

                                if (ex.Response != null)
                                {
                                    HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
                                    HttpStatusCode sCode = httpResponse.StatusCode;
                                    result.Error = (int)sCode;
                                    httpResponse.Close();
                                }
                            }
                            else if (ex.Status != WebExceptionStatus.RequestCanceled)
                            {
                                result.Error = (int)ex.Status;
                                result.ErrorMessage = ex.Message;
                            }

                        }
                        catch (Exception ex)
                        {
                            result.Error = (int)EmumLicenseError.ErrorUnknown;
                            result.ErrorMessage = ex.Message;

                        }

                        allDone.Set();

                    }, request).AsyncWaitHandle, (state, timedOut) =>
                    {

                        // Expiry after ConnectionTimeout * 2 ms aborts the request and reports
                        // Timeout. A completed response leaves this callback with nothing to do.
                        if (timedOut)
                        {
                            HttpWebRequest q = state as HttpWebRequest;
                            if (q != null)
                            {
                                q.Abort();
                            }
                            result.Error = (int)EmumLicenseError.Timeout;
                            result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
                            allDone.Set();
                        }


                    }, request, ConnectionTimeout * 2, true);


            allDone.WaitOne();
            request = null;
            return result;
        }

        /// <summary>
        /// Async counterpart of LicenseVerify, sending the same Base64 query and headers through
        /// HttpClient. The full URI is written to the console before the request.
        /// </summary>
        public async Task<LicenseInfoGetResult> LicenseVerifyAsync(String value)
        {
            LicenseInfoGetResult result = new LicenseInfoGetResult();
            string apiPath = "api/LicenseActive";
            string param = "";

            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentNullException();
            }

            string base64Str = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));

            // Same encoding as LicenseVerify, so both forms send identical query strings for the
            // same value.
            param = "?v=" + Uri.EscapeDataString(base64Str);


            Uri hostUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, Host));
            Uri relativeUri = new Uri(apiPath + param, UriKind.Relative);
            UriBuilder combineUri = new UriBuilder(new Uri(hostUri, relativeUri));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            handler.ServerCertificateCustomValidationCallback = (
                HttpRequestMessage requestMessage,
                X509Certificate2 certificate,
                X509Chain chain,
                System.Net.Security.SslPolicyErrors sslErrors
                ) => { return sslErrors == System.Net.Security.SslPolicyErrors.None; };

            Console.WriteLine(combineUri.ToString());

            HttpClient client = new HttpClient(handler);
            try
            {
                client.Timeout = new TimeSpan(0, 0, LicenseWebAPIClient.ConnectionTimeout / 1000);
                client.DefaultRequestHeaders.Add("ClientId", this.Username);
                client.DefaultRequestHeaders.Add("ClientSecret", this.Password);

                // GetStringAsync fails on a non-success status, sending control to the
                // HttpRequestException branch. A success body replaces result.
                result = JsonExtension.FromJson<LicenseInfoGetResult>(await client.GetStringAsync(combineUri.ToString()));

            }
            catch (HttpRequestException ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                var httpError = Enum.GetValues(typeof(EmumLicenseError)).Cast<EmumLicenseError>().Where(x => ((int)x >= 200 && (int)x <= 505)).ToList();
                foreach (var item in httpError)
                {
                    String errorCode = ((int)item).ToString();
                    if (result.ErrorMessage.Contains(errorCode))
                    {
                        result.Error = (int)item;
                        break;
                    }
                }

            }
            catch (TaskCanceledException)
            {
                // Reached when the client's Timeout elapses, since no cancellation token is
                // passed.
                result.Error = (int)EmumLicenseError.Timeout;
                result.ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.Timeout].Description;
            }
            catch (Exception ex)
            {
                result.Error = (int)EmumLicenseError.ErrorUnknown;
                result.ErrorMessage = ex.Message;
            }

            // Every exception is caught above, so the client, and with it the handler, is disposed
            // before returning.
            client.Dispose();

            return result;
        }

    }
}
