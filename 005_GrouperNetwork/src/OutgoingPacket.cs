/*
 * Base for outgoing HTTP messages. SetBody records a body stream with its start position and, when
 * obtainable, its length. BeginSend optionally copies and encrypts the body, then writes the
 * rendered headers asynchronously. OnWriteHeaders and OnCopyDone stream the body through an
 * AsyncStreamCopier and complete the SendAsyncResult that EndSend inspects. A multi packet may be
 * sent several times, so per-send state lives in locals and the result, and shared fields are
 * touched under a lock on the packet.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;

namespace Grouper.Network {
	public abstract class OutgoingPacket : PacketBase {

		/// <summary>
		/// Body start position and remaining length taken in SetBody; _fHasLength tells whether
		/// they are known.
		/// </summary>
		long _ibStart;
		long _cbBody;
		bool _fMulti = false;
		bool _fHasLength;
		bool _fSecure = false;

		AsyncCallback _callbackOnCopyDone;
		Stream _streamBody;

		bool _fMetered;
		BandwidthManager _manager;
		TransferType _meterType;

		public bool IsMulti {get {return _fMulti;}}
		public bool IsSecure {
			get {return _fSecure;}
			set {_fSecure = value;}
		}

		protected abstract string CommandLine {get;}

		protected OutgoingPacket() {
			_headers = new HttpHeaders();
			_callbackOnCopyDone = new AsyncCallback(OnCopyDone);
		}

		/// <summary>
		/// Throws when stream is null, closing the prepared body first. The framing chosen here
		/// must match RenderHeaders. Chunking is used only for a keep-alive send of a body with
		/// unknown length. A body with no length on a closing connection is ended by the connection
		/// closing.
		/// </summary>
		internal IAsyncResult BeginSend(Stream stream, bool fKeepAlive, RoutingInfo ri, AsyncCallback callback, object state) {
			Stream body = _streamBody;
			string strIV = null;
			if (body != null) {
				lock (this) {
					// Each send of a multi packet gets its own stream starting at _ibStart, so
					// sends do not share a read position. A MemoryStream is wrapped over its
					// existing buffer; anything else is copied.
					if (_fMulti) {
						body.Seek(_ibStart, SeekOrigin.Begin);
						if (body is MemoryStream) {
							body = new MemoryStream(((MemoryStream) body).GetBuffer(), (int) _ibStart, (int) (body.Length - _ibStart), false);
						} else {
							MemoryStream streamCopy = new MemoryStream();
							AsyncStreamCopier.SyncCopy(body, streamCopy);
							body = streamCopy;
						}
						body.Seek(0, SeekOrigin.Begin);
					}

					// Encryption applies only on group routes, with a fresh IV for each send.
					// Ciphertext length is unknown ahead of time, so Content-Length is dropped.
					if (_fSecure && ri != null && ri.Router.IsGroup) {
						strIV = ri.Router.Group.IV;
						ICryptoTransform ct = ri.Router.Group.CreateEncryptor(strIV);
						body = new MyCryptoStream(body, ct);
						_fHasLength = false;
					}
				}

			}

			if (stream == null) {
				if (body != null) {
					body.Close();
				}
				throw new IOException("Connection closed!");
			}

			AsyncStreamCopier bodyCopier = null;
			if (body != null) {
				// Keep-alive requires both the caller's flag and this packet's KeepAlive.
				bool fHttpConnectionDone = !fKeepAlive || !KeepAlive;
				bool fChunked = fKeepAlive && KeepAlive && (body != null) && !_fHasLength;
				Stream dest;
				if (fChunked) {
					dest = new ChunkedHttpOutputStream(stream, fHttpConnectionDone);
				} else {
				    if (!fHttpConnectionDone) {
						dest = new DisownedStream(stream);
					} else {
						dest = stream;
					}
				}
				if (_fMetered) {
					dest = new MeteredStream(dest, _manager, this._meterType, TransferDirection.Up);
				}
				bodyCopier = new AsyncStreamCopier(body, dest, "body out");
			}
			// The IV header is replaced, not duplicated, and rendered under the same lock, so a
			// send of the same packet to another host does not swap in its own IV meanwhile.
			StringBuilder sb;
			lock (this) {
				if (strIV != null) {
					_headers.RemoveHeader("grouper-IV");
					_headers.AddHeader("grouper-IV", strIV);
				}
				sb = RenderHeaders(ri, fKeepAlive, body != null);
			}

			string strHeader = sb.ToString();
			byte[] rgAsciiHeader = Encoding.ASCII.GetBytes(strHeader);

			SendAsyncResult sendAr = new SendAsyncResult(stream, fKeepAlive, bodyCopier, callback, state);
			try {
				// Headers are written first; OnWriteHeaders starts the body copy only after the
				// header write ends.
				sendAr.Initialize(stream.BeginWrite(rgAsciiHeader, 0, rgAsciiHeader.Length, new AsyncCallback(OnWriteHeaders), sendAr));
			} catch {
				if (bodyCopier != null) {
					bodyCopier.Close();
				}
				throw;
			}
			return sendAr;
		}

		private void OnWriteHeaders(IAsyncResult ar) {
			SendAsyncResult sendAr = ar.AsyncState as SendAsyncResult;
			AsyncStreamCopier bodyCopier = sendAr.Copier;
			if (bodyCopier != null) {
				try {
					sendAr.Stream.EndWrite(ar);
					sendAr.Initialize(bodyCopier.BeginCopy(_callbackOnCopyDone, sendAr));
				} catch (Exception e) {
					bodyCopier.Close();
					sendAr.HandleException(e);
				}
			} else {
				try {
					sendAr.Stream.EndWrite(ar);
				} catch (Exception e) {
					sendAr.HandleException(e);
					return;
				}
				sendAr.DoCallback();
			}
		}

		private void OnCopyDone(IAsyncResult ar) {
			SendAsyncResult sendAr = ar.AsyncState as SendAsyncResult;
			AsyncStreamCopier bodyCopier = sendAr.Copier;
			try {
				bodyCopier.EndCopy(ar);
				bodyCopier.Close();
				sendAr.DoCallback();
			} catch (Exception e) {
				if (bodyCopier != null) {
					bodyCopier.Close();
				}
				sendAr.HandleException(e);
			}
		}

		/// <summary>
		/// Rethrows any stored failure, and returns true only if both the send and the packet allow
		/// keeping the connection open.
		/// </summary>
		public bool EndSend(IAsyncResult ar) {
			SendAsyncResult sendAr = (SendAsyncResult) ar;
			AsyncStreamCopier bodyCopier = sendAr.Copier;
			if (bodyCopier != null) {
				bodyCopier.Close();
			}
			sendAr.CheckException();
			return sendAr.KeepAlive && this.KeepAlive;
		}

		private class SendAsyncResult : OuterAsyncResult {
			Stream _stream;
			bool _fKeepAlive;
			AsyncStreamCopier _asc;
			public SendAsyncResult(Stream stream, bool fKeepAlive, AsyncStreamCopier asc, AsyncCallback callback, object state) : base(callback, state) {
				_stream = stream;
				_fKeepAlive = fKeepAlive;
				_asc = asc;
			}

			public Stream Stream {get {return _stream;}}
			public bool KeepAlive {get {return _fKeepAlive;}}
			public AsyncStreamCopier Copier {get {return _asc;}}
		}

		/// <summary>
		/// Writes the command line, the routing lines, Connection, then the framing header and a
		/// closing blank line. A keep-alive body without length gets chunked encoding, and a body
		/// with length gets Content-Length. A body without length on a closing connection gets
		/// neither. No body with keep-alive gets Content-Length 0, and no body on a closing
		/// connection gets nothing.
		/// </summary>
		private StringBuilder RenderHeaders(RoutingInfo ri, bool fKeepAlive, bool fHasBody) {
			StringBuilder sb = new StringBuilder();
			sb.Append(CommandLine);
			sb.Append("\r\n");
			if (ri != null) {
				ri.Render(sb);
			}
			fKeepAlive &= this.KeepAlive;
			if (fKeepAlive) {
				AppendHeader(sb, "Connection", "Keep-Alive");
			} else {
				AppendHeader(sb, "Connection", "Close");
			}

			bool fChunked = fKeepAlive && fHasBody && !_fHasLength;
			if (fChunked) {
				AppendHeader(sb, "Transfer-Encoding", "chunked");
			} else if (fHasBody) {
				if (_fHasLength) {
					AppendHeader(sb, "Content-Length", _cbBody.ToString());
				}
			} else if (fKeepAlive) {
				AppendHeader(sb, "Content-Length", "0");
			}

			Headers.Render(sb);
			sb.Append("\r\n");
			return sb;
		}

		private void SendHeaders(Stream stream, RoutingInfo ri, bool fKeepAlive, bool fHasBody) {
			StringBuilder sb = RenderHeaders(ri,fKeepAlive,fHasBody);
			AsyncStreamCopier.WriteString(sb.ToString(), stream);
		}

		private static void AppendHeader(StringBuilder sb, string strKey, string strValue) {
			sb.Append(strKey);
			sb.Append(": ");
			sb.Append(strValue);
			sb.Append("\r\n");
		}

		public void SetBody(XmlDocument doc, bool fSecure, bool fMulti) {
			Stream ms = new MyMemoryStream();
			XmlTextWriter tw = new XmlTextWriter(ms, Encoding.UTF8);
			doc.WriteTo(tw);
			tw.Flush();
			ms.Seek(0, SeekOrigin.Begin);

			SetBody(ms, fSecure, fMulti, true);
		}

		/// <summary>
		/// For multi, a non-seekable body is first copied into memory so each send can rewind it.
		/// If Position or Length throws, the body is sent without a known length. Metering is
		/// cleared.
		/// </summary>
		public void SetBody(Stream stream, bool fSecure, bool fMulti, bool fAllowLength) {
			_fSecure = fSecure;
			_fMulti = fMulti;
			if (fMulti && !stream.CanSeek) {
				Stream msCopy = new MyMemoryStream();
				AsyncStreamCopier.SyncCopy(stream, msCopy);
				msCopy.Seek(0, SeekOrigin.Begin);
				stream = msCopy;
			}

			if (fAllowLength) {
				try {
					_ibStart = stream.Position;
					_cbBody = stream.Length - _ibStart;
					_fHasLength = true;
				} catch {
					_fHasLength = false;
				}
			} else {
				_fHasLength = false;
			}

			_streamBody = stream;
			_fMetered = false;
		}

		/// <summary>
		/// On a LAN transfer, encryption is turned off and the manager is not stored, though the
		/// meter type is. A null manager leaves metering off.
		/// </summary>
		public void SetBody(Stream stream, bool fSecure, bool fMulti, bool fAllowLength, BandwidthManager manager, TransferType meterType, bool fLAN) {
			SetBody(stream, fSecure && !fLAN, fMulti, fAllowLength);
			if (manager != null) {
				_fMetered = true;
				if (!fLAN) {
					_manager = manager;
				}
				_meterType = meterType;
			}
		}

		public virtual int Priority {
			get {
				return 0;
			}
		}
	}
}
