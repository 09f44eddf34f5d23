// Stand-in for WMPLib's PlayStateChange handler type (media player stand-in, stubs/WMPLib): called
// with the new WMPPlayState as a number.
namespace WMPLib
{
	public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(int NewState);
}
