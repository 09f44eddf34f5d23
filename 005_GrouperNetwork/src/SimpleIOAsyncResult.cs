/*
 * Async results for buffer I/O: SimpleIOAsyncResult holds the caller's buffer, offset and count,
 * and IOAsyncResult tracks progress.
 */
using System;

namespace Grouper.Network {
	public class SimpleIOAsyncResult : OuterAsyncResult {
		private byte[] _rgb;
		protected int _ib;

		private int _cb;
		public SimpleIOAsyncResult(byte[] rgb, int ib, int cb, AsyncCallback callback, object state) : base(callback, state) {
			_rgb = rgb;
			_ib = ib;
			_cb = cb;
		}

		public byte[] Buffer {get {return _rgb;}}
		public int Offset {get {return _ib;}}
		public int Count {get {return _cb;}}
	}

	public class IOAsyncResult : SimpleIOAsyncResult {
		private int _cbResult;
		public IOAsyncResult(byte[] rgb, int ib, int cb, AsyncCallback callback, object state) : base(rgb, ib, cb, callback, state) {
		}

		/// <summary>
		/// Moves Offset past the received bytes and adds them to Result, so Remaining shrinks:
		/// count 100 then OnRead(30) leaves 70.
		/// </summary>
		public void OnRead(int cb) {
			_ib += cb;
			_cbResult += cb;
		}

		public int Result {get {return _cbResult;}}
		public int Remaining {get {return Count - Result;}}
	}
}
