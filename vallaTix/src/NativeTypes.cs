[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("vallaTix.Tests")]

// The native C/C++ types Module's routines take, as plain structs. Those only passed by pointer
// to routines nobody calls are opaque here.

internal struct _iobuf
{
}

internal struct _OVERLAPPED
{
}

internal struct _SECURITY_ATTRIBUTES
{
}

internal struct _WIN32_FIND_DATAA
{
}

internal struct _FILETIME
{
    public uint dwLowDateTime;
    public uint dwHighDateTime;
}

internal struct DalriRo
{
    /// <summary>
    /// A stream read bit by bit: the current byte in rack, the next bit to take in mask
    /// (128 when a new byte must be read).
    /// </summary>
    internal struct bit_file
    {
        public unsafe _iobuf* file;
        public byte mask;
        public int rack;
    }
}

internal struct ColRed
{
}

internal struct utl
{
}
