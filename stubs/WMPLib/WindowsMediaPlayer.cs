// Stand-in for WMPLib's WindowsMediaPlayer object (media player stand-in, stubs/WMPLib): keeps the
// playlist that URL sets (one item), the current item and the play state, and raises PlayStateChange
// on every change. Setting URL starts playing, as the player does by default. No sound is made and
// no media ends by itself: an item plays until it is paused, stopped or replaced.
using System;
using System.Collections.Generic;
using System.IO;

namespace WMPLib
{
	public class WindowsMediaPlayer : IWMPPlayer3, IWMPControls
	{
		private readonly List<string> _rgPlaylist = new List<string>();
		private int _iCurrent = -1;
		private WMPPlayState _state = WMPPlayState.wmppsUndefined;

		public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

		public string URL
		{
			get { return _iCurrent < 0 ? "" : _rgPlaylist[_iCurrent]; }
			set
			{
				_rgPlaylist.Clear();
				_iCurrent = -1;

				if (string.IsNullOrEmpty(value))
				{
					SetState(WMPPlayState.wmppsUndefined);
					return;
				}

				_rgPlaylist.Add(value);
				_iCurrent = 0;
				SetState(WMPPlayState.wmppsTransitioning);
				play();
			}
		}

		public IWMPControls controls
		{
			get { return this; }
		}

		public WMPPlayState playState
		{
			get { return _state; }
		}

		/// <summary>
		/// Plays the current item; a local file that is not there cannot be opened, and the player
		/// is then left ready.
		/// </summary>
		public void play()
		{
			if (_iCurrent < 0 || _state == WMPPlayState.wmppsPlaying)
				return;

			Uri uri;
			string url = _rgPlaylist[_iCurrent];
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile && !File.Exists(uri.LocalPath))
			{
				SetState(WMPPlayState.wmppsReady);
				return;
			}

			SetState(WMPPlayState.wmppsPlaying);
		}

		public void pause()
		{
			if (_state == WMPPlayState.wmppsPlaying)
				SetState(WMPPlayState.wmppsPaused);
		}

		public void stop()
		{
			if (_state == WMPPlayState.wmppsPlaying || _state == WMPPlayState.wmppsPaused || _state == WMPPlayState.wmppsTransitioning)
				SetState(WMPPlayState.wmppsStopped);
		}

		private void SetState(WMPPlayState state)
		{
			if (_state == state)
				return;

			_state = state;
			if (PlayStateChange != null)
				PlayStateChange((int)state);
		}
	}
}
