using System;
using System.ComponentModel;
using System.Windows.Forms;

using WMPLib;

namespace BriraRex.Player
{
	/// <summary>
	/// The rest of PlayerControl: the hidden media player control it plays through, made when the
	/// control loads, and the player object taken from it.
	/// </summary>
	public partial class PlayerControl
	{
		/// <summary>
		/// Makes the hidden player control once and takes its player.
		/// </summary>
		private void InitWMP()
		{
			if( axWindowsMediaPlayer2 == null )
			{
				axWindowsMediaPlayer2 = new AxWMPLib.AxWindowsMediaPlayer() ;
				((ISupportInitialize)axWindowsMediaPlayer2).BeginInit() ;
				axWindowsMediaPlayer2.Name = "axWindowsMediaPlayer2" ;
				axWindowsMediaPlayer2.Visible = false ;
				this.Controls.Add( axWindowsMediaPlayer2 ) ;
				((ISupportInitialize)axWindowsMediaPlayer2).EndInit() ;
			}
			GetPlayer() ;
		}

		/// <summary>
		/// The player, taken from the player control the first time and hooked for its play
		/// state changes; null before InitWMP.
		/// </summary>
		private IWMPPlayer3 GetPlayer()
		{
			if( _player == null && axWindowsMediaPlayer2 != null )
			{
				WindowsMediaPlayer wmp = axWindowsMediaPlayer2.GetOcx() as WindowsMediaPlayer ;
				if( wmp != null )
				{
					wmp.PlayStateChange += new WMPLib._WMPOCXEvents_PlayStateChangeEventHandler( axPlayer_PlayStateChange ) ;
					_player = wmp ;
				}
			}
			return _player ;
		}
	}
}
