using System;
using System.IO;
using Grouper.Network;

namespace Grouper.Sharing.Transcoder
{
	/// <summary>
	/// A read-only stream whose reads are asynchronous: a subclass starts a read in BeginRead and
	/// finishes it in InnerEndRead; a plain Read waits for the two in turn.
	/// </summary>
	public abstract class InputStream : NotificationStream
	{
		public abstract override IAsyncResult BeginRead(byte[] rgb, int ib, int cb, AsyncCallback callback, object state);

		protected override abstract int InnerEndRead(IAsyncResult ar);

		protected override int InnerRead(byte[] rgb, int ib, int cb)
		{
			IAsyncResult ar = BeginRead(rgb, ib, cb, null, null);

			if (!ar.IsCompleted)
				ar.AsyncWaitHandle.WaitOne();

			return InnerEndRead(ar);
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] rgb, int ib, int cb)
		{
			throw new NotSupportedException();
		}
	}
}
