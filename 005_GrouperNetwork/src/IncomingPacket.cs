/*
 * Base for every parsed HTTP message on a connection. Create reads the start line to tell
 * responses from requests. Initialize then decides keep-alive and builds the body stream from the
 * Content-Length, Transfer-Encoding and Connection headers. Body, DecryptedBody and XmlBody are
 * lazy layers over one another: the raw stream, the stream decrypted with the destination group's
 * key when an IV header is present, and the parsed XML document, each cached once made.
 */
using System;
using System.Xml;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using Grouper.Network.UsersService;

namespace Grouper.Network
{

    public abstract class IncomingPacket : PacketBase
    {

        private HttpConnection _con;
        protected XmlDocument _docBody;
        private Stream _streamBody;
        private bool _fKeepAlive = false;
        private Stream _streamDecrypted;

        
        public abstract void Dispatch();


        /// <summary>
        /// Set the first time Body is read and cleared by PreDispatch, so a caller can tell whether
        /// dispatch touched the body.
        /// </summary>
        public bool IsReadingBody {
            get {
                return _fIsReadingBody;
            }
        }


        public bool HasBody {
            get {
                return (_streamBody != null);
            }
        }


        public Stream Body {
            get {
                _fIsReadingBody = true;
                return _streamBody;
            }
        }


        public void PreDispatch()
        {
            _fIsReadingBody = false;
        }


        internal static IncomingPacket Create(HttpConnection con, HttpHeaders headers)
        {
            string cmd = headers.Command;
            
            // A start line like "HTTP/1.1 200 OK" is a response; "GET /exec/Ping HTTP/1.1" is a
            // request.
            if (cmd.StartsWith("HTTP/1."))
                return IncomingResponse.Create(con, headers);
            else
                return IncomingRequest.Create(con, headers);
        }


        /// <summary>
        /// The field is cleared before closing, so a second Close does nothing.
        /// </summary>
        public void Close()
        {
            Stream stream = _streamBody;

            if (stream != null)
            {
                _streamBody = null;
                stream.Close();
            }
        }

        bool _fIsReadingBody = false;

        internal virtual void Initialize(HttpConnection con, HttpHeaders headers)
        {
            _con = con;
            _headers = headers;

            string strCommand = headers.Command;

            bool fContentLength = false;
            bool fTransferEncodingChunked = false;

            long l;
            // A missing or unparsable Content-Length leaves l at 0.
            if (Headers.GetHeader("content-length", out l))
                fContentLength = true;

            string s;
            if (Headers.GetHeader("transfer-encoding", out s) &&
                s.ToLower() == "chunked")
                fTransferEncodingChunked = true;

            // A length or chunked encoding marks where the message ends, which is what lets the
            // connection stay open.
            _fKeepAlive = (fContentLength || fTransferEncodingChunked);

            if (Headers.GetHeader("connection", out s))
                switch (s.ToLower())
                {
                    case "keep-alive":
                        // Keep-alive without a length or chunking is treated as Content-Length 0,
                        // i.e. no body.
                        if (!fContentLength && !fTransferEncodingChunked)
                        {
                            l = 0;
                            fContentLength = true;
                        }
                        _fKeepAlive = (fContentLength || fTransferEncodingChunked);
                        break;
                    case "close":
                        _fKeepAlive = false;
                        break;
                }


            // Chunked gives a chunked reader, told to close at the end when not keep-alive.
            // Content-Length 120 gives a 120-byte reader, and Content-Length 0 gives no body. With
            // no length and Connection: close, the raw connection stream itself is the body.
            if (fTransferEncodingChunked)
                _streamBody = new ChunkedHttpInputStream(Connection.InputStream, !_fKeepAlive);
            else
                if (fContentLength)
                    if (l > 0)
                        _streamBody = new FixedLengthInputStream(Connection.InputStream, l);
                    else
                        _streamBody = null;
                else
                    if (!_fKeepAlive)
                        _streamBody = Connection.InputStream;
                    else
                        _streamBody = null;
        }


        [System.Diagnostics.DebuggerHiddenAttribute()]
        public Stream DecryptedBody {
            get {
                // Reading Body here marks the body as being read. Decryption needs both
                // grouper-dest-group and grouper-IV; without both, the plain body is used. On the
                // master, an unknown group falls back to its layout. If no group is found, the
                // result stays null and the lookup repeats on the next call.
                if (_streamDecrypted == null)
                {
                    Stream streamBody = Body;
                    if (streamBody != null)
                    {
                        GroupID idDestGroup;
                        string strCryptoIV;
                        if (GetHeader("grouper-dest-group", out idDestGroup) &&
                            GetHeader("grouper-IV", out strCryptoIV))
                        {
                            Group groupDest = ConnectionManager.GetGroup(idDestGroup);
                            if (groupDest == null && ConnectionManager.IsMaster)
                                groupDest = ConnectionManager.GetGroupLayout(idDestGroup);
                            
                            if (groupDest != null)
                            {
                                ICryptoTransform ct = groupDest.CreateDecryptor(strCryptoIV);
                                _streamDecrypted = new MyCryptoStream(streamBody, ct);
                            }
                        }
                        else
                        {
                            _streamDecrypted = streamBody;
                        }
                    }
                }
                return _streamDecrypted;
            }
        }



        [System.Diagnostics.DebuggerHiddenAttribute()]
		public XmlDocument XmlBody {
			get {
				if (_docBody == null)
				{
                    // The using block disposes the decrypted stream after parsing, so the body is
                    // parsed once and later calls get the cached document.
                    using (Stream streamRaw = DecryptedBody)
                    {
                        if (streamRaw != null)
                        {
                            XmlDocument doc = new XmlDocument();
                            try
                            {
                                doc.Load(streamRaw);
                                _docBody = doc;
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }
                    }
				}
				return _docBody;
			}
		}


        public static IPEndPoint ParseEndPoint(string str)
        {
            if (str == null)
                return null;
            int i = str.LastIndexOf(':');
            if (i < 0)
                return null;
            try
            {
                string strIP = str.Substring(0,i);
                IPAddress ip = IPAddress.Parse(strIP);
                string strPort = str.Substring(i+1);
                int port = int.Parse(strPort);
                IPEndPoint ep = new IPEndPoint(ip, port);
                return ep;
            }
            catch 
            {
            }

            return null;
        }


        public HttpConnection Connection { get { return _con; } }
        public ConnectionManager ConnectionManager { get { return _con.ConnectionManager; } }
        public override bool KeepAlive { get { return _fKeepAlive; } }
        /// <summary>
        /// Defaults to true; Ping in IncomingCommands overrides it to false.
        /// </summary>
        public virtual bool CheckStartupCompleted { get { return true; } }

	}
}
