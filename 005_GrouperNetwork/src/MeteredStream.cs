/*
 * Wraps a stream so that bytes read and written are measured by BandwidthMeter objects registered
 * with a BandwidthManager, and slows transfers when a meter asks for a wait. Each read or write
 * calls Start on its meter, reports the byte count with StartMeasurement, then waits the returned
 * number of seconds in steps of at most one second, rechecking with UpdateThrottle, before
 * FinishMeasurement and completion. Asynchronous calls wait with one-shot timers while holding the
 * read or write lock; synchronous calls sleep the calling thread. End of stream or an error
 * detaches that direction's meter.
 */
using System;
using System.IO;
using System.Threading;

namespace Grouper.Network
{
	public class MeteredStream : WrappedStream
	{
		/// <summary>
		/// These two delegates also serve as the lock objects for the read side and the write side.
		/// </summary>
		private AsyncCallback _callbackReadOuter;
		private AsyncCallback _callbackWriteOuter;
		/// <summary>
		/// The caller's write callback and byte count are held in single fields, so only one
		/// asynchronous write can be outstanding at a time.
		/// </summary>
		private AsyncCallback _callbackWrite;
		private int _cbWrite;

		private BandwidthManager _manager;
		private BandwidthMeter _readMeter;
		private BandwidthMeter _writeMeter;
		private Timer _readTimer;
		private Timer _writeTimer;
		private TransferType _type;

		public static Stream Create(Stream stream, BandwidthManager manager, TransferType type, TransferDirection directions, ConnectionTypes typeConnection)
		{
			if(stream == null)
				return null;

			if(manager == null)
				return stream;

			// LAN streams still get meters, but they are not registered with any manager.
			if (typeConnection == ConnectionTypes.LAN) {
				manager = null;
			}

			return new MeteredStream(stream, manager, type, directions);
		}

		public MeteredStream(Stream stream, BandwidthManager manager, TransferType type, TransferDirection directions)
			: base(stream, true)
		{
			_manager = manager;
			_type = type;

			_callbackReadOuter = new AsyncCallback(OnRead);
			_callbackWriteOuter = new AsyncCallback(OnWrite);

			// configure meter(s)
			_readMeter = null;
			_writeMeter = null;
			// A meter exists only for each direction flagged in directions.
			if((directions & TransferDirection.Down) != 0) {
				_readMeter = new BandwidthMeter(_manager, _type, TransferDirection.Down);
				if(_manager != null)
					_manager.AddMeter(_readMeter);
			}
			if((directions & TransferDirection.Up) != 0) {
				_writeMeter = new BandwidthMeter(_manager, _type, TransferDirection.Up);
				if(_manager != null)
					_manager.AddMeter(_writeMeter);
			}
		}

		/// <summary>
		/// Unregisters the meters from the manager if the stream was never closed.
		/// </summary>
		~MeteredStream()
		{
			Detach();
		}

		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			IOAsyncResult ar;

			lock(_callbackReadOuter) {
				_readMeter.Start();

				ar = new IOAsyncResult(buffer, offset, count, callback, state);

				try {
					// The inner read completes into OnRead with the wrapper as state; the caller's
					// callback runs only after any throttle delay.
					ar.Initialize(base.BeginRead(buffer, offset, count, _callbackReadOuter, ar));
				}
				catch {
					DetachReader();
					throw;
				}

				return ar;
			}
		}

		private void HitReadTimer(double remainingSeconds, IOAsyncResult iar)
		{
			if(remainingSeconds > 0.0) {
				// Example: 0.25 seconds remaining gives a 250 ms timer; 2.5 seconds is capped at
				// 1000 ms and OnReadTimer asks the meter again for the rest.
				double delay = Math.Min(remainingSeconds, 1.0);  // one second unless we have a very tight throttle
				TimerCallback cb = new TimerCallback(OnReadTimer);
				_readTimer = new Timer(cb, iar, (int)(delay * 1000), Timeout.Infinite);
			}
			else {
				_readMeter.FinishMeasurement();
				iar.DoCallback();
			}
		}

		private void OnRead(IAsyncResult ar)
		{
			IOAsyncResult iar = ar.AsyncState as IOAsyncResult;

			lock(_callbackReadOuter) {
				try {
					int cb = base.InnerEndRead(ar);
					iar.OnRead(cb);

					// A zero-byte read means end of stream; detaching nulls the meter, so the else
					// branch completes the caller at once.
					if(cb == 0)
						DetachReader();

					if(_readMeter != null) {
						double remainingSeconds = _readMeter.StartMeasurement(cb);
						HitReadTimer(remainingSeconds, iar);
					}
					else {
						iar.DoCallback();
					}
				}
				catch(Exception e) {
					DetachReader();
					iar.HandleException(e);
				}
			}
		}

		private void OnReadTimer(object iar)
		{
			lock(_callbackReadOuter) {
				_readTimer.Dispose();
				_readTimer = null;
				if(_readMeter != null) {
					double remainingSeconds = _readMeter.UpdateThrottle();
					HitReadTimer(remainingSeconds, (IOAsyncResult)iar);
				}
			}
		}

