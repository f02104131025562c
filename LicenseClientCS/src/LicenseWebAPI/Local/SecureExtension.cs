/*
 * Encrypts and decrypts UTF-8 text with a key string. Both directions build their cipher through
 * CreateAes, so the same key text always yields the same AES key. Encryption writes a fresh IV and
 * then the cipher text into one buffer, optionally returned as base64, and decryption splits that
 * buffer again.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LicenseWebAPI.Local
{
    /// <summary>
    /// AES-256 in CBC mode with PKCS7 padding. The AES key is the SHA-256 of the key text, and the
    /// 16-byte random IV is stored in front of the cipher text. Corrupt input throws
    /// (FormatException or CryptographicException).
    /// </summary>
    static class SecureExtension
    {
        public const string SecureKey = "Elmebex-LicensingManager-SecureKey";

        static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (SHA256 sha = SHA256.Create())
            {
                // Hashing turns key text of any length into the 32-byte key that AES-256 needs.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }

        public static byte[] GetAesEncryptByteArray(string key, string text)
        {
            using (Aes aes = CreateAes(key))
            using (MemoryStream ms = new MemoryStream())
            {
                // A new random IV on every call makes the same text encrypt differently each time;
                // decryption reads the IV back from the first 16 bytes.
                aes.GenerateIV();
                ms.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    cs.Write(plain, 0, plain.Length);
                }
                // The CryptoStream is disposed first so the final padded block gets written, and
                // ToArray still works on a closed MemoryStream. For example, five bytes of text
                // pad to one 16-byte block, giving 32 bytes in all, or 44 base64 characters.
                return ms.ToArray();
            }
        }

        public static string GetAesEncryptString(string key, string text)
        {
            return Convert.ToBase64String(GetAesEncryptByteArray(key, text));
        }

        public static string GetAesDecryptString(string key, string base64)
        {
            return GetAesDecryptString(key, Convert.FromBase64String(base64));
        }

        public static string GetAesDecryptString(string key, byte[] encrypted)
        {
            using (Aes aes = CreateAes(key))
            {
                // Fewer than 32 bytes cannot hold the 16-byte IV plus at least one cipher block.
                if (encrypted.Length < 2 * aes.IV.Length)
                {
                    throw new CryptographicException("The encrypted data is too short.");
                }
                byte[] iv = new byte[aes.IV.Length];
                Array.Copy(encrypted, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(encrypted, iv.Length, encrypted.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
