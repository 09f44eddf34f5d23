/*
 * MemoryStream whose asynchronous read and write run synchronously. The operation is performed,
 * then the callback is invoked on the calling thread before Begin returns. The result reports
 * completion, and its wait handle is one shared, always-signaled event.
 */
using System;
using System.IO;

namespace Grouper.Network {
	public class MyMemoryStream : MemoryStream {
		public MyMemoryStream() : base() {
		}

		public MyMemoryStream(int cb) :base(cb) {
		}

		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
			Write(buffer, offset, count);
			IAsyncResult res = new SyncResult(state);
			callback(res);
			return res;
		}

		public override void EndWrite(IAsyncResult ar) {
			SyncResult syncAr = ar as SyncResult;
		}

		/// <summary>
		/// The callback is invoked directly, so it must not be null, and it runs before the caller
		/// holds the returned result.
		/// </summary>
		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
			int cbRead = Read(buffer,offset,count);
			IAsyncResult res = new SyncResult(state, cbRead);
			callback(res);
			return res;
		}

		public override int EndRead(IAsyncResult ar) {
			SyncResult syncAr = ar as SyncResult;
			return syncAr.Count;
		}

		class SyncResult : IAsyncResult {
			public SyncResult(object state) {
				_state = state;
			}

			public SyncResult(object state, int cbRead) : this(state) {
				Count = cbRead;
			}

			public object AsyncState {get {return _state;}}
			public bool CompletedSynchronously {get {return true;}}
			public System.Threading.WaitHandle AsyncWaitHandle {get {return __evt;}}
			public bool IsCompleted {get {return true;}}

			private object _state;
			public readonly int Count;
			static readonly System.Threading.WaitHandle __evt =
				new System.Threading.ManualResetEvent(true);
		}
	}
}
