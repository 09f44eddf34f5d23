/*
 * Read-only stream that applies an ICryptoTransform to another stream without blocking. Each
 * BeginRead reads the source asynchronously into a pooled buffer, queues the bytes in _bqInput,
 * transforms whole blocks into _bqOutput and copies output into the caller's buffer. It keeps
 * reading until some output exists or the source ends. At end of source, the source is closed and
 * dropped, and leftover input goes through TransformFinalBlock. Later reads complete synchronously
 * from what is queued, returning 0 once drained.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Grouper.Network {
	// mostly copied from CryptoStream
	// this version is non-blocking, which is very different
	public class MyCryptoStream : Stream {
		ByteQueue _bqInput = new ByteQueue();
		ByteQueue _bqOutput = new ByteQueue();

		Stream _stream;
		ICryptoTransform _ct;
		bool _fCanRead;

		AsyncCallback _callbackOnRead;
		/// <summary>
		/// Pooled buffer of the read in flight; being a single field, it allows only one
		/// outstanding read at a time.
		/// </summary>
		byte[] _rgbBuffer;
		public MyCryptoStream(Stream stream, ICryptoTransform ct) {
			_stream = stream;
			_ct = ct;
			_fCanRead = _stream.CanRead;
			_callbackOnRead = new AsyncCallback(OnRead);
		}

		public override void Write(byte[] rgb, int ib, int cb) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Blocking wrapper that waits on the result's handle, then returns its count.
		/// </summary>
		public override int Read(byte[] rgb, int ib, int cb) {
			IAsyncResult ar = BeginRead(rgb, ib, cb, null, null);
			ar.AsyncWaitHandle.WaitOne();
			return EndRead(ar);
		}

		public override IAsyncResult BeginRead(byte[] rgb, int ib, int cb, AsyncCallback callback, object state) {
			if (_stream == null) {
				// we're given the final block on input, so we can send the final block on output, too
				byte[] finalNCryptedBlock = _bqInput.Dequeue();
				if (finalNCryptedBlock.Length > 0) {
					byte[] finalCryptedBlock = _ct.TransformFinalBlock(finalNCryptedBlock, 0, finalNCryptedBlock.Length);
					_bqOutput.AddBytes(finalCryptedBlock);
				}

				int cbRead = _bqOutput.ReadBytes(rgb, ib, cb);
				// Completes on the calling thread, invoking the callback before BeginRead returns.
				IOAsyncResult arInconsequential = new IOAsyncResult(rgb, 0, cbRead, callback, state);
				arInconsequential.OnRead(cbRead);
				arInconsequential.DoCallback(true);
				return arInconsequential; // in cases where user will call EndRead
			}

			IOAsyncResult ar = new IOAsyncResult(rgb, ib, cb, callback, state);
			ContinueReading(ar);
			return ar;
		}

		private void ContinueReading(IOAsyncResult iar) {
			// Asks the source for enough input to cover what is left of the caller's request plus
			// one block, at least 128 bytes, capped by the pooled buffer size. Example: 1000 bytes
			// remaining with 16-byte blocks gives 63 blocks, or 1008 bytes; 10 remaining gives 16,
			// raised to 128.
			int sizeNDesired = iar.Remaining;

			// ask for enough room to complete the output buffer
			int blocksNDesired = sizeNDesired / _ct.OutputBlockSize + 1;
			int cbNDesired = blocksNDesired * _ct.InputBlockSize;
			if (cbNDesired < 128) {
				cbNDesired = 128;
			}

			_rgbBuffer = _buffers.GetBuffer();
			iar.Initialize(_stream.BeginRead(_rgbBuffer, 0, Math.Min(cbNDesired, _rgbBuffer.Length), _callbackOnRead, iar));
		}

		private void OnRead(IAsyncResult ar) {
			IOAsyncResult iar = ar.AsyncState as IOAsyncResult;
			try {

				if (_stream != null) {
					int cbStreamRead = _stream.EndRead(ar);
					if (cbStreamRead != 0) {
						_bqInput.CopyBytes(_rgbBuffer, cbStreamRead);
					} else {
						_stream.Close();
						_stream = null;
					}
					_buffers.ReleaseBuffer(_rgbBuffer);
					_rgbBuffer = null;
				}

				// Only whole blocks are transformed and the rest stays queued: with 16-byte blocks
				// and 40 queued bytes, 32 are transformed and 8 wait.
				int cBlocks = _bqInput.Length / _ct.OutputBlockSize;
				int cBytesCrypted = cBlocks * _ct.InputBlockSize;
				if (cBytesCrypted == 0) {
					if (_stream == null) {
						// we're given the final block on input, so we can send the final block on output, too
						byte[] finalNCryptedBlock = _bqInput.Dequeue();
						byte[] finalCryptedBlock = _ct.TransformFinalBlock(finalNCryptedBlock, 0, finalNCryptedBlock.Length);
						_bqOutput.AddBytes(finalCryptedBlock);
					} else {
						ContinueReading(iar);
						return;
					}
				} else {
					byte[] block = _bqInput.Dequeue(cBytesCrypted);
					byte[] blockOut = new byte[cBlocks * _ct.OutputBlockSize];
					int cBytesOutput = _ct.TransformBlock(block, 0, block.Length, blockOut, 0);
					_bqOutput.AddBytes(blockOut, cBytesOutput);
				}

				int cbRead = _bqOutput.ReadBytes(iar.Buffer, iar.Offset, iar.Remaining);
				// While the source continues, no output means read more, because completing with 0
				// would tell the caller the stream has ended.
				if ((cbRead == 0) && (_stream != null)) {
					ContinueReading(iar);
					return;
				}
				iar.OnRead(cbRead);
			} catch (Exception e) {
				// Returns the pooled buffer on failure; the exception is stored on the result for
				// EndRead's CheckException.
				if (_rgbBuffer != null) {
					_buffers.ReleaseBuffer(_rgbBuffer);
					_rgbBuffer = null;
				}
				iar.HandleException(e);
				return;
			}
			iar.DoCallback();
		}

		public override int EndRead(IAsyncResult ar) {
			IOAsyncResult iar = ar as IOAsyncResult;
			iar.CheckException();
			return iar.Result;
		}

		public override IAsyncResult BeginWrite(byte[] rgb, int ib, int cb, AsyncCallback callback, object state) {
			throw new NotSupportedException();
		}

		public override void EndWrite(IAsyncResult asyncResult) {
			throw new NotSupportedException();
		}

		public override bool CanRead {
			get {return _fCanRead;}
		}

		public override bool CanWrite {
			get {return false;}
		}

		public override bool CanSeek {
			get {return false;}
		}

		public override void Close() {
			if (_stream != null) {
				_stream.Close();
				_stream = null;
			}
			base.Close ();
		}

		public override void Flush() {
			if (_stream != null) {
				_stream.Flush();
			}
		}

		public override long Length {
			get {throw new NotSupportedException();}
		}

		public override long Position {
			get {throw new NotSupportedException();}
			set {throw new NotSupportedException();}
		}

		public override long Seek(long ib, SeekOrigin origin) {
			throw new NotSupportedException();
		}

		public override void SetLength(long value) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Static pool shared by every instance.
		/// </summary>
		private static FixedBuffer _buffers = new FixedBuffer(8192, 128);
	}
}
