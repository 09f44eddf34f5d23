using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
  // This is a message, which might come from a user or the like...
  //  It can either be a public post or a directed private message
  internal class XmlMessage : OutgoingXmlCommand {
    public XmlMessage(User userFrom, User userTo) {
      Headers.AddHeader("grouper-user-from", userFrom.ID);
      // Without a recipient, grouper-user-to is left out and the message counts as a public post.
      if (userTo != null)
        Headers.AddHeader("grouper-user-to", userTo.ID);
    }
  }
}
