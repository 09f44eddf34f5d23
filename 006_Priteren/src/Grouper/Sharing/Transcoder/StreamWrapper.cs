// A stream wrapper for the IStream interface needed by the WMF stream based
// functions.  It lets a writer write through an IStream interface to our own
// TCP streams and lets us read a stream from a wm::reader.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Interop.WMFSDK;
using STATSTG = Interop.WMFSDK.STATSTG;

namespace Grouper.Sharing.Transcoder
{
    /// <summary>
    /// Adapts a .NET Stream to the WMF IStream. Only Read, Write, Seek, Commit and Stat do any
    /// work; every other member throws E_NOTIMPL.
    /// </summary>
    public class StreamWrapper : IStream, ISequentialStream
    {
        private const int ENotImpl = unchecked((int)0x80004001);

        private Stream _stream;

        public StreamWrapper(Stream stream)
        {
            _stream = stream;
        }
        /// <summary>
        /// The wrapper owns the stream: it is closed when the wrapper is finalized, so do not keep
        /// using it after dropping the wrapper.
        /// </summary>
        ~StreamWrapper()
        {
            _stream.Close();
            _stream = null;
        }

        public uint Read(byte[] pv, uint cb)
        {
            try
            {
                // This may return fewer than cb bytes, and 0 at end of stream.
                int read = _stream.Read(pv, 0, (int)cb);
                return (uint)read;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public uint Write(byte[] pv, uint cb)
        {
            _stream.Write(pv, 0, (int)cb);
            // Stream.Write either writes every byte or throws, so the full count is reported.
            return cb;
        }

        ulong IStream.Seek(ulong dlibMove, STREAM_SEEK dwOrigin)
        {
            SeekOrigin so;
            switch(dwOrigin)
            {
                case STREAM_SEEK.SET:
                    so = SeekOrigin.Begin;
                    break;
                case STREAM_SEEK.CUR:
                    so = SeekOrigin.Current;
                    break;
                case STREAM_SEEK.END:
                    so = SeekOrigin.End;
                    break;
                // An unknown origin is treated as a seek from the start.
                default:
                    so = SeekOrigin.Begin;
                    break;
            }
            // The unsigned offset is reinterpreted as signed, so 0xFFFFFFFFFFFFFFFF from the
            // caller becomes a move of -1.
            return (ulong)_stream.Seek((long)dlibMove, so);
        }

        void IStream.SetSize(ulong libNewSize)
        {
            throw new COMException("SetSize is not supported.", ENotImpl);
        }

        void IStream.CopyTo(IStream pstm, ulong cb, out ulong pcbRead, out ulong pcbWritten)
        {
            pcbRead = 0;
            pcbWritten = 0;

            throw new COMException("CopyTo is not supported.", ENotImpl);
        }

        void IStream.Commit(uint grfCommitFlags)
        {
            // The commit flags are ignored; the only effect is a flush.
            _stream.Flush();
        }

        void IStream.Revert()
        {
            throw new COMException("Revert is not supported.", ENotImpl);
        }

        void IStream.LockRegion(ulong libOffset, ulong cb, uint dwLockType)
        {
            throw new COMException("LockRegion is not supported.", ENotImpl);
        }

        void IStream.UnlockRegion(ulong libOffset, ulong cb, uint dwLockType)
        {
            throw new COMException("UnlockRegion is not supported.", ENotImpl);
        }

        void IStream.Stat(out STATSTG pstatstg, STATFLAG grfStatFlag)
        {
            pstatstg = new STATSTG();

            // i think this is the easiest one
            pstatstg.pwcsName_ = 0;
            // it could be other things too, but there is no option that
            // signifies memory for all STGM's in this interface
            pstatstg.Type = STGTY.STREAM;
            // size
            try
            {
                pstatstg.cbSize = (ulong)_stream.Length;
            }
            catch (Exception)
            {
                // Streams that cannot seek, such as network streams, throw on Length, so their
                // size is reported as 0.
                pstatstg.cbSize = 0;
            }
            // timestamps
            pstatstg.mtime = 0;
            pstatstg.ctime = 0;
            pstatstg.atime = 0;
            // some other stuff we dion't need
            pstatstg.grfMode = 0;
            pstatstg.grfLocksSupported = 0;
            pstatstg.clsid = Guid.Empty;
            pstatstg.grfStateBits = 0;
            pstatstg.reserved = 0;
        }

        Interop.WMFSDK.IStream IStream.Clone()
        {
            throw new COMException("Clone is not supported.", ENotImpl);
        }
    }
}
