using System;
using System.IO;

namespace Grouper.Network
{
	/// <summary>
	/// Input stream of a connection that can take back bytes a reader took too many of (a line
	/// reader reads past the end of the headers). Bytes given back with Undo are read again before
	/// the inner stream's. A body that runs to the end of the connection is this stream itself,
	/// so it reports its end and close as the other body streams do.
	/// </summary>
	public class UndoInputStream : WrappedStream
	{
		private byte[]	_rgbUndo = new byte[0];
		private int		_ibUndo;
		private int		_cbUndo;

		public UndoInputStream(Stream stream) : base(stream, true)
		{
		}

		/// <summary>
		/// Puts cb bytes of rgb from ib back in front of what is still to be read.
		/// </summary>
		public void Undo(byte[] rgb, int ib, int cb)
		{
			if (cb <= 0)
				return;

			lock (this)
			{
				byte[] rgbNew = new byte[cb + _cbUndo];
				Buffer.BlockCopy(rgb, ib, rgbNew, 0, cb);
				Buffer.BlockCopy(_rgbUndo, _ibUndo, rgbNew, cb, _cbUndo);
				_rgbUndo = rgbNew;
				_ibUndo = 0;
				_cbUndo = rgbNew.Length;
			}
		}

		private int ReadUndone(byte[] rgb, int ib, int cb)
		{
			lock (this)
			{
				int cbCopy = Math.Min(cb, _cbUndo);
				Buffer.BlockCopy(_rgbUndo, _ibUndo, rgb, ib, cbCopy);
				_ibUndo += cbCopy;
				_cbUndo -= cbCopy;
				return cbCopy;
			}
		}

		protected override int InnerRead(byte[] rgb, int ib, int cb)
		{
			if (_cbUndo > 0)
				return ReadUndone(rgb, ib, cb);

			return _stream.Read(rgb, ib, cb);
		}

		public override IAsyncResult BeginRead(byte[] rgb, int ib, int cb, AsyncCallback callback, object state)
		{
			if (_cbUndo > 0)
			{
				UndoAsyncResult ar = new UndoAsyncResult(rgb, ib, cb, callback, state);
				ar.OnRead(ReadUndone(rgb, ib, cb));
				ar.DoCallback(true);
				return ar;
			}

			return _stream.BeginRead(rgb, ib, cb, callback, state);
		}

		protected override int InnerEndRead(IAsyncResult ar)
		{
			UndoAsyncResult uar = ar as UndoAsyncResult;
			if (uar != null)
				return uar.Result;

			return _stream.EndRead(ar);
		}

		public override bool CanSeek { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }

		private class UndoAsyncResult : IOAsyncResult
		{
			public UndoAsyncResult(byte[] rgb, int ib, int cb, AsyncCallback callback, object state)
				: base(rgb, ib, cb, callback, state)
			{
			}
		}
	}
}
