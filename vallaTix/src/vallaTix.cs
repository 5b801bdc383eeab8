/*
 * Declares C runtime and Win32 file entry points, plus helpers that read a byte stream one bit at
 * a time, most significant bit first. InputBit and InputBits share the mask and rack fields of a
 * bit_file. When the mask is 128, they fetch a byte with getc into rack and test bits under the
 * mask. The mask then walks down to 1 and wraps back to 128, so the following call reads a new
 * byte. End of input terminates the process with status 0 instead of returning to the caller.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

internal class Module
{
    // C++ delete of memory from the C runtime is the runtime's free.
    [DllImport("msvcrt.dll", EntryPoint = "free"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* pointer);
    /// <summary>
    /// Entry points without DllImport are marked as implemented in unmanaged code, and PreserveSig
    /// keeps the native signature and return value as declared.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint fwrite(void* buffer, uint size, uint count, _iobuf* stream);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe _iobuf* fopen(sbyte* filename, sbyte* mode);
    [DllImport("msvcrt.dll"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int getc(_iobuf* stream);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int fclose(_iobuf* stream);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void free(void* memory);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint fread(void* buffer, uint size, uint count, _iobuf* stream);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* malloc(uint size);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* gets(sbyte* buffer);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* calloc(uint count, uint size);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern double ceil(double value);
    [DllImport("msvcrt.dll"), SuppressUnmanagedCodeSecurity]
    public static extern void exit(int status);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint size);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CloseHandle(void* handle);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ReadFile(void* file, void* buffer, uint bytesToRead, uint* bytesRead, _OVERLAPPED* overlapped);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetFileSize(void* file, uint* fileSizeHigh);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateFileA(sbyte* fileName, uint desiredAccess, uint shareMode, _SECURITY_ATTRIBUTES* securityAttributes, uint creationDisposition, uint flagsAndAttributes, void* templateFile);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CopyFileA(sbyte* existingFileName, sbyte* newFileName, int failIfExists);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int FindClose(void* findFile);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* FindFirstFileA(sbyte* fileName, _WIN32_FIND_DATAA* findData);
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WriteFile(void* file, void* buffer, uint bytesToWrite, uint* bytesWritten, _OVERLAPPED* overlapped);

    /// <summary>
    /// Returns the single bit under the current mask as 0 or 1. For example, if rack holds 0xA0,
    /// successive calls starting at mask 128 yield 1, 0, 1.
    /// </summary>
    public static unsafe int InputBit(DalriRo* self, DalriRo.bit_file* bit_file)
    {
        // The stream pointer is bit_file's first field; the mask byte and the rack int follow it,
        // at offsets that depend on the pointer size.
        byte* mask = &bit_file->mask;
        int* rack = &bit_file->rack;
        // A mask of 128 means no bits of the current rack byte have been used yet, so a byte is
        // read before any bit is tested.
        if (*mask == 128)
        {
            int readValue = getc(*(_iobuf**)bit_file);
            *rack = readValue;
            // getc yields -1 at end of file or on error; exit(0) ends the whole process, so
            // callers never observe end of input.
            if (readValue == -1)
                exit(0);
        }
        byte currentMask = *mask;
        int bit = *rack & currentMask;
        byte nextMask = (byte)(currentMask >> 1);
        *mask = nextMask;
        // Shifting past mask 1 gives 0; resetting to 128 makes the next call fetch a fresh byte.
        if (nextMask == 0)
        {
            *mask = 128;
        }
        // The masked value can be any single power of two such as 64, so it is reduced to 1.
        return ((bit != 0) ? 1 : 0);
    }

    /// <summary>
    /// Builds a bit_count-bit value, where the first bit read becomes the highest bit. With
    /// bit_count 3, valueMask starts at 4, and input bits 1, 0, 1 give a result of 5.
    /// </summary>
    public static unsafe uint InputBits(DalriRo* self, DalriRo.bit_file* bit_file, int bit_count)
    {
        byte* mask = &bit_file->mask;
        int* rack = &bit_file->rack;
        // valueMask marks the output position of the next bit, and the loop runs once per bit
        // until it shifts to zero; uint allows up to 32 bits.
        uint valueMask = 1u << (bit_count - 1);
        uint result = 0;
        while (valueMask != 0)
        {
            // The refill check runs per bit, so one value can span byte boundaries. For example,
            // the last two bits of one byte and the first bit of the next can form a 3-bit value.
            if (*mask == 128)
            {
                int readValue = getc(*(_iobuf**)bit_file);
                *rack = readValue;
                if (readValue == -1)
                {
                    exit(0);
                    break;
                }
            }
            byte currentMask = *mask;
            if ((*rack & currentMask) != 0)
            {
                result |= valueMask;
            }
            valueMask >>= 1;
            byte nextMask = (byte)(currentMask >> 1);
            *mask = nextMask;
            if (nextMask == 0)
            {
                *mask = 128;
            }
        }
        return result;
    }

    /// <summary>
    /// Releases the pointer through delete, which maps to the runtime's free.
    /// </summary>
    public static unsafe void ReleaseColRed(ColRed* colRed)
    {
        delete(colRed);
    }

    /// <summary>
    /// A null pointer is skipped, so callers may pass pointers that were never allocated.
    /// </summary>
    public static unsafe void DeleteIfAllocated(void* mem)
    {
        if (mem != null)
        {
            delete(mem);
        }
    }

    /// <summary>
    /// Returns true when ft1 is earlier than or equal to ft2, as a one-byte bool. With equal high
    /// halves and low halves 5 and 7 the result is true; with high halves 2 and 1 it is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool FileTimeNotLater(_FILETIME* ft1, _FILETIME* ft2)
    {
        // The high 32-bit halves decide first, then the low halves. The halves are compared
        // unsigned so that large values order correctly.
        uint high1 = ft1->dwHighDateTime;
        uint high2 = ft2->dwHighDateTime;
        if (high1 < high2)
        {
            return true;
        }
        if ((high1 == high2) && ft1->dwLowDateTime <= ft2->dwLowDateTime)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the given pointer unchanged and writes nothing into the pointed-to memory.
    /// </summary>
    [SpecialName]
    public static unsafe utl* ConstructUtl(utl* self)
    {
        return self;
    }

    public static unsafe void DestroyUtl(utl* self)
    {
    }
}

namespace vallaTix
{
    /// <summary>
    /// Image holds no state; its only constructor takes no arguments and runs no code.
    /// </summary>
    public class Image
    {
        public Image()
        {
        }
    }
}
