/*
 * An abstract stream that raises OnComplete when a read first returns zero bytes and raises
 * OnClose when Close runs. The handlers registered so far are cleared before they are invoked, so
 * each registration fires at most once. Read and EndRead are sealed, and subclasses supply the
 * data through InnerRead and InnerEndRead. WrappedStream forwards every call to an inner stream
 * and closes that stream only if it owns it.
 */
using System;
using System.IO;

namespace Grouper.Network
{
    public abstract class NotificationStream : Stream, IDisposable
    {
        public delegate void OnCompleteCallback(NotificationStream stream);

        void IDisposable.Dispose()
        {
            // An explicit Dispose routes through Close, so disposing also fires OnClose.
            Close();
        }

        /// <summary>
        /// The delegate is copied and the field cleared before the call, so a repeated Close
        /// invokes nothing.
        /// </summary>
        public override void Close()
        {
            OnCompleteCallback callback = _callbackStreamClose;

            if (callback != null)
            {
                _callbackStreamClose = null;

                callback(this);
            }
        }

        /// <summary>
        /// Synchronized accessors lock the instance, so concurrent subscriptions do not lose
        /// handlers.
        /// </summary>
        public event OnCompleteCallback OnComplete
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _callbackStreamComplete += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _callbackStreamComplete -= value; }
        }

        public event OnCompleteCallback OnClose
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _callbackStreamClose += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _callbackStreamClose -= value; }
        }

        /// <summary>
        /// Exceptions from the handlers are swallowed, so a failing handler cannot turn a normal
        /// end-of-stream read into an error.
        /// </summary>
        protected virtual void FireComplete()
        {
            try
            {
                OnCompleteCallback callback = _callbackStreamComplete;

                if (callback != null)
                {
                    _callbackStreamComplete = null;

                    callback(this);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A result of zero is taken as end of stream and fires OnComplete. This includes a zero
        /// result from a zero-length request.
        /// </summary>
        public sealed override int Read(byte[] rgb, int ib, int cb)
        {
            int cbRead = InnerRead(rgb, ib, cb);

            if (cbRead == 0)
            {
                FireComplete();
            }

            return cbRead;
        }

        public sealed override int EndRead(IAsyncResult ar)
        {
            int cbRead = InnerEndRead(ar);

            if (cbRead == 0)
            {
                FireComplete();
            }

            return cbRead;
        }

        /// <summary>
        /// The default throws NotSupportedException, so a subclass that does not override it cannot
        /// be read.
        /// </summary>
        protected virtual int InnerRead(byte[] rgb, int ib, int cb)
        {
            throw new NotSupportedException();
        }

        protected virtual int InnerEndRead(IAsyncResult ar)
        {
            throw new NotSupportedException();
        }

        private OnCompleteCallback _callbackStreamComplete;
        private OnCompleteCallback _callbackStreamClose;
    }

    public class WrappedStream : NotificationStream
    {
        public WrappedStream(Stream stream, bool fOwnsStream)
        {
            _stream = stream;
            _fOwnsStream = fOwnsStream;
        }

        /// <summary>
        /// Owns the inner stream by default, so Close also closes it.
        /// </summary>
        public WrappedStream(Stream stream)
            : this(stream, true)
        {
        }

        /// <summary>
        /// The unlocked check returns quickly on a repeat call, and the locked check lets exactly
        /// one caller take the inner stream. The finally block ensures that OnClose fires even if
        /// closing the inner stream throws.
        /// </summary>
        public override void Close()
        {
            if (_stream == null)
            {
                return;
            }

            Stream stream = null;

            lock (_lockClose)
            {
                if (_stream == null)
                {
                    return;
                }

                stream = _stream;
                _stream = null;
            }

            try
            {
                if (_fOwnsStream)
                {
                    stream.Close();
                }
            }
            finally
            {
                base.Close();
            }
        }

        public override IAsyncResult BeginRead(byte[] rgb, int ib, int cb, AsyncCallback callback, object state)
        {
            return _stream.BeginRead(rgb, ib, cb, callback, state);
        }

        public override IAsyncResult BeginWrite(byte[] rgb, int ib, int cb, AsyncCallback callback, object state)
        {
            return _stream.BeginWrite(rgb, ib, cb, callback, state);
        }

        protected override int InnerEndRead(IAsyncResult ar)
        {
            return _stream.EndRead(ar);
        }

        public override void EndWrite(IAsyncResult asyncResult)
        {
            _stream.EndWrite(asyncResult);
        }

        public override void Flush()
        {
            _stream.Flush();
        }

        protected override int InnerRead(byte[] rgb, int ib, int cb)
        {
            int cbRead = _stream.Read(rgb, ib, cb);
            return cbRead;
        }

        public override int ReadByte()
        {
            return _stream.ReadByte();
        }

        public override long Seek(long ib, SeekOrigin origin)
        {
            return _stream.Seek(ib, origin);
        }

        public override void SetLength(long value)
        {
            _stream.SetLength(value);
        }

        public override void Write(byte[] rgb, int ib, int cb)
        {
            _stream.Write(rgb, ib, cb);
        }

        /// <summary>
        /// After Close sets _stream to null, the three Can properties report false instead of
        /// dereferencing it.
        /// </summary>
        public override bool CanRead
        {
            get { return (_stream != null) && _stream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return (_stream != null) && _stream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return (_stream != null) && _stream.CanWrite; }
        }

        public override long Length
        {
            get { return _stream.Length; }
        }

        public override long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }

        protected Stream _stream;
        protected bool _fOwnsStream;

        private object _lockClose = new object();
    }
}