		protected override int InnerEndRead(IAsyncResult ar)
		{
			IOAsyncResult iar = ar as IOAsyncResult;
			int ret;

			lock(_callbackReadOuter) {
				iar.CheckException();
				ret = iar.Result;
			}

			return ret;
		}

		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			IAsyncResult ret;

			lock(_callbackWriteOuter) {
				_cbWrite = count;
				_writeMeter.Start();
				_callbackWrite = callback;

				try {
					// The caller's state is passed straight through, so the caller receives the
					// inner stream's async result and OnWrite hands that same result to the
					// caller's callback after the delay.
					ret = base.BeginWrite(buffer, offset, count, _callbackWriteOuter, state);
				}
				catch {
					DetachWriter();
					throw;
				}
			}

			return ret;
		}

		private void HitWriteTimer(double remainingSeconds, IAsyncResult ar)
		{
			if(remainingSeconds > 0.0) {
				double delay = Math.Min(remainingSeconds, 1.0);  // one second unless we have a very tight throttle
				TimerCallback cb = new TimerCallback(OnWriteTimer);
				_writeTimer = new Timer(cb, ar, (int)(delay * 1000), Timeout.Infinite);
			}
			else {
				if(_writeMeter != null)
					_writeMeter.FinishMeasurement();
				if(_callbackWrite != null)
					_callbackWrite(ar);
			}
		}

		private void OnWrite(IAsyncResult ar)
		{
			lock(_callbackWriteOuter) {
				// Measures the count saved by BeginWrite; with no meter the caller is called back
				// immediately.
				double remainingSeconds = _writeMeter != null ? _writeMeter.StartMeasurement(_cbWrite) : 0.0;
				_cbWrite = 0;

				HitWriteTimer(remainingSeconds, ar);
			}
		}

		private void OnWriteTimer(object ar)
		{
			lock(_callbackWriteOuter) {
				_writeTimer.Dispose();
				_writeTimer = null;

				double remainingSeconds = _writeMeter != null ? _writeMeter.UpdateThrottle() : 0.0;

				HitWriteTimer(remainingSeconds, (IAsyncResult)ar);
			}
		}

		public override void EndWrite(IAsyncResult asyncResult)
		{
			lock(_callbackWriteOuter) {
				_callbackWrite = null;

				try {
					base.EndWrite(asyncResult);
				}
				catch {
					DetachWriter();
					throw;
				}
			}
		}

		protected override int InnerRead(byte[] rgb, int ib, int cb)
		{
			_readMeter.Start();

			int ret;
			try {
				ret = base.InnerRead(rgb, ib, cb);
				// End of stream returns without measuring.
				if(ret == 0) {
					DetachReader();
					return ret;
				}
			}
			catch {
				DetachReader();
				throw;
			}

			double remainingSeconds = _readMeter.StartMeasurement(ret);
			// Synchronous reads block the calling thread in slices of at most one second until the
			// meter reports no remaining delay.
			while(remainingSeconds > 0.0) {
				Thread.Sleep((int)(Math.Min(remainingSeconds, 1.0) * 1000));
				remainingSeconds = _readMeter.UpdateThrottle();
			}
			_readMeter.FinishMeasurement();

			return ret;
		}

		public override void Write(byte[] rgb, int ib, int cb)
		{
			_writeMeter.Start();

			try {
				base.Write(rgb, ib, cb);
			}
			catch {
				DetachWriter();
				throw;
			}

			double remainingSeconds = _writeMeter.StartMeasurement(cb);
			while(remainingSeconds > 0.0) {
				Thread.Sleep((int)(Math.Min(remainingSeconds, 1.0) * 1000));
				remainingSeconds = _writeMeter.UpdateThrottle();
			}
			_writeMeter.FinishMeasurement();
		}

#region Cleanup

		private void DetachReader()
		{
			if(_readMeter != null) {
				if(_manager != null)
					_manager.RemoveMeter(_readMeter);
				_readMeter = null;
			}
		}

		private void DetachWriter()
		{
			if(_writeMeter != null) {
				if(_manager != null)
					_manager.RemoveMeter(_writeMeter);
				_writeMeter = null;
			}
		}

		public void Detach()
		{
			DetachReader();
			DetachWriter();
			_manager = null;
		}

		public override void Close()
		{
			try {
				// Errors from closing the inner stream are swallowed so Detach still runs.
				base.Close();
			}
			catch { }

			Detach();
		}

#endregion

		public double ReadKBps
		{
			get {
				if(_readMeter == null)
					return 0.0;

				// Example: 51200 bytes per second reports 50.0; a detached direction reports 0.
				return _readMeter.Bps / 1024.0;
			}
		}

		public double WriteKBps
		{
			get {
				if(_writeMeter == null)
					return 0.0;

				return _writeMeter.Bps / 1024.0;
			}
		}
	}
}
