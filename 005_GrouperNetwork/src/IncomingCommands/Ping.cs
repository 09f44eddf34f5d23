/*
 * Handlers for the commands a peer sends under /exec/<name>, each picked by its class name. Once
 * its headers are read, each Dispatch turns the request into one ConnectionManager call or a
 * direct reply. Most pass along the source host, destination host and group resolved by
 * IncomingCommand, plus values from their own headers. Missing optional headers leave defaults
 * such as false or null rather than stopping the call, while a missing required ID makes Dispatch
 * do nothing. Several close the connection when the handler reports failure, and the two notice
 * commands close it in every case.
 */
using System;
using System.Diagnostics;
using Grouper.Network.UsersService;

namespace Grouper.Network.IncomingCommands
{
	class Ping : IncomingCommand
	{

		/// <summary>
		/// With a grouper-host header, the reply says whether that ID is this host: a plain reply
		/// if it is, 404 if not. Without the header, the reply carries this host's own ID.
		/// </summary>
		public override void Dispatch()
		{
			OutgoingPacket outgoing = null;

			HostID idMe = this.ConnectionManager.Host.ID;
			HostID idHost;
			if (GetHeader("grouper-host", out idHost))
			{
				if (idHost == idMe)
					outgoing = new Grouper.Network.OutgoingResponses.Ping();
				else
					outgoing = new Grouper.Network.OutgoingResponses.Ping(404);
			}
			else
			{
                outgoing = new Grouper.Network.OutgoingResponses.Ping(idMe);
			}

			if (outgoing != null)
				Connection.SendPacket(outgoing, null);
		}

        /// <summary>
        /// Every other command in this file inherits true from IncomingPacket.
        /// </summary>
        public override bool CheckStartupCompleted { get { return false; } }
    }


	class HostDisconnectNotification : IncomingCommand
	{

		public override void Dispatch()
		{
            // The disconnecting host comes from the raw grouper-child header and is null if
            // unknown; the handler gets it together with the resolved sender.
            Host hostDisconnecting = this.ConnectionManager.GetHost(GetHeader("grouper-child"));

            this.ConnectionManager.HandleHostDisconnect(this.SourceHost, hostDisconnecting);
		}

	}


	class UserLogin : IncomingCommand
	{

		public override void Dispatch()
		{
			UserID idUser;
			// Nothing happens without a parsable grouper-user; a missing or unparsable
			// grouper-login reads as false.
			if (GetHeader("grouper-user", out idUser))
			{
				bool fLoggedIn;
				GetHeader("grouper-login", out fLoggedIn);
                // The source is passed as an ID, so this works even when the sender's Host object
                // is not known here.
                this.ConnectionManager.HandleUserLogin(SourceHostID, this.Group, idUser, fLoggedIn);
			}
		}

	}



	class RemoveMembers : IncomingCommand
	{

		public override void Dispatch()
		{
            // XmlBody parses the body synchronously and is null when there is none.
            this.ConnectionManager.HandleRemoveMembers(this.SourceHost, this.Group, XmlBody);
		}

	}


	class DeleteGroupNotification : IncomingCommand
	{
		public override void Dispatch()
		{
			UserID idUser;
			if (GetHeader("grouper-user", out idUser))			
				this.ConnectionManager.HandleDeleteGroup(this.SourceHost, this.Group, idUser);
		}
	}



	class XmlMessage : IncomingAsyncXmlCommand
	{

		/// <summary>
		/// doc is null when the request had no body, and unknown users arrive as null.
		/// </summary>
		protected override void Dispatch(System.Xml.XmlDocument doc)
		{
            User userFrom = this.ConnectionManager.GetUser(GetHeader("grouper-user-from"));
            User userTo = this.ConnectionManager.GetUser(GetHeader("grouper-user-to"));
            this.ConnectionManager.HandleXmlMessage(this.SourceHost, this.Group, userFrom, userTo, doc);
		}

	}


	class Bridge : IncomingCommand
	{

		public override void Dispatch()
		{
			// The indirect endpoint is optional and stays null when missing or unparsable; only
			// the bridge ID is required.
			System.Net.IPEndPoint epIndirect;
			GetHeader("grouper-indirect-ep", out epIndirect);
			Guid idBridge;
			if (GetHeader("grouper-bridge", out idBridge))
				this.ConnectionManager.HandleBridgeRequest(Connection, this.SourceHost, this.DestHost, this.Group, epIndirect, idBridge);
		}
	}

	class IndirectBridge : IncomingCommand
	{
		public override void Dispatch()
		{
            // On failure the connection is closed unless it is the one the manager holds for its
            // host, so a registered link is not dropped by one bad request.
            if (!HandleIndirectBridge())
            { 
			    Host hostReqConnection = Connection.Host;
			    if (hostReqConnection == null || this.ConnectionManager.GetConnection(hostReqConnection) != Connection)
                    Connection.Close();
            }
		}

