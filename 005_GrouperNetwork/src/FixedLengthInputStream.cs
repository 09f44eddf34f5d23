using System;
using System.IO;

namespace Grouper.Network
{
	/// <summary>
	/// Body stream of a packet with a Content-Length: reads at most that many bytes from the
	/// connection's input, then reports the end (and OnComplete) without closing the input.
	/// </summary>
	internal class FixedLengthInputStream : WrappedStream
	{
		private long _cbRemaining;

		public FixedLengthInputStream(Stream stream, long cbLength) : base(stream, false)
		{
			_cbRemaining = cbLength;
		}

		protected override int InnerRead(byte[] rgb, int ib, int cb)
		{
			if (_stream == null || _cbRemaining <= 0)
				return 0;

			int cbRead = _stream.Read(rgb, ib, (int)Math.Min(cb, _cbRemaining));
			_cbRemaining -= cbRead;
			return cbRead;
		}

		public override IAsyncResult BeginRead(byte[] rgb, int ib, int cb, AsyncCallback callback, object state)
		{
			if (_stream == null || _cbRemaining <= 0)
			{
				EndAsyncResult ar = new EndAsyncResult(rgb, ib, cb, callback, state);
				ar.DoCallback(true);
				return ar;
			}

			return _stream.BeginRead(rgb, ib, (int)Math.Min(cb, _cbRemaining), callback, state);
		}

		protected override int InnerEndRead(IAsyncResult ar)
		{
			if (ar is EndAsyncResult)
				return 0;

			int cbRead = _stream.EndRead(ar);
			_cbRemaining -= cbRead;
			return cbRead;
		}

		public override long Length
		{
			get { return _cbRemaining; }
		}

		// a read at the end of the body, answered at once with 0 bytes
		private class EndAsyncResult : IOAsyncResult
		{
			public EndAsyncResult(byte[] rgb, int ib, int cb, AsyncCallback callback, object state)
				: base(rgb, ib, cb, callback, state)
			{
			}
		}
	}
}
