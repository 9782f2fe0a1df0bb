using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Decrypts the fields the web API stores encrypted. Scheme: AES-256 in CBC mode with PKCS7
/// padding; the AES key is the SHA-256 hash of the key string's UTF-8 bytes; the text is Base64 of
/// the 16-byte IV followed by the ciphertext; the plaintext is UTF-8. Invalid input throws.
/// </summary>
public static class Encryption
{
    public static string Decrypt(string text, string key)
    {
        byte[] data = Convert.FromBase64String(text);
        // The IV plus at least one cipher block.
        if (data.Length < 32)
        {
            throw new CryptographicException("Encrypted text is too short.");
        }

        byte[] iv = new byte[16];
        Array.Copy(data, iv, iv.Length);

        using (SHA256 sha = SHA256.Create())
        using (Aes aes = Aes.Create())
        {
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            aes.IV = iv;
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
