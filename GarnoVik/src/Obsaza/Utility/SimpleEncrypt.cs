using System;
using System.Text;

namespace Obsaza.Utility
{
    /// <summary>
    /// RC4 over the UTF-8 text, carried as Base64. Without a key (or with an empty one) the
    /// package's own key is used; each Decrypt is the inverse of the Encrypt with the same key.
    /// </summary>
    public class SimpleEncrypt
    {
        private const string DEFAULT_KEY = "OBSAZA_SIMPLE_ENCRYPT";

        public static string StringEncrypt(string val)
        {
            return StringEncrypt(val, DEFAULT_KEY);
        }

        public static string StringEncrypt(string val, string key)
        {
            if (string.IsNullOrEmpty(val))
            {
                return "";
            }
            byte[] arrVal = Encoding.UTF8.GetBytes(val);
            Rc4.ByteRC4(ref arrVal, KeyBytes(key));
            return SimpleBase64.Encode(arrVal);
        }

        public static string StringDecrypt(string val)
        {
            return StringDecrypt(val, DEFAULT_KEY);
        }

        public static string StringDecrypt(string val, string key)
        {
            if (string.IsNullOrEmpty(val))
            {
                return "";
            }
            byte[] arrVal;
            try
            {
                arrVal = Convert.FromBase64String(val);
            }
            catch (FormatException)
            {
                return "";
            }
            Rc4.ByteRC4(ref arrVal, KeyBytes(key));
            return Encoding.UTF8.GetString(arrVal);
        }

        private static byte[] KeyBytes(string key)
        {
            return Encoding.ASCII.GetBytes(string.IsNullOrEmpty(key) ? DEFAULT_KEY : key);
        }
    }
}
