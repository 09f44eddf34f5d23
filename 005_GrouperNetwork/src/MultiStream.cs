/*
 * Read-only stream that first returns the bytes of a start buffer and then receives its data from
 * a parent MultiStreamer. Once the buffer is drained, BeginRead records one pending read and calls
 * the parent's Check; the parent later delivers bytes through OnRead or an error through
 * HandleException. State is guarded by locking the parent's Server object.
 */
using System;
using System.IO;

namespace Grouper.Network
{
	public class MultiStream : Stream
	{
		private MultiStreamer _parent;
		private MyMemoryStream _streamStart;

		private IOAsyncResult _iar;
		/// <summary>
		/// Zero when no read is pending; otherwise the most bytes the parent may deliver to the
		/// pending read.
		/// </summary>
		private int _bytesPendingRead;
		private int _ibPendingRead;
		private bool _fClosed;

		public int BytesPendingRead
		{
			get {
				return _bytesPendingRead;
			}
		}

		public MultiStream(MultiStreamer parent, MyMemoryStream streamStart)
		{
			_parent = parent;
			_streamStart = streamStart;

			_bytesPendingRead = 0;
			_iar = null;
			_fClosed = false;
		}

		public override bool CanRead
		{
			get {
				return true;
			}
		}

		public override bool CanSeek
		{
			get {
				return false;
			}
		}

		public override bool CanWrite
		{
			get {
				return false;
			}
		}

		public override long Position
		{
			get {
				throw new System.NotSupportedException();
			}
			set {
				throw new System.NotSupportedException();
			}
		}

		public override long Length
		{
			get {
				throw new System.NotSupportedException();
			}
		}

		public override void Flush()
		{
			throw new System.NotSupportedException();
		}

		public override long Seek(long ib, SeekOrigin origin)
		{
			throw new System.NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new System.NotSupportedException();
		}

		public override void Write(byte[] rgb, int ib, int cb)
		{
			throw new System.NotSupportedException();
		}

		public override int Read(byte[] rgb, int ib, int cb)
		{
			IAsyncResult ar = BeginRead(rgb, ib, cb, null, null);
			ar.AsyncWaitHandle.WaitOne();
			return EndRead(ar);
		}

		public override IAsyncResult BeginRead(byte[] rgb, int ib, int cb, AsyncCallback callback, object state)
		{
			IOAsyncResult ar = null;

			lock(_parent.Server) {
				if(_fClosed)
					throw new ObjectDisposedException(GetType().ToString());

				if(_streamStart != null) {
					// The start buffer is dropped only on the next read after it is fully
					// consumed, so EndRead for its last read still goes to it.
					if(_streamStart.Position == _streamStart.Length)
						_streamStart = null;	// expended
					else {
						return _streamStart.BeginRead(rgb, ib, cb, callback, state);
					}
				}

				ar = new IOAsyncResult(rgb, ib, cb, callback, state);

				_iar = ar;
				_ibPendingRead = ib;
				_bytesPendingRead = cb;
			}

			// Check is called outside the lock.
			_parent.Check();

			return ar;
		}

		public void OnRead(byte[] rgb, int cb)
		{
			lock(_parent.Server) {
				// Assumes a read is pending; cb must not exceed the count given to BeginRead.
				IOAsyncResult iar = _iar;
				_iar = null;
				_bytesPendingRead = 0;

				// Copies to the offset given to BeginRead in the caller's buffer.
				Array.Copy(rgb, 0, iar.Buffer, _ibPendingRead, cb);
				iar.OnRead(cb);
				iar.DoCallback();
			}
		}

		public void HandleException(Exception e)
		{
			lock(_parent.Server) {
				_iar.HandleException(e);
			}
		}

		public override int EndRead(IAsyncResult ar)
		{
			IOAsyncResult iar;
			int ret;

			lock(_parent.Server) {
				if(_fClosed)
					throw new ObjectDisposedException(GetType().ToString());

				if(_streamStart != null) {
					return _streamStart.EndRead(ar);
				}
				else {
					iar = (IOAsyncResult)ar;
					iar.CheckException();
					ret = iar.Result;
				}
			}

			return ret;
		}

		public override void Close()
		{
			MultiStreamer parent = _parent;
			// A second Close returns here because the parent reference was cleared.
			if(parent == null)
				return;

			lock(parent.Server) {
				if(!_fClosed) {
					_fClosed = true;
					_parent.RemoveListener(this);
					_parent = null;
				}
			}
		}
	}
}
