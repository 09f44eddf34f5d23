/*
 * Response counterpart of IncomingCommand. The grouper-response-type header names the
 * IncomingResponses class to build, and the status code is taken from the start line. Source host,
 * destination host and group are resolved from the same grouper-* headers.
 */
using System;
using System.IO;
using Grouper.Network.UsersService;

namespace Grouper.Network
{
	public abstract class IncomingResponse : IncomingPacket
	{

        HostID _idSource, _idDest;
        GroupID _idGroup;
        Host _hostSource, _hostDest;
        Group _group;


        public int StatusCode
        {
			get
			{
				return _nStatusCode;
			}
        }
		int _nStatusCode;

        internal static IncomingResponse Create(HttpConnection con, HttpHeaders headers)
        {
            string cmd = headers.Command;

            string strResponseType = headers.GetHeader("grouper-response-type");
            // Without this header no response object is made and null is returned.
            if (strResponseType == null)
                return null;


            IncomingResponse response = (IncomingResponse)PacketBase.Create("IncomingResponses", strResponseType);
            if (response != null)
                response.Initialize(con, headers);

            return response;
        }


        internal override void Initialize(HttpConnection con, HttpHeaders headers)
        {
			string strCommand = headers.Command;

			// The code starts at index 9, after "HTTP/1.x "; e.g. "HTTP/1.1 404 Not Found" gives
			// 404. A space must follow the code, or IndexOf returns -1 and Substring throws.
			int iChar = strCommand.IndexOf(' ', 9);
			string strResponseCode = strCommand.Substring(9, iChar - 9);
			_nStatusCode = int.Parse(strResponseCode);


            base.Initialize(con, headers);

			if (GetHeader("grouper-source-host", out _idSource))
				_hostSource = this.ConnectionManager.GetHost(_idSource);

			if (GetHeader("grouper-dest-host", out _idDest))
				_hostDest = this.ConnectionManager.GetHost(_idDest);

			if (GetHeader("grouper-dest-group", out _idGroup))
				_group = this.ConnectionManager.GetGroup(_idGroup);
        }


        public Host SourceHost { get { return _hostSource; } }
        public Host DestHost { get { return _hostDest; } }
        public Group Group { get { return _group; } }


    }

}
