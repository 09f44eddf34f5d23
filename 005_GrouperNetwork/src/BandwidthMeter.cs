using System;
using System.Collections;

namespace Grouper.Network
{
	/// <summary>
	/// Meters one transfer direction and type, measures its speed over the last MAX_MEASUREMENT_AGE
	/// seconds and, when limited, tells callers how long to wait so the byte rate stays under
	/// MaxBps.
	/// </summary>
	public class BandwidthMeter
	{
		// tracked measurements are at most N seconds old.
		private const int MAX_MEASUREMENT_AGE = 60;

		// save up N seconds of bursting bandwidth.
		private const double BURST_SECONDS = 2.0;

		// this synchronization object only used when bandwidth management is
		// unused.
		private object _coordinator;

		// NULL if bandwidth management is unused.
		private BandwidthManager _manager;

		// recent measurements of transfers made through this meter.
		private ArrayList _measurements = new ArrayList();

		// if bandwidth limiting is on.
		private bool _fLimitBandwidth;

		// maximum N bps.
		private double _maxBps;

		// currently measured bps.
		private double _bps;

		// bytes accumulated between measurements.
		private int _bytesSinceMeasurement;

		// time of last measurement.
		private DateTime _lastTime;

		// time of last throttle check.
		private DateTime _checkTime;

		// amount of time to throttle for because of bandwidth limiting.
		private double _remainingSeconds;

		// true after the first call to start().
		private bool _fStarted;

		// the type of this meter.
		private TransferType _type;

		// the direction of this meter.
		private TransferDirection _direction;

		public bool IsStarted
		{
			get
			{
				return _fStarted;
			}
		}

		public double Bps
		{
			get
			{
				return _bps;
			}
		}

		public double MaxBps
		{
			get
			{
				if (_fLimitBandwidth) {
					return _maxBps;
				}
				else {
					// An unlimited meter reports infinity, so TheoreticalBps then falls back to
					// the measured Bps.
					return double.PositiveInfinity;
				}
			}
		}

		public double TheoreticalBps
		{
			get
			{
				return Math.Min(Bps, MaxBps);
			}
		}

		public TransferType Type
		{
			get
			{
				return _type;
			}
		}

		public TransferDirection Direction
		{
			get
			{
				return _direction;
			}
		}

		/// <summary>
		/// Constructs a new BandwidthMeter.
		/// </summary>
		/// <param name="manager"> may be null </param>
		public BandwidthMeter(BandwidthManager manager, TransferType type, TransferDirection direction)
		{
			_manager = manager;
			if (_manager != null) {
				// Sharing the manager as the lock object serializes every meter of that manager
				// with the manager's own lock(this) sections, so limits set by the manager cannot
				// interleave with a meter's measurement updates.
				_coordinator = _manager;
			}
			else {
				_coordinator = this;
			}
			_type = type;
			_direction = direction;

			_fStarted = false;
			_bps = 0.0;
		}

		public BandwidthMeter(BandwidthManager manager, TransferType type, TransferDirection direction, double maxKBps)
			: this(manager, type, direction)
		{
			LimitKBps(maxKBps);
		}

		/// <summary>
		/// Marks the beginning of a transfer.
		/// </summary>
		public void Start()
		{
			// Start runs only once, so a second call cannot discard measurements or bytes still
			// being counted.
			if (IsStarted) {
				return;
			}
			_measurements = new ArrayList();
			_lastTime = DateTime.Now;
			_bytesSinceMeasurement = 0;
			_remainingSeconds = 0.0;
			_fStarted = true;
		}

