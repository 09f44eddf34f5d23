using System;
using System.Threading;

namespace Grouper.Network
{
	/// <summary>
	/// Implements AsyncResult, with handling for Synchronous operations that may not
	/// have a waiting thread.  Followed Whidbey's async guide.
	/// </summary>
	public class SimpleAsyncResult : IAsyncResult
	{
		private object             _state;
		private AsyncCallback      _callback;
		private Exception          _exception;
		private ManualResetEvent   _awh;
		private bool               _fComplete;
		private bool               _fSync = true;
		
		public SimpleAsyncResult(AsyncCallback callback, object state)
		{
			_callback = callback;
			_state = state;
		}

		/// <summary>
		/// Coordinates processing the end of the initial operation, followed
		/// by any pending completed-operations.
		/// </summary>
		/// <remarks>
		/// This must be the very last chance to handle an exception
		/// thrown by any asynchronous function; otherwise, it will kill the
		/// process.
		/// </remarks>
		public void HandleException(Exception e)
		{
			_exception = e;
			DoCallback();
		}

		public void CheckException()
		{
			if (_exception != null) {
				throw _exception;
			}
		}

		/// <summary>
		/// do the callback that this wants to do, but after determining
		/// whether it was done synchronously.
		/// </summary>
		public void DoCallback()
		{
			DoCallback(false);
		}

		public void DoCallback(bool fSync)
		{
			// Setting completion and the wait handle under the same lock as AsyncWaitHandle
			// ensures a handle made concurrently is either created signalled or gets Set here.
			lock (this) {
				_fSync = fSync;
				_fComplete = true;
				if (_awh != null) {
					_awh.Set();
				}
			}
			if (_callback != null) {
				_callback.Invoke(this);
				// Clearing the callback means a second completion cannot invoke it again.
				_callback = null;
			}
		}

	#region Implementation of IAsyncResult

		public object AsyncState
		{
			get
			{
				return _state;
			}
		}

		public virtual bool CompletedSynchronously
		{
			get
			{
				return _fSync;
			}
		}

		public virtual bool IsCompleted
		{
			get
			{
				return _fComplete;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				if (_awh == null) {
					lock (this) {
						if (_awh == null) {
							// The handle is created lazily and starts signalled if the operation
							// already finished, so a late waiter does not block forever.
							_awh = new ManualResetEvent(_fComplete);
						}
					}
				}
				return _awh;
			}
		}

	#endregion // Implementation of IAsyncResult
	}

	// waits for any child operations first.
	public class OuterAsyncResult : SimpleAsyncResult
	{
		private IAsyncResult _ar;

		public OuterAsyncResult(AsyncCallback callback, object state)
			: base(callback, state)
		{
		}

		public IAsyncResult Initialize(IAsyncResult ar)
		{
			_ar = ar;
			return this;
		}
	}
}
