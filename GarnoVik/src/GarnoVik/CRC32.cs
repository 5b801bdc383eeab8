/*
 * Builds the 256-entry lookup table once, when the class loads, then runs the reflected CRC-32
 * over a whole array one byte at a time, starting from all ones and inverting the result at the
 * end.
 */
using System;

namespace GarnoVik
{
    /// <summary>
    /// CRC-32 (polynomial 0xEDB88320, as zip uses) of an upload chunk.
    /// </summary>
    public class CRC32
    {
        private static readonly uint[] table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    // Each of the 8 rounds handles one bit, low bit first: when the low bit is
                    // set, the shifted value is xored with the polynomial.
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                t[n] = c;
            }
            return t;
        }

        public static uint CalcCRC32Byte(byte[] data)
        {
            // Because of the all-ones start and final inversion, an empty array gives 0
            // (0xFFFFFFFF ^ 0xFFFFFFFF).
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                // The low byte of crc xor the input byte picks the table entry that applies eight
                // bits at once.
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