		/// <summary>
		/// Calculates the amount of seconds this meter has to wait if it
		/// were to consume _bytesSinceMeasurement bytes, given
		/// the lastMeasurementTime, the amount of bytes since the last
		/// measurement, and the time allocated in the past to stay within
		/// bandwidth usage.
		/// </summary>
		/// <returns> 0 if no bytes were consumed since the last measurement,
		/// infinite if maxBps is 0, otherwise the seconds to wait (negative
		/// if the meter is ahead of its limit) </returns>
		private double CalcRemainingSeconds()
		{
			double result = 0.0;
			if (_bytesSinceMeasurement == 0) {
				result = 0.0;
			}
			else if (_maxBps == 0.0) {
				result = double.PositiveInfinity;
			}
			else {
				TimeSpan ts = DateTime.Now - _lastTime;
				double secondsSinceLastMeasurement = ts.TotalSeconds;

				// Seconds per byte times pending bytes is the time those bytes should have taken;
				// for example 2048 bytes at 1024 Bps is 2.0 s, and if 0.5 s have passed the result
				// is 1.5 s still to wait.
				double spb = 1.0 / _maxBps;
				double sTotal = spb * _bytesSinceMeasurement;
				result = sTotal - secondsSinceLastMeasurement;
			}
			return result;
		}

		/// <summary>
		/// Limits this meter to maxBps bytes per second.
		/// </summary>
		/// <param name="maxBps"> infinite causes this meter to no longer limit its
		/// usage of bandwidth; negatives are treated as 0, NaN is
		/// unsupported </param>
		public void LimitBps(double maxBps)
		{
			// Negatives become 0, which makes CalcRemainingSeconds and StartMeasurement return
			// infinite waits, so the meter is effectively blocked rather than unlimited.
			maxBps = Math.Max(0.0, maxBps);
			if (maxBps == double.PositiveInfinity) {
				UnLimit();
				return;
			}
			lock (_coordinator) {
				_fLimitBandwidth = true;
				_maxBps = maxBps;
				// Recomputing with the new rate keeps bytes already pending charged at the new
				// limit; a negative credit is dropped so a limit change grants no burst.
				_remainingSeconds = CalcRemainingSeconds();
				if (_remainingSeconds < 0.0) {
					_remainingSeconds = 0.0;
				}
			}
		}

		/// <summary>
		/// Limits this meter's bandwidth using a nicer unit.
		/// </summary>
		/// <param name="maxKBps"> limits bytes-per-second using 1024 bytes as 1 kilobyte </param>
		public void LimitKBps(double maxKBps)
		{
			LimitBps(maxKBps * 1024);
		}

		/// <summary>
		/// Allows this meter to consume as much bandwidth as it sees fit after
		/// this call.  This is the default behavior.
		/// </summary>
		public void UnLimit()
		{
			lock (_coordinator) {
				_fLimitBandwidth = false;
				_remainingSeconds = 0.0;
			}
		}
		
		/// <summary>
		/// Updates bps of this meter based on the ArrayList
		/// of measurements recently made.  This method also
		/// removes old measurements.
		/// </summary>
		public void UpdateBps()
		{
			lock (_coordinator) {
				// delete too old measurements.
				DateTime endTime = DateTime.Now;
				// The loop iterates over a copy because removing from an ArrayList while
				// enumerating it throws.
				ArrayList mcopy = new ArrayList(_measurements);
				foreach (Measurement m in mcopy) {
					TimeSpan lifetime = endTime - m.EndTime;
					if (lifetime.TotalSeconds > MAX_MEASUREMENT_AGE) {
						_measurements.Remove(m);
					}
				}

				// calculate new speed as sum of bytes / (time between first
				// start and last end)
				int nBytes = 0;
				foreach (Measurement m in _measurements) {
					nBytes += m.Bytes;
				}
				TimeSpan timespan = TimeSpan.Zero;
				if (_measurements.Count > 0) {
					Measurement firstM = (Measurement) _measurements[0];
					// Speed is taken over the span from the oldest kept start to now, so idle gaps
					// count as time; for example 30000 bytes spread over 60 s gives 500 Bps even
					// if the transfers ran for only 10 s.
					timespan = endTime - firstM.StartTime;
				}
				double mSeconds = timespan.TotalSeconds;
				// With no measurements the span is zero, and this avoids dividing by zero.
				if (mSeconds == 0.0) {
					_bps = 0.0;
				}
				else {
					_bps = ((double) nBytes / mSeconds);
				}
			}
		}

