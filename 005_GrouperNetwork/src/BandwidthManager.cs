using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Threading;

namespace Grouper.Network
{
	/// <summary>
	/// Manages a Multiplexer by throttling up and down transfers based on
	/// their TransferType and TransferDirection.
	/// </summary>
	public partial class BandwidthManager
	{
		/// <summary>
		/// Bytes per second one stream upload needs; AllowedUpStreams divides the upload capacity
		/// by it.
		/// </summary>
		public static double STREAM_REQ_BPS = 4096;
		// below this doesn't really make sense.
		public static double LOWEST_BPS_LIMIT = 1024 + 512;
		// when sizing streams, this is the safety margin.
		public static double MARGIN = 0.05;

		// we have a policy that only supports sizing file transfers to
		// some portion of the upload capacity; this is that amount.
		public static double STREAM_BANDWIDTH_SHARE = 0.95;

		/// <summary>
		/// Upload types whose share of capacity LimitableTypeBandwidthShare can assign; any other
		/// type gets 0.0 there.
		/// </summary>
		private static TransferType[] LimitableTypes = new TransferType[] {
			TransferType.File,
			TransferType.Thumbnail,
			TransferType.Search,
			TransferType.Copy
		};

		private ConnectionManager _cm;

		// if we're bothering to do any throttling.
		private bool _fLimitBandwidth;

		// keeps track of all BandwidthMeters that we know about, and
		// recalculates/sets their target bandwidth given changes to
		// total capacity and usage.
		private ArrayList _rgMeters = new ArrayList();

		// used to delay callbacks to Update, so that the indicated values
		// are more stable.
		private Timer _updateTimer;

		/// <summary>
		/// Default upload cap of 5 MB/s, replaced by infinity when the manager is built without
		/// limiting.
		/// </summary>
		private double _maxUpBps = 0x500000; // 5 MB/s
		private double _maxDownBps = Double.PositiveInfinity;

		// total current upload speed.
		private double _totalUpBps;
		// total current download speed.
		private double _totalDownBps;

		private double _peakUpBps;
		private double _peakDownBps;
		// total bytes uploaded since connect
		private long _totalUpBytes;

		// total bytes downloaded since connect
		private long _totalDownBytes;

		// helpers that replace hashtables that map communication
		// types to numbers, for performance reasons.
		private int _cTransferTypes;
		private double[] _mapUpTypeBps;
		private double[] _mapDownTypeBps;

		public BandwidthManager(ConnectionManager cm, bool fLimitBandwidth)
		{
			_cm = cm;

			// The arrays are indexed by (int) TransferType, which holds only while the enum values
			// run from 0 with no gaps.
			_cTransferTypes = Enum.GetValues(typeof(TransferType)).Length;
			_mapUpTypeBps = new double[_cTransferTypes];
			_mapDownTypeBps = new double[_cTransferTypes];

			_fLimitBandwidth = fLimitBandwidth;
			if (!_fLimitBandwidth) {
				_maxDownBps = Double.PositiveInfinity;
				_maxUpBps = Double.PositiveInfinity;
			}
		}

		public void Start()
		{
			if (_updateTimer != null) {
				return;
			}
			TimerCallback tcb = new TimerCallback(OnUpdateTimer);
			_updateTimer = new Timer(tcb, null,
				TimeSpan.FromSeconds(3),
				TimeSpan.FromSeconds(3));
		}

		public void Stop()
		{
			if (_updateTimer == null) {
				return;
			}
			_updateTimer.Dispose();
			_updateTimer = null;
		}

		/// <summary>
		/// Returns the share of the upload capacity that is guaranteed
		/// for each nonstream transfer.
		/// </summary>
		private static double LimitableTypeBandwidthShare(TransferType type) {
			switch (type) {
				case TransferType.Thumbnail:
					return 0.25;
				case TransferType.Search:
					return 0.25;
				case TransferType.File:
					return 0.375;
				case TransferType.Copy:
					return 0.125;
				default:
					return 0.0;
			}
		}

