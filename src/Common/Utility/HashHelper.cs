namespace Common.Utility
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Hashes for progress files and requests. A(stream) reads from the stream's current position
    /// to its end.
    /// </summary>
    public static class HashHelper
    {
        public static string A(Stream stream)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(stream));
            }
        }

        public static string a(string text)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        public static bool ValidateSum(byte[] data, string hash)
        {
            return string.Equals(A(new MemoryStream(data, false)), hash, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 31-based hash over the characters, the same in every process, e.g. "ab" gives 3105.
        /// </summary>
        public static int GetSimpleHash(string text)
        {
            int hash = 0;
            foreach (char c in text)
            {
                hash = unchecked(hash * 31 + c);
            }
            return hash;
        }

        public static HMACSHA1 CreateHmacSHA1Hasher(string secret)
        {
            return new HMACSHA1(Encoding.UTF8.GetBytes(secret));
        }

        private static string ToHex(byte[] bytes)
        {
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
