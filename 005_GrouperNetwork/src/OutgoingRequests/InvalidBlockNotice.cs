
namespace Grouper.Network.OutgoingRequests {
  // This is sent to let the sender know we couldn't get the block
  internal class InvalidBlockNotice : OutgoingXmlCommand {
    public InvalidBlockNotice()
      : base() {
    }

    /// <summary>
    /// A failed-block notice never asks for keep-alive.
    /// </summary>
    public override bool KeepAlive {
      get {
        return false;
      }
    }
  }
}
