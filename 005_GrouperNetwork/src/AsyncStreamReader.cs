using System;
using System.IO;
using System.Text;

namespace Grouper.Network
{
	/// <summary>
	/// Reads lines (ending in LF or CRLF, given back without them) asynchronously from an
	/// UndoInputStream. It reads ahead into a buffer; Undo gives the bytes read past the last
	/// line back to the stream, so a body reader sees them.
	/// </summary>
	public class AsyncStreamReader
	{
		private const int _cbBufferSize = 4096;

		private UndoInputStream	_stream;
		private byte[]			_rgbBuffer = new byte[_cbBufferSize];
		private int				_ibBuffer;
		private int				_cbBuffer;
		private bool			_fClosed;

		public AsyncStreamReader(UndoInputStream stream)
		{
			_stream = stream;
		}

		public IAsyncResult BeginReadLine(AsyncCallback callback, object state)
		{
			if (_fClosed)
				throw new ObjectDisposedException("AsyncStreamReader");

			LineAsyncResult ar = new LineAsyncResult(callback, state);
			ContinueLine(ar, true);
			return ar;
		}

		public string EndReadLine(IAsyncResult ar)
		{
			LineAsyncResult lar = (LineAsyncResult)ar;
			if (!lar.IsCompleted)
				lar.AsyncWaitHandle.WaitOne();
			lar.CheckException();
			return lar.Line;
		}

		/// <summary>
		/// Gives the bytes read ahead and not yet returned as lines back to the stream.
		/// </summary>
		public void Undo()
		{
			lock (this)
			{
				if (_cbBuffer > 0)
					_stream.Undo(_rgbBuffer, _ibBuffer, _cbBuffer);
				_ibBuffer = 0;
				_cbBuffer = 0;
			}
		}

		/// <summary>
		/// Stops reading; the stream stays open and gets back what was read ahead.
		/// </summary>
		public void Close()
		{
			if (_fClosed)
				return;
			Undo();
			_fClosed = true;
		}

		private void ContinueLine(LineAsyncResult ar, bool fSync)
		{
			{
				bool fLine = false;
				lock (this)
				{
					// look for the end of the line in what is buffered
					int ibEnd = Array.IndexOf(_rgbBuffer, (byte)'\n', _ibBuffer, _cbBuffer);
					if (ibEnd >= 0)
					{
						int cbLine = ibEnd - _ibBuffer;
						ar.Append(_rgbBuffer, _ibBuffer, cbLine);
						_cbBuffer -= cbLine + 1;
						_ibBuffer = ibEnd + 1;
						ar.Complete(true);
						fLine = true;
					}
					else
					{
						ar.Append(_rgbBuffer, _ibBuffer, _cbBuffer);
						_ibBuffer = 0;
						_cbBuffer = 0;
					}
				}

				// the callback runs without the lock: it may read on, or close this reader
				if (fLine)
				{
					ar.DoCallback(fSync);
					return;
				}

				try
				{
					_stream.BeginRead(_rgbBuffer, 0, _rgbBuffer.Length, new AsyncCallback(OnRead), ar);
				}
				catch (Exception e)
				{
					ar.HandleException(e);
				}
			}
		}

		private void OnRead(IAsyncResult arRead)
		{
			LineAsyncResult ar = (LineAsyncResult)arRead.AsyncState;
			try
			{
				int cb = _stream.EndRead(arRead);
				lock (this)
				{
					_ibBuffer = 0;
					_cbBuffer = cb;
				}

				if (cb == 0)
				{
					// end of stream: the rest is the last line, or there is none
					ar.Complete(ar.HasData);
					ar.DoCallback(arRead.CompletedSynchronously);
					return;
				}
			}
			catch (Exception e)
			{
				ar.HandleException(e);
				return;
			}

			ContinueLine(ar, arRead.CompletedSynchronously);
		}

		private class LineAsyncResult : SimpleAsyncResult
		{
			private MemoryStream	_ms = new MemoryStream();
			private string			_strLine;

			public LineAsyncResult(AsyncCallback callback, object state)
				: base(callback, state)
			{
			}

			public void Append(byte[] rgb, int ib, int cb)
			{
				if (cb > 0)
					_ms.Write(rgb, ib, cb);
			}

			public bool HasData
			{
				get { return _ms.Length > 0; }
			}

			public void Complete(bool fLine)
			{
				if (!fLine)
				{
					_strLine = null;
					return;
				}

				string str = Encoding.UTF8.GetString(_ms.GetBuffer(), 0, (int)_ms.Length);
				if (str.EndsWith("\r"))
					str = str.Substring(0, str.Length - 1);
				_strLine = str;
			}

			public string Line
			{
				get { return _strLine; }
			}
		}
	}
}
