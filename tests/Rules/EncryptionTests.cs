using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Tests.Rules
{
    public class EncryptionTests
    {
        /// <summary>The documented scheme: Base64(IV || AES-256-CBC(PKCS7) of the UTF-8 text), key = SHA-256 of the key string
        /// (a fixed IV here, so that the wrong-key case is the same on every run).</summary>
        private static string Encrypt(string plain, string key)
        {
            using Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            aes.IV = new byte[16];
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV, PaddingMode.PKCS7);
            byte[] all = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(all, 0);
            cipher.CopyTo(all, aes.IV.Length);
            return Convert.ToBase64String(all);
        }

        [Fact]
        public void DecryptsTheDocumentedScheme()
        {
            string json = "{\"positiveAngle\":120.5,\"negativeAngle\":3.2} – Šport";

            Assert.Equal(json, Encryption.Decrypt(Encrypt(json, "YOUR_ENCRYPTION_KEY"), "YOUR_ENCRYPTION_KEY"));
        }

        [Fact]
        public void WrongKeyOrPlainTextThrows()
        {
            string cipher = Encrypt("Rehab Clinic North", "YOUR_ENCRYPTION_KEY");

            Assert.ThrowsAny<CryptographicException>(() => Encryption.Decrypt(cipher, "another key"));
            Assert.ThrowsAny<FormatException>(() => Encryption.Decrypt("not base64!", "YOUR_ENCRYPTION_KEY"));
        }
    }
}
