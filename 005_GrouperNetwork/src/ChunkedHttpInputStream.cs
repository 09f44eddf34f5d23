/*
 * Decodes an HTTP chunked body from the wrapped stream, handing callers only the payload bytes.
 * Each BeginRead first reads a hex size line, or continues the current chunk. Completion callbacks
 * then chain further line or byte reads on the same IOAsyncResult until data arrives or a line
 * ends the read. _fNeedHeader and _cbChunk carry the parser state between calls, so reads must not
 * overlap. InnerRead blocks on this same asynchronous path.
 */
namespace Grouper.Network
{
	internal class ChunkedHttpInputStream : WrappedStream
	{
		public ChunkedHttpInputStream(UndoInputStream stream, bool fOwnsStream) : base(stream, fOwnsStream)
		{
			_asr = new AsyncStreamReader(stream);
			_callbackReadHeader = OnReadHeader;
			_callbackReadChunkBytes = OnReadChunkBytes;
		}
		public override void Close()
		{
			if(_asr != null)
			{
				AsyncStreamReader asr = _asr;
				_asr = null;
				try
				{
					asr.Close();
				}
				catch(System.Exception)
				{}
			}
			base.Close();
		}
		public override bool CanRead { get { return true; } }
		public override long Length { get { throw new System.NotSupportedException(); } }
		protected override int InnerRead(byte[] rgb, int ib, int cb)
		{
			if(_stream == null)
				return 0;

			// Blocks until the callback chain signals completion, which may take several
			// underlying reads.
			System.IAsyncResult ar = BeginRead(rgb, ib, cb, null, null);
			ar.AsyncWaitHandle.WaitOne();
			return EndRead(ar);
		}
		public override System.IAsyncResult BeginRead(byte[] rgb, int ib, int cb, System.AsyncCallback callback, object state)
		{
			IOAsyncResult iar = new IOAsyncResult(rgb, ib, cb, callback, state);
			// A single request never crosses a chunk boundary, so one read returns data from one
			// chunk at most.
			if(_fNeedHeader)
				iar.Initialize(_asr.BeginReadLine(_callbackReadHeader, iar));
			else
				iar.Initialize(_stream.BeginRead(iar.Buffer, iar.Offset, System.Math.Min(iar.Remaining, _cbChunk), _callbackReadChunkBytes, iar));
			return iar;
		}
		protected override int InnerEndRead(System.IAsyncResult ar)
		{
			IOAsyncResult iar = ar as IOAsyncResult;
			iar.CheckException();
			return iar.Result;
		}
		private void OnReadHeader(System.IAsyncResult ar)
		{
			IOAsyncResult iar = ar.AsyncState as IOAsyncResult;
			try
			{
				string strHeader = _asr.EndReadLine(ar);
				_asr.Undo();

				// The else branch handles the CRLF line after a chunk's data, and also the empty
				// line after the zero-size chunk. Either way, the read completes.
				if(_fNeedHeader)
				{
					_fNeedHeader = false;

					// Count has been read in. parse it out
					if(strHeader == null || strHeader.Length == 0)
						throw new System.IO.IOException("Missing chunk size");
					char ch = strHeader[0];
					System.Diagnostics.Debug.Assert(char.IsDigit(ch) || 'a' <= ch && ch <= 'f' || 'A' <= ch && ch <= 'F');
					string strCount = strHeader;
					int ichSemi = strHeader.IndexOf(';');
					if(ichSemi != -1)
					{
						// ignore any chunk extensions for now
						string strExtensions = strHeader.Substring(ichSemi + 1);
						strCount = strHeader.Substring(0, ichSemi);
					}
					// A header "1a;name=x" is cut to "1a" and gives 26. A value too large for int
					// makes Parse throw, and the catch reports it through the result.
					_cbChunk = int.Parse(strCount, System.Globalization.NumberStyles.HexNumber);
					if(_cbChunk < 0)
						throw new System.IO.IOException("Invalid chunk size");

					// If no more chunks, read in the last header (an empty line)
					if(_cbChunk == 0)	// Done
						iar.Initialize(_asr.BeginReadLine(_callbackReadHeader, iar));
					else				// State to read chunk
						iar.Initialize(_stream.BeginRead(iar.Buffer, iar.Offset, System.Math.Min(iar.Remaining, _cbChunk), _callbackReadChunkBytes, iar));

				}
				else
				{
					_fNeedHeader = true;
					System.Diagnostics.Debug.Assert(strHeader == "");
					iar.DoCallback();
				}
			}
			catch(System.Exception e)
			{
				iar.HandleException(e);
			}
		}
		private void OnReadChunkBytes(System.IAsyncResult ar)
		{
			IOAsyncResult iar = ar.AsyncState as IOAsyncResult;
			try
			{
				int cb = _stream.EndRead(ar);
				iar.OnRead(cb);	// update the position, etc.
				// A short read leaves _cbChunk above zero, so the next BeginRead goes straight to
				// chunk bytes.
				_cbChunk -= cb;
				// Have we exhausted this chunk?
				if(_cbChunk == 0)
					iar.Initialize(_asr.BeginReadLine(_callbackReadHeader, iar));
				else
					iar.DoCallback();
			}
			catch(System.Exception e)
			{
				iar.HandleException(e);
			}
		}

		private bool _fNeedHeader = true;

		// Input data
		private System.AsyncCallback _callbackReadHeader, _callbackReadChunkBytes;
		private int _cbChunk;
		private AsyncStreamReader _asr;
	}
}
