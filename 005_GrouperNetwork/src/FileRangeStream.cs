/*
 * Shows a Range of a FileStream as a stream of its own, whose positions run from 0 to the range's
 * Length minus 1. Position and Seek convert between range offsets and file offsets through Range.
 * Reads are cut short at the end of the range and at the end of the file; asynchronous reads are
 * wrapped in an IOAsyncResult and finish in OnRead. Writes that would go past the range end are
 * refused, and the caller's write callback is passed along through OnWrite.
 */
using System;
using System.IO;
using Grouper.WebClientUtils;

namespace Grouper.Network
{
	public class FileRangeStream : WrappedStream
	{
		private Range _range;
		private AsyncCallback _callbackReadOuter;
		private AsyncCallback _callbackWriteOuter;
		private AsyncCallback _callbackWrite;
		
		public FileRangeStream(FileStream fs, Range range) : base(fs, true)
		{
			_range = range;
			
			// The range must fall within file offsets 0 to file length minus 1, or construction
			// fails.
			Range rens = new Range(0, base.Length - 1);
			if (!rens.Contains(range))
				throw new ArgumentException("range is not contained in file");

			_callbackReadOuter = new AsyncCallback(OnRead);
			_callbackWriteOuter = new AsyncCallback(OnWrite);

			// Seek 0 relative to the range moves the underlying file to the first offset of the
			// range.
			Seek(0, SeekOrigin.Begin);
		}
		
		public FileRangeStream(FileStream fs, long rangeStart, long rangeEnd) : this(fs, new Range(rangeStart, rangeEnd, fs.Length))
		{
		}
		
		/// <summary>
		/// Clamps count to what is left in the range, then to what is left in the file; for
		/// example, with range Length 100, Position 90 and count 20, the result is 10. If the file
		/// position is at or past the file end, the file rewinds to offset 0 instead.
		/// </summary>
		private int AdjustForRead(int count)
		{
			if (this.Position + count > this.Length)
			{
				count = (int)(this.Length - this.Position);
			}

			if ((base.Position + count) > base.Length)
			{
				if (base.Position < base.Length)
				{
					count = (int)(base.Length - base.Position);
				}
				else
				{
					base.Seek(0, SeekOrigin.Begin);
				}
			}
			
			return count;
		}

		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			// The delegate serves as a lock token, so clamping the count and starting the read
			// happen as one step against a stable position.
			lock (_callbackReadOuter)
			{
				count = AdjustForRead(count);
				IOAsyncResult ar = new IOAsyncResult(buffer, offset, count, callback, state);

				ar.Initialize(base.BeginRead(buffer, offset, count, _callbackReadOuter, ar));

				return ar;
			}
		}
		
		private void OnRead(IAsyncResult ar)
		{
			IOAsyncResult arOuter = ar.AsyncState as IOAsyncResult;
            lock (_callbackReadOuter)
			{
				try
				{
					int cbRead = base.InnerEndRead(ar);
					arOuter.OnRead(cbRead);
					arOuter.DoCallback();
				}
				catch (Exception e)
				{
					arOuter.HandleException(e);
				}
			}
		}

		
		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			lock (_callbackWriteOuter)
			{

				if ((this.Position + count) > this.Length)
					throw new ArgumentException("can't write beyond end of range");

				// Only one caller callback is held, so one write is expected in flight at a time;
				// EndWrite clears it.
				_callbackWrite = callback;
				
				IAsyncResult ar = base.BeginWrite(buffer, offset, count, _callbackWriteOuter, state);
				return ar;
            }
		}
		
		private void OnWrite(IAsyncResult ar)
		{
			lock (_callbackWriteOuter)
			{
				AsyncCallback callbackWrite = _callbackWrite;
				if (callbackWrite != null)
					callbackWrite(ar);
			}
		}
		
		public override void EndWrite(IAsyncResult asyncResult)
		{
			lock (_callbackWriteOuter)
			{
				_callbackWrite = null;
				base.EndWrite(asyncResult);
			}
		}

		protected override int InnerRead(byte[] rgb, int ib, int cb)
		{
			cb = AdjustForRead(cb);

			// A count of zero or less means the range or the file is used up, and 0 is reported as
			// the end of the stream.
			if (cb <= 0)
			{
				return 0;
			}
			
			return base.InnerRead(rgb, ib, cb);
		}

		public override void Close()
		{
			base.Close();
		}

		public override bool CanRead
		{
			get { return base.CanRead; }
		}
		
		public override bool CanSeek
		{
			get { return base.CanSeek; }
		}
		
		public override bool CanWrite
		{
			get { return base.CanWrite;; }
		}
		
		public override long Length
		{
			get
			{
				return _range.Length;
			}
		}
		
		public override long Position
		{
			get
			{
				// When the file position lies outside a range that is not inverted, the stream
				// reports Length, which reads as the end of the range.
				if (!_range.Contains(base.Position))
				{
					if (_range.IsInverted)
						return _range.Member(0);
						
					return _range.Length;
				}
					
				return _range.Position(base.Position);
			}
			set
			{
				base.Position = _range.Member(value);
			}
		}

		public override void Flush()
		{
			base.Flush();
		}

		public override long Seek(long ib, SeekOrigin origin)
		{
			long posOld = 0;
			switch (origin)
			{
			case SeekOrigin.Begin:
				posOld = 0;
				break;
			// Counting from End starts at the last byte, so with Length 10, Seek(-2, End) gives
			// position 7; Seek(0, End) lands on the last byte, not past it.
			case SeekOrigin.End:
				posOld = _range.Length - 1;
				break;
			case SeekOrigin.Current:
				posOld = this.Position;
				break;
			}
			
			long pos = posOld + ib;
			// Positions outside 0 to Length minus 1 throw, so the stream cannot be placed exactly
			// at its end.
			if (pos < 0 || pos >= _range.Length)
				throw new ArgumentException();
			
			long posnew = _range.Member(pos);
			base.Seek(posnew, SeekOrigin.Begin);
			return pos;
		}

		public override void SetLength(long value)
		{
			base.SetLength(value);
		}
	}
}
