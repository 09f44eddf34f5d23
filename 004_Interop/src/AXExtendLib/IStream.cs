/*
 * Declares the COM IStream interface over ISequentialStream, with the remoting forms of read,
 * write, seek and copy. Its members must stay in native order.
 */
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    [ComImport]
    [Guid("0000000C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((short)0)]
    public interface IStream : ISequentialStream
    {
        /// <summary>
        /// Read and write are declared again first so that the IStream slots follow them; pv is the
        /// first byte of a buffer that is cb bytes long.
        /// </summary>
        new void RemoteRead(out byte pv, uint cb, out uint pcbRead);
        new void RemoteWrite([In] ref byte pv, uint cb, out uint pcbWritten);
        /// <summary>
        /// dwOrigin 0, 1 and 2 measure dlibMove from the start, the current position and the end.
        /// </summary>
        void RemoteSeek(long dlibMove, uint dwOrigin, out ulong plibNewPosition);
        void SetSize(ulong libNewSize);
        void RemoteCopyTo(IStream pstm, ulong cb, out ulong pcbRead, out ulong pcbWritten);
        void Commit(uint grfCommitFlags);
        void Revert();
        void LockRegion(ulong libOffset, ulong cb, uint dwLockType);
        void UnlockRegion(ulong libOffset, ulong cb, uint dwLockType);
        void Stat(out STATSTG pstatstg, uint grfStatFlag);
        void Clone(out IStream ppstm);
    }
}
