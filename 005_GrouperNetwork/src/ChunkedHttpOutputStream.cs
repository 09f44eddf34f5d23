/*
 * Encodes writes as an HTTP chunked body on the wrapped stream. BeginWrite splits the caller's
 * range into chunks of at most _cbMax bytes. Each chunk is sent as a hex size line, then the data,
 * then CRLF, with each callback starting the next write on the same IOAsyncResult. The chain
 * restarts StartChunk until nothing remains, then completes the caller's result. _cbChunk is
 * shared across the chain, so writes must not overlap. Close ends the body with the zero-size
 * chunk, and Write blocks on the asynchronous path.
 */
using System.IO;
using System.Text;

namespace Grouper.Network
{

	internal class ChunkedHttpOutputStream : WrappedStream, System.IDisposable
	{
		public ChunkedHttpOutputStream(System.IO.Stream stream, bool fOwnsStream) : this(stream, fOwnsStream, __cbMaxDefault)
		{}

		public ChunkedHttpOutputStream(System.IO.Stream stream, bool fOwnsStream, int cbMax) : base(stream, fOwnsStream)
		{
			_cbMax = cbMax;
			_callbackOnWrite = OnWrite;
			_callbackOnWriteHeader = OnWriteHeader;
			_callbackOnWriteTrailer = OnWriteTrailer;
		}

		public override void Close()
		{
			System.Threading.Monitor.Enter(this);
			try {
				if(_stream != null)
				{
					// HttpConnectionBase knows to ignore 0-length chunks (why ever send them!)
					try
					{
						// The string overload writes straight to the wrapped stream with no
						// framing, so this is emitted as the final zero-size chunk and its closing
						// empty line. Failures are swallowed so base.Close still runs.
						Write("0\r\n\r\n");
					}
					catch(System.Exception)
					{}
				}
				base.Close();
			} finally {
				System.Threading.Monitor.Exit(this);
			}
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
		public override long Length { get { throw new System.NotSupportedException(); } }
		public override void Flush() { throw new System.NotSupportedException(); }
		public override long Seek(long offset, System.IO.SeekOrigin origin) { throw new System.NotSupportedException(); }
		public override void SetLength(long value) { throw new System.NotSupportedException(); }

		public override System.IAsyncResult BeginWrite(byte[] rgb, int ib, int cb, System.AsyncCallback callback, object state)
		{
			IOAsyncResult iar = new IOAsyncResult(rgb, ib, cb, callback, state);
			StartChunk(iar);
			return iar;
		}

		private void StartChunk(IOAsyncResult iar)
		{
			// With the default maximum of 0x7F00 (32512), a 40000-byte write goes out as chunk
			// "7F00" and then chunk "1D40" (7488 bytes).
			_cbChunk = System.Math.Min(iar.Remaining, _cbMax);

			string strHeader = _cbChunk.ToString("X") + "\r\n";
			byte[] rgbHeader = System.Text.Encoding.ASCII.GetBytes(strHeader);

			iar.Initialize(_stream.BeginWrite(rgbHeader, 0, rgbHeader.Length, _callbackOnWriteHeader, iar));
		}

		private void OnWriteHeader(System.IAsyncResult ar)
		{
			IOAsyncResult iar = ar.AsyncState as IOAsyncResult;
			try
			{
				_stream.EndWrite(ar);
				// _cbChunk is fixed by StartChunk before the header write, so the data write uses
				// the same length the header announced.
				iar.Initialize(_stream.BeginWrite(iar.Buffer, iar.Offset, _cbChunk, _callbackOnWrite, iar));
			}
			catch(System.Exception e)
			{
				iar.HandleException(e);
			}
		}
		private void OnWrite(System.IAsyncResult ar)
		{
			IOAsyncResult iar = ar.AsyncState as IOAsyncResult;
			try
			{
				_stream.EndWrite(ar);
				// Marks the chunk as consumed, so Remaining shrinks before OnWriteTrailer checks
				// it.
				iar.OnRead(_cbChunk);
				iar.Initialize(_stream.BeginWrite(rgbCRLF, 0, rgbCRLF.Length, _callbackOnWriteTrailer, iar));
			}
			catch(System.Exception e)
			{
				iar.HandleException(e);
			}
		}
		private void OnWriteTrailer(System.IAsyncResult ar)
		{
			IOAsyncResult iar = ar.AsyncState as IOAsyncResult;
			try
			{
				_stream.EndWrite(ar);
				if(iar.Remaining > 0)
				{
					StartChunk(iar);
					return;
				}
			}
			catch(System.Exception e)
			{
				iar.HandleException(e);
				return;
			}
			// Reached only after a trailer write succeeds with nothing left to send. Exceptions
			// complete the result in HandleException instead.
			iar.DoCallback();
		}

		public override void EndWrite(System.IAsyncResult ar)
		{
			// The cast throws for any IAsyncResult that BeginWrite did not return.
			IOAsyncResult iar = (IOAsyncResult)ar;
			iar.CheckException();
		}
		public override void Write(byte[] rgb, int ib, int cb)
		{
			System.IAsyncResult ar = BeginWrite(rgb, ib, cb, null, null);
			ar.AsyncWaitHandle.WaitOne();
			EndWrite(ar);
		}

		private void WriteLine(string strLine)
		{
			Write(strLine);
			// ascii only
			_stream.Write(rgbCRLF, 0, rgbCRLF.Length);
		}
		private void Write(string str)
		{
			// Null or empty strings write nothing. Other strings go out unchunked, so they serve
			// only for framing bytes.
			if(str != null && str != "")
			{
				byte[] rgb = System.Text.Encoding.ASCII.GetBytes(str);
				_stream.Write(rgb, 0, rgb.Length);
			}
		}

		private byte[] rgbCRLF = System.Text.Encoding.ASCII.GetBytes("\r\n");
		private const int __cbMaxDefault = 0x7F00;	// Max size of a chunk in this protocol
		private int _cbMax;
		private int _cbChunk;
		private System.AsyncCallback _callbackOnWrite;
		private System.AsyncCallback _callbackOnWriteHeader;
		private System.AsyncCallback _callbackOnWriteTrailer;
	}
}
