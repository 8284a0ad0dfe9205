using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace Assets
{
    /// <summary>
    /// Decodes the server's profile reply: Base64 of gzip, whose text is Base64 of AES-CBC with the
    /// 16-byte IV in front. The key is derived from the shared secret with PBKDF2.
    /// </summary>
    public static class Crypt
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("RacingGameProfile");

        public static string DecompressString(string compressedText)
        {
            byte[] compressed = Convert.FromBase64String(compressedText);
            using (var input = new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Rfc2898DeriveBytes.Pbkdf2(sharedSecret ?? string.Empty, Salt, 1000, HashAlgorithmName.SHA256, 32);
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
