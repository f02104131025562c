using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using LicenseClientCS;
using LicenseWebAPI.Controllers.Models;

namespace LicenseWebAPI.Local
{
    /// <summary>
    /// Reads the license codes. A code is 25 symbols of Alphabet, 5 bits each, so 125 bits, most
    /// significant field first:
    /// license key     ProductCode 20 (4 letters of 5 bits) | PartnerCode 20 | Created 16 (days since
    ///                 2000-01-01) | partial id 16 | check 53;
    /// request code    ProductCode 20 | partial id 16 | MachineCode 48 | TargetSerialNo 21 (3 ASCII
    ///                 characters of 7 bits) | check 20;
    /// activation code partial id 16 | ActiveDate 16 | ExpireDate 16 (days since 2000-01-01) |
    ///                 ExpireTypeId 4 | Channels 10 | LicenseTypeId 2 | check 61.
    /// The check is the low bits of the first 8 bytes of HMAC-SHA256 over the fields, keyed with
    /// SecureKey, and for an activation code also with the request code it answers. Dashes,
    /// spaces and case are ignored. Every method returns null for input it can't accept.
    /// </summary>
    public class LicenseHelper
    {
        const string Alphabet = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";
        static readonly DateTime Epoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public LicenseDecodeInfo DecodeLicenseKey(string key)
        {
            ulong[] f = Decode(key, SecureExtension.SecureKey, 53, 20, 20, 16, 16);
            string productCode = f == null ? null : Letters(f[0]);
            string partnerCode = f == null ? null : Letters(f[1]);
            if (productCode == null || partnerCode == null)
            {
                return null;
            }
            return new LicenseDecodeInfo
            {
                ProductCode = productCode,
                PartnerCode = partnerCode,
                Created = Epoch.AddDays(f[2]),
                btPartialId = PartialId(f[3]),
            };
        }

        /// <summary>
        /// Binds the key's product code and partial id to this machine. Null when the machine code
        /// or the device id is missing.
        /// </summary>
        public RequestInfo EncodeRequestCode(LicenseDecodeInfo info)
        {
            if (info == null || LicenseEnvironment.ByteMachineCodes.Count < 6 || info.btPartialId == null || info.btPartialId.Length < 2
                || info.ProductCode == null || info.ProductCode.Length != 4 || info.ProductCode.Any(c => c < 'A' || c > 'Z'))
            {
                return null;
            }
            string deviceId = LicenseEnvironment.ByteDeviceIds.Count > 0
                ? Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray())
                : HardwareInfo.GetOSSerialNumber().Replace("-", "");
            if (deviceId.Length < 3 || deviceId.Skip(deviceId.Length - 3).Any(c => c > 127))
            {
                return null;
            }

            BigInteger value = 0;
            foreach (char c in info.ProductCode)
            {
                value = (value << 5) | (c - 'A');
            }
            value = (value << 16) | (info.btPartialId[0] << 8) | info.btPartialId[1];
            foreach (byte b in LicenseEnvironment.ByteMachineCodes.Take(6))
            {
                value = (value << 8) | b;
            }
            foreach (char c in deviceId.Substring(deviceId.Length - 3))
            {
                value = (value << 7) | c;
            }
            value = (value << 20) | Check(SecureExtension.SecureKey, value, 20);

            char[] symbols = new char[25];
            for (int i = 24; i >= 0; i--)
            {
                symbols[i] = Alphabet[(int)(value & 31)];
                value >>= 5;
            }
            string code = new string(symbols);
            return new RequestInfo
            {
                RequestCode = string.Join("-", Enumerable.Range(0, 5).Select(i => code.Substring(i * 5, 5))),
            };
        }

        public RequestCodeModel DecodeRequestCode(string code)
        {
            ulong[] f = Decode(code, SecureExtension.SecureKey, 20, 20, 16, 48, 21);
            string productCode = f == null ? null : Letters(f[0]);
            if (productCode == null)
            {
                return null;
            }
            return new RequestCodeModel
            {
                ProductCode = productCode,
                btPartialId = PartialId(f[1]),
                MachineCode = f[2].ToString("X12"),
                TargetSerialNo = new string(new[] { (char)((f[3] >> 14) & 127), (char)((f[3] >> 7) & 127), (char)(f[3] & 127) }),
            };
        }

        /// <summary>
        /// An activation code answers one request code and decodes only against it.
        /// </summary>
        public ActiveCodeDecodeInfo DecodeActivationCode(string code, RequestCodeModel request)
        {
            if (request == null || request.btPartialId == null)
            {
                return null;
            }
            string requestKey = string.Join("|", SecureExtension.SecureKey, request.ProductCode,
                BitConverter.ToString(request.btPartialId), request.MachineCode, request.TargetSerialNo);
            ulong[] f = Decode(code, requestKey, 61, 16, 16, 16, 4, 10, 2);
            if (f == null)
            {
                return null;
            }
            return new ActiveCodeDecodeInfo
            {
                btPartialId = PartialId(f[0]),
                ActiveDate = Epoch.AddDays(f[1]),
                ExpireDate = Epoch.AddDays(f[2]),
                ExpireTypeId = (int)f[3],
                Channels = (int)f[4],
                LicenseTypeId = (int)f[5],
            };
        }

        /// <summary>
        /// Splits a code into fields of the given widths, after checking its length, its symbols
        /// and its check bits. Null when any of these fails.
        /// </summary>
        static ulong[] Decode(string code, string macKey, int checkBits, params int[] widths)
        {
            if (code == null)
            {
                return null;
            }
            string text = code.Replace("-", "").Replace(" ", "").ToUpperInvariant();
            if (text.Length != 25)
            {
                return null;
            }
            BigInteger value = 0;
            foreach (char c in text)
            {
                int symbol = Alphabet.IndexOf(c);
                if (symbol < 0)
                {
                    return null;
                }
                value = (value << 5) | symbol;
            }
            BigInteger payload = value >> checkBits;
            if ((value & ((BigInteger.One << checkBits) - 1)) != Check(macKey, payload, checkBits))
            {
                return null;
            }
            ulong[] fields = new ulong[widths.Length];
            for (int i = widths.Length - 1; i >= 0; i--)
            {
                fields[i] = (ulong)(payload & ((BigInteger.One << widths[i]) - 1));
                payload >>= widths[i];
            }
            return fields;
        }

        static BigInteger Check(string macKey, BigInteger payload, int bits)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(macKey)))
            {
                byte[] mac = hmac.ComputeHash(payload.ToByteArray());
                BigInteger head = new BigInteger(mac.Take(8).Concat(new byte[] { 0 }).ToArray());
                return head & ((BigInteger.One << bits) - 1);
            }
        }

        static string Letters(ulong field)
        {
            char[] letters = new char[4];
            for (int i = 3; i >= 0; i--, field >>= 5)
            {
                ulong letter = field & 31;
                if (letter > 25)
                {
                    return null;
                }
                letters[i] = (char)('A' + letter);
            }
            return new string(letters);
        }

        static byte[] PartialId(ulong field)
        {
            return new[] { (byte)(field >> 8), (byte)field };
        }
    }
}
