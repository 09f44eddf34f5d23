/*
 * Snapshot of bandwidth and transfer statistics. It can be taken from a BandwidthManager, written
 * to a qos-info element and rebuilt from one, and checked for spare capacity. In each direction
 * the configured maximum rate is used until enough bytes have moved, after which the observed peak
 * may lower it. Each counted transfer then reserves BandwidthManager.STREAM_REQ_BPS of that rate,
 * and IsAcceptable and AvailableBridgingBandwidth are both derived from what remains.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Grouper.Network {
  internal class QosInfo {
    public double MaxUpBps = 0;
    public double PeakUpBps = 0;
    public double TotalUpBps = 0;
    public double MaxDownBps = 0;
    public double PeakDownBps = 0;
    public double TotalDownBps = 0;
    public long TotalUpBytes = 0;
    public long TotalDownBytes = 0;
    public int TotalUpTransfers = 0;
    public int TotalDownTransfers = 0;
    public int AllowedUpStreams = 0;
    public int CurrentUpStreams = 0;

    /// <summary>
    /// The parameter names match the field names, so this. is what makes these lines assign the
    /// fields.
    /// </summary>
    public QosInfo(double MaxUpBps, double PeakUpBps, double TotalUpBps, double MaxDownBps, double PeakDownBps,
        double TotalDownBps, long TotalUpBytes, long TotalDownBytes, int TotalUpTransfers, int TotalDownTransfers,
        int AllowedUpStreams, int CurrentUpStreams) {
      this.MaxUpBps = MaxUpBps;
      this.PeakUpBps = PeakUpBps;
      this.TotalUpBps = TotalUpBps;
      this.MaxDownBps = MaxDownBps;
      this.PeakDownBps = PeakDownBps;
      this.TotalDownBps = TotalDownBps;
      this.TotalUpBytes = TotalUpBytes;
      this.TotalDownBytes = TotalDownBytes;
      this.TotalUpTransfers = TotalUpTransfers;
      this.TotalDownTransfers = TotalDownTransfers;
      this.AllowedUpStreams = AllowedUpStreams;
      this.CurrentUpStreams = CurrentUpStreams;
    }

    /// <summary>
    /// Copies the manager's current figures in the same order as the constructor above.
    /// </summary>
    public QosInfo(BandwidthManager bm)
      : this(bm.MaxUpBps, bm.PeakUpBps, bm.TotalUpBps, bm.MaxDownBps, bm.PeakDownBps, bm.TotalDownBps, bm.TotalUpBytes, bm.TotalDownBytes,
          bm.TotalUpTransfers, bm.TotalDownTransfers, bm.AllowedUpStreams, bm.CurrentUpStreams) {
    }

    /// <summary>
    /// Every attribute is required: a missing one cannot be parsed, so Parse throws
    /// FormatException.
    /// </summary>
    public QosInfo(XmlElement elt) {
      MaxUpBps = Double.Parse(elt.GetAttribute("max-up-bps"), CultureInfo.InvariantCulture);
      PeakUpBps = Double.Parse(elt.GetAttribute("peak-up-bps"), CultureInfo.InvariantCulture);
      TotalUpBps = Double.Parse(elt.GetAttribute("total-up-bps"), CultureInfo.InvariantCulture);
      MaxDownBps = Double.Parse(elt.GetAttribute("max-down-bps"), CultureInfo.InvariantCulture);
      PeakDownBps = Double.Parse(elt.GetAttribute("peak-down-bps"), CultureInfo.InvariantCulture);
      TotalDownBps = Double.Parse(elt.GetAttribute("total-down-bps"), CultureInfo.InvariantCulture);
      // Byte totals are parsed as double and then cast, so forms such as 1.5E+9 are accepted and
      // any fraction is truncated toward zero. Totals above 2^53 can come back rounded.
      TotalUpBytes = (long)Double.Parse(elt.GetAttribute("total-up-bytes"), CultureInfo.InvariantCulture);
      TotalDownBytes = (long)Double.Parse(elt.GetAttribute("total-down-bytes"), CultureInfo.InvariantCulture);
      TotalUpTransfers = Int32.Parse(elt.GetAttribute("total-up-transfers"), CultureInfo.InvariantCulture);
      TotalDownTransfers = Int32.Parse(elt.GetAttribute("total-down-transfers"), CultureInfo.InvariantCulture);
      AllowedUpStreams = Int32.Parse(elt.GetAttribute("allowed-up-streams"), CultureInfo.InvariantCulture);
      CurrentUpStreams = Int32.Parse(elt.GetAttribute("current-up-streams"), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Numbers are written with the invariant culture, the same culture the XmlElement constructor
    /// parses with.
    /// </summary>
    public XmlElement ToXml(XmlDocument doc) {
      XmlElement elt = doc.CreateElement("qos-info");
      elt.SetAttribute("max-up-bps", MaxUpBps.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("peak-up-bps", PeakUpBps.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("total-up-bps", TotalUpBps.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("max-down-bps", MaxDownBps.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("peak-down-bps", PeakDownBps.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("total-down-bps", TotalDownBps.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("total-up-bytes", TotalUpBytes.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("total-down-bytes", TotalDownBytes.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("total-up-transfers", TotalUpTransfers.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("total-down-transfers", TotalDownTransfers.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("allowed-up-streams", AllowedUpStreams.ToString(CultureInfo.InvariantCulture));
      elt.SetAttribute("current-up-streams", CurrentUpStreams.ToString(CultureInfo.InvariantCulture));
      return elt;
    }

    /// <summary>
    /// For example, with S standing for STREAM_REQ_BPS, an up limit of 4 S and 3 counted transfers
    /// leaves exactly S, which passes; a fourth transfer leaves 0, which fails.
    /// </summary>
    public bool IsAcceptable {
      get {
        //If we can have one file going down and one up on top of the other committed bandwidth, then true
        return AvailableUpBandwidth >= BandwidthManager.STREAM_REQ_BPS && AvailableDownBandwidth >= BandwidthManager.STREAM_REQ_BPS;
      }
    }

    private double MaxUpBandwidth {
      get {
        // Until the total sent reaches ten times MaxUpBps the peak is ignored. For example,
        // MaxUpBps 100000 and TotalUpBytes 600000 give 100000, while TotalUpBytes 2000000 with
        // PeakUpBps 60000 give 60000.
        if (TotalUpBytes < MaxUpBps * 10)
          return MaxUpBps;

        // After that point the observed peak can only lower the limit, never raise it above
        // MaxUpBps.
        return Math.Min(MaxUpBps, PeakUpBps);
      }
    }

    private double MaxDownBandwidth {
      get {
        // Same rule as MaxUpBandwidth, applied to the download figures.
        if (TotalDownBytes < MaxDownBps * 10)
          return MaxDownBps;

        return Math.Min(MaxDownBps, PeakDownBps);
      }
    }

    private double AvailableUpBandwidth {
      get {
        // Can go negative when more transfers are counted than the limit covers; IsAcceptable
        // compares the raw value, and only AvailableBridgingBandwidth clamps it.
        return MaxUpBandwidth - TotalUpTransfers * BandwidthManager.STREAM_REQ_BPS;
      }
    }

    private double AvailableDownBandwidth {
      get {
        return MaxDownBandwidth - TotalDownTransfers * BandwidthManager.STREAM_REQ_BPS;
      }
    }

    //The bottleneck is the smaller of the available up and down bandwidth
    public double AvailableBridgingBandwidth {
      get {
        // For example, up 30000 and down -5000 give a minimum of -5000, which is clamped to 0; up
        // 30000 and down 50000 give 30000.
        return Math.Max(0, Math.Min(AvailableUpBandwidth, AvailableDownBandwidth));
      }
    }
  }
}
