using System.Windows.Forms;

namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for IShareFeedback.
	/// </summary>
	public interface IShareFeedback
	{
    void UpdateFeedback( string text );

    /// <summary>
    /// Requests cancellation; WasCanceled reports whether a cancel has been requested.
    /// </summary>
    bool CancelSharing();
    bool WasCanceled();
	}
}
