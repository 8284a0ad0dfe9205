using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Assets
{
    /// <summary>
    /// The hash that every server call and the in-game checksums carry: SHA-256 over the values,
    /// each written in the invariant culture and separated by '|', as Base64.
    /// </summary>
    public static class HashCommonFunctions
    {
        public static string ComputeHash(params object[] values)
        {
            string text = string.Join("|", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
