// Stand-in for WMPLib's IWMPPlayer3 (media player stand-in, stubs/WMPLib): the player members the
// program's player control calls.
namespace WMPLib
{
	public interface IWMPPlayer3
	{
		string URL { get; set; }

		IWMPControls controls { get; }

		WMPPlayState playState { get; }
	}
}
