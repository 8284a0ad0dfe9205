/*
 * Compresses a string with Ionic zlib into bytes or a Base64 string and reverses either form;
 * Decompress(string) decodes Base64, then the byte overload reads the inflated bytes as UTF-8.
 */
using System.Text;
using Ionic.Zlib;

namespace Assets.SimpleZip
{
    public static class Zip
    {
        public static byte[] Compress(string text)
        {
            return ZlibStream.CompressString(text);
        }

        public static string CompressToString(string text)
        {
            return System.Convert.ToBase64String(Compress(text));
        }

        public static string Decompress(byte[] bytes)
        {
            return Encoding.UTF8.GetString(ZlibStream.UncompressBuffer(bytes));
        }

        public static string Decompress(string data)
        {
            return Decompress(System.Convert.FromBase64String(data));
        }
    }
}
