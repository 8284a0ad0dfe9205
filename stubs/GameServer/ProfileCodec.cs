// Stand-in for the game's server: the encoding of the UserSteam profile reply, the reverse of what
// GameSettings.LoadUserInfoAsync decodes with Assets.Crypt (DecompressString, then DecryptStringAES).
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public static class ProfileCodec
    {
        /// <summary>
        /// "\"" + Base64(gzip(Base64(IV + AES-CBC(json)))) + "\"": AES with the key PBKDF2(secret "" as the game passes it,
        /// salt "RacingGameProfile", 1000, SHA256, 32 bytes) and a random IV.
        /// </summary>
        public static string Reply(string json)
        {
            using (Aes aes = Aes.Create())
            using (var compressed = new MemoryStream())
            {
                aes.Key = Rfc2898DeriveBytes.Pbkdf2(string.Empty, Encoding.UTF8.GetBytes("RacingGameProfile"), 1000, HashAlgorithmName.SHA256, 32);
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(json), aes.IV);
                byte[] encrypted = new byte[16 + cipher.Length];
                aes.IV.CopyTo(encrypted, 0);
                cipher.CopyTo(encrypted, 16);
                using (var gzip = new GZipStream(compressed, CompressionMode.Compress))
                {
                    byte[] text = Encoding.UTF8.GetBytes(Convert.ToBase64String(encrypted));
                    gzip.Write(text, 0, text.Length);
                }
                return "\"" + Convert.ToBase64String(compressed.ToArray()) + "\"";
            }
        }
    }
}
