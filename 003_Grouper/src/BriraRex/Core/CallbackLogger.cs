/*
 * Sits between the connection manager and another IConnectionManagerCallback. Each callback method
 * first appends one timestamped line describing its arguments to an in-memory text log. It then
 * forwards the same arguments unchanged to the wrapped parent and returns the parent's result.
 * Users, groups and hosts are reduced to their nickname or name, and XML documents to their root
 * element name, with "(null)" for absent values. The accumulated text is read back through Log.
 */
namespace BriraRex.Core
{
    using System;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using Grouper.Network;
    using BriraRex.Forms;
    using Grouper.Sharing;
    using Files = Grouper.Network.OutgoingResponses;
    using Grouper.CustomControls;

    /// <summary>
    /// Used to time the callbacks for performance.
    /// </summary>
    public class CallbackLogger : IConnectionManagerCallback
    {
        /// <summary>
        /// Receiver of every forwarded call; the constructor stores whatever is passed, and each
        /// callback dereferences it after logging.
        /// </summary>
        private IConnectionManagerCallback _parent;
        /// <summary>
        /// Grows for the object's whole life: Add only appends to it and nothing in this class
        /// clears it.
        /// </summary>
        private StringBuilder _sb = new StringBuilder();
        /// <summary>
        /// Placeholder written in place of a missing user, group, host or document.
        /// </summary>
        private static string Null = "(null)";

        public CallbackLogger(IConnectionManagerCallback parent)
        {
            _parent = parent;
        }

        private string Format(User user)
        {
            return (user != null) ? user.Nickname : Null;
        }

        private string Format(Group group)
        {
            return (group != null) ? group.Name : Null;
        }

        private string Format(Host host)
        {
            return (host != null) ? host.Name : Null;
        }

        /// <summary>
        /// Builds one line such as "9:05:07.4 : GROUP : [connect] G", where "H" gives the hour
        /// without a leading zero and ".f" gives tenths of a second. It appends the pieces under a
        /// lock on this instance so callbacks from different threads do not interleave them.
        /// </summary>
        private void Add(string strTitle, string strMsg)
        {
            lock (this)
            {
                _sb.Append(DateTime.Now.ToString("H:mm:ss.f"));
                _sb.Append(" : ");
                _sb.Append(strTitle);
                _sb.Append(" : ");
                _sb.Append(strMsg);
                _sb.Append("\r\n");
            }
        }

        #region IConnectionManagerCallback Members

        public void OnXmlMesasge(User userFrom, User userTo, Group group, XmlDocument doc)
        {
            // The root element name comes first in brackets, e.g. "[R] A->B in G", because the
            // format indexes {3} ahead of {0}.
            Add("OnXmlMessage", string.Format("[{3}] {0}->{1} in {2}",
                Format(userFrom), Format(userTo), Format(group),
                doc == null ? Null : doc.DocumentElement.Name));

            _parent.OnXmlMesasge(userFrom, userTo, group, doc);
        }

        /// <summary>
        /// Implemented explicitly, so this and OnInvalidBlockNotice are reachable only through an
        /// IConnectionManagerCallback reference, not on a CallbackLogger variable.
        /// </summary>
        void IConnectionManagerCallback.OnInvalidHashTreeNotice(Host hostSource, Group group, System.Xml.XmlDocument doc)
        {
            Add("OnInvalidHashTreeNotice", string.Format("{0} in {1} [{2}]",
                Format(hostSource), Format(group),
                doc == null ? Null : doc.DocumentElement.Name));

            _parent.OnInvalidHashTreeNotice(hostSource, group, doc);
        }

        void IConnectionManagerCallback.OnInvalidBlockNotice(Host hostSource, Group group, XmlDocument doc)
        {
            Add("OnInvalidBlockNotice", string.Format("{0} in {1} [{2}]",
                Format(hostSource), Format(group),
                doc == null ? Null : doc.DocumentElement.Name));

            _parent.OnInvalidBlockNotice(hostSource, group, doc);
        }

        public void OnDownloadRequest(Host hostSource, Group group, XmlDocument docRequest, Files.Download resp, Grouper.Network.ConnectionTypes type)
        {
            Add("OnDownloadRequest", string.Format("{0} in {1} [{2}]",
                Format(hostSource), Format(group),
                docRequest == null ? Null : docRequest.DocumentElement.Name));

            _parent.OnDownloadRequest(hostSource, group, docRequest, resp, type);
        }

        /// <summary>
        /// Returns whatever Guid the parent produces; the log line shows the item id in brackets.
        /// </summary>
        public Guid GetFileStream(User user, Group group, ItemLID idFile)
        {
            Add("GetFileStream",
                string.Format("{0} in {1} [{2}]", Format(user), Format(group), idFile.ToString()));

            return _parent.GetFileStream(user, group, idFile);
        }

        public bool OnDownloadResponse(Host hostSource, Group group, Grouper.Network.IncomingResponses.Download resp, Grouper.Network.ConnectionTypes type)
        {
            Add("OnDownloadResponse",
                string.Format("{0} in {1}", Format(hostSource), Format(group)));

            return _parent.OnDownloadResponse(hostSource, group, resp, type);
        }

        public void OnUserOnlineStatusChange(User user, Group group, bool fLogin)
        {
            // Logged as "[in] N in G" or "[out] N in G" depending on fLogin.
            Add("USER", string.Format("[{2}] {0} in {1}", Format(user), Format(group), fLogin ? "in" : "out"));

            _parent.OnUserOnlineStatusChange(user, group, fLogin);
        }

        public void OnUserLeaveGroup(User user, Group group)
        {
            Add("LEAVE-GROUP", string.Format("{0} in {1}", Format(user), Format(group)));

            _parent.OnUserLeaveGroup(user, group);
        }

        public void OnHostOnlineStatusChange(Host host, Group group, bool fOnline)
        {
            Add("HOST", string.Format("[{2}] {0} in {1}", Format(host), Format(group), fOnline ? "online" : "offline"));

            _parent.OnHostOnlineStatusChange(host, group, fOnline);
        }

        public void OnGroupConnectionChange(Group group, bool fConnected)
        {
            Add("GROUP", string.Format("[{1}] {0}", Format(group), fConnected ? "connect" : "disconnect"));

            _parent.OnGroupConnectionChange(group, fConnected);
        }

        public void OnGroupDeleted(Group group)
        {
            Add("GROUP-DELETED", string.Format("{0}", Format(group)));

            _parent.OnGroupDeleted(group);
        }

        public void OnStreamFailure(Host hostSource, Group group, string strStatus)
        {
            Add("STREAM-FAILURE", string.Format("{0} {1} {2}", Format(hostSource), Format(group), strStatus));

            _parent.OnStreamFailure(hostSource, group, strStatus);
        }

        /// <summary>
        /// Returns a snapshot of all lines so far, each ending in CRLF; it is empty until the first
        /// callback.
        /// </summary>
        public string Log
        {
            get { return _sb.ToString(); }
        }

        #endregion
    }
}
