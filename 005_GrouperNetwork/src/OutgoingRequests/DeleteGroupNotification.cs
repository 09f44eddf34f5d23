/*
 * Command naming a user by ID in the grouper-user header.
 */
using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
  internal class DeleteGroupNotification : OutgoingCommand {
    public DeleteGroupNotification(User user) {
      Headers.AddHeader("grouper-user", user.ID);
    }
  }
}
