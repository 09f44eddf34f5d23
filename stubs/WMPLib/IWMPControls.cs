// Stand-in for WMPLib's IWMPControls (media player stand-in, stubs/WMPLib): play, pause and stop.
namespace WMPLib
{
	public interface IWMPControls
	{
		void play();

		void pause();

		void stop();
	}
}
