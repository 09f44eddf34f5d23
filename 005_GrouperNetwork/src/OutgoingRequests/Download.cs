/*
 * XML command that adds grouper-lan only when fLAN is true, so its absence means false.
 */
namespace Grouper.Network.OutgoingRequests {
  internal class Download : OutgoingXmlCommand {
    public Download(bool fLAN)
      : base() {
      // indicate LAN connection
      if (fLAN)
        Headers.AddHeader("grouper-lan", fLAN.ToString());
    }
  }
}
