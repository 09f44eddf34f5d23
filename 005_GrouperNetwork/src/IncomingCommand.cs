/*
 * Gives every command arriving under /exec/ its addressing: after the base request setup, the
 * source host, destination host and destination group are read from grouper-* headers and resolved
 * through the ConnectionManager, keeping both the raw IDs and the resolved objects. Commands that
 * need the XML body without blocking derive from the async subclass. It copies the decrypted body
 * into memory in the background, parses it, and only then calls the subclass's
 * Dispatch(XmlDocument). Any exception on that path closes the connection.
 */
using System;
using System.IO;
using System.Xml;
using Grouper.Network.UsersService;

namespace Grouper.Network
{
    public abstract class IncomingCommand : IncomingRequest
    {

        HostID _idSource, _idDest;
        GroupID _idGroup;


        /// <summary>
        /// An ID is stored whenever its header parses, even if the lookup then returns null, so
        /// SourceHostID can be set while SourceHost is null.
        /// </summary>
        protected override void Initialize(HttpConnection con, HttpHeaders headers, HttpRequestCommand cmd)
        {
            base.Initialize(con, headers, cmd);


			if (GetHeader("grouper-source-host", out _idSource))
				_hostSource = this.ConnectionManager.GetHost(_idSource);

			if (GetHeader("grouper-dest-host", out _idDest))
				_hostDest = this.ConnectionManager.GetHost(_idDest);

			if (GetHeader("grouper-dest-group", out _idGroup))
				_group = this.ConnectionManager.GetGroup(_idGroup);
        }

        /// <summary>
        /// Returns the host Initialize resolved if there is one; otherwise it looks the host up
        /// again from the raw header text and caches that result, which may still be null.
        /// </summary>
        protected Host GetUpdatedSourceHost()
        {
            if (this.SourceHost != null)
                return this.SourceHost;
            _hostSource = this.ConnectionManager.GetHost(GetHeader("grouper-source-host"));
			return _hostSource;
        }

        public Host SourceHost { get { return _hostSource; } }
        public Host DestHost { get { return _hostDest; } }
        public Group Group { get { return _group; } }
		public HostID SourceHostID { get { return _idSource; } }
		public HostID DestHostID { get { return _idDest; } }
		public GroupID GroupID { get { return _idGroup; } }

        Host _hostSource = null;
		Host _hostDest = null;
        Group _group = null;
    }



    public abstract class IncomingAsyncXmlCommand : IncomingCommand
    {

        MyMemoryStream _ms = new MyMemoryStream();
        AsyncStreamCopier _asc;

        protected abstract void Dispatch(XmlDocument doc);

        /// <summary>
        /// With no body the typed Dispatch runs at once with a null document; otherwise it runs
        /// later, from the copier's callback.
        /// </summary>
        public override void Dispatch()
        {
            try
            {
                Stream stream = DecryptedBody;
                if (stream == null)
                    Dispatch((XmlDocument)null);
                else
                {
                    _asc = new AsyncStreamCopier(DecryptedBody, _ms, "async XmlBody");
                    _asc.BeginCopy(new AsyncCallback(OnXmlBodyLoad), null);
                }
            }
            catch (Exception)
            {
                Connection.Close();
            }
        }
        #region OnXmlBodyLoad

        /// <summary>
        /// Parsing happens only after EndCopy, and the stream is rewound first so Load reads from
        /// the start. Storing _docBody makes a later XmlBody call return this document instead of
        /// reading the consumed body again. The finally block releases the copier whether parsing
        /// or dispatch failed.
        /// </summary>
        void OnXmlBodyLoad(IAsyncResult iar)
        {
            if (_asc == null)
                return;

            try
            {
                _asc.EndCopy(iar);
                _ms.Seek(0, SeekOrigin.Begin);

                XmlDocument doc = new XmlDocument();
                doc.Load(_ms);
                _docBody = doc;

                Dispatch(doc);
            }
            catch (Exception)
            {
                Connection.Close();
            }
            finally
            {
                _asc.Close();
                _asc = null;
            }
        }

        #endregion

        /// <summary>
        /// Unresolved parts print as empty, e.g. "... (a-&gt;[b,])" when no group was found.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1}->[{2},{3}])",
                base.ToString(),
                this.SourceHost == null ? "" : this.SourceHost.Name,
                this.DestHost == null ? "" : this.DestHost.Name,
                this.Group == null ? "" : this.Group.Name);
        }

    }


}
