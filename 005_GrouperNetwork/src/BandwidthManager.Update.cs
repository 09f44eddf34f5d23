using System;
using System.Collections;

namespace Grouper.Network
{
	public partial class BandwidthManager
	{
		/// <summary>
		/// Adds up the meters' current speeds (totals, peaks and per type) and, when uploads go
		/// over the cap, lowers the limits of the limitable upload meters by the overage; under the
		/// cap they get the whole capacity back.
		/// </summary>
		internal void Update()
		{
			lock (this) {
				double totalUp = 0.0, totalDown = 0.0;
				Array.Clear(_mapUpTypeBps, 0, _cTransferTypes);
				Array.Clear(_mapDownTypeBps, 0, _cTransferTypes);

				ArrayList limitable = new ArrayList();
				foreach (BandwidthMeter meter in _rgMeters) {
					double bps = meter.Bps;
					if (meter.Direction == TransferDirection.Up) {
						totalUp += bps;
						_mapUpTypeBps[(int) meter.Type] += bps;
						if (Array.IndexOf(LimitableTypes, meter.Type) >= 0) {
							limitable.Add(meter);
						}
					}
					else {
						totalDown += bps;
						_mapDownTypeBps[(int) meter.Type] += bps;
					}
				}

				_totalUpBps = totalUp;
				_totalDownBps = totalDown;
				_peakUpBps = Math.Max(_peakUpBps, totalUp);
				_peakDownBps = Math.Max(_peakDownBps, totalDown);

				if (!_fLimitBandwidth) {
					return;
				}

				double overage = totalUp - _maxUpBps;
				if (overage > 0.0) {
					LimitMeters(limitable, overage);
				}
				else {
					foreach (BandwidthMeter meter in limitable) {
						meter.LimitBps(_maxUpBps);
					}
				}
			}
		}
	}
}