		/// <summary>
		/// Records the start of a transfer and returns the time to wait.
		/// </summary>
		/// <param name="nBytes"> how many bytes this meter is about to consume </param>
		/// <returns> the length to wait </returns>
		public double StartMeasurement(int nBytes)
		{
			if (!_fStarted) {
				return 0.0;
			}

			double result;
			lock (_coordinator) {
				// Bytes accumulate until FinishMeasurement records them, so several
				// StartMeasurement calls before a finish are charged together.
				_bytesSinceMeasurement += nBytes;

				DateTime now = DateTime.Now;
				TimeSpan ts = now - _lastTime;
				double secondsSinceLastMeasurement = ts.TotalSeconds;

				if (secondsSinceLastMeasurement > 0.0 && _bytesSinceMeasurement > 0) {
					if (_fLimitBandwidth) {
						if (_maxBps == 0.0) {
							_remainingSeconds = double.PositiveInfinity;
						}
						else {
							// Adding to the carried wait accumulates debt across calls; a negative
							// result is credit, floored at -BURST_SECONDS so an idle meter can
							// burst for at most 2 seconds' worth of bytes.
							_remainingSeconds += CalcRemainingSeconds();
							if (_remainingSeconds < -BURST_SECONDS) {
								_remainingSeconds = -BURST_SECONDS;
							}
						}
					}
				}
				// Recording the check time here lets UpdateThrottle count down the wait from this
				// moment.
				_checkTime = now;
			}
			// The value is read after the lock is released, so another thread may already have
			// changed it.
			return _remainingSeconds;
		}

		/// <summary>
		/// Updates the throttle, given the number of bytes read since
		/// the last measurement was started.
		/// </summary>
		/// <returns> the length to wait, or 0 if finishMeasurement
		/// was called after start was called </returns>
		public double UpdateThrottle()
		{
			if (!_fStarted) {
				return 0.0;
			}
			lock (_coordinator) {
				// someone called finish; must exit.
				if (_checkTime < _lastTime) {
					return 0.0;
				}
				DateTime now = DateTime.Now;
				if (_fLimitBandwidth) {
					TimeSpan ts = now - _checkTime;
					double secondsSinceLastCheck = ts.TotalSeconds;
					// Time spent since the last check pays off the wait, so callers poll until the
					// result reaches zero or below.
					_remainingSeconds -= secondsSinceLastCheck;
				}
				_checkTime = now;
			}
			return _remainingSeconds;
		}

		/// <summary>
		/// Finalizes the measurement of a transfer, keeping track of
		/// that bandwidth.
		/// </summary>
		public void FinishMeasurement()
		{
			if (!_fStarted) {
				return;
			}
			// The throttle is brought up to date before _lastTime moves, otherwise the check in
			// UpdateThrottle would see a finished measurement and skip the countdown.
			UpdateThrottle();

			lock (_coordinator) {
				DateTime now = DateTime.Now;
				TimeSpan ts = now - _lastTime;
				double secondsSinceLastMeasurement = ts.TotalSeconds;

				// A zero-length or empty interval is not recorded, and the bytes stay pending for
				// the next finish.
				if (secondsSinceLastMeasurement > 0.0
					&& _bytesSinceMeasurement > 0) {
					Measurement m = new Measurement();
					m.StartTime = _lastTime;
					m.EndTime = now;
					m.Bytes = _bytesSinceMeasurement;
					_measurements.Add(m);
					UpdateBps();

					if (_manager != null) {
						if (Direction == TransferDirection.Up) {
							_manager.AddUpBytes(_bytesSinceMeasurement);
						}
						else {
							_manager.AddDownBytes(_bytesSinceMeasurement);
						}
						// The manager's totals are refreshed on each finished measurement in
						// addition to its timer.
						_manager.Update();
					}
					_lastTime = now;
					_bytesSinceMeasurement = 0;
				}
			}
		}
	}
}
