using Grouper.Network;

namespace Grouper.Network.OutgoingRequests {
    /// <summary>
    /// Pseudo-sender of a connection request to a Host Andromeda or Sunflower Host.
    /// </summary>
    internal class ConnectToGroup : OutgoingXmlCommand {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ConnectToGroup()
            : base() {
        }

        /// <summary>
        /// Parameterized Constructor. The user's ID is sent to the receiver, which is assumed to be
        /// a Host and it tries to find the user in the group. The user's ID is put in the headers.
        /// </summary>
        public ConnectToGroup(User userJoining)
            : this(userJoining, null) {
        }

        /// <summary>
        /// Parameterized Constructor. The host's ID is sent to the receiver, which is assumed to be
        /// another group member and which tries to find the host in its group. The host's ID is put 
        /// in the headers.
        /// </summary>
        public ConnectToGroup(Host hostParent)
            : this(null, hostParent) {
        }

        /// <summary>
        /// Parameterized Constructor. The user's ID and the host's ID, where given, are put in the
        /// headers.
        /// </summary>
        public ConnectToGroup(User userJoining, Host hostParent)
            : base() {

            // A null user adds no header, which the Host-only constructor relies on. With both
            // arguments null the request carries neither header, the same as the default
            // constructor.
            if (userJoining != null) {
                this.Headers.AddHeader("grouper-user", userJoining.ID);
            }

            // This check is independent of the user check, so one request can carry both
            // identifiers.
            if (hostParent != null) {
                this.Headers.AddHeader("grouper-parent", hostParent.ID);
            }
        }
    }
}
