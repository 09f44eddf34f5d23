using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    /// <summary>
    /// Stream statistics returned by IStream.Stat. pwcsName_ is the name pointer, held in 4 bytes
    /// as elsewhere in these declarations, 0 for no name; the three times are FILETIME values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STATSTG
    {
        public uint pwcsName_;
        public STGTY Type;
        public ulong cbSize;
        public ulong mtime;
        public ulong ctime;
        public ulong atime;
        public STGM grfMode;
        public uint grfLocksSupported;
        public Guid clsid;
        public uint grfStateBits;
        public uint reserved;
    }
}
