/*
 * These xUnit tests check the licensing rules and error paths: malformed codes decode to null, a
 * request code survives a round trip, the AES helpers round-trip and throw on corrupt input, the
 * master file persists its entries, and the controller and web client handle both local and HTTP
 * failures. Many tests share static state, namely the LicenseEnvironment byte lists and the
 * LicenseMasterFile instance that StoreBackup.Empty() hands back. The "App" collection makes xUnit
 * run these tests one after another, so that shared state is never changed by two tests at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using LicenseClientCS;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Dto;
using LicenseWebAPI.Local;
using Xunit;

namespace LicensingManager.Tests
{
    /// <summary>
    /// The rules and error paths the jobs rest on.
    /// </summary>
    [Collection("App")]
    public class RuleTests
    {
        [Fact]
        public void LicenseHelper_RefusesMalformedCodes()
        {
            LicenseHelper helper = new LicenseHelper();
            // A code with only four groups is refused.
            Assert.Null(helper.DecodeLicenseKey("ABCDE-ABCDE-ABCDE-ABCDE"));
            // Five groups with this last group are refused too.
            Assert.Null(helper.DecodeLicenseKey("ABCDE-ABCDE-ABCDE-ABCDE-ABCDI"));
            // A code can have the right five-by-five shape and still decode to null for both key
            // and request codes.
            Assert.Null(helper.DecodeLicenseKey("ABCDE-ABCDE-ABCDE-ABCDE-ABCDE"));
            Assert.Null(helper.DecodeRequestCode("ABCDE-ABCDE-ABCDE-ABCDE-ABCDE"));
            RequestCodeModel request = new RequestCodeModel { ProductCode = "SSIC", btPartialId = new byte[] { 1, 2 }, MachineCode = "02FC00000001", TargetSerialNo = "345" };
            // Activation decoding also returns null for this code, even with a complete request
            // model to check it against.
            Assert.Null(helper.DecodeActivationCode("ABCDE-ABCDE-ABCDE-ABCDE-ABCDE", request));
        }

        [Fact]
        public void LicenseHelper_RequestCodeDecodesBackToItsFields()
        {
            // The static lists are copied first so that the finally block can put back what the
            // other tests rely on.
            byte[] macs = LicenseEnvironment.ByteMachineCodes.ToArray();
            byte[] devices = LicenseEnvironment.ByteDeviceIds.ToArray();
            try
            {
                LicenseHelper helper = new LicenseHelper();
                LicenseDecodeInfo key = new LicenseDecodeInfo { ProductCode = "SSIC", btPartialId = new byte[] { 0x12, 0xAB } };
                LicenseEnvironment.ByteMachineCodes.Clear();
                // When no machine code is present, encoding gives null instead of a request code.
                Assert.Null(helper.EncodeRequestCode(key));

                // Seven bytes go in, but only the first six come back as the hex MachineCode
                // "02FC00000001", so the trailing 0x77 is dropped.
                LicenseEnvironment.ByteMachineCodes.AddRange(new byte[] { 0x02, 0xFC, 0x00, 0x00, 0x00, 0x01, 0x77 });
                LicenseEnvironment.ByteDeviceIds.Clear();
                // From this device id only the last three characters, "9Z5", come back as
                // TargetSerialNo.
                LicenseEnvironment.ByteDeviceIds.AddRange(Encoding.ASCII.GetBytes("0033180000AA9Z5"));
                RequestInfo info = helper.EncodeRequestCode(key);
                Assert.Matches("^([0-9A-Z]{5}-){4}[0-9A-Z]{5}$", info.RequestCode);

                // The decoder accepts lower case and spaces in place of dashes, so user input does
                // not have to match the printed form exactly.
                RequestCodeModel decoded = helper.DecodeRequestCode(info.RequestCode.ToLower().Replace("-", " "));
                Assert.Equal("SSIC", decoded.ProductCode);
                Assert.Equal(key.btPartialId, decoded.btPartialId);
                Assert.Equal("02FC00000001", decoded.MachineCode);
                Assert.Equal("9Z5", decoded.TargetSerialNo);
            }
            finally
            {
                // This runs even when an assert fails, so a failing test does not leave the lists
                // empty or altered for the tests that follow.
                LicenseEnvironment.ByteMachineCodes.Clear();
                LicenseEnvironment.ByteMachineCodes.AddRange(macs);
                LicenseEnvironment.ByteDeviceIds.Clear();
                LicenseEnvironment.ByteDeviceIds.AddRange(devices);
            }
        }

        [Fact]
        public void SecureExtension_RoundTripsAndThrowsOnCorruptInput()
        {
            // The non-ASCII character checks that multi-byte text survives encryption and
            // decryption unchanged.
            string text = "{\"LicenseKey\":\"한 key\"}";
            byte[] encrypted = SecureExtension.GetAesEncryptByteArray(SecureExtension.SecureKey, text);
            Assert.Equal(text, SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, encrypted));
            // The string overloads wrap the same cipher in Base64 text.
            Assert.Equal(text, SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, text)));

            // Callers catch any exception from a corrupted entry (GetLicenses, LicenseFileAdd) or let it through (LicenseRemove).
            Assert.ThrowsAny<Exception>(() => SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, encrypted.Take(encrypted.Length - 1).ToArray()));
            // Twenty zero bytes are not valid ciphertext and raise a CryptographicException.
            Assert.ThrowsAny<CryptographicException>(() => SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, new byte[20]));
            // The string overload decodes Base64 before it decrypts, so text that is not Base64
            // fails with a FormatException.
            Assert.Throws<FormatException>(() => SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, "not base64!"));
        }

        [Fact]
        public void LicenseMasterFile_SavedEntriesAreReadBackAndDuplicatesRefused()
        {
            LicenseMasterFile store = StoreBackup.Empty();
            store.Add(StoreBackup.Entry("KEY-1", null));
            // Keys are unique within the store, and a second Add with the same key throws.
            LicenseScriptException duplicate = Assert.Throws<LicenseScriptException>(() => store.Add(StoreBackup.Entry("KEY-1", null)));
            Assert.Equal("The license role already exists.", duplicate.Message);
            store.Save();

            // Setting the private static _Instance to null forces Create to build a new store from
            // the saved data instead of returning the cached instance.
            typeof(LicenseMasterFile).GetField("_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            LicenseMasterFile read = LicenseMasterFile.Create();
            Assert.NotSame(store, read);
            Assert.Equal(new[] { "KEY-1" }, read.Select(x => x.LicenseKey));
            Assert.Equal(store["KEY-1"].LicenseFile, read["KEY-1"].LicenseFile);
        }

        [Fact]
        public void GetLicenses_LeavesOutEntriesThatDoNotDecode()
        {
            LicenseMasterFile store = StoreBackup.Empty();
            // An empty file, a file that is not Base64 and an entry whose codes do not decode are
            // all skipped rather than failing the call.
            store.Add(new LicenseFileInfo { LicenseKey = "EMPTY-FILE", LicenseFile = "" });
            store.Add(new LicenseFileInfo { LicenseKey = "NOT-BASE64", LicenseFile = "not base64!" });
            store.Add(StoreBackup.Entry("BAD-CODES", DateTime.UtcNow.AddDays(10)));
            LicenseEntireResource resource = LicenseController.GetLicenses("");
            Assert.Empty(resource.Licenses);
            // Skipped entries are not counted as activated or expired either.
            Assert.Equal(0, resource.Activated + resource.Expired);
        }

        [Fact]
        public void LicenseRemove_DeletesAnExpiredEntryWithoutAskingTheServer()
        {
            LicenseMasterFile store = StoreBackup.Empty();
            store.Add(StoreBackup.Entry("EXPIRED", DateTime.UtcNow.AddDays(-2)));
            using (TestServer server = new TestServer())
            {
                // The lower-case key still finds "EXPIRED", so lookup ignores case.
                LicenseResult result = new LicenseController(server.Host, "http").LicenseRemoveAsync("expired").Result;
                Assert.Equal(0, result.Error);
                // No request reaches the server because the expiry date already lies in the past.
                Assert.Empty(server.Paths);
            }
            // The indexer returns null for a key that is no longer stored.
            Assert.Null(store["EXPIRED"]);
        }

        [Fact]
        public void LicenseRemove_DeletesLocallyWhenNoNonceCanBeHad()
        {
            LicenseMasterFile store = StoreBackup.Empty();
            store.Add(StoreBackup.Entry("ACTIVE", null));
            using (TestServer server = new TestServer())
            {
                // The test server answers every path that has no set answer with 403, so getting
                // the nonce fails and the entry is removed locally with Error 0.
                LicenseResult result = new LicenseController(server.Host, "http").LicenseRemoveAsync("ACTIVE").Result;
                Assert.Equal(0, result.Error);
                Assert.Equal(new[] { "/api/getnonce" }, server.Paths.ToArray());
            }
            Assert.Null(store["ACTIVE"]);
        }

        [Fact]
        public void LicenseRemove_KeepsTheEntryAndReturnsAServerError()
        {
            LicenseMasterFile store = StoreBackup.Empty();
            store.Add(StoreBackup.Entry("ACTIVE", DateTime.UtcNow.AddDays(10)));
            using (TestServer server = new TestServer())
            {
                // Once the nonce succeeds, the remove request itself fails with 500.
                server.Answers["/api/getnonce"] = Tuple.Create(200, "{\"Error\":0,\"ClientId\":\"id\",\"ClientSecret\":\"secret\"}");
                server.Answers["/api/LicenseRemove"] = Tuple.Create(500, "");
                LicenseResult result = new LicenseController(server.Host, "http").LicenseRemoveAsync("ACTIVE").Result;
                // The HTTP status becomes the result's Error, and the local entry stays in place.
                Assert.Equal(500, result.Error);
            }
            Assert.NotNull(store["ACTIVE"]);
        }

        [Fact]
        public void GenerateDemoLicense_ReturnsTheFirstDemoAgain()
        {
            // Starting from an empty store is what lets the single-entry check at the end hold.
            StoreBackup.Empty();
            ProductInfoDto product = new ProductInfoDto { ProductCode = "SSIC", Name = "AMAG Integration Plugin", Title = "AMAG Integration Plugin", Description = "Plugin" };
            LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "https");
            LicenseInfoModel first = controller.GenerateDemoLicense(product).LicenseInfo;
            LicenseInfoModel second = controller.GenerateDemoLicense(product).LicenseInfo;
            Assert.Equal("DEMO-SSIC", second.LicenseKey);
            // The second call returns the stored demo license rather than a new one, so its
            // activation date is unchanged.
            Assert.Equal(first.ActivatedDate, second.ActivatedDate);
            Assert.Equal("Activated", second.LicenseStatus);
            Assert.Single(LicenseMasterFile.Create());
        }

        [Fact]
        public void LicenseFileAdd_RefusesAMissingOrEmptyFile()
        {
            LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "https");
            // GetTempFileName creates an empty file, so the empty case is tested first and the
            // missing case after deletion, and both return 812.
            string path = Path.GetTempFileName();
            Assert.Equal(812, controller.LicenseFileAdd(path).Error);
            File.Delete(path);
            Assert.Equal(812, controller.LicenseFileAdd(path).Error);
        }

        [Fact]
        public void LicenseWebAPIClient_MapsHttpFailuresToError()
        {
            string closedHost;
            using (TestServer server = new TestServer())
            {
                closedHost = server.Host;
                LicenseWebAPIClient client = LicenseWebAPIClient.Create(server.Host, "", "", null, null, "http");
                // A status the server rejects is reported as Error 403 by both the synchronous and
                // the asynchronous call.
                Assert.Equal(403, client.getNonce().Error);
                Assert.Equal(403, client.getNonceAsync().Result.Error);
                server.Answers["/api/getnonce"] = Tuple.Create(200, "{\"Error\":0,\"ClientId\":\"id\"}");
                Assert.Equal("id", client.getNonce().ClientId);
            }
            // Once the server is disposed its port no longer answers, and the failed connection is
            // reported as Error 2.
            Assert.Equal(2, LicenseWebAPIClient.Create(closedHost, "", "", null, null, "http").getNonce().Error);
        }

        [Fact]
        public void LicenseVerify_SendsTheBase64ValueAsTheServerReadsIt()
        {
            using (TestServer server = new TestServer())
            {
                LicenseWebAPIClient client = LicenseWebAPIClient.Create(server.Host, "", "", null, null, "http");
                // "???>>>" is "Pz8/Pj4+" in Base64.
                Assert.Equal(403, client.LicenseVerify("???>>>").Error);
                Assert.Equal(403, client.LicenseVerifyAsync("???>>>").Result.Error);
                // The test server records each received value, and both calls deliver the '/' and
                // '+' characters unchanged.
                Assert.Equal(new[] { "Pz8/Pj4+", "Pz8/Pj4+" }, server.Values.ToArray());
            }
        }
    }
}
