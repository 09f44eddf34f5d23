/*
 * A WinForms user control that keeps a playlist of tracks in a GList and plays them through the
 * Windows Media Player interface that GetPlayer returns. Each row's Tag is a PlaylistItem, and
 * _idxCurrTrack holds the row index of the current track. That index drives the row icons, the
 * next and previous searches, and the "current" attribute written to the XML playlist file. Every
 * edit (insert, move, shuffle, remove, clear) re-finds the current item after rows shift and then
 * writes the whole list to _strFileName through Save. Init wires host-status, login and
 * stream-failure events, and a login loads the user's playlist file or a one-time command-line
 * file.
 */
using System ;
using System.Collections ;
using System.ComponentModel ;
using System.Drawing ;
using System.Data ;
using System.Windows.Forms ;
using System.IO ;
using System.Reflection ;
using System.Xml ;
using Microsoft.Win32 ;

using Grouper.Sharing ;
using BriraRex ;
using BriraRex.Core ;
using BriraRex.Browsing ;

using Grouper.Network ;

using BriraRex.Forms ;
using Grouper.CustomControls ;


using WMPLib;
using AxWMPLib;

using AxSHDocVw ;
using SHDocVw ;




namespace BriraRex.Player
{
	public partial class PlayerControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// WMP constants
		/// </summary>
		private enum PlayState
		{
			/// <summary>
			/// axPlayer_PlayStateChange casts these values to int and compares them with the raw
			/// state code it receives; there is no member for 7.
			/// </summary>
			Undefined = 0,
			Stopped = 1,
			Paused = 2,
			Playing = 3,
			ScanForward = 4,
			ScanReverse = 5,
			Buffering = 6,
			MediaEnded = 8,
			Transitioning = 9,
			Ready = 10,
		} ;

		/// <summary>
		/// Positions must match the order of the Columns.Add calls in the constructor and the
		/// SubItems indexes filled in CreateItem; changing one without the others puts text under
		/// the wrong header.
		/// </summary>
		private enum PlayerColumns
		{
			Name = 0,
			Artist = 1,
			Source = 2,
			Duration = 3,
			Album = 4,
			TrackNumber = 5,
		} ;

		/// <summary>
		/// Sentinel meaning "no current track" in _idxCurrTrack and "append at the end" for the
		/// insertId argument of InsertPlaylistItems.
		/// </summary>
		private const int NULL_TRACK = -1 ;

		private static readonly Color _colorCurrTrack = Color.Blue ;
		private static readonly Color _colorAvailableTrack = Color.Black ;
		private static readonly Color _colorUnavailableTrack = Color.Gray ;

		/// <summary>
		/// Every row's Tag is cast straight to PlaylistItem throughout this class, so a row with
		/// any other kind of tag throws in most handlers.
		/// </summary>
		private Grouper.CustomControls.GList _playlist ;

		private delegate void PlaylistMethodDelegate() ;

		protected delegate void InsertPlaylistItemsDelegate( ICollection items, bool fAutoPlay, int insertId, bool fSave, bool fSelect ) ;

		/// <summary>
		/// Combined with the signed-in user's settings directory in app_LocalUserLoginEvent to form
		/// the default save target.
		/// </summary>
		private const string __strPlaylistFileName = "playlist.xml" ;

		/// <summary>
		/// Image resource names passed to rip.Add in UpdateTrackIcon; the index it returns is what
		/// the row stores for drawing.
		/// </summary>
		private const string Available = "PbtnMusicAvailable.png";
		private const string Cutoff = "PbtnMusicCutoff.png";
		private const string NotAvailable = "PbtnMusicNotAvailable.png";
		private const string Playing = "PbtnMusicPlaying.png";

		private const string __strAMGUrl = "http://www.allmusic.com/cg/x.dll?P=AMG&opt1=1&sql=" ;

		/// <summary>
		/// Static cache for WMPVersion shared by all instances; -1 means the registry has not been
		/// read yet.
		/// </summary>
		private static int _nWMPVersion = -1 ;

		private IWMPPlayer3 _player ;
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer2;
		private string _strFileName ;


		/// <summary>
		/// Set when media ends and consumed by the next Stopped or Transitioning state, which then
		/// advances to the next track.
		/// </summary>
		private bool _fAutoAdvanceOnStop = false ;
		/// <summary>
		/// A row index rather than an item reference, so every operation that reorders rows must
		/// recompute it from the current item.
		/// </summary>
		private int _idxCurrTrack = NULL_TRACK ;

		private object _syncRoot = new object() ;

		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private Grouper.CustomControls.GUIElement playElement;
		private Grouper.CustomControls.GUIElement moveUpElement;
		private Grouper.CustomControls.GUIElement moveDownElement;
		private Grouper.CustomControls.GUIElement shuffleElement;
		private Grouper.CustomControls.GUIElement removeElement;
		private Grouper.CustomControls.GUIElement saveElement;
		private Grouper.CustomControls.GUIElement selectAllElement;
		private Grouper.CustomControls.GUIElement clearAllElement;
		private Grouper.CustomControls.GUIElement loadElement;
		private Grouper.CustomControls.GUIElement findElement;
		private System.Windows.Forms.ContextMenu menu;
		private Grouper.CustomControls.GUIElement viewArtistInfo;

		/// <summary>
		/// One provider serves both view modes, so an index returned by rip.Add is valid whichever
		/// mode the list is drawing in.
		/// </summary>
		private ResourceImageProvider rip ;

		public PlayerControl()
		{
			InitializeComponent() ;

			rip = new ResourceImageProvider() ;

			_playlist.DetailsModeImageProviders.Add( rip ) ;
			_playlist.ThumbnailModeImageProviders.Add( rip ) ;

			_playlist.OnAddContextMenuItems += new GList.GList_AddContextMenuItems( _playlist_OnAddContextMenuItems ) ;

			_playlist.KeyUp += new KeyEventHandler( _playlist_KeyUp ) ;

			_playlist.Columns.Add( new GColumn( "Name", 100, StringAlignment.Near ) );
			_playlist.Columns.Add( new GColumn( "Artist", 100, StringAlignment.Near ) );
			_playlist.Columns.Add( new GColumn( "Source", 100, StringAlignment.Near ) );
			_playlist.Columns.Add( new GColumn( "Duration", 50, StringAlignment.Near ) );
			_playlist.Columns.Add( new GColumn( "Album", 100, StringAlignment.Near ) );
			_playlist.Columns.Add( new GColumn( "Track #", 40, StringAlignment.Near ) );

			// Duration, Album and Track # are still filled by CreateItem but start hidden.
			_playlist.Columns[ (int)PlayerColumns.Duration ].Visible = false ;
			_playlist.Columns[ (int)PlayerColumns.Album ].Visible = false ;
			_playlist.Columns[ (int)PlayerColumns.TrackNumber ].Visible = false ;

			try
			{
				// If the documents folder cannot be resolved, the dialogs keep their default
				// starting directory.
				openFileDialog1.InitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
				saveFileDialog1.InitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
			}
			catch
			{}

			_playlist.ToolTipEvent += new GList.GList_ToolTipDelegate( _playlist_ToolTipEvent ) ;

			// This menu is built once from the GUIElements; the list's own right-click menu is
			// assembled separately from clones in _playlist_OnAddContextMenuItems.
			menu.MenuItems.Add( playElement.GetMenuItem() ) ;
			menu.MenuItems.Add( new MenuItem( "-" ) ) ;
			menu.MenuItems.Add( moveUpElement.GetMenuItem() ) ;
			menu.MenuItems.Add( moveDownElement.GetMenuItem() ) ;
			menu.MenuItems.Add( shuffleElement.GetMenuItem() ) ;
			menu.MenuItems.Add( removeElement.GetMenuItem() ) ;
			menu.MenuItems.Add( selectAllElement.GetMenuItem() ) ;
			menu.MenuItems.Add( clearAllElement.GetMenuItem() ) ;
			menu.MenuItems.Add( new MenuItem( "-" ) ) ;
			menu.MenuItems.Add( loadElement.GetMenuItem() ) ;
			menu.MenuItems.Add( saveElement.GetMenuItem() ) ;
			menu.MenuItems.Add( findElement.GetMenuItem() ) ;
			menu.MenuItems.Add( viewArtistInfo.GetMenuItem() ) ;

			// Each popup recomputes which entries are enabled from the current selection.
			menu.Popup += new System.EventHandler( menu_Popup );
		}
		
		
		// This is used after the AppInstance has been set
		public void Init()
		{
			// Each call adds another set of handlers, so calling Init twice makes every event run
			// twice.
			App.AppInstance.HostOnlineStatusChangedEvent += new BriraRex.Core.HostOnlineStatusChangedEventHandler( AppInstance_HostOnlineStatusChangedEvent ) ;
			App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler( app_LocalUserLoginEvent ) ;
			App.AppInstance.StreamFailureEvent += new App.StreamFailureEventHandler( AppInstance_StreamFailureEvent ) ;

			// A player made after the sign-in takes the signed-in user's playlist at once.
			if( App.AppInstance.CurrentUser != null )
			{
				app_LocalUserLoginEvent( null, new App.LocalUserLoginEventArgs( App.AppInstance.CurrentUser, true, false ) ) ;
			}
		}
		
		
		///////////////////////////////////////////////////////////////
		// Windows Media Player version
		private int WMPVersion
		{
			// The registry lookup happens only once per process: 6 is cached before the lookup, so
			// a missing key, an access error, a missing IsInstalled value or an unparsable Version
			// all leave 6 and are never retried.
			get
			{
				if( _nWMPVersion != -1 )
				{
					return _nWMPVersion ;
				}

				_nWMPVersion = 6 ;

				RegistryKey key = null ;

				try
				{
				key =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey( "SOFTWARE\\Microsoft\\Active Setup\\Installed Components\\{6BF52A52-394A-11d3-B153-00C04F79FAA6}" ) ;
				}
				catch
				{
					return _nWMPVersion ;
				}

				if( key == null )
				{
					return _nWMPVersion ;
				}

				object o ;

				try
				{
					o = key.GetValue( "IsInstalled" ) ;

					// The cast throws if IsInstalled is not stored as an integer; the catch below
					// then returns the default 6.
					if( ( o != null ) && ( (int)o == 1 ) )
					{
						string str = key.GetValue("Version").ToString() ;

						// Takes the text before the first comma as the major version, e.g.
						// "9,0,0,3250" gives 9; a value with no comma makes Substring throw and
						// leaves 6.
						_nWMPVersion = int.Parse( str.Substring( 0, str.IndexOf(',') ) ) ;
					}
				}
				catch
				{
					return _nWMPVersion ;
				}

				return _nWMPVersion ;
			}
		}
		
