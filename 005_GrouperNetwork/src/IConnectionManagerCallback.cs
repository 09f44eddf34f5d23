/*
 * Declares the callbacks an implementer receives for group, host and user status changes, XML
 * messages between users, invalid hash tree and block notices, download requests and responses,
 * stream failures and file stream lookups.
 */
using System;
using System.Xml;

namespace Grouper.Network
{
	/// <summary>
	/// Interface for receiving calls from the ConnectionManager
	/// </summary>
	public interface IConnectionManagerCallback
	{
		void OnGroupConnectionChange(Group group, bool fConnected);
		void OnHostOnlineStatusChange(Host host, Group group, bool fOnline);
		void OnUserOnlineStatusChange(User user, Group group, bool fLogin);
		void OnUserLeaveGroup(User user, Group group);
		void OnGroupDeleted(Group group);
		void OnXmlMesasge(User userFrom, User userTo, Group group, XmlDocument doc);
		void OnInvalidHashTreeNotice(Host hostSource, Group group, XmlDocument doc);
		void OnInvalidBlockNotice(Host hostSource, Group group, XmlDocument doc);
		/// <summary>
		/// Passes the raw request document together with an outgoing Download response object and
		/// the connection type the request came over.
		/// </summary>
		void OnDownloadRequest(Host hostSource, Group group, XmlDocument docRequest, OutgoingResponses.Download resp, ConnectionTypes type);
		/// <summary>
		/// This and GetFileStream are the only members here that return a value to the caller.
		/// </summary>
		bool OnDownloadResponse(Host hostSource, Group group, IncomingResponses.Download resp, ConnectionTypes type);
		void OnStreamFailure(Host hostSource, Group group, string strStatus);
		Guid GetFileStream(User user, Group group, ItemLID idFile);
	}
}
