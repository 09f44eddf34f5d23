/*
 * Represents one remote peer in a download: it sends XML download requests and invalid-block or
 * invalid-hash-tree notices through the download's ConnectionManager, and tracks the request
 * currently in flight. A request goes over a connection already bound with BindToConnection when
 * there is one; otherwise the ConnectionManager opens a new connection to the host. Starting a new
 * request or sending a notice while a download is active first calls Ignore, which drops the
 * current request and records how many of its bytes are still due. Close, or the bound connection
 * closing, clears the per-request state; a connection that drops reports the peer to
 * UserDownload.OnPeerError.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.WebClientUtils;
using Grouper.WebServiceClientUtils;

namespace Grouper.Sharing
{
	internal class Peer: IPeer
	{
		protected Host		_host;
		protected Router	_router;

		public Peer( UserDownload userDownload, Host host, Router router )
		{
			_userDownload = userDownload;
			_host = host;
			_router = router;
			_dateLastRequest = DateTime.MinValue;
			_strResource = null;
			_range = null;
			_fReading = false;
			_fDownloading = false;
			_stream = null;
			_blockInventory = null;	// peers don't use client-side inventories any longer, moving to one inventory per file
			_fIgnore = false;
			_rgbRead = new byte[32768];
		}

		/// <summary>
		/// Subscribing to the close event lets a drop of this connection reach the download through
		/// _con_OnConnectionClose; Close removes the handler again before recycling the connection.
		/// </summary>
		public override void BindToConnection( Host hostSource, HttpConnection con )
		{
			_con = con;
			_con.OnConnectionClose += new HttpConnection.ConnectionCloseHandler( this._con_OnConnectionClose );
		}
		
		/// <summary>
		/// Gives a rate only while a download is active and its stream is a MeteredStream; any
		/// other case gives 0.
		/// </summary>
		public override double ReadKBps()
		{
			if ( _fDownloading )
			{
				MeteredStream ms = _stream as MeteredStream;

				if ( ms != null )
					return ms.ReadKBps;
			}

			return 0;
		}

		public override void Close()
		{
			// The fields are copied and nulled before anything is closed. If con.Close raises
			// OnConnectionClose, the handler then finds _con no longer equal to con and does not
			// report an error for a shutdown this peer started.
			HttpConnection con = _con;
			Stream stream = _stream;

			_con = null;
			_stream = null;

			if ( stream != null )
			{
				try
				{
					stream.Close();
				}
				catch
				{ }
			}

			if ( con != null )
			{
				// A connection closed mid-read may still hold unread response bytes, so it is
				// dropped instead of being reused.
				if ( _fReading )
				{
					Trace.WriteLine( "Peer.Close: " + HostID.ToString() + ", closed while reading, dropping connection" );

					try
					{
						con.Close();
					}
					catch
					{ }
				}
				else
				{
					Trace.WriteLine( "Peer.Close: " + HostID.ToString() + ", closed gracefully, recycling connection" );
                    // The handler is removed before recycling so that later events on the reused
                    // connection do not reach this peer.
                    con.OnConnectionClose -= new HttpConnection.ConnectionCloseHandler(this._con_OnConnectionClose);
					_userDownload.ConnectionManager.ReturnConnectionToRecycler( con );
				}
			}

			_fReading           = false;
			_fDownloading       = false;
			_fIgnore            = false;
			_dateLastRequest    = DateTime.MinValue;
			_strResource        = null;
			_range              = null;
		}

		public override HostID HostID
		{
			get
			{
				return _host.ID;
			}
		}

		/// <summary>
		/// Needs a bound connection, because it reads _con without a null check.
		/// </summary>
		public bool IsLAN
		{
			get
			{
				return _con.ConnectionType == ConnectionTypes.LAN;
			}
		}

		public override void SendInvalidHashTreeNotice()
		{
			// Pending bytes of the current download are marked to be skipped before the notice
			// goes out.
			if ( _fDownloading )
				Ignore();

			XmlDocument		doc		= new XmlDocument();

			XmlElement		ele		= doc.CreateElement( "invalid-hash-tree-notice" );

			ele.SetAttribute( "tid",	_userDownload.TransferID.ToString() );

			doc.AppendChild( ele );

			// Without a bound connection the notice is built but not sent.
			if ( _con != null )
			{
				_userDownload.ConnectionManager.SendInvalidHashTreeNotice( _host, _con, _router, doc );
			}
		}

		public override void SendInvalidBlockNotice( long nBlock )
		{
			if ( _fDownloading )
				Ignore();

			XmlDocument		doc		= new XmlDocument();

			XmlElement		ele		= doc.CreateElement( "invalid-block-notice" );

			ele.SetAttribute( "block-number",	nBlock.ToString() );
			ele.SetAttribute( "tid",			_userDownload.TransferID.ToString() );

			doc.AppendChild( ele );

			if ( _con != null )
			{
				_userDownload.ConnectionManager.SendInvalidBlockNotice( _host, _con, _router, doc );
			}
		}

		internal XmlDocument BuildDownloadRequest( string strResource, Range range )
		{
			XmlDocument	doc = new XmlDocument();

			XmlElement	eff = doc.CreateElement( "file" );

			eff.SetAttribute( "tid",			_userDownload.TransferID.ToString() );
			eff.SetAttribute( "uid-to",			_userDownload.Parent.UserSettings.User.ID.ToString() );
			eff.SetAttribute( "resource",		strResource );

			// A null or empty range leaves out all range attributes.
			if ( (range != null) && (!range.IsEmpty) )
			{
				eff.SetAttribute( "range-start", range.Start.ToString() );
				eff.SetAttribute( "range-end",   range.End.ToString() );

				// Repeats range-start under the name offset.
				eff.SetAttribute( "offset", range.Start.ToString() );	// for compatibility
			}

			// The file is named by fid and uid when there is no root hash, or when both the file
			// ID and the user ID are valid; only a root hash with a missing ID falls back to
			// naming it by root-hash.
			if ( (_userDownload.RootHash == null) || ((_userDownload.FileID != ItemID.Invalid) && (_userDownload.UserID.IsValid)) )
			{
				eff.SetAttribute( "fid", _userDownload.FileID.ID.ToString() );
				eff.SetAttribute( "uid", _userDownload.UserID.ToString() );
			}
			else
			{
				eff.SetAttribute( "root-hash", _userDownload.RootHash.ToString() );
			}

			eff.SetAttribute( "block-inventory", _userDownload.DownloadedBlockInventory.ToString() );

			doc.AppendChild( eff );

			return doc;
		}

		public override void RequestDownload( string strResource, Range range )
		{
			// A download still in progress is abandoned, so its remaining bytes are ignored before
			// the new request replaces _strResource and _range.
			if ( _fDownloading )
				Ignore();

			_dateLastRequest	= DateTime.Now;
			_strResource		= strResource;
			_range				= range;

			XmlDocument			xmlRequest	= BuildDownloadRequest( strResource, range );

			Trace.WriteLine( "RequestDownload: " + HostID.ToString() + "\n" + XmlUtils.Dump( xmlRequest ) );

			if ( _con != null )
			{
				// We have an exisiting connection from this peer, this is used by the LAN search
				_userDownload.ConnectionManager.StartDownload( _host, _con, _router, xmlRequest );
			}
			else
			{
				// Initiate a brand new connection to the peer
				_userDownload.ConnectionManager.StartDownload( _host, _router, xmlRequest,
															   fAllowPrivateConstructionList: false,
															   priority: ConnectionManager.DownloadPriority.RegularPeerDownload,
															   callBack: null,
															   callBackArg: null );
			}
		}

		protected void Ignore()
		{
			Trace.WriteLine( "Peer.Ignore: " + HostID.ToString() );

			// Counts the bytes of the abandoned range still to arrive: a range of length 1000 with
			// _cbPosition 400 leaves 600. Callers invoke this only while _fDownloading is true,
			// which is when _range is set.
			_cbMaxIgnore	= _range.Length - _cbPosition;
			_cbIgnored		= 0;
			_fIgnore		= true;

			_fDownloading   = false;
			_dateLastRequest= DateTime.MinValue;
			_cbPosition		= 0;
			_strResource	= null;
			_range			= null;
		}
		
		protected void _con_OnConnectionClose( HttpConnection con )
		{
			Trace.WriteLine( "Peer._con_OnConnectionClose" );

			// Only the connection currently bound counts; events from a connection this peer has
			// already let go are ignored.
			if ( _con == con )
			{
				Trace.WriteLine( "Peer._con_OnConnectionClose: called for relevant connection" );

				_con = null;
				_userDownload.OnPeerError( this );
			}
		}
	}
}
