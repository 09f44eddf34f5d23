using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    /// <summary>
    /// COM IStream in the shape the Windows Media reader and writer use it; Read and Write are
    /// declared again first because COM interop does not carry the base slots over.
    /// </summary>
    [ComImport]
    [Guid("0000000C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStream : ISequentialStream
    {
        new uint Read([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, uint cb);
        new uint Write([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, uint cb);
        /// <summary>
        /// Returns the new position; dlibMove is a signed offset carried in an unsigned value.
        /// </summary>
        ulong Seek(ulong dlibMove, STREAM_SEEK dwOrigin);
        void SetSize(ulong libNewSize);
        void CopyTo(IStream pstm, ulong cb, out ulong pcbRead, out ulong pcbWritten);
        void Commit(uint grfCommitFlags);
        void Revert();
        void LockRegion(ulong libOffset, ulong cb, uint dwLockType);
        void UnlockRegion(ulong libOffset, ulong cb, uint dwLockType);
        void Stat(out STATSTG pstatstg, STATFLAG grfStatFlag);
        IStream Clone();
    }
}
