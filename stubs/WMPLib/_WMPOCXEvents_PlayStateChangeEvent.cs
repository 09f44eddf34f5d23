// Stand-in for AxWMPLib's PlayStateChange event arguments and handler type (media player stand-in,
// stubs/WMPLib): the new play state as a number.
namespace AxWMPLib
{
	public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

	public class _WMPOCXEvents_PlayStateChangeEvent
	{
		public int newState;

		public _WMPOCXEvents_PlayStateChangeEvent(int newState)
		{
			this.newState = newState;
		}
	}
}
