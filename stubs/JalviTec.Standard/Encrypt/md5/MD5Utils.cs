// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// the MD5 of a text (UTF-8) as 32 lower-case hex digits.
using System;
using System.Security.Cryptography;
using System.Text;

namespace JalviTec.Standard.Encrypt.md5
{
    public static class MD5Utils
    {
        /// <summary>
        /// The MD5 of a text through the platform's MD5; false where the platform refuses MD5
        /// (the caller then falls back to GetCustomMD5, then to the database).
        /// </summary>
        public static bool TryGet(string value, ref string result)
        {
            try
            {
                result = GetCustomMD5(value);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (PlatformNotSupportedException)
            {
                return false;
            }
        }

        public static string GetCustomMD5(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// The platform's MD5 hash algorithm (the token allocation hashes with it).
        /// </summary>
        public static MD5 Create()
        {
            return MD5.Create();
        }
    }
}
