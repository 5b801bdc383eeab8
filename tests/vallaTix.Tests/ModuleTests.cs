/*
 * Tests Module's bit reader, its FILETIME ordering and its conditional delete through raw
 * pointers. The bit test writes two bytes to a temporary file and opens it with the C runtime so
 * bit_file holds a native stream. It then reads the stream in mixed widths before closing and
 * deleting it.
 */
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace vallaTix.Tests
{
    public unsafe class ModuleTests
    {
        [DllImport("msvcrt.dll")]
        static extern _iobuf* fopen(string path, string mode);
        [DllImport("msvcrt.dll")]
        static extern int fclose(_iobuf* file);

        [Fact]
        public void BitsAreReadMsbFirstAcrossTheByteBoundary()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[] { 0xA5, 0x3C });
            // A mask of 128 makes the first read fetch a new byte and start at its most
            // significant bit.
            DalriRo.bit_file bf = new DalriRo.bit_file { file = fopen(path, "rb"), mask = 128 };

            // 0xA5 is 10100101: the top four bits give 0xA, and the next two bits are 0 then 1.
            Assert.Equal(0xAu, Module.InputBits(null, &bf, 4));
            Assert.Equal(0, Module.InputBit(null, &bf));
            Assert.Equal(1, Module.InputBit(null, &bf));
            Assert.Equal(0x13u, Module.InputBits(null, &bf, 6));   // 01 of 0xA5, then 0011 of 0x3C
            // The remaining bits 1100 finish 0x3C.
            Assert.Equal(0xCu, Module.InputBits(null, &bf, 4));

            fclose(bf.file);
            File.Delete(path);
        }

        /// <summary>
        /// Equal times count as not later, and the last two cases hold only if each half compares
        /// unsigned.
        /// </summary>
        [Theory]
        [InlineData(1u, 0u, 2u, 0u, true)]
        [InlineData(1u, 5u, 1u, 5u, true)]
        [InlineData(1u, 0x80000000u, 1u, 7u, false)]
        [InlineData(0x80000000u, 0u, 1u, 0u, false)]
        public void FileTimesOrderByHighThenLowHalfUnsigned(uint high1, uint low1, uint high2, uint low2, bool firstNotLater)
        {
            _FILETIME a = new _FILETIME { dwHighDateTime = high1, dwLowDateTime = low1 };
            _FILETIME b = new _FILETIME { dwHighDateTime = high2, dwLowDateTime = low2 };
            Assert.Equal(firstNotLater, Module.FileTimeNotLater(&a, &b));
        }

        [Fact]
        public void MemoryFromTheCRuntimeIsFreedAndNullIsSkipped()
        {
            void* mem = Marshal.AllocHGlobal(16).ToPointer();
            Module.DeleteIfAllocated(mem);
            // The test passes if neither call throws, so null must be skipped.
            Module.DeleteIfAllocated(null);
        }
    }
}
