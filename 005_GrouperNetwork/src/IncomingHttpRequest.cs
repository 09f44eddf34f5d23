namespace Grouper.Network
{
	/// <summary>
	/// Any request whose path isn't under "/exec/"; ConnectionManager routes it.
	/// </summary>
	public class IncomingHttpRequest : IncomingRequest
	{
        /// <summary>
        /// Set by the page that takes the request (each page takes only its own paths).
        /// </summary>
        public bool Handled;


        public override void Dispatch()
        {
            ConnectionManager.HandleHttpRequest(this);
        }
    }

}
