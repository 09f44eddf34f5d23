// Stand-in for AxWMPLib's AxWindowsMediaPlayer, the media player control (media player stand-in,
// stubs/WMPLib): a plain control around one WindowsMediaPlayer, handing it out through GetOcx and
// passing on its PlayStateChange events.
using System.ComponentModel;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
	public class AxWindowsMediaPlayer : Control, ISupportInitialize
	{
		private readonly WindowsMediaPlayer _player = new WindowsMediaPlayer();

		public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

		public AxWindowsMediaPlayer()
		{
			_player.PlayStateChange += new WMPLib._WMPOCXEvents_PlayStateChangeEventHandler(OnPlayStateChange);
		}

		/// <summary>
		/// The player object itself (an IWMPPlayer3).
		/// </summary>
		public object GetOcx()
		{
			return _player;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		private void OnPlayStateChange(int NewState)
		{
			if (PlayStateChange != null)
				PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent(NewState));
		}
	}
}
