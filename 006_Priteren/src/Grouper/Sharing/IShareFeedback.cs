/*
 * Lets sharing code post progress text and ask whether the user cancelled.
 */
namespace Grouper.Sharing
{
	public interface IShareFeedback
	{
		void UpdateFeedback(string s);
		bool CancelSharing();
		bool WasCanceled();
	}
}
