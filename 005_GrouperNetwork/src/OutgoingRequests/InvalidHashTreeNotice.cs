
namespace Grouper.Network.OutgoingRequests {
  // This is sent to let the sender know we failed validation
  internal class InvalidHashTreeNotice : OutgoingXmlCommand {
    public InvalidHashTreeNotice()
      : base() {
    }

    /// <summary>
    /// A failed-validation notice never asks for keep-alive.
    /// </summary>
    public override bool KeepAlive {
      get {
        return false;
      }
    }
  }
}
