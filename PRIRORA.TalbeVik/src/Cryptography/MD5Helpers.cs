using System;
using System.Security.Cryptography;
using System.Text;

namespace PRIRORA.TalbeVik.Cryptography
{
    public static class MD5Helpers
    {
        /// <summary>
        /// The MD5 hash of the UTF-8 bytes of text, as lower-case hex.
        /// </summary>
        public static string ComputeHash(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
