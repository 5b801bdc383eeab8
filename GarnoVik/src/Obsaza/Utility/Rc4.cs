/*
 * Implements the RC4 stream cipher over ASCII-encoded strings, with helpers that return the result
 * as Base64, hex or raw bytes. Each string entry point turns its key and input into bytes and
 * hands them to the in-place ByteRC4 routine. RC4 is symmetric, so DeHexRC4 undoes HexRC4 by
 * parsing the hex back into bytes and running the same routine with the same key.
 */
using System;
using System.Text;

namespace Obsaza.Utility
{
    public class Rc4
    {
        /// <summary>
        /// Returns the Base64 form of the encrypted bytes, using SimpleBase64.Encode on the array.
        /// </summary>
        public static string StrRC4(string val, string key)
        {
            System.Text.ASCIIEncoding ascii = new ASCIIEncoding();

            byte[] arrKey = ascii.GetBytes(key);

            byte[] arrVal = ascii.GetBytes(val);

            ByteRC4(ref arrVal, arrKey);

            return SimpleBase64.Encode(arrVal);
        }
        public static string HexRC4(string val, string key)
        {
            System.Text.ASCIIEncoding ascii = new ASCIIEncoding();

            byte[] arrKey = ascii.GetBytes(key);

            byte[] arrVal = ascii.GetBytes(val);

            ByteRC4(ref arrVal, arrKey);

            return HexStringFromByteArray(arrVal);
        }


        /// <summary>
        /// Parses the hex into bytes, decrypts them in place and decodes them with the system's
        /// default code page rather than ASCII.
        /// </summary>
        public static string DeHexRC4(string hexString, string key)
        {
            int numHexChars;
            byte[] arrValue = HexEncoding.GetBytes(hexString, out numHexChars);

            System.Text.ASCIIEncoding ascii = new ASCIIEncoding();

            byte[] arrKey = ascii.GetBytes(key);

            ByteRC4(ref arrValue, arrKey);

            return System.Text.Encoding.Default.GetString(arrValue);
        }
        public static byte[] ByteRC4(string val, string key)
        {
            System.Text.ASCIIEncoding ascii = new ASCIIEncoding();

            byte[] arrKey = ascii.GetBytes(key);

            byte[] arrVal = ascii.GetBytes(val);

            ByteRC4(ref arrVal, arrKey);

            return arrVal;
        }

        /// <summary>
        /// Works in place, so encrypting and decrypting are the same call. The first two loops are
        /// the key schedule: s starts as the identity permutation 0..255 and is shuffled using the
        /// key repeated cyclically in k (a 3-byte key fills k as k0, k1, k2, k0, ...). An empty key
        /// makes i % 0 throw DivideByZeroException.
        /// </summary>
        public static void ByteRC4(ref byte[] bytes, byte[] key)
        {
            byte[] s = new byte[256];
            byte[] k = new byte[256];
            byte temp;
            int i, j;

            for (i = 0; i < 256; i++)
            {
                s[i] = (byte)i;
                k[i] = key[i % key.GetLength(0)];
            }

            j = 0;
            for (i = 0; i < 256; i++)
            {
                j = (j + s[i] + k[i]) % 256;
                temp = s[i];
                s[i] = s[j];
                s[j] = temp;
            }

            i = j = 0;
            // Keystream step for each byte: advance i, add s[i] into j, swap s[i] and s[j], then
            // XOR the byte with s[(s[i] + s[j]) % 256].
            for (int x = 0; x < bytes.GetLength(0); x++)
            {
                i = (i + 1) % 256;
                j = (j + s[i]) % 256;
                temp = s[i];
                s[i] = s[j];
                s[j] = temp;
                int t = (s[i] + s[j]) % 256;
                bytes[x] ^= s[t];
            }
        }

        /// <summary>
        /// Two uppercase hex digits per byte, for example {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        public static string HexStringFromByteArray(byte[] bytes)
        {
            String s = "";
            foreach (byte b in bytes)
            {
                s += string.Format("{0:X2}", b);
            }
            return s;
        }
    }
}