		/// <summary>
		/// Asks for the player once the hosted browser document has loaded; the returned player is
		/// not used here.
		/// </summary>
		private void axWebBrowser1_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			GetPlayer() ;
		}
		

		#region Component Designer generated code
		/// <summary>
		/// Designer setup: each GUIElement's ElementClicked is wired here, so the menu items built
		/// in the constructor act through these handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this._playlist = new GList() ;
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.playElement = new Grouper.CustomControls.GUIElement();
			this.moveUpElement = new Grouper.CustomControls.GUIElement();
			this.moveDownElement = new Grouper.CustomControls.GUIElement();
			this.shuffleElement = new Grouper.CustomControls.GUIElement();
			this.removeElement = new Grouper.CustomControls.GUIElement();
			this.saveElement = new Grouper.CustomControls.GUIElement();
			this.selectAllElement = new Grouper.CustomControls.GUIElement();
			this.clearAllElement = new Grouper.CustomControls.GUIElement();
			this.loadElement = new Grouper.CustomControls.GUIElement();
			this.viewArtistInfo = new Grouper.CustomControls.GUIElement();
			this.findElement = new Grouper.CustomControls.GUIElement();
			this.menu = new System.Windows.Forms.ContextMenu();
			this.SuspendLayout();
			// 
			// _playlist
			// 
			this._playlist.AllowColumnReorder = true;
			this._playlist.AllowDrop = true;
			this._playlist.CustomComparer = null;
			this._playlist.Dock = System.Windows.Forms.DockStyle.Fill;
			this._playlist.DrawSubItemImageMoreDetails = false;
			this._playlist.EnableInsertCursor = false;
			this._playlist.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._playlist.GridStyle = Grouper.CustomControls.GList.GridStyles.Vertical;
			this._playlist.HeaderHeight = 19;
			this._playlist.ImageSize = 75;
			this._playlist.InsertCursorId = -1;
			this._playlist.ItemHeight = 19;
			this._playlist.KeepOne = false;
			this._playlist.Location = new System.Drawing.Point(0, 0);
			this._playlist.MultiSelect = true;
			this._playlist.Name = "_playlist";
			this._playlist.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
			this._playlist.ShowColumnHeaders = true;
			this._playlist.ShowSelection = false;
			this._playlist.Size = new System.Drawing.Size(479, 329);
			this._playlist.SortColumn = -1;
			this._playlist.SortDirection = Grouper.CustomControls.GList.SortDirections.None;
			this._playlist.SubItemRenderer = null;
			this._playlist.TabIndex = 0;
			this._playlist.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
			this._playlist.DragOver += new System.Windows.Forms.DragEventHandler(this._playlist_DragOver);
			this._playlist.DragLeave += new System.EventHandler(this._playlist_DragLeave);
			this._playlist.DragDrop += new System.Windows.Forms.DragEventHandler(this._playlist_DragDrop);
			this._playlist.ActivateItems += new Grouper.CustomControls.GList.GList_ActivationDelegate(this._playlist_ActivateItems);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "*.gpls";
			this.saveFileDialog1.FileName = "myplaylist";
			this.saveFileDialog1.Filter = "Priteren Playlist|*.gpls";
			this.saveFileDialog1.Title = "Save Priteren Playlist";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.DefaultExt = "*.gpls";
			this.openFileDialog1.Filter = "Priteren Playlist | *.gpls";
			this.openFileDialog1.Title = "Load Priteren Playlist";
			// 
			// playElement
			// 
			this.playElement.Description = "Play the selected tracks";
			this.playElement.DrawOnlyTextRegionIcon = false;
			this.playElement.ImageBorder = 0;
			this.playElement.Region = null;
			this.playElement.RollOver = false;
			this.playElement.Tag = null;
			this.playElement.Text = "Play";
			this.playElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.playElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this._playMenuItem_Click);
			// 
			// moveUpElement
			// 
			this.moveUpElement.Description = "Move track higher in the play list";
			this.moveUpElement.DrawOnlyTextRegionIcon = false;
			this.moveUpElement.ImageBorder = 0;
			this.moveUpElement.Region = null;
			this.moveUpElement.RollOver = false;
			this.moveUpElement.Tag = null;
			this.moveUpElement.Text = "Move Up";
			this.moveUpElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.moveUpElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.moveUpElement_Click);
			// 
			// moveDownElement
			// 
			this.moveDownElement.Description = "Move Track Lower in Playlist";
			this.moveDownElement.DrawOnlyTextRegionIcon = false;
			this.moveDownElement.ImageBorder = 0;
			this.moveDownElement.Region = null;
			this.moveDownElement.RollOver = false;
			this.moveDownElement.Tag = null;
			this.moveDownElement.Text = "Move Down";
			this.moveDownElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.moveDownElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.moveDownElement_Click);
			// 
			// shuffleElement
			// 
			this.shuffleElement.Description = "Randomize Playlist";
			this.shuffleElement.DrawOnlyTextRegionIcon = false;
			this.shuffleElement.ImageBorder = 0;
			this.shuffleElement.Region = null;
			this.shuffleElement.RollOver = false;
			this.shuffleElement.Tag = null;
			this.shuffleElement.Text = "Shuffle";
			this.shuffleElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.shuffleElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.shuffleElement_Click);
			// 
			// removeElement
			// 
			this.removeElement.Description = "Remove Selected Tracks From Playlist";
			this.removeElement.DrawOnlyTextRegionIcon = false;
			this.removeElement.ImageBorder = 0;
			this.removeElement.Region = null;
			this.removeElement.RollOver = false;
			this.removeElement.Tag = null;
			this.removeElement.Text = "Remove";
			this.removeElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.removeElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.removeElement_Click);
			// 
			// saveElement
			// 
			this.saveElement.Description = "Save Playlist to Disk";
			this.saveElement.DrawOnlyTextRegionIcon = false;
			this.saveElement.ImageBorder = 0;
			this.saveElement.Region = null;
			this.saveElement.RollOver = false;
			this.saveElement.Tag = null;
			this.saveElement.Text = "Save Playlist As ..";
			this.saveElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.saveElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.saveElement_Click);
			// 
			// selectAllElement
			// 
			this.selectAllElement.Description = "Select All Tracks in Playlist";
			this.selectAllElement.DrawOnlyTextRegionIcon = false;
			this.selectAllElement.ImageBorder = 0;
			this.selectAllElement.Region = null;
			this.selectAllElement.RollOver = false;
			this.selectAllElement.Tag = null;
			this.selectAllElement.Text = "Select All";
			this.selectAllElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.selectAllElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnSelectAll);
			// 
			// clearAllElement
			// 
			this.clearAllElement.Description = "Clear All Tracks in Playlist";
			this.clearAllElement.DrawOnlyTextRegionIcon = false;
			this.clearAllElement.ImageBorder = 0;
			this.clearAllElement.Region = null;
			this.clearAllElement.RollOver = false;
			this.clearAllElement.Tag = null;
			this.clearAllElement.Text = "Clear All";
			this.clearAllElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.clearAllElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnClearAll);
			// 
			// loadElement
			// 
			this.loadElement.Description = "Load a Playlist From Disk";
			this.loadElement.DrawOnlyTextRegionIcon = false;
			this.loadElement.ImageBorder = 0;
			this.loadElement.Region = null;
			this.loadElement.RollOver = false;
			this.loadElement.Tag = null;
			this.loadElement.Text = "Load Playlist ..";
			this.loadElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.loadElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this._loadMItem_Click);
			// 
			// viewArtistInfo
			// 
			this.viewArtistInfo.Description = "View Artist Information Web Page";
			this.viewArtistInfo.DrawOnlyTextRegionIcon = false;
			this.viewArtistInfo.ImageBorder = 0;
			this.viewArtistInfo.Region = null;
			this.viewArtistInfo.RollOver = false;
			this.viewArtistInfo.Tag = null;
			this.viewArtistInfo.Text = "View Artist Info";
			this.viewArtistInfo.TextRegionSize = new System.Drawing.Size(0, 0);
			this.viewArtistInfo.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.viewArtistInfo_ElementClicked);
			// 
			// findElement
			// 
			this.findElement.Description = "Browse to this track in the share browser";
			this.findElement.DrawOnlyTextRegionIcon = false;
			this.findElement.ImageBorder = 0;
			this.findElement.Region = null;
			this.findElement.RollOver = false;
			this.findElement.Tag = null;
			this.findElement.Text = "Browse To";
			this.findElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.findElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.browseTo_Click);
			// 
			// PlayerControl
			// 
			this.Controls.Add(this._playlist);
			this.Name = "PlayerControl";
			this.Size = new System.Drawing.Size(479, 329);
			this.ResumeLayout(false);

		}
		#endregion
		////////////////////////////////////////////////////////////////



		private void axPlayer_PlayStateChange(int state)
		{
			// Auto-advance takes two steps: MediaEnded arms the flag, and the Stopped or
			// Transitioning state that follows consumes it. PlayNextTrack is queued with
			// BeginInvoke, so the new URL is set after this handler returns rather than from
			// inside the player's event. Playing clears the flag, so stopping a track by hand does
			// not advance.
			switch( state )
			{
				case (int)PlayState.Playing:
				{				
					_fAutoAdvanceOnStop = false ;
					break ;
				}

				case (int)PlayState.MediaEnded:
				{
					_fAutoAdvanceOnStop = true ;
					break ;
				}

				case (int)PlayState.Stopped:
				case (int)PlayState.Transitioning:

				{
					if( _fAutoAdvanceOnStop )
					{
						_fAutoAdvanceOnStop = false ;

						BeginInvoke( new MethodInvoker( PlayNextTrack ) ) ;
					}
					break ;
				}

				case (int)PlayState.Paused:
				{
					break ;
				}
			}
		}


		/// <summary>
		/// Handles logout as well as login: the list is cleared and playback stopped first, and
		/// only a login with a user goes on to load a playlist.
		/// </summary>
		private void app_LocalUserLoginEvent( object sender, App.LocalUserLoginEventArgs args )
		{
			if( _playlist != null )
			{
				_playlist.Clear() ;
			}
			if( _player != null )
			{
				try
				{
					_player.controls.stop() ;
				}
				catch( Exception )
				{}
			}
			if( !args.Login || ( args.User == null ) || ( App.AppInstance == null ) )
			{
				 return ;
			}
			// A command-line playlist is used once and then cleared, so later logins fall back to
			// the per-user file; until then it is also the file that Save writes edits to.
			if( App.AppInstance.CmdLinePlaylistFile != null )
			{
				_strFileName = App.AppInstance.CmdLinePlaylistFile ;
				App.AppInstance.CmdLinePlaylistFile = null ;
			}
			else
			{
				_strFileName = Path.Combine( App.AppInstance.CurrentUserSetting.SettingsDir, __strPlaylistFileName ) ;
			}
			// FromFile is called without warnings, so a corrupt per-user playlist is deleted
			// silently instead of being reported.
			if( File.Exists( _strFileName ) )
			{
				FromFile( _strFileName, false ) ;
			}
		}
		
		
		/// <summary>
		/// Marks every track served by the host as available or unavailable, matching the new
		/// online state, and redraws its icon. The list is invalidated once for each matching row.
		/// </summary>
		private void AppInstance_HostOnlineStatusChangedEvent( object sender, Host host, Group group, bool fOnline )
		{
			foreach( GItem lvi in _playlist.Items )
			{
				PlaylistItem pi = (PlaylistItem) lvi.Tag ;
				bool fInvalidate = false ;
				if( pi.HostId == host.ID )
				{
					pi.Available = fOnline ;

					UpdateTrackIcon( lvi ) ;

					fInvalidate = true ;
				}
				if( fInvalidate )
				{
					_playlist.Invalidate( true ) ;
				}
			}
		}


		/// <summary>
		/// Reacts only to a bandwidth failure on the host that serves the current track. It moves
		/// to the next available track from a different host, or shows a status message if there is
		/// none.
		/// </summary>
		private void AppInstance_StreamFailureEvent( object sender, Host host, Group group, string strStatus )
		{
			if( strStatus != "insufficient-bandwidth" )
			{
				return ;
			}
			GItem lviCurr = GetCurrentTrack() ;
			if( lviCurr == null )
			{
				return ;
			}

			if( ((PlaylistItem)lviCurr.Tag).HostId != host.ID )
			{
				return ;
			}

			GItem lviNext = GetNextHostAvailableTrack( host.ID ) ;

			if( lviNext == null )
			{
				App.StatusText( "Track currently unavailable. The group member serving this track has run out of bandwidth. Please try later.", Grouper.Sharing.PopupFlags.Busy ) ;
			}
			else
			{
				App.StatusText( "Track currently unavailable. The group member serving this track has run out of bandwidth. Moving to next track in the playlist.", Grouper.Sharing.PopupFlags.Busy ) ;
				PlayTrack( lviNext ) ;
			}
		}


		/// <summary>
		/// Queued by axPlayer_PlayStateChange when a track ends; the search wraps from the last row
		/// to the first.
		/// </summary>
		private void PlayNextTrack()
		{
			PlayTrack( GetNextAvailableTrack() ) ;
		}


		/// <summary>
		/// A paused player resumes where it was. Otherwise playback starts at the current row, or
		/// at the first available row after it.
		/// </summary>
		public void Play()
		{
			if( GetPlayer().playState != WMPPlayState.wmppsPaused)
			{
				PlayTrack( GetCurrentAvailableTrack() ) ;
			}
			else
			{
				GetPlayer().controls.play() ;
			}
		}
		
		public bool IsPlaylistEmpty
		{
			get
			{
				return !(_playlist.Items.Count == 0);
			}
		}
		/// <summary>
		/// Buffering, reconnecting and transitioning all count as playing, so a track that is still
		/// loading reports true.
		/// </summary>
		public bool IsPlaying
		{
			get
			{
				return (GetPlayer().playState == WMPPlayState.wmppsPlaying
					|| GetPlayer().playState == WMPPlayState.wmppsBuffering
					|| GetPlayer().playState == WMPPlayState.wmppsReconnecting
					|| GetPlayer().playState == WMPPlayState.wmppsTransitioning );
			}
		}

		public void Pause()
		{
			GetPlayer().controls.pause() ;
		}


		public void Next()
		{
			PlayTrack( GetNextAvailableTrack() ) ;
		}


		public void Previous()
		{
			PlayTrack( GetPreviousAvailableTrack() ) ;
		}


		/// <summary>
		/// The current track is set before the URL check, so the playing icon moves even when the
		/// item has no URL to play. A missing player shows a warning and shuts the application
		/// down. Any other exception is swallowed, and the track stays marked current.
		/// </summary>
		private void PlayTrack( GItem lvi )
		{
			try
			{
				if( ( lvi == null ) || ( lvi.Tag == null ) )
				{
					 return ;
				}
				
				SetCurrentTrack( lvi ) ;

				PlaylistItem pi = (PlaylistItem)lvi.Tag ;
				
				if( ( pi.Url == null ) || ( pi.Url.Length == 0 ) )
				{
					
					return ;
				}

				string url = pi.Url ;

				IWMPPlayer3 wmp = GetPlayer() ;

				if( wmp == null )
				{
					EWM.ShowWarning( "Failed to configure your Windows Media Player software. Please re-install Windows Media Player and Priteren", "Problem Playing Audio" ) ;
					if( App.AppInstance != null )
					{
						 App.AppInstance.Shutdown() ;
					}
					return ;
				}

				wmp.URL = url ;
			}
			catch
			{}
		}
		
		
		/// <summary>
		/// Gives the first cell exactly one image in each view mode. Current and available shows
		/// Playing, current but unavailable shows Cutoff, and other rows show Available or
		/// NotAvailable. Whether the row is current is worked out from its position, so
		/// _idxCurrTrack must be up to date before this is called.
		/// </summary>
		private void UpdateTrackIcon( GItem lvi )
		{
			// The update context is disposed in finally so batched redrawing ends even if the Tag
			// cast throws.
			IDisposable uc = _playlist.GetUpdateContext() ;
			try
			{

				bool available = ((PlaylistItem)lvi.Tag).Available;
				bool fPlaying = _playlist.Items.IndexOf( lvi ) == _idxCurrTrack ;

				lvi.SubItems[0].DetailsModeImageIndexes.Clear() ;
				lvi.SubItems[0].ThumbnailsModeImageIndexes.Clear() ;

				if( fPlaying )
				{
					if( available == true )
					{
						lvi.SubItems[0].DetailsModeImageIndexes.Add( new GImageIndex( 0, rip.Add( Playing ) ) ) ;
						lvi.SubItems[0].ThumbnailsModeImageIndexes.Add( new GImageIndex( 0, rip.Add( Playing ) ) ) ;
					}
					else
					{
						lvi.SubItems[0].DetailsModeImageIndexes.Add( new GImageIndex( 0, rip.Add( Cutoff ) ) ) ;
						lvi.SubItems[0].ThumbnailsModeImageIndexes.Add( new GImageIndex( 0, rip.Add( Cutoff ) ) ) ;
					}
				}
				else if( available == true )
				{
					lvi.SubItems[0].DetailsModeImageIndexes.Add( new GImageIndex( 0, rip.Add( Available ) ) ) ;
					lvi.SubItems[0].ThumbnailsModeImageIndexes.Add( new GImageIndex( 0, rip.Add( Available ) ) ) ;
				}
				else
				{
					lvi.SubItems[0].DetailsModeImageIndexes.Add( new GImageIndex( 0, rip.Add( NotAvailable ) ) ) ;
					lvi.SubItems[0].ThumbnailsModeImageIndexes.Add( new GImageIndex( 0, rip.Add( NotAvailable ) ) ) ;
				}
			}
			finally
			{
				if( uc != null )
				{
					uc.Dispose() ;
				}
			}
		}
		
		/// <summary>
		/// Refreshes every row inside one update context; called after the current index changes.
		/// </summary>
		private void UpdateTrackIcons()
		{
			IDisposable uc = _playlist.GetUpdateContext() ;
			try
			{
				foreach( GItem lvi in _playlist.Items )
				{
					UpdateTrackIcon( lvi ) ;
				}

             }
			finally
			{
				if( uc != null )
				{
					uc.Dispose() ;
				}
			}
		}
		
		private void SetCurrentTrack( GItem item )
		{
			SetCurrentTrack( _playlist.Items.IndexOf( item ) ) ;
		}
		/// <summary>
		/// Indexes past the end are clamped to the last row, e.g. 9 with 5 rows becomes 4. On an
		/// empty list the clamp gives -1, which equals NULL_TRACK, so no row is scrolled into view.
		/// </summary>
		private void SetCurrentTrack( int idxTrack )
		{
			if( idxTrack >= _playlist.Items.Count )
			{
				idxTrack = _playlist.Items.Count - 1 ;
			}

			_idxCurrTrack = idxTrack ;

			if( _idxCurrTrack != NULL_TRACK )
			{
				_playlist.MakeVisible( _idxCurrTrack );
			}
			UpdateTrackIcons() ;
		}
		private GItem GetCurrentTrack()
		{
			if( _playlist.Items.Count == 0 )
			{
				return null ;
			}

			// An unset or stale index is reset to the first row through SetCurrentTrack, so the
			// icons follow the reset.
			if( ( _idxCurrTrack == NULL_TRACK ) || ( _idxCurrTrack >= _playlist.Items.Count ) )
			{
				_idxCurrTrack = 0 ;

				SetCurrentTrack( 0 ) ;
			}

			return _playlist.Items[ _idxCurrTrack ] ;
		}
		/// <summary>
		/// Circular scan forward from the row after the current one, stopping when it returns to
		/// the start; the current row itself is never returned. Example: 4 rows, current 2, only
		/// row 0 available: row 3 is skipped, then the scan wraps to 0 and returns it. With one
		/// row, or no other available row, the result is null.
		/// </summary>
		private GItem GetNextAvailableTrack()
		{
			if( _playlist.Items.Count == 0 )
			{
				return null ;
			}

			// With no current track the scan behaves as if row 0 were current, so it checks rows 1
			// onward and stops on reaching 0.
			int idx = ( _idxCurrTrack == NULL_TRACK)?0:( _idxCurrTrack ) ;
			int current = idx;

			while( true )
			{
				idx++ ;
				if( idx >= _playlist.Items.Count )
				{
					idx = 0 ;
				}
				if( current == idx )
				{
					break ;
				}
				if( !((PlaylistItem)_playlist.Items[idx].Tag).Available )
				{
					continue ;
				}

				return _playlist.Items[idx] ;
			}
			return null ;
		}
		/// <summary>
		/// Mirror of GetNextAvailableTrack going backwards: from current 0 in a 4-row list it
		/// checks 3, 2 and 1 in that order.
		/// </summary>
		private GItem GetPreviousAvailableTrack()
		{
			if( _playlist.Items.Count == 0 )
			{
				return null ;
			}

			int idx = ( _idxCurrTrack == NULL_TRACK)?0:( _idxCurrTrack ) ;

			int current = idx;

			while( true )
			{
				idx-- ;
				if( idx < 0 )
				{
					idx = _playlist.Items.Count - 1 ;
				}
				if( current == idx )
				{
					break ;
				}
				if( !((PlaylistItem)_playlist.Items[idx].Tag).Available )
				{
					continue ;
				}

				return _playlist.Items[idx] ;
			}
			return null;
		}
		/// <summary>
		/// Unlike the next and previous searches, this checks the current row first. Example:
		/// current 2 unavailable, rows 3 and 0 available, so it returns row 3. It returns null only
		/// when no row is available.
		/// </summary>
		private GItem GetCurrentAvailableTrack()
		{
			if( _playlist.Items.Count == 0 )
			{
				return null ;
			}

			int idx = ( _idxCurrTrack == NULL_TRACK)?0:( _idxCurrTrack ) ;

			int current = idx;

			while( true )
			{
				if( ((PlaylistItem)_playlist.Items[idx].Tag).Available )
				{
					return _playlist.Items[idx] ;
				}
				idx++ ;
				if( idx >= _playlist.Items.Count )
				{
					idx = 0 ;
				}
				if( current == idx )
				{
					break ;
				}
			}
			return null;
		}

		/// <summary>
		/// Same circular scan as GetNextAvailableTrack, but it also skips rows served by the host
		/// that has just failed, so playback does not jump to another track from the same host.
		/// </summary>
		private GItem GetNextHostAvailableTrack( Grouper.Network.UsersService.HostID idHost )
		{
			if( _playlist.Items.Count == 0 )
			{
				return null ;
			}

			int idx = ( _idxCurrTrack == NULL_TRACK)?0:( _idxCurrTrack ) ;
			int current = idx;

			while( true )
			{
				idx++ ;
				if( idx >= _playlist.Items.Count )
				{
					idx = 0 ;
				}
				if( current == idx )
				{
					break ;
				}

				PlaylistItem pli = ((PlaylistItem)_playlist.Items[idx].Tag) ;
				if( !pli.Available || pli.HostId == idHost )
				{
					continue ;
				}

				return _playlist.Items[idx] ;
			}
			return null;
		}
		
		/// <summary>
		/// Rebuilds the list in random order by repeatedly taking a random element from the
		/// remaining rows. The current item is remembered by reference so its new index can be
		/// found afterwards, and the new order is saved.
		/// </summary>
		private void Shuffle()
		{
			int count = _playlist.Items.Count;

			if( count == 0 )
			{
				return ;
			}

			GItem item = null;

			if( _idxCurrTrack != NULL_TRACK )
			{
				item = _playlist.Items[ _idxCurrTrack ];
			}
			System.Random rand = new System.Random() ;
			System.Collections.ArrayList al = new System.Collections.ArrayList( count ) ;

			foreach( GItem lvi in _playlist.Items )
			{
				al.Add( lvi ) ;
			}

			IDisposable uc = _playlist.GetUpdateContext() ;
			try
			{
				_playlist.Clear() ;

				while( al.Count > 0 )
				{
					int r = rand.Next(al.Count) ;

					GItem lviItem = (GItem)al[r] ;
					_playlist.Items.Add(lviItem);
					al.RemoveAt(r);
				}
			}
			finally
			{
				if( uc != null )
				{
					uc.Dispose() ;
				}
			}

			_playlist.Invalidate(true);

			if(item != null)
			{
				_idxCurrTrack = _playlist.Items.IndexOf(item);
			}
			Save();
		}

		private void MoveTracks(bool fMoveDown)
		{
			// The selection is copied because removing and reinserting rows can change the live
			// selection while it is being walked.
			ArrayList selected = ((ArrayList)_playlist.SelectedItems.Clone());
			int newIdxTrack = NULL_TRACK;
			GItem currItem = ( _idxCurrTrack != NULL_TRACK && _idxCurrTrack < _playlist.Items.Count ) ? _playlist.Items[ _idxCurrTrack ] : null ;
			if( selected.Count == 0 )
			{
				return;
			}

			IDisposable uc = _playlist.GetUpdateContext() ;
			try
			{
				if(fMoveDown)
				{
					// Moving down walks the selection from last to first, and moving up from first
					// to last. For a selection in list order this makes an adjacent block shift
					// together: rows 2 and 3 moving down go 3→4 first, then 2→3.
					for(int i = (selected.Count -1) ; i >= 0 ; --i)
					{
						GItem item = selected[i] as GItem;
						int index = _playlist.Items.IndexOf(item);
						_playlist.Items.Remove(item);
						_playlist.Items.Insert(index + 1, item);
						item.Selected = true ;

						if( index == _idxCurrTrack )
						{
							newIdxTrack = index + 1 ;
						}
					}
				}
				else
				{
					foreach(GItem item in selected)
					{
						int index = _playlist.Items.IndexOf(item);
						_playlist.Items.Remove(item);
						_playlist.Items.Insert(index - 1, item);
						item.Selected = true ;

						if( index == _idxCurrTrack )
						{
							newIdxTrack = index - 1 ;
						}
					}
				}

				// The final index comes from where the current item actually ended up. This also
				// covers a current row that was not selected but was displaced, e.g. current at 3
				// with the row at 2 moving down leaves it at 2.
				if( currItem != null )
				{
					newIdxTrack = _playlist.Items.IndexOf( currItem ) ;
				}
				// SetCurrentTrack runs only when the index changed, and it refreshes all icons.
				if( newIdxTrack != NULL_TRACK && newIdxTrack != _idxCurrTrack )
				{
					SetCurrentTrack( newIdxTrack ) ;
				}
			}
			finally
			{
				if( uc != null )
				{
					uc.Dispose() ;
				}
			}

			Save();
		}

		/// <summary>
		/// The current item is remembered before rows are removed and then found again by its tag.
		/// If it was removed, the index is cleared and playback stops; otherwise the index is
		/// recomputed.
		/// </summary>
		private void RemoveSelectedTracks()
		{
			if(_playlist.SelectedItems.Count == 0)
			{
				return ;
			}
			IDisposable uc = _playlist.GetUpdateContext() ;
			try
			{
				GItem oldItem = null ;

				if( _idxCurrTrack != NULL_TRACK )
				{
					oldItem = _playlist.Items[ _idxCurrTrack ];
				}
			
				ArrayList selectedTracks = _playlist.SelectedItems.Clone() as ArrayList ;

				foreach(GItem item in selectedTracks)
				{
					_playlist.Items.Remove(item);
				}

				if(  oldItem != null )
				{
					int oldIndex = _idxCurrTrack ;

					GItem newItem = _playlist.FindTag( oldItem.Tag ) ;

					if( newItem == null )
					{
						_idxCurrTrack = NULL_TRACK ;
						_player.controls.stop() ;
					}
					else
					{
						_idxCurrTrack = _playlist.Items.IndexOf( newItem );
						UpdateTrackIcon( _playlist.Items[ _idxCurrTrack ] ) ;
					}

					// Redraws whatever row now sits at the old index, so it no longer shows the
					// playing icon. Example: current at 4 and row 1 removed leaves the current
					// track at 3, and row 4 is refreshed.
					if( oldIndex < _playlist.Items.Count )
					{
						UpdateTrackIcon( _playlist.Items[ oldIndex ] ) ;
					}
				}
			}
			finally
			{
				if( uc != null )
				{
					uc.Dispose() ;
				}
			}
			Save();
		}


		/// <summary>
		/// Converts each IMusicItem to a PlaylistItem and appends them all through
		/// InsertPlaylistItems, which also handles thread marshalling and duplicate tags.
		/// </summary>
		public void AddMusicItems( System.Collections.ICollection items, bool fAutoPlay, bool fSave, bool fSelect)
		{
			ArrayList playlistItems = new ArrayList(items.Count) ;

			foreach(IMusicItem item in items)
			{
				playlistItems.Add(PlaylistItem.FromIMusicItem(item));
			}

			InsertPlaylistItems( playlistItems, fAutoPlay, NULL_TRACK, fSave, fSelect ) ;
		}

		/// <summary>
		/// Appends one row directly, without the duplicate-tag removal and the InvokeRequired
		/// marshalling done by InsertPlaylistItems.
		/// </summary>
		public void AddMusicItem( IMusicItem item, bool fAutoPlay, bool fSave, bool fSelect )
		{
			IDisposable uc = _playlist.GetUpdateContext() ;
			try
			{
				if( fSelect )
				{
					_playlist.ClearSelections() ;
				}

				GItem lvi = CreateItem( PlaylistItem.FromIMusicItem(item) );
				lvi.Selected = fSelect ;

				_playlist.SortDirection = GList.SortDirections.None;

				// Captured before Add, this is the new row's index, which is used for auto-play.
				int index = _playlist.Items.Count ;

				_playlist.Items.Add(lvi);
				UpdateTrackIcon(lvi);

				if(fSave)
				{
					Save();
				}

				if( fAutoPlay )
				{
					PlayTrack( _playlist.Items[ index ] );
				}
			}
			finally
			{
				if( uc != null )
				{
					uc.Dispose() ;
				}
			}
		}


		/// <summary>
		/// Nothing runs in the designer. If the player cannot be initialised, the user is told, an
		/// error report carrying the registry version is sent and the application shuts down. The
		/// handler that saves and restores the list's view state is then subscribed, and it is
		/// applied at once if a user is already signed in.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if( DesignMode )
			{
				return ;
			}
			try
			{
				InitWMP() ;
			}
			catch( Exception excp )
			{
				EWM.MessageBox( "Failed to initialize Windows Media Player. Please re-install it and try again. Priteren will now quit.",
					"Can not init media player",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error );

				App.SendErrorReport( "Can not start WMP " + WMPVersion, excp, true ) ;

				if( App.AppInstance != null )
				{
					App.AppInstance.Shutdown();
				}
			}

			if( App.AppInstance != null )
			{
				App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler( AppInstance_LocalUserLoginEvent ) ;

				User current = App.AppInstance.CurrentUser ;

				if( current != null )
				{
					AppInstance_LocalUserLoginEvent( null, new App.LocalUserLoginEventArgs( current, true, false ) ) ;
				}
			}
		}


		/// <summary>
		/// Called from another thread, the call is re-posted to the UI thread with BeginInvoke and
		/// returns before any row is added. The existing selection is cleared even when fSelect is
		/// false.
		/// </summary>
		private void InsertPlaylistItems( ICollection items, bool fAutoPlay, int insertId, bool fSave, bool fSelect )
		{
			if( InvokeRequired )
			{
				object [] args = new object[5] ;
				args[0] = items ;
				args[1] = fAutoPlay ;
				args[2] = insertId ;
				args[3] = fSave ;
				args[4] = fSelect ;

				BeginInvoke( new InsertPlaylistItemsDelegate( InsertPlaylistItems ), args ) ;
				return ;
			}


			_playlist.ClearSelections() ;

			_playlist.SortDirection = GList.SortDirections.None;

			int firstId = NULL_TRACK ;

			if( insertId == NULL_TRACK )
			{
				insertId = _playlist.Items.Count ;
			}

			GItem curr = null ;
			// The current item is held by reference, and the index is set to NULL_TRACK while rows
			// shift. As a result, UpdateTrackIcon calls during insertion cannot mark a stale
			// position as playing.
			int oldIdxCurr = _idxCurrTrack ;

			if( _idxCurrTrack != NULL_TRACK )
			{
				if( _idxCurrTrack < _playlist.Items.Count )
				{
					curr = _playlist.Items[ _idxCurrTrack ] ;
				}
				_idxCurrTrack = NULL_TRACK ;
			}


			IDisposable uc = _playlist.GetUpdateContext() ;
			try
			{
				foreach( PlaylistItem entry in items )
				{
					GItem lvi = CreateItem( entry );
					lvi.Selected = fSelect ;

					// A row whose tag GList already holds is removed first, so the list keeps a
					// single copy. If that copy sat above the insertion point, the point moves up
					// one: inserting A at 2 into [A,B,C] removes A, inserts at 1, and gives
					// [B,A,C].
					if( _playlist.ContainsTag( lvi.Tag ) )
					{
						GItem foundItem = _playlist.FindTag( lvi.Tag ) ;
						int foundIndex = _playlist.Items.IndexOf( foundItem ) ;
						
						_playlist.RemoveTag( lvi.Tag ) ;

						if( foundIndex < insertId )
						{
							insertId-- ;
						}
					}
					// Remembers where the first new row went, for auto-play or scrolling
					// afterwards.
					if( firstId == NULL_TRACK )
					{
						firstId = insertId ;
					}

					_playlist.Items.Insert( insertId++ , lvi);
					UpdateTrackIcon(lvi);
				}
			}
			finally
			{
				if( uc != null )
				{
					uc.Dispose() ;
				}
			}
			if( curr != null )
			{
				// Found again by tag. If the current item was among the inserted entries, this
				// points at its new copy.
				_idxCurrTrack = _playlist.Items.IndexOf( _playlist.FindTag( curr.Tag ) ) ;

				if( oldIdxCurr != NULL_TRACK )
				{
					if( oldIdxCurr < _playlist.Items.Count )
					{
						UpdateTrackIcon( _playlist.Items[ oldIdxCurr ] ) ;
					}
				}
				if( ( _idxCurrTrack != NULL_TRACK ) && ( _idxCurrTrack < _playlist.Items.Count ) )
				{
					UpdateTrackIcon( _playlist.Items[ _idxCurrTrack ] ) ;
				}
			}

			if(fSave)
			{
				Save();
			}

			if(fAutoPlay)
			{
				if( firstId != NULL_TRACK )
				{
					PlayTrack( _playlist.Items[ firstId ] ) ;
				}
			}
			else
			{
				// Scrolls the first inserted row into view when the new rows are not being played.
				_playlist.MakeVisible( firstId ) ;
			}
		}

		/// <summary>
		/// Fills cells in PlayerColumns order: Name, Artist, Source (the sharing user's nickname),
		/// Duration, Album and Track #.
		/// </summary>
		private GItem CreateItem(PlaylistItem item)
		{
			GItem lvi = new GItem( item.DisplayName, item ) ;
			lvi.SubItems[0].Text = item.DisplayName ;
			lvi.SubItems[3].Text = item.DurationDisp ;
			lvi.SubItems[1].Text = item.Artist ;
			lvi.SubItems[2].Text = item.UserNickname ;
			lvi.SubItems[4].Text = item.Album ;
			lvi.SubItems[5].Text = item.TrackDisp ;

			return lvi ;
		}

		/// <summary>
		/// Only the first selected row is played. A remote track is checked against live connection
		/// state, not the cached Available flag: its group and host must be known and the host
		/// online in that group.
		/// </summary>
		private void _playlist_ActivateItems()
		{
			if( _playlist.SelectedItems.Count > 0 )
			{
				PlaylistItem pi = (PlaylistItem)( _playlist.SelectedItems[0] as GItem ).Tag ;
				if( !pi.Local )
				{
					bool canPlay = false ;
					Group g = App.AppInstance.ConnManager.GetGroup( pi.GroupId ) ;
					Host h = App.AppInstance.ConnManager.GetHost( pi.HostId ) ;

					if( ( g != null ) && ( h != null )  && h.IsOnlineIn( g ) )
					{
						canPlay = true ;
					}
					if( !canPlay )
					{
						EWM.ShowWarning( "The requested track can not be played because the person providing it seems to have shut down his Priteren software. Priteren is using p2p streaming technology to play the selected track directly from your friend's computer.", "Track not available for playback" ) ;
						return ;
					}
				}
			
				PlayTrack( _playlist.SelectedItems[0] as GItem ) ;

				_playlist.Invalidate( true ) ;
			}
		}

		/// <summary>
		/// Writes a root element with a format version and the current index (-1 when none), then
		/// one child element per row from PlaylistItem.ToXml. Every exception is swallowed, so a
		/// failed save leaves no trace.
		/// </summary>
		private void ToFile(string strFileName)
		{
			XmlDocument doc = new XmlDocument() ;
			XmlElement xmlPlaylist = doc.CreateElement( "PriterenPlaylist" ) ;

			xmlPlaylist.SetAttribute( "Version", "1.1" );
			xmlPlaylist.SetAttribute( "current", _idxCurrTrack.ToString() ) ;

			doc.AppendChild(xmlPlaylist);

			try
			{

				foreach(GItem lvi in _playlist.Items)
				{
					PlaylistItem item = (PlaylistItem)lvi.Tag;

					XmlElement xmlTrack = item.ToXml(doc);

					xmlPlaylist.AppendChild(xmlTrack);
				}

				doc.Save(strFileName);
			}
			catch( XmlException )
			{}
			catch( IOException )
			{}
			catch( Exception )
			{}
		}

		/// <summary>
		/// The file chosen here is written once; _strFileName is not changed, so later edits still
		/// save to the usual playlist file.
		/// </summary>
		private void SaveAs( string strFileName )
		{
			ToFile( strFileName ) ;
		}
		
		private void Save()
		{
			ToFile( _strFileName ) ;
		}

		private void FromFile(string strFileName, bool showWarning)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading does not fetch any external resource the file refers to.
			doc.XmlResolver = null ;

			if( !File.Exists( strFileName ) )
			{
				return ;
			}

			try
			{
				doc.Load( strFileName );
			}
			catch( XmlException )
			{
				if( showWarning )
				{
					MessageBox.Show(this, "Sorry this playlist has been corrupted and won't work anymore.", "Corrupted Playlist", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				// A file that does not parse as XML is deleted only when loaded without a warning.
				if( !showWarning )
				{
					File.Delete( strFileName ) ;
				}
				return ;
			}
			XmlElement xmlPlaylist = doc.DocumentElement ;

			ArrayList items = new ArrayList();

			try
			{
				foreach( XmlElement child in xmlPlaylist.ChildNodes )
				{
					PlaylistItem entry = PlaylistItem.FromXml(child);

					items.Add( entry ) ;
				}
			}
			catch( Exception )
			{
				if( showWarning )
				{
					MessageBox.Show(this, "Sorry this playlist is in an old format and won't work anymore.", "Old Playlist", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				// A file whose entries cannot be read is deleted only when loaded without a warning, and nothing is loaded.
				if( !showWarning )
				{
					File.Delete( strFileName ) ;
				}
				items.Clear() ;
			}
			// A file with no readable entries leaves the current list untouched.
			if( items.Count == 0 )
			{
				return ;
			}
			_playlist.Clear() ;

			// Appends without saving or auto-playing, so a playlist loaded from the dialog is
			// written to _strFileName only at the next edit.
			InsertPlaylistItems( items, false, NULL_TRACK, false, false ) ;
			
			int idxCurrTrack = NULL_TRACK ;

			try
			{
				if( xmlPlaylist.HasAttribute( "current" ) )
				{
					// A missing or unparsable value leaves no current track.
					idxCurrTrack = int.Parse( xmlPlaylist.GetAttribute( "current" ) ) ;
				}
			}
			catch( Exception )
			{
				
			}
			// Availability is set before the current index is applied, so the icons drawn by
			// SetCurrentTrack show the right state. An out-of-range saved index is clamped, e.g. 7
			// with 5 rows becomes 4.
			UpdateTracksAvailability() ;
			SetCurrentTrack( idxCurrTrack ) ;
		}

		/// <summary>
		/// Local tracks are always available. A remote track is available only when its host and
		/// group are both known and the host is online in that group. Icons are redrawn only for
		/// remote rows whose state changed, and the list is invalidated once.
		/// </summary>
		private void UpdateTracksAvailability()
		{
			bool fUpdated = false ;
			foreach( GItem lvi in _playlist.Items )
			{
				PlaylistItem pli = (PlaylistItem)lvi.Tag ;

				if( pli.Local )
				{
					pli.Available = true ;
				}
				else
				{
					Host h = App.AppInstance.ConnManager.GetHost( pli.HostId ) ;
					Group g = App.AppInstance.ConnManager.GetGroup( pli.GroupId ) ;

					bool oldAvailable = pli.Available ;
					
					if( ( h != null ) && ( g != null ) )
					{
						pli.Available = h.IsOnlineIn( g ) ;
					}
					else
					{
						pli.Available = false ;
					}
					if( oldAvailable != pli.Available )
					{
						UpdateTrackIcon( lvi ) ;
						fUpdated = true ;
					}
				}
			}
			if( fUpdated )
			{
				_playlist.Invalidate( true ) ;
			}
		}


		private void moveUpElement_Click(object sender, System.EventArgs e)
		{
			MoveTracks(false);
		}

		/// <summary>
		/// Opens the share browser at the parent folder of the first selected track.
		/// EnableMenuItems enables this entry only for a single available track with a valid parent
		/// folder.
		/// </summary>
		private void browseTo_Click( object sender, System.EventArgs e)
		{
			PlaylistItem item = (_playlist.SelectedItems[0] as GItem).Tag as PlaylistItem;

			if( item.Available ) 
			{
				IBrowseMembership membership = null ; 
				ArrayList folderList ;

				if( item.ParentFolderID.IsValid )
				{
					membership = App.AppInstance.BrowseManager.GetMembership( item.UserId, item.GroupId ) ;
					folderList = new ArrayList() ;
					folderList.Add( item.ParentFolderID ) ;
					GShareBrowser.ActivateItems( membership, folderList ) ;
				}
			}
		}


		/// <summary>
		/// Set by SetSearch and shown by searchGurl_Click.
		/// </summary>
		private string lastSearchGurl = null ;

		private void searchGurl_Click( object sender, System.EventArgs e )
		{
			using( GURLViewForm frm = new GURLViewForm(lastSearchGurl) )
			{
				UIUtility.Singleton.ShowDialogSmart( frm ) ;
			}
		}

		private void moveDownElement_Click(object sender, System.EventArgs e)
		{
			MoveTracks(true);
		}

		private void shuffleElement_Click(object sender, System.EventArgs e)
		{
			Shuffle();

		}

		private void removeElement_Click(object sender, System.EventArgs e)
		{
			RemoveSelectedTracks();
		}

		private void _loadMItem_Click(object sender, System.EventArgs e)
		{
			if( openFileDialog1.ShowDialog() != DialogResult.OK )
			{
				return ;
			}

			// Passing true shows warnings for a bad file and does not delete it.
			FromFile(openFileDialog1.FileName, true);
		}

		private void saveElement_Click(object sender, System.EventArgs e)
		{
			if( saveFileDialog1.ShowDialog() != DialogResult.OK )
			{
				return ;
			}

			SaveAs(saveFileDialog1.FileName);
		}

		private void _playMenuItem_Click(object sender, System.EventArgs e)
		{
			if( _playlist.Items.Count == 0 )
			{
				EWM.MessageBox( "To play streaming audio shared in a Group, you must first select one or more audio files in the Share Browser and drag them into the playlist.", "Empty Playlist", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			else
			{
				// GetCurrentTrack resets a stale index to the first row; the chosen row is played
				// even if it is marked unavailable.
				PlayTrack( GetCurrentTrack() ) ;
			}

		}
		
		/// <summary>
		/// Accepts an ArrayList payload from inside the application and Explorer file drops; if
		/// both formats are present, both branches run.
		/// </summary>
		private void _playlist_DragDrop(object sender, DragEventArgs e)
		{
			if( !( e.Data.GetDataPresent( typeof(ArrayList) ) || e.Data.GetDataPresent( "FileDrop" ) ) )
			{
				e.Effect = DragDropEffects.None;
				return ;
			}
			
			_playlist.EnableInsertCursor = false ;
			
			if( e.Data.GetDataPresent( typeof(ArrayList) ) )
			{
				ArrayList arlist = (ArrayList)e.Data.GetData(typeof(ArrayList)) ;
				if( ( arlist == null ) || ( arlist.Count == 0 ) )
				{
					return ;
				}
				// A single dragged remote folder starts an audio search on that folder instead of
				// adding rows here.
				if( ( arlist.Count == 1 ) && ( arlist[0] is GItem ) && ( ( arlist[0] as GItem ).Tag is RemoteFolder ) )
				{
					MediaType audioMT = App.AppInstance.CurrentUserSetting.MediaTypes.GetType( "Audio" ) ;
					RemoteFolder folder = ( arlist[0] as GItem ).Tag as RemoteFolder ;

					ISearchResults search = new ListenSearchResults( audioMT.Query, null, null, false ) ;
					App.AppInstance.SharingManager.SearchManager.AddSearchResults( search ) ;
					folder.StartSearch( search ) ;
				}
				else
				{
					ArrayList playlistItems = new ArrayList();

					GetPlaylistItems( arlist, playlistItems ) ;

					if( playlistItems.Count > 0 )
					{
						// Inserts at the insert cursor; if GList reports -1 there, which equals
						// NULL_TRACK, the rows are appended.
						InsertPlaylistItems(playlistItems, false, _playlist.InsertCursorId, true, true);
					}
				}
			}
			if( e.Data.GetDataPresent( "FileDrop" ) )
			{
				string [] files = (string[])e.Data.GetData("FileDrop");	
			
				if( ( files == null ) || ( files.Length == 0 ) )
				{
					return ;
				}

				ArrayList playlistItems = new ArrayList();

				GetPlaylistItems( files, playlistItems ) ;

				if( playlistItems.Count > 0 )
				{
					InsertPlaylistItems(playlistItems, false, _playlist.InsertCursorId, true, true);
				}
			}
		}

		/// <summary>
		/// Flattens a drop payload recursively. List rows contribute their tagged music item or
		/// PlaylistItem, shared folders contribute their children, and file paths contribute only
		/// .mp3 and .wma files.
		/// </summary>
		private void GetPlaylistItems(ICollection items, ArrayList playlistItems)
		{
			foreach( object item in items )
			{
				if( item is GItem)
			{
				GItem lvi = item as GItem ;
				if( lvi.Tag is IMusicItem )
				{
					playlistItems.Add(PlaylistItem.FromIMusicItem(lvi.Tag as IMusicItem));
				}
				if( lvi.Tag is PlaylistItem )
				{
					playlistItems.Add(lvi.Tag as PlaylistItem);
				}
				if( lvi.Tag is SharedFolder )
				{
					GetPlaylistItems( (lvi.Tag as SharedFolder).Children, playlistItems ) ;
				}
			}
				if( item is IMusicItem )
				{
					playlistItems.Add(PlaylistItem.FromIMusicItem(item as IMusicItem));
				}
				if( item is SharedFolder )
				{
					GetPlaylistItems( (item as SharedFolder).Children, playlistItems ) ;
				}

				if( item is string && IsMusicFile(item as string) )
				{
					playlistItems.Add( PlaylistItem.FromFile(item as string));
				}
			}
		}

		private void _playlist_DragLeave(object sender, EventArgs e)
		{
			_playlist.EnableInsertCursor = false ;
		}

		/// <summary>
		/// Returns true on the first music-bearing entry, searching shared folders recursively. A
		/// GItem tagged with a remote folder counts only when it is the sole entry in the
		/// collection being scanned, which matches the folder-search case in _playlist_DragDrop.
		/// </summary>
		private bool HasMusicItems( ICollection items ) 
		{
			if( ( items == null ) || ( items.Count == 0 ) )
			{
				return false;
			}
			foreach( object item in items )
			{
				if( item is IMusicItem  )
				{
					return true ;
				}
				if( item is SharedFolder && HasMusicItems( (item as SharedFolder).Children ) )
				{
					return true ;
				}

				if( item is GItem )
				{
					GItem lvi = item as GItem ;
					if( items.Count == 1 && lvi.Tag is RemoteFolder ) 
					{
						return true ;
					}
					if( lvi.Tag is IMusicItem )
					{
						return true ;
						
					}
					if( lvi.Tag is PlaylistItem )
					{
						return true ;
						
					}
					
					if( lvi.Tag is SharedFolder && HasMusicItems( (lvi.Tag as SharedFolder).Children ) )
					{
						return true ;
					}
				}
			}
			return false ;
		}

		private bool IsMusicFile(string item)
		{
			// Compared in lower case, so ".MP3" matches; a path with no extension gives an empty
			// string and returns false.
			switch( Path.GetExtension(item).ToLower() )
			{
				case ".mp3":
				case ".wma":
				{
					return true ;
				}
			}
			return false ;
		}

		/// <summary>
		/// Shows the insert cursor and a copy effect when the payload holds anything playable;
		/// otherwise the drop is refused.
		/// </summary>
		private void _playlist_DragOver(object sender, DragEventArgs e)
		{
			if( e.Data.GetDataPresent(typeof(ArrayList)) )
			{
				ArrayList arlist = (ArrayList)e.Data.GetData(typeof(ArrayList)) ;
				if( HasMusicItems( arlist ) ) 
				{
					_playlist.EnableInsertCursor = true ;
					e.Effect = DragDropEffects.Copy ;
					return ;
				}
			}
			
			if( e.Data.GetDataPresent( "FileDrop" ) )
			{
				string [] files = (string[])e.Data.GetData("FileDrop");	

				foreach( string file in files )
				{
					if( IsMusicFile( file ) )
					{
						_playlist.EnableInsertCursor = true ;
						e.Effect = DragDropEffects.Copy ;
						return ;
					}
				}
			}
			
			e.Data.GetFormats() ;
			e.Effect = DragDropEffects.None ;
		}

		/// <summary>
		/// Draws nothing; the docked playlist fills the whole control.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Do not allow hte background to be painted
		}


		/// <summary>
		/// Shows the track's formatted properties. Any failure, such as an index out of range or an
		/// unexpected tag, returns null instead of throwing.
		/// </summary>
		private ToolTipInfo _playlist_ToolTipEvent( int itemIndex, int column )
		{
			try
			{
				GItem lvi = _playlist.Items[ itemIndex ] ;
				PlaylistItem pli = (PlaylistItem)lvi.Tag ;
			
				ToolTipInfo info = new ToolTipInfo() ;

				info.Text = pli.FormatProps ;
				info.Footer = "Right-click for more options." ;

				return info ;
			}
			catch( Exception )
			{
				return null ;
			}
		}

		/// <summary>
		/// When neither a user nor a group is given, the signed-in user is used to build the link
		/// shown by searchGurl_Click.
		/// </summary>
		public void SetSearch( ISearchResults search, User u, Group g )
		{
			if( ( u == null ) && ( g == null ) )
			{
				u = App.AppInstance.CurrentUser ;
			}
			lastSearchGurl = GURLHelper.Create( search.Query, u, g, search.GUrlResultType ) ;
		}



		private void _playlist_Deletion( object sender, EventArgs e )
		{
			RemoveSelectedTracks() ;
		}

		private void _trackMIPlay_Click(object sender, System.EventArgs e)
		{
			if( _playlist.SelectedItems.Count == 0 )
			{
				return ;
			}
			PlayTrack( _playlist.SelectedItems[ 0 ] as GItem ) ;
		}

		private void _trackMIMoveDown_Click(object sender, System.EventArgs e)
		{
			MoveTracks( true ) ;
		}

		private void _trackMIMoveUp_Click(object sender, System.EventArgs e)
		{
			MoveTracks( false ) ;
		}
		private void _trackMIRemove_Click(object sender, System.EventArgs e)
		{
			RemoveSelectedTracks() ;
		}

		/// <summary>
		/// Acts only on a single selection. Spaces are removed from the artist name before it is
		/// appended to the lookup URL prefix, e.g. "Some Artist" becomes "SomeArtist".
		/// </summary>
		private void viewArtistInfo_ElementClicked(object sender, EventArgs e)
		{
			if( _playlist.SelectedItems.Count != 1 )
			{
				return ;
			}
			PlaylistItem pi = (PlaylistItem)(_playlist.SelectedItems[ 0 ] as GItem).Tag ;
			string artist = pi.Artist.Replace( " ", "" ) ;

			App.AppInstance.Commands.BrowseUrlCommand(__strAMGUrl + artist);
		}

		/// <summary>
		/// EnableMenuItems runs before cloning, so the cloned entries are taken from elements whose
		/// enabled state matches the current selection.
		/// </summary>
		private void _playlist_OnAddContextMenuItems( ContextMenu m )
		{
			m.MenuItems.Add( "-" ) ;
			EnableMenuItems() ;

			m.MenuItems.Add( playElement.GetClonedMenuItem() ) ;
			
			m.MenuItems.Add( new MenuItem ( "-" ) ) ;
			m.MenuItems.Add( moveUpElement.GetClonedMenuItem() ) ;
			m.MenuItems.Add( moveDownElement.GetClonedMenuItem() ) ;
			m.MenuItems.Add( shuffleElement.GetClonedMenuItem() ) ;
			m.MenuItems.Add( removeElement.GetClonedMenuItem() ) ;
			m.MenuItems.Add( selectAllElement.GetClonedMenuItem() ) ;
			m.MenuItems.Add( clearAllElement.GetClonedMenuItem() ) ;

			m.MenuItems.Add( new MenuItem ( "-" ) ) ;
			m.MenuItems.Add( loadElement.GetClonedMenuItem() ) ;
			m.MenuItems.Add( saveElement.GetClonedMenuItem() ) ;
			m.MenuItems.Add( findElement.GetClonedMenuItem() ) ;
			m.MenuItems.Add( viewArtistInfo.GetClonedMenuItem() ) ;
			
		}		

		/// <summary>
		/// Exposes the constructor-built menu; its Popup handler refreshes the entries before each
		/// display.
		/// </summary>
		public ContextMenu PlaylistMenu
		{
			get
			{
				return menu ;
			}
		}

		/// <summary>
		/// Every entry that depends on state is disabled first and then enabled by rule; Load is
		/// never disabled. Move Up needs the first selected row below the top, and Move Down needs
		/// the last selected row above the bottom. An exception leaves the remaining entries as
		/// already set.
		/// </summary>
		public void EnableMenuItems()
		{
			try
			{
			viewArtistInfo.Enabled = moveDownElement.Enabled = moveUpElement.Enabled = shuffleElement.Enabled = findElement.Enabled = saveElement.Enabled = false ;

			if( _playlist.Items.Count > 0 )
			{
				shuffleElement.Enabled = true ;
				saveElement.Enabled = true ;
			}

			selectAllElement.Enabled = _playlist.Items.Count > _playlist.SelectedItems.Count ;
			clearAllElement.Enabled = _playlist.Items.Count > 0 ;

			int cnt = _playlist.SelectedItems.Count ;

			removeElement.Enabled = cnt > 0 ;


			// With no selection the Remove text keeps whatever it was last set to.
			if( cnt == 1 )
			{
				removeElement.Text = "&Remove Track" ;

				PlaylistItem pi = (PlaylistItem)( _playlist.SelectedItems[0] as GItem ).Tag ;
				
				if( ( pi.Artist != null ) && pi.Artist.Length > 0 )
				{
					viewArtistInfo.Enabled = true ;
				}
				findElement.Enabled = ( pi.Available && pi.ParentFolderID.IsValid ) ;
				
			}
			else if( cnt > 1 )
			{
				removeElement.Text = "&Remove Tracks" ;
			}
			if( cnt > 0 )
			{
				int top = _playlist.Items.IndexOf( _playlist.SelectedItems[0] as GItem ) ;

				if( top > 0 )
				{
					moveUpElement.Enabled = true ;
				}
				if( _playlist.Items.IndexOf( _playlist.SelectedItems[ cnt - 1 ] as GItem ) < ( _playlist.Items.Count - 1 ) )
				{
					moveDownElement.Enabled = true ;
				}
			}
			}
			catch( Exception )
			{}
		}

		/// <summary>
		/// Backspace and Delete both remove the selected rows.
		/// </summary>
		private void _playlist_KeyUp(object sender, KeyEventArgs e)
		{
			switch( e.KeyCode )
			{
				case Keys.Back:
				case Keys.Delete :
				{
					RemoveSelectedTracks() ;
					break ;
				}
			}
		}

		private void OnSelectAll( object sender, EventArgs e )
		{
			_playlist.SelectAll();
		}

		/// <summary>
		/// The cleared, empty list is also saved, so the stored playlist becomes empty.
		/// </summary>
		private void OnClearAll( object sender, EventArgs e )
		{
			_idxCurrTrack = NULL_TRACK ;
			_player.controls.stop() ;
			_playlist.Clear();
			Save () ;
		}

		private void menu_Popup(object sender, System.EventArgs e)
		{
			EnableMenuItems() ;
		}

		/// <summary>
		/// On login, restores the list's view state from the user's settings. On logout, stores the
		/// current view state into that user's settings. This runs alongside
		/// app_LocalUserLoginEvent, in the order the two handlers were subscribed.
		/// </summary>
		private void AppInstance_LocalUserLoginEvent( object sender, App.LocalUserLoginEventArgs args )
		{
			if( args.Login)
			{
				_playlist.SetStateString( App.AppInstance.CurrentUserSetting.PlayerStateString, true ) ;
			}
			else
			{
				if( args.User != null )
				{
					UserSettings us = App.AppInstance.SharingManager.HostSettings.GetUserSettings( args.User ) ;
					if( us != null )
					{
						us.PlayerStateString = _playlist.GetStateString() ;
					}
				}
			}
		}
	}
}
