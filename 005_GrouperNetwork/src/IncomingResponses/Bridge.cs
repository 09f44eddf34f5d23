/*
 * Handlers for responses named by grouper-response-type. Each hands the response's resolved hosts,
 * group and header values to a ConnectionManager method, and several close the connection when
 * that method returns false.
 */
using System;
using System.Xml;


namespace Grouper.Network.IncomingResponses
{

	class Bridge : IncomingResponse
	{

		public override void Dispatch()
		{
			Guid idBridge;
			if (GetHeader("grouper-bridge", out idBridge))
			{
				// grouper-forwarded defaults to false, and a body that is absent or fails to parse
				// is passed as a null document.
				bool fFwd = false;
				GetHeader("grouper-forwarded", out fFwd);
				XmlDocument xmlDoc = null;
                try
                {
                    if (HasBody)
                        xmlDoc = this.XmlBody;
                }
                catch
                {
                }    
				this.ConnectionManager.HandleBridgeResponse(Connection, this.SourceHost, this.DestHost, this.Group, idBridge, xmlDoc, fFwd);
			}
			
		}
	}

	public class Download : IncomingResponse
	{

		public override void Dispatch()
		{
			// The response itself is passed so the handler can read its body and headers.
			this.ConnectionManager.HandleDownloadResponse(this.Connection, this.SourceHost, this.Group, this);
		}

	}


	class ConnectToGroup : IncomingResponse
	{

		public override void Dispatch()
		{            
            // XmlBody is null when the response has no body.
            if (!this.ConnectionManager.HandleConnectToGroupResponse(Connection, this.Group, this.SourceHost, this.XmlBody))
                Connection.Close();
		}

	}


	class Echo : IncomingResponse
	{

		public override void Dispatch()
		{
			// Reads the whole decrypted body into memory.
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			AsyncStreamCopier.SyncCopy(DecryptedBody, ms);
			ms.Seek(0, System.IO.SeekOrigin.Begin);
			byte[] b = ms.ToArray();
		}

	}


    class Ping : IncomingResponse
    { 
        public override void Dispatch()
        {
            if (!this.ConnectionManager.HandlePingResponse(this))
                Connection.Close();
        }
    }


    class P2PResponse : IncomingResponse
    {
		public override void Dispatch()
		{
			System.Guid guid;
			GetHeader("grouper-id", out guid);
			System.Net.IPEndPoint ep;
			GetHeader("grouper-ep", out ep);

			if (!this.ConnectionManager.HandleP2PResponse(this, SourceHost, DestHost, this.Group, guid, ep))
				Connection.Close();			
		}
    }

}
