/*
 * Command reporting a user's ID in grouper-user and the login flag in grouper-login.
 */
using Grouper.Network;
using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
  internal class UserLogin : OutgoingCommand {
    public UserLogin(User user, bool fLoggedIn) {
      Headers.AddHeader("grouper-user", user.ID);
      Headers.AddHeader("grouper-login", fLoggedIn);
    }
  }
}
