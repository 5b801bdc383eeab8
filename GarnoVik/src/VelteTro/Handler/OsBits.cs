/*
 * True for a 64-bit Windows even when this process runs as 32-bit.
 */
using System;

namespace VelteTro.Handler
{
    public class OsBits
    {
        public static bool is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