		// *** GENERAL CONTROL & STATISTICS

		public double MaxUpBps
		{
			get
			{
				return _maxUpBps;
			}
			set
			{
				lock (this) {
					_maxUpBps = value;
				}
			}
		}

		public double MaxDownBps
		{
			get
			{
				return _maxDownBps;
			}
			set
			{
				lock (this) {
					_maxDownBps = value;
				}
			}
		}

		public int MaxUpKbps
		{
			get
			{
				// Converts bytes per second to kilobits per second with 1000 as the kilo; for
				// example 5242880 Bps becomes 41943 kbps after truncation.
				return (int) ((_maxUpBps * 8.0) / 1000.0);
			}
			set
			{
				MaxUpBps = ((double)value) / 8.0 * 1000.0;
			}
		}

		public double TotalUpBps
		{
			get
			{
				return _totalUpBps;
			}
		}

		public double TotalDownBps
		{
			get
			{
				return _totalDownBps;
			}
		}

		public double PeakUpBps
		{
			get
			{
				return _peakUpBps;
			}
		}

		public double PeakDownBps
		{
			get
			{
				return _peakDownBps;
			}
		}

		/// <summary>
		/// Number of possible, concurrent outbound stream transfers.
		/// </summary>
		public int AllowedUpStreams
		{
			get
			{
				// Truncates, so 10000 Bps with 4096 per stream allows 2 streams; an infinite cap
				// turns into an undefined int conversion.
				return (int) (_maxUpBps / STREAM_REQ_BPS);
			}
		}

		/// <summary>
		/// Number of current, concurrent outbound stream transfers.
		/// </summary>
		public int CurrentUpStreams
		{
			get
			{
				int total = 0;
				lock (this) {
					foreach (BandwidthMeter meter in _rgMeters) {
						if (meter.Direction == TransferDirection.Up &&
							meter.Type == TransferType.Stream)
						{
							total += 1;
						}
					}
				}
				return total;
			}
		}

		public int TotalUpTransfers
		{
			get
			{
				// Counts over a copy without taking the lock, so the result may miss a meter added
				// or removed at the same time.
				ArrayList copy = new ArrayList(_rgMeters);
				int total = 0;
				foreach (BandwidthMeter meter in copy) {
					if (meter.Direction == TransferDirection.Up) {
						total += 1;
					}
				}
				return total;
			}
		}

		public int TotalDownTransfers
		{
			get
			{
				ArrayList copy = new ArrayList(_rgMeters);
				int total = 0;
				foreach (BandwidthMeter meter in copy) {
					if (meter.Direction == TransferDirection.Down) {
						total += 1;
					}
				}
				return total;
			}
		}

		public long TotalUpBytes
		{
			get
			{
				return _totalUpBytes;
			}
		}

		public long TotalDownBytes
		{
			get
			{
				return _totalDownBytes;
			}
		}

		internal void AddUpBytes(int bytes)
		{
			lock (this) {
				_totalUpBytes += bytes;
			}
		}

		internal void AddDownBytes(int bytes)
		{
			lock (this) {
				_totalDownBytes += bytes;
			}
		}

		private void OnUpdateTimer(Object nothing)
		{
			Update();
		}

		/// <summary>
		/// Add a meter that can be controlled.
		/// </summary>
		public void AddMeter(BandwidthMeter meter)
		{
			lock (this) {
				if (_fLimitBandwidth) {
					switch (meter.Direction) {
						case TransferDirection.Up:
							// A new meter starts at the whole capacity for its direction;
							// LimitMeters may lower it later.
							meter.LimitBps(_maxUpBps);
							break;
						case TransferDirection.Down:
							meter.LimitBps(_maxDownBps);
							break;
					}

					// If any other meter is already at the lower
					// limit, then this new one isn't acceptable.
					foreach (BandwidthMeter bm in _rgMeters) {
						if (bm.Direction == meter.Direction &&
							bm.Type == meter.Type) {
							// Once a meter of the same direction and type has been pushed under
							// LOWEST_BPS_LIMIT there is no room left, so the new meter is limited
							// to 0 and blocked.
							if (bm.MaxBps < LOWEST_BPS_LIMIT) {
								meter.LimitBps(0.0);
								break;
							}
						}
					}
				}
				_rgMeters.Add(meter);
			}
		}

