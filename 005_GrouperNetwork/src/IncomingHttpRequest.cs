namespace Grouper.Network
{
	public class IncomingHttpRequest : IncomingRequest
	{


        public override void Dispatch()
        {
            ConnectionManager.HandleHttpRequest(this);
        }
    }

}