        /// <summary>
        /// Returns true only after the request is handled locally or forwarded. Each Trace.Assert
        /// is followed by its own check that returns false, so an invalid request is rejected even
        /// when the assertion does not stop execution. The destination must be neither master nor
        /// routable. If it is this host, the manager handles the request here; otherwise this host
        /// must be routable and relays it.
        /// </summary>
        private bool HandleIndirectBridge()
        {
			Trace.WriteLine("HandleIndirectBridge");
            
            Host hostThis = this.ConnectionManager.Host;

			Guid idBridge;
			HostID idIndirect;
            if (!GetHeader("grouper-bridge", out idBridge) || !GetHeader("grouper-indirect-id", out idIndirect))
            {
				Trace.WriteLine("Invalid bridge/idIndirect");
                return false;
            }
            
            System.Net.IPEndPoint epIndirect;
			if (!GetHeader("grouper-indirect-ep", out epIndirect))
            {
				Trace.Assert(false, "Invalid epIndirect");
                return false;
            }

			Host hostDest = this.DestHost;
			Trace.Assert(hostDest != null, "Unknown hostDest");
			if (hostDest == null)
				return false;
			Trace.Assert(!hostDest.IsMaster, "hostDest is master");
			if (hostDest.IsMaster)
				return false;
			Trace.Assert(!hostDest.IsRoutable, "hostDest is routable");
			if (hostDest.IsRoutable)
				return false;

			Group group = this.Group;
			if (hostDest == hostThis)
			{
				return this.ConnectionManager.HandleIndirectBridgeRequest(this.SourceHost, hostDest, group, idBridge, idIndirect, epIndirect);
			}

			Trace.Assert(hostThis.IsRoutable, "hostThis isn't routable");
            if (!hostThis.IsRoutable)
                return false;

            // Without a group header, the first group in which the destination is online is used;
            // e.g. groups A (offline) and B (online) picks B.
            if (group == null)
            {
				foreach (Group g in hostDest.Groups)
                {
                    if (hostDest.IsOnlineIn(g))
                    {
                        group = g;
                        break;
                    }
                }
            }

			Trace.Assert(group != null, "no group found");
			if (group == null)
				return false;
			Trace.Assert(hostThis.IsOnlineIn(group), "hostThis isn't online");
			Trace.Assert(hostDest.IsOnlineIn(group), "hostDest isn't online");
			Trace.Assert(hostDest.GetParent(group).IsOnlineIn(group), "parent isn't online");
			if (this.SourceHost != null)
			{
				Trace.Assert(!this.SourceHost.IsRoutable, "SourceHost is routable");
				if (this.SourceHost.IsRoutable)
					return false;
			}

			// The indirect host may be unknown here, in which case it is passed as null; the
			// packet goes toward hostDest within the chosen group.
			Host hostIndirect = this.ConnectionManager.GetHost(idIndirect);
			Trace.Assert(hostIndirect == null || epIndirect == hostIndirect.EndPoint, "bridging endpoint mismatch");
			OutgoingPacket ip = new OutgoingRequests.IndirectBridge(idBridge, idIndirect, epIndirect);
			this.ConnectionManager.SendPacket(ip, hostIndirect, hostDest, group);
			return true;
        }
    }

	class Download : IncomingCommand
	{

		public override void Dispatch()
		{
			bool fLAN;
			// LAN type is set before the handler runs; a missing header or false leaves the
			// connection type unchanged.
			if (GetHeader("grouper-lan", out fLAN))
			{
				if (fLAN)
					Connection.SetConnectionType(ConnectionTypes.LAN);
			}
            if (!this.ConnectionManager.HandleDownloadRequest(Connection, this.SourceHost, this.DestHost, this.Group, XmlBody))
                Connection.Close();
		}

	}


	class ConnectToGroup : IncomingAsyncXmlCommand
	{
		protected override void Dispatch(System.Xml.XmlDocument doc)
		{
          	// Parent and user are optional and stay invalid IDs when absent; a false result from
          	// the handler closes the connection.
          	HostID idSourceHostParent;
			GetHeader("grouper-parent", out idSourceHostParent);
            UserID idUser;
            GetHeader("grouper-user", out idUser);
            if (!this.ConnectionManager.HandleConnectToGroup(Connection, SourceHostID, idSourceHostParent, idUser, GroupID, doc))
                Connection.Close();
		}
	}


    class IsHostOnline : IncomingCommand
    { 
        public override void Dispatch()
        {
            Guid idRequest;
            // A reply is sent for every request that carries grouper-id. It is marked valid only
            // when addressed to this host and the queried host is known; e.g. an unknown queried
            // ID yields valid=false, online=false.
            if (GetHeader("grouper-id", out idRequest))
            {
                bool fValidRequest = false;
                bool fOnline = false;

                HostID idHostOnlineQuery;
                Host hostQuery;
                if (DestHost == this.ConnectionManager.Host && GetHeader("grouper-query", out idHostOnlineQuery))
                {
                    hostQuery = this.ConnectionManager.GetHost(idHostOnlineQuery);
                    if (hostQuery != null)
                    {
                        fOnline = hostQuery.IsOnline;
                        fValidRequest = true;
                    }
                }
                
                OutgoingResponse response = new OutgoingResponses.IsHostOnline(idRequest, fValidRequest, fOnline);
			    this.Connection.SendPacket(response, null);
            }
        }
    }


	class InvalidHashTreeNotice : IncomingCommand
	{
		public override void Dispatch()
		{
			// The connection is closed after the notice, whatever the handler returned.
			this.ConnectionManager.HandleInvalidHashTreeNotice(this.Connection, this.SourceHost, this.DestHost, this.Group, this.XmlBody);
			Connection.Close();
		}
	}


    class P2PRequest : IncomingCommand
    {
		public override void Dispatch()
		{
			// Neither header result is checked, so the handler gets whatever the lookups leave; a
			// missing or unparsable endpoint is null.
			Guid guid;
			GetHeader("grouper-id", out guid);
			System.Net.IPEndPoint ep;
			GetHeader("grouper-ep", out ep);

			if (!this.ConnectionManager.HandleP2PRequest(Connection, this.SourceHost, this.DestHost, this.Group, guid, ep))
				Connection.Close();
        }
    }


	class InvalidBlockNotice : IncomingCommand
	{
		public override void Dispatch()
		{
			// As with InvalidHashTreeNotice, the connection always closes afterwards.
			this.ConnectionManager.HandleInvalidBlockNotice(this.Connection, this.SourceHost, this.DestHost, this.Group, this.XmlBody);
			Connection.Close();
		}
	}


}
