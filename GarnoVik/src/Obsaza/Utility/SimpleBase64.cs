/*
 * Converts byte arrays or UTF-8 text to Base64 and Base64 back to UTF-8 text. When a conversion
 * throws, the exception message is printed to the console and an empty string is returned instead.
 * Both directions call Array.Clear on the byte array after it has been used.
 */
using System;
using System.Text;

namespace Obsaza.Utility
{
    public class SimpleBase64
    {
        /// <summary>
        /// The caller's own array is cleared after encoding, so it should not be reused afterwards.
        /// A null array makes ToBase64String throw, which is caught and turned into an empty
        /// string.
        /// </summary>
        public static String Encode(Byte[] bytes)
        {
            String result = null;
            try
            {
                result = Convert.ToBase64String(bytes, 0, bytes.Length);
                if ((!(bytes == null)) & bytes.Length > 0)
                {
                    System.Array.Clear(bytes, 0, bytes.Length - 1);
                }
                bytes = null;

            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                bytes = null;
                result = "";
            }
            return result;
        }

        public static String Encode(String text)
        {
            return Encode(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Invalid Base64 makes FromBase64String throw, and the catch returns an empty string
        /// rather than null.
        /// </summary>
        public static String Decode(String text)
        {
            String result = null;
            Byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(text);
                result = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                if ((!(bytes == null)) && bytes.Length > 0)
                {
                    System.Array.Clear(bytes, 0, bytes.Length - 1);
                }
                bytes = null;


            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message);
                bytes = null;
                result = "";
            }
            return result;
        }
    }
}
