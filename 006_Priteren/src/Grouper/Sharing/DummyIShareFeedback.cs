/*
 * Implements IShareFeedback with no effect: updates are ignored and cancellation is never
 * reported. Dummy creates one shared instance on first use.
 */
namespace Grouper.Sharing
{
	public class DummyIShareFeedback : IShareFeedback
	{
		protected static DummyIShareFeedback dummy;

		#region IShareFeedback Members

		public void UpdateFeedback(string s) {}
		public bool CancelSharing() { return false; }
		public bool WasCanceled() { return false;  }

		#endregion
	
		public static DummyIShareFeedback Dummy
		{
			get
			{
				if (dummy == null) dummy = new DummyIShareFeedback();
				return dummy;
			}
		}
	}
}
