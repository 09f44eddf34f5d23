using System;
using System.IO;
using System.Threading;

namespace Grouper.Sharing
{
	/// <summary>
	/// A pipe: one thread writes (search results, thumbnails), the response reads what was written
	/// in the same order. A read waits until bytes are queued or the stream is closed; after Close
	/// the queued bytes are still read, then reads return 0 and writes fail.
	/// </summary>
	public class QueuedStream : Stream
	{
		private readonly string _strName;
		private readonly MemoryStream _queue = new MemoryStream();
		private long _ibRead;
		private bool _fClosed;

		public QueuedStream(string strName)
		{
			_strName = strName;
		}

		public string Name
		{
			get { return _strName; }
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
			get { return !_fClosed; }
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

		public override void Write(byte[] rgb, int ib, int cb)
		{
			lock (_queue)
			{
				if (_fClosed)
					throw new IOException("The stream " + _strName + " is closed.");

				_queue.Seek(0, SeekOrigin.End);
				_queue.Write(rgb, ib, cb);
				Monitor.PulseAll(_queue);
			}
		}

		public override int Read(byte[] rgb, int ib, int cb)
		{
			lock (_queue)
			{
				while (_queue.Length == _ibRead && !_fClosed)
					Monitor.Wait(_queue);

				int cbRead = (int) Math.Min(cb, _queue.Length - _ibRead);

				if (cbRead > 0)
				{
					_queue.Position = _ibRead;
					cbRead = _queue.Read(rgb, ib, cbRead);
					_ibRead += cbRead;

					// Once everything queued has been read the buffer starts over.
					if (_ibRead == _queue.Length)
					{
						_queue.SetLength(0);
						_ibRead = 0;
					}
				}

				return cbRead;
			}
		}

		public override void Flush()
		{
		}

		public override void Close()
		{
			lock (_queue)
			{
				_fClosed = true;
				Monitor.PulseAll(_queue);
			}

			base.Close();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}
	}
}
