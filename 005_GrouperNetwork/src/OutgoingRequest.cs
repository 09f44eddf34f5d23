/*
 * Request packets render "METHOD URL HTTP/1.1", default to GET and always allow keep-alive. A
 * command's URL is /exec/ plus its runtime class name, so Ping goes to /exec/Ping.
 */
namespace Grouper.Network {
	public abstract class OutgoingRequest : OutgoingPacket {
		protected virtual string Method {get {return "GET";}}
		protected abstract string URL {get;}

		protected override string CommandLine {get {return (this.Method + " " + this.URL + " HTTP/1.1");}}

		public override bool KeepAlive {get {return true;}}

		protected OutgoingRequest() {
		}
	}

	public class OutgoingCommand : OutgoingRequest {
		protected override string URL {get {return "/exec/" + GetType().Name;}}

		public OutgoingCommand() {
		}
	}

	public abstract class OutgoingXmlCommand : OutgoingCommand {
		protected OutgoingXmlCommand() {
		}
	}
}