		/// <summary>
		/// Creates a fresh meter attached to this manager, and returns it.
		/// </summary>
		/// <param name="type"> the type of communication </param>
		/// <param name="direction"> the direction of communication </param>
		public BandwidthMeter AddMeter(TransferType type, TransferDirection direction)
		{
			// This overload only builds the meter; it is not registered in _rgMeters until
			// AddMeter(meter) is called.
			BandwidthMeter m = new BandwidthMeter(this, type, direction);
			return m;
		}

		/// <summary>
		/// Remove the given meter that was created with createNewMeter earlier.
		/// </summary>
		public void RemoveMeter(BandwidthMeter meter)
		{
			lock (this) {
				_rgMeters.Remove(meter);
				// Update runs under the manager's lock; the lock is reentrant, so Update can take
				// it again on this thread.
				Update();
			}
		}

		/// <summary>
		/// Adaptively limit each meter (for upload) to its appropriate maximum bandwidth,
		/// based on whether or not it is on the limitableTypes list, and what its current
		/// bandwidth usage is.
		/// </summary>
		/// <param name="meters">all outbound file meters.</param>
		/// <param name="overage">total bandwidth used for uploading.</param>
		private void LimitMeters(ArrayList meters, double overage)
		{
			if (meters == null || meters.Count == 0) {
				return;
			}

			// sum up the current usage of all meters.
			double usage = 0.0;
			foreach (BandwidthMeter m in meters) {
				usage += m.TheoreticalBps;
			}

		    bool clampedAll = false;
		    double clampedLimit = 0.0;
		    // total amount by which meter limits have been lowered so far.
		    double reduced = 0.0;
		    bool madeClamped = false;

		    // Repeatedly lowers the fastest meters to the next speed down until the overage is
		    // covered, all usage is gone, or a meter hits the floor; for example speeds 10000,
		    // 10000 and 6000 with overage 4000 lower both 10000s by 2000 each to 8000.
		    while (overage > reduced && reduced < usage && !clampedAll) {
				// find the highest value amongst all meter limits.
				ArrayList smallest = new ArrayList();
				double low = 0.0;
				foreach (BandwidthMeter m in meters) {
					if (m.TheoreticalBps > low) {
						low = m.TheoreticalBps;
					}
				}

				// obtain all meters with said value, with the
				// intent to reduce their respective limits.
				foreach (BandwidthMeter m in meters) {
					if (m.TheoreticalBps == low) {
						smallest.Add(m);
					}
				}

				// find the next limit below the highest one.
				double secondLowest = 0;
				foreach (BandwidthMeter m in meters) {
					if (m.TheoreticalBps < low) {
						if (m.TheoreticalBps > secondLowest) {
							secondLowest = m.TheoreticalBps;
						}
					}
				}

				// we have to lower each of the smallest's bandwidth usage to be
				// that of secondLowest; the amount by which we lowered each is
				// thus low - secondLowest.  load multiplies this by the amount
				// of such meters.
				double lowered = secondLowest;
				// Each meter tied at the top drops by the gap to the next speed, so the total cut
				// is that gap times the number of tied meters.
				double subtractive = (low - lowered) * smallest.Count;

				// if this lowers traffic to below target, adjust the amount we
				// have to lower the above values to just meet the target.
				if (reduced + subtractive > overage) {
					subtractive = overage - reduced;
					// so this is the new limit we must place for each of
					// the "smallest" meters.
					lowered = low - subtractive / smallest.Count;
				}
				// if any of them would go below the limit, then we have to
				// just set them to the limit and recalculate how much we actually
				// lowered.
				if (lowered <= LOWEST_BPS_LIMIT) {
					// Nothing goes below LOWEST_BPS_LIMIT, so the cut is recomputed from the floor
					// and the loop ends.
					lowered = LOWEST_BPS_LIMIT;
					subtractive = subtractive = (low - lowered) * smallest.Count;
					// this means the next attempt at lowering will fail; we've
					// had to lower at least one meter to the limit.
					clampedAll = true;
				}

				// track that we've lowered some meters.
				madeClamped = true;
				// track the limit we've lowered meters to.
				clampedLimit = lowered;

				// lower the meters' limits to their appropriate values.
				foreach (BandwidthMeter m in smallest) {
					m.LimitBps(lowered);
				}

				// stop when we cannot further reduce any meter.
				if (!clampedAll && subtractive <= 0.0) {
					break;
				}

				reduced += subtractive;
			}

			// set the limits of each meter to the value we chose when
			// lowering, leaving those at or below the lower limit alone.
			if (madeClamped) {
				foreach (BandwidthMeter m in meters) {
					// Every meter ends at the final clamp level; meters already at or under
					// LOWEST_BPS_LIMIT are left where they are.
					if (m.MaxBps > clampedLimit) {
						m.LimitBps(clampedLimit);
					}
					else if (m.MaxBps < clampedLimit && m.MaxBps > LOWEST_BPS_LIMIT) {
						m.LimitBps(clampedLimit);
					}
				}
			}

		    // When the floor stopped the loop, the overage still left is taken from meters in
		    // reverse list order, each down to at most zero, so the later meters absorb it first.
		    if (clampedAll) {
                // the remaining amount is overage - reduced, but we do
                // its min vs. the usage not yet reduced.
                double unusable = overage - reduced;
                double canRaise = usage - reduced;
                double thirdUnusable = Math.Min(unusable, canRaise);
                // copy and reverse-order list.
                ArrayList rm = new ArrayList(meters);
                rm.Reverse();
                foreach (BandwidthMeter m in rm) {
                    // this is how much of the remaining amount we can really
                    // take from this meter.
                    double capThirdUnusable = Math.Min(thirdUnusable, m.TheoreticalBps);
                    double newLimit = m.TheoreticalBps - capThirdUnusable;

                    m.LimitBps(newLimit);

                    // keep going while there is a remaining amount left.
                    thirdUnusable -= capThirdUnusable;
                    if (thirdUnusable == 0.0) {
                        break;
                    }
                }
		    }
		}

		public void Dump(IndentedTextWriter tw)
		{
			lock (this) {
				double kbps;
				foreach (BandwidthMeter meter in _rgMeters) {
					tw.WriteLine("indv. meter " + meter.Direction.ToString() +
						" " + meter.Type.ToString() + ": " +
						(kbps = meter.Bps / 1024.0) + ", limit " +
						(kbps = meter.MaxBps / 1024.0));
				}
				tw.WriteLine("");

				foreach (TransferType t in Enum.GetValues(typeof(TransferType))) {
					// Indexing by (int) t depends on the same gap-free enum values as the array
					// sizes in the constructor.
					tw.WriteLine("Up " + t + ": " + (kbps = _mapUpTypeBps[(int) t] / 1024.0));
				}
				tw.WriteLine("Total Up: " + (kbps = _totalUpBps / 1024.0));
				tw.WriteLine("");
				foreach (TransferType t in Enum.GetValues(typeof(TransferType))) {
					tw.WriteLine("Down " + t + ": " + (kbps = _mapDownTypeBps[(int) t] / 1024.0));
				}
				tw.WriteLine("Total Down: " + (kbps = _totalDownBps / 1024.0));
			}
		}
	}

}
