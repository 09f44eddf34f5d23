/*
 * Fetches a file from the web site instead of from a peer, in two asynchronous HTTP steps.
 * RequestDownload for the resource "file" asks the site's MediaUrl handler for the media ID, and
 * OnFileURLReceived reads the response body as a URL and requests it, adding a Range header when a
 * range was given. OnFileDownloadStart hands the body stream to
 * UserDownload.HandleDownloadResponse with a synthetic host and a dummy HttpConnection, so the
 * rest of the download sees it like a peer response. Other resource names are only recorded, the
 * notices do nothing, and WebException or other exceptions along the way are swallowed.
 */
using System;
using System.IO;
using System.Net;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.WebClientUtils;
using Grouper.WebServiceClientUtils;

namespace Grouper.Sharing
{
	internal class WebPeer: IPeer
	{
		public override void RequestDownload( string strResource, Range range )
		{

			_strResource = strResource;
			// Only the whole-file resource is served from the web; for any other name no request
			// is made.
			if ( strResource == "file" )
			{
				_range = range;
				string strURL = _userDownload.Parent.SharingManager.WebSiteURL + "/GlobalMedia/MediaUrl.ashx?id=" + _userDownload.MediaID;
				HttpWebRequest req = WebRequest.Create( strURL ) as HttpWebRequest;
				req.Method = "GET";
				req.KeepAlive = false;
				req.AllowWriteStreamBuffering = false;

				req.BeginGetResponse( new AsyncCallback( OnFileURLReceived ), req );
			}
		}

		private void OnFileURLReceived( IAsyncResult ar )
		{
			HttpWebRequest req = ar.AsyncState as HttpWebRequest;
			if ( req == null )
			{
				return;
			}

			try
			{
			using ( HttpWebResponse rsp = (HttpWebResponse)req.EndGetResponse( ar ) )
			{

				// Any status other than 200 or 206 ends the chain without notice.
				if ( rsp.StatusCode == HttpStatusCode.OK ||
					rsp.StatusCode == HttpStatusCode.PartialContent )
				{
					Stream stream = rsp.GetResponseStream();
					StreamReader sr = new StreamReader( stream );
					string url = sr.ReadToEnd();
					stream.Close();

					HttpWebRequest nreq = WebRequest.Create( url ) as HttpWebRequest;
					nreq.Method = "GET";
					nreq.KeepAlive = false;
					nreq.AllowWriteStreamBuffering = false;
					// The range was stored by RequestDownload before the first request, so it
					// applies to this second request.
					if ( _range != null )
					{
						nreq.AddRange( (int)_range.Start, (int)_range.End );
					}
					nreq.BeginGetResponse( new AsyncCallback( OnFileDownloadStart ), nreq );
				}
			}
			}
			catch ( WebException )
			{}
		}
		/// <summary>
		/// Kept so that Close can release the response whose stream was handed to the download.
		/// </summary>
		HttpWebResponse rsp;
		private void OnFileDownloadStart( IAsyncResult ar )
		{
			lock( this )
			{
				HttpWebRequest req = ar.AsyncState as HttpWebRequest;
				if ( req == null )
				{
					return;
				}
				try
				{
					rsp = (HttpWebResponse)req.EndGetResponse( ar );
					if ( rsp.StatusCode == HttpStatusCode.OK ||
						rsp.StatusCode == HttpStatusCode.PartialContent )
					{
						Stream stream = rsp.GetResponseStream();
						// The host is built from this peer's fixed HostID of -1.
						_userDownload.HandleDownloadResponse( new Host( HostID, true, null ),
							new HttpConnection( _userDownload.ConnectionManager, "dummy connection" ),
							stream,
							"hash-tree",
							_userDownload.RootHash,
							_userDownload.Length,
							_blockInventory,
							_strResource,
							_range
							);
					}
				}
				catch ( Exception )
				{}
			}
		}

		public override void Close()
		{
			if ( rsp != null )
				rsp.Close();
		}

		public override void SendInvalidBlockNotice( long nBlock )
		{
		}

		public override void SendInvalidHashTreeNotice()
		{
		}

		public override void BindToConnection( Host hostSource, HttpConnection con )
		{
			_con = con;
		}
		
		
		public override double ReadKBps()
		{
			// No metered stream is kept, so the rate is always 0.
			return 0.0f;
		}

		public WebPeer( UserDownload userDownload )
		{
			_userDownload = userDownload;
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

		public override HostID HostID
		{
			get
			{
				// Every call returns a new HostID with the value -1.
				return  new HostID( -1 );
			}
		}
}
}
