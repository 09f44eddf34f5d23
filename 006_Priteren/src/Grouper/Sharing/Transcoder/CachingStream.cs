/*
 * Passes reads from an inner stream through to the caller and writes each chunk read into a file
 * it creates, leaving a copy of everything that was read.
 */
using System;
using System.IO;
using Grouper.Network;

namespace Grouper.Sharing.Transcoder
{
	public class CachingStream : InputStream
	{
		public CachingStream(FileInfo fi, Stream streamIn)
		{
			_streamFile = new FileStream(fi.FullName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite, 0x8000, true);
			_streamIn = streamIn;
		}
		
		public override void Close()
		{
			Stream streamIn  = null;
			Stream streamFile = null;

			// The fields are swapped to null under the lock, so a repeated Close closes neither
			// stream twice.
			lock (this)
			{
				if (_streamIn != null)
				{
					streamIn = _streamIn;
					_streamIn = null;
				}
			
				if (_streamFile != null)
				{
					streamFile = _streamFile;
					_streamFile = null;
				}

				if (streamIn != null) {
					streamIn.Close();
				}
				
				if (streamFile != null) {
					streamFile.Close();
				}
			
				base.Close();
			}
		}

		public override IAsyncResult BeginRead(byte[] rgb, int ib, int cb, AsyncCallback callback, object state)
		{
			IAsyncResult ar;

			lock (this)
			{
				// One slot holds the pending read's buffer and offset, so each BeginRead needs its
				// InnerEndRead before the next one.
				_rgbOut = rgb;
				_ibOut = ib;
				ar = _streamIn.BeginRead(rgb, ib, cb, callback, state);
			}
		
			return ar;
		}
	
		protected override int InnerEndRead(IAsyncResult ar)
		{
			int cbRead;
	
			lock (this)
			{
				byte[] rgb = _rgbOut;
				_rgbOut = null;
				
				cbRead = _streamIn.EndRead(ar);
				// Only the cbRead bytes actually returned are copied to the file.
				_streamFile.Write(rgb, _ibOut, cbRead);
			}
		
			return cbRead;
		}

		Stream _streamIn;
		byte[] _rgbOut;
		int _ibOut;
		FileStream _streamFile;
	}
}
