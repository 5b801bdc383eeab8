using System;
using System.Globalization;

namespace Obsaza.Utility
{
    public class HexEncoding
    {
        /// <summary>
        /// The bytes written as hex pairs, the inverse of Rc4.HexStringFromByteArray. Characters
        /// that are not hex digits are skipped, as is a last unpaired digit; count is the number
        /// of hex digits read.
        /// </summary>
        public static byte[] GetBytes(string hexString, out int count)
        {
            string digits = "";
            foreach (char c in hexString)
            {
                if (Uri.IsHexDigit(c))
                {
                    digits += c;
                }
            }
            count = digits.Length - digits.Length % 2;
            byte[] bytes = new byte[count / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(digits.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return bytes;
        }
    }
}
