/*
 * Turns a request start line into a packet object. Paths under /exec/ become the IncomingCommands
 * class of the same name, found by reflection, and any other path becomes an IncomingHttpRequest.
 * On a master host each request is also written to the trace as a log line.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Web;
using System.Diagnostics;

namespace Grouper.Network
{
	public abstract class IncomingRequest : IncomingPacket
	{

        static void TraceLogRequest(HttpConnection con, HttpHeaders headers)
        {
            DateTime dt = DateTime.Now;
            string strDateTime = dt.ToString("[dd/MMM/yyyy:HH:mm:ss zz00]");
            string strClientIP = "-";
            try
            {
                strClientIP = con.RemoteEndPoint.ToString().Split(":".ToCharArray(), 2)[0];
            }
            catch
            {
            }
            System.Diagnostics.Trace.WriteLine(strClientIP + " - - " + strDateTime + " \"" + headers.Command + "\" 200 -");
        }

        public static IncomingRequest Create(HttpConnection con, HttpHeaders headers)
		{
            if (con.ConnectionManager.Host != null && con.ConnectionManager.Host.IsMaster)
                TraceLogRequest(con, headers);
			HttpRequestCommand cmd = HttpRequestCommand.Parse(headers.Command);
            IncomingRequest request = null;
            // An unparsable start line returns null.
            if (cmd != null)
            {
                string strPath = cmd.Path;
                // "/exec/Ping" yields "Ping". An unknown name returns null, and a class that is
                // found but is not an IncomingCommand makes the cast throw.
                if (strPath.StartsWith("/exec/"))
                {
                    string strCommand = strPath.Substring(6);
                    request = (IncomingCommand)PacketBase.Create("IncomingCommands", strCommand);
                }
                else
                {
                    request = new IncomingHttpRequest();
                }
                if (request != null)
                    request.Initialize(con, headers, cmd);
            }
			return request;
		}


        protected virtual void Initialize(HttpConnection con, HttpHeaders headers, HttpRequestCommand cmd)
        {
            base.Initialize(con, headers);
            _cmd = cmd;
        }

        public HttpRequestCommand Cmd {
            get {
                return _cmd;
            }
        }
        
        HttpRequestCommand _cmd;
    }


}
