using System;
using System.IO;

namespace Grouper.Sharing
{
	/// <summary>
	/// Reads from one stream and writes to another (often the same one), telling its listeners how
	/// many bytes each read returned and that the stream is closing.
	/// </summary>
	public class CallbackStream : Stream
	{
		public delegate void StreamCallback(CallbackStream stream);
		public delegate void StreamBytesCallback(CallbackStream stream, int cb);

		public event StreamCallback ClosingEvent;
		public event StreamBytesCallback ReadEvent;

		private Stream _streamRead;
		private Stream _streamWrite;

		public CallbackStream(Stream streamRead, Stream streamWrite)
		{
			_streamRead = streamRead;
			_streamWrite = streamWrite;
		}

		public object Tag;

		public override bool CanRead
		{
			get { return _streamRead != null && _streamRead.CanRead; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return _streamWrite != null && _streamWrite.CanWrite; }
		}

		public override long Length
		{
			get { return _streamRead.Length; }
		}

		public override long Position
		{
			get { return _streamRead.Position; }
			set { throw new NotSupportedException(); }
		}

		public override int Read(byte[] rgb, int ib, int cb)
		{
			int cbRead = _streamRead.Read(rgb, ib, cb);

			StreamBytesCallback callback = ReadEvent;
			if (callback != null)
				callback(this, cbRead);

			return cbRead;
		}

		public override void Write(byte[] rgb, int ib, int cb)
		{
			_streamWrite.Write(rgb, ib, cb);
		}

		public override void Flush()
		{
			if (_streamWrite != null)
				_streamWrite.Flush();
		}

		/// <summary>
		/// The listeners hear of the close once, before the streams are closed.
		/// </summary>
		public override void Close()
		{
			StreamCallback callback = ClosingEvent;
			ClosingEvent = null;

			if (callback != null)
				callback(this);

			Stream streamRead = _streamRead;
			Stream streamWrite = _streamWrite;
			_streamRead = null;
			_streamWrite = null;

			if (streamRead != null)
				streamRead.Close();

			if (streamWrite != null && streamWrite != streamRead)
				streamWrite.Close();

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
