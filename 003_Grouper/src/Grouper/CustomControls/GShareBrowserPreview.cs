/*
 * Shows a preview of a single browse item (a folder, a shared file or a remote file). It shows an
 * icon, image thumbnail or video panel, a context-dependent action link, and a "View on the Web"
 * link that appears only while the public membership reports the item as uploaded. SetItem is the
 * central entry point: it rebuilds all visible state from the item, its local path and any
 * matching download. Browse-manager, group, login and download events either call ItemInvalid to
 * drop the item or re-run SetItem to refresh. Image providers are created lazily and answer
 * asynchronously, and each answer is matched against the current request key so late images are
 * ignored. Every handler hooked in the constructor or on login is unhooked in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Resources;
using BriraRex.Core;
using BriraRex.Browsing;
using BriraRex.Forms;
using Grouper.Network;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	public class GShareBrowserPreview : UIBaseControl, ISmartTipClientMoved
	{
		private GFileIconPanel iconPanel;
		private TextRegion link1;
		private System.Windows.Forms.Panel downloadArea;
		/// <summary>
		/// Container for link1 (added in the constructor). Its ElementClicked goes to
		/// OnLinkOneClicked, and SetItem sets its text per item type and download state.
		/// </summary>
		private GUIElement actionElement;
		/// <summary>
		/// SetItem hides this element in every branch.
		/// </summary>
		private GUIElement moreElement;
		private TextRegion webLink;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Download list of the logged-in user, hooked for progress and status events; null while
		/// nobody is logged in.
		/// </summary>
		protected UserDownloads _downloads;
		/// <summary>
		/// Disk path of the previewed file when it is a local shared file or a remote file whose
		/// download exists on disk; null otherwise. A non-null value selects the local preview and
		/// the Open/Play action.
		/// </summary>
		protected string localPath;
		/// <summary>
		/// Download record matching the item's ID. It is set to null when the remote file already
		/// exists locally, so the item is then treated as local and no progress bar is painted.
		/// </summary>
		protected UserDownload userDownload;
		protected PublicMembership publicMembership;
		protected IBrowseItem item;
		/// <summary>
		/// Key handed to the shared-file image provider. Each remote preview replaces it, so
		/// callbacks for an earlier request fail the identity check in sfip_OnImageReady.
		/// </summary>
		protected GItem fakeGItem;

		protected SharedFileImageProvider sfip;
		protected LocalFileImageProvider lfip;
		protected GSimpleVideoControl videoPanel;
		protected BitmapPanel imagePanel;
		
		public GShareBrowserPreview()
		{			
			App.FixFPU();

			// Double Buffering
			SetStyle( ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.SupportsTransparentBackColor, true );

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			if( DesignMode )
				return;

			// Each subscription here has a matching removal in Dispose; add or remove them in
			// pairs.
			App.BrowseMgr.ItemsRemovedEvent += new BrowseManager.OnItemsRemovedHandler( this.BrowseMgr_ItemsRemovedEvent );
			App.BrowseMgr.UpdateFolderEvent += new BrowseManager.OnUpdateFolderHandler( this.BrowseMgr_UpdateFolderEvent );
			App.AppInstance.GroupDeletedEvent += new GroupDeletedEventHandler( this.GroupDeletedEvent );
			App.AppInstance.UserLeaveGroupEvent += new UserLeaveGroupEventHandler( this.UserLeaveGroupEvent );
			App.AppInstance.UserStatusChangedEvent += new UserStatusChangedEventHandler( this.UserStatusChangedEvent );
			App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler( this.AppInstance_LocalUserLoginEvent );
			
			// Set up the user downloads for the already logged in users.
			if( App.AppInstance.CurrentUser != null )
			{
				// Runs the login handler by hand for a user already logged in, so _downloads is
				// hooked at once rather than on the next login.
				App.LocalUserLoginEventArgs args = new App.LocalUserLoginEventArgs( App.AppInstance.CurrentUser, true, false );
				this.AppInstance_LocalUserLoginEvent( this, args );
			}
			
			actionElement.AddControl( link1 );
		}

		/// <summary>
		/// Builds the control through the default constructor, then previews the given item.
		/// </summary>
		public GShareBrowserPreview( IBrowseItem i, PublicMembership pm )
			: this()
		{
			SetItem( i, pm );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();

			// Unhooking from the application-wide managers is required, because their events would
			// otherwise keep referencing this control after it is disposed.
			if( disposing && !DesignMode )
			{
				App.BrowseMgr.ItemsRemovedEvent -= new BrowseManager.OnItemsRemovedHandler( this.BrowseMgr_ItemsRemovedEvent );
				App.BrowseMgr.UpdateFolderEvent -= new BrowseManager.OnUpdateFolderHandler( this.BrowseMgr_UpdateFolderEvent );
				App.AppInstance.GroupDeletedEvent -= new GroupDeletedEventHandler( this.GroupDeletedEvent );
				App.AppInstance.UserLeaveGroupEvent -= new UserLeaveGroupEventHandler( this.UserLeaveGroupEvent );
				App.AppInstance.UserStatusChangedEvent -= new UserStatusChangedEventHandler( this.UserStatusChangedEvent );
				App.AppInstance.LocalUserLoginEvent -= new App.LocalUserLoginEventHandler( this.AppInstance_LocalUserLoginEvent );
				
				if( _downloads != null )
				{
					_downloads.DownloadBytesEvent -= new UserDownloads.DownloadEventHandler( _downloads_DownloadBytesEvent );
					_downloads.DownloadStatusChangedEvent -= new UserDownloads.DownloadEventHandler( _downloads_DownloadStatusChangedEvent );
					_downloads.DownloadAddedEvent -= new UserDownloads.DownloadEventHandler( _downloads_DownloadAddedEvent );
					_downloads.DownloadRemovedEvent -= new UserDownloads.DownloadEventHandler( _downloads_DownloadRemovedEvent );
					_downloads = null;
				}

				// The image-ready handler is removed before disposing the provider so no late
				// callback reaches this control.
				if( lfip != null )
				{
					lfip.OnImageReady -= new LocalFileImageProvider.ImageReadyDelegate( lfip_OnImageReady );
					lfip.Dispose();
					lfip = null;
				}

				if( sfip != null )
				{
					sfip.OnImageReady -= new SharedFileImageProvider.ImageReadyDelegate( sfip_OnImageReady );
					sfip.Dispose();
					sfip = null;
				}
			}
			
			base.Dispose( disposing );
		}

		/// <summary>
		/// Re-evaluates web-link visibility when the item's parent folder is refreshed, since the
		/// upload status may have changed. Calls from other threads are re-posted to the UI thread
		/// first.
		/// </summary>
		private void BrowseMgr_UpdateFolderEvent( IBrowseFolder folder, bool fSort )
		{
			if( this.InvokeRequired )
			{
				object[] args = new object[] { folder, fSort };
				this.BeginInvoke( new BrowseManager.OnUpdateFolderHandler( this.BrowseMgr_UpdateFolderEvent ), args );
				return;
			}

			if( folder == null || item == null )
				return;

			// Update the web link visible status.
			if( item.ParentFolder == folder && publicMembership != null )			
				webLink.Visible = publicMembership.GetUploadStatus( item as Grouper.Sharing.SharedItem ) == PublicMembership.UploadStatus.Uploaded;			
		}

		/// <summary>
		/// Removes both links and lets the preview take their space. Example with the designer
		/// layout (icon 0–200, download strip top 205 height 9, client height 260): spacing = 205 −
		/// 200 = 5, strip top becomes 260 − 9 = 251, icon height becomes 251 − 5 − 0 = 246.
		/// </summary>
		public void HideLinks()
		{
			actionElement.RemoveControl( link1 );
			// Focus is moved to this control before each link is removed so keyboard focus does
			// not stay on a control that leaves the form.
			if (link1.ContainsFocus)
				Focus();

			Controls.Remove( link1 );
			if ( webLink.ContainsFocus )
				Focus();
			Controls.Remove( webLink );

			int spacing = downloadArea.Top - iconPanel.Bottom;
			downloadArea.Top = ClientRectangle.Height - downloadArea.Height;
			iconPanel.Height = downloadArea.Top - spacing - iconPanel.Top;
		}

		public void AddActionControl( Control c )
		{
			actionElement.AddControl( c );
		}

		/// <summary>
		/// Drops an item that is no longer valid: when hosted in a GSmartTip the whole tip is
		/// closed, otherwise the preview is cleared.
		/// </summary>
		protected void ItemInvalid()
		{
			Control c = TopLevelControl;
			if( c  != null && c is GSmartTip )
				( c as GSmartTip ).Close();
			else
				SetItem( null, null );
		}

		/// <summary>
		/// A null user or a logout clears the preview and detaches the download list. A login
		/// attaches the new user's download list so progress and status changes refresh the
		/// preview.
		/// </summary>
		private void AppInstance_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
		{
			if ( args.User == null || !args.Login )
			{
				SetItem( null, null );

				// Unhook all the download event handlers used to sync downloads menu downloads to 
				// control display.
				if ( _downloads != null )
				{
					_downloads.DownloadBytesEvent -= new UserDownloads.DownloadEventHandler( _downloads_DownloadBytesEvent );
					_downloads.DownloadStatusChangedEvent -= new UserDownloads.DownloadEventHandler( _downloads_DownloadStatusChangedEvent );
					_downloads.DownloadAddedEvent -= new UserDownloads.DownloadEventHandler( _downloads_DownloadAddedEvent );
					_downloads.DownloadRemovedEvent -= new UserDownloads.DownloadEventHandler( _downloads_DownloadRemovedEvent );
					_downloads = null;
				}
			}
			else
			{
				// set up downloads
				_downloads = App.SharingMgr.GetDownloads( args.User );
				_downloads.DownloadBytesEvent += new UserDownloads.DownloadEventHandler( _downloads_DownloadBytesEvent );
				_downloads.DownloadStatusChangedEvent += new UserDownloads.DownloadEventHandler( _downloads_DownloadStatusChangedEvent );
				_downloads.DownloadAddedEvent += new UserDownloads.DownloadEventHandler( _downloads_DownloadAddedEvent );
				_downloads.DownloadRemovedEvent += new UserDownloads.DownloadEventHandler( _downloads_DownloadRemovedEvent );
			}
		}

		private void UserStatusChangedEvent(object sender, Grouper.Network.User user, Grouper.Network.Group group, bool fLogin)
		{
			if ( item == null )
				return;

			// Login events are signaled on a per network basis.  If a user logs out of any networks it
			// will occur here for each network.  That's why we check the presence of the item
			// rather than the login state of the user.
			if ( !fLogin && item.Owner == user )
				ItemInvalid();
		}

		/// <summary>
		/// Checks run in order: owner left, no current user, current user no longer listed in the
		/// group. Reaching the end means the current user is not a member, so the item is dropped.
		/// </summary>
		private void UserLeaveGroupEvent(object sender, Grouper.Network.User user, Grouper.Network.Group group)
		{
			if ( item == null )
				return;
            
			// If the owner of the item left, we invalidate.
			if ( user == item.Owner )
			{
				ItemInvalid();
				return;
			}

			// If for some reason our current user is invalid then invalidate the view.
			if ( App.AppInstance.CurrentUser == null )
			{
				ItemInvalid();
				return;
			}

			// Keep the item only while the current user is still a member of the group.
			foreach ( Grouper.Network.User u in group.Users )
				if (App.AppInstance.CurrentUser == u )
					return;

			ItemInvalid();
		}

		private void GroupDeletedEvent(object sender, Grouper.Network.Group group)
		{
			if ( item == null )
				return;

			if ( group == item.Group )
				ItemInvalid();
		}

		/// <summary>
		/// Two passes over the removed items. The first invalidates the item when any removed
		/// folder contains it according to IsDescendantOf. The second invalidates it when the item
		/// itself was removed. Non-folder entries are skipped in the first pass.
		/// </summary>
		private void BrowseMgr_ItemsRemovedEvent( System.Collections.ICollection rgItemsRemoved )
		{
			if ( item == null || rgItemsRemoved == null )
				return;
            		
			IBrowseFolder parentFolder;
			foreach ( IBrowseItem i in rgItemsRemoved )
			{
				parentFolder = i as IBrowseFolder;
				if ( parentFolder == null )
					continue;

				if ( item.IsDescendantOf( parentFolder ) )
				{
					ItemInvalid();
					return;
				}
			}

			foreach( IBrowseItem i in rgItemsRemoved )
			{
				if ( item == i )
				{
					ItemInvalid();
					return;
				}
			}

		}		

		public IBrowseItem Item
		{
			get{ return item; }
		}

		/// <summary>
		/// Rebuilds the whole display from the item. A null item hides every panel and link and
		/// forgets localPath and userDownload. It is re-run by the download handlers whenever the
		/// matching download starts, changes, completes or is removed.
		/// </summary>
		public void SetItem( IBrowseItem i, PublicMembership pm )
		{	
			item = i;
			this.publicMembership = pm;

			if( item == null )
			{
				actionElement.Visible = moreElement.Visible = false;
				webLink.Visible = false;
				localPath = null;
				userDownload = null;
				iconPanel.Visible = false;

				if( imagePanel != null )
				{
					imagePanel.ClearPicture( true );
					imagePanel.Visible = false;
				}
				if( videoPanel != null )
				{
					videoPanel.LocalPath = null;
					videoPanel.Visible = false;
				}
			}
			else
			{
				this.Text = item.Name;
				// The cast yields null for items that are not SharedItem.
				webLink.Visible = publicMembership != null && publicMembership.GetUploadStatus(item as Grouper.Sharing.SharedItem ) == PublicMembership.UploadStatus.Uploaded;
					
				bool fIsFolder = item is IBrowseFolder;
				bool fIsAudioFile = item is SharedAudioFile || item is RemoteAudioFile;

				bool fIsVideo = false;
				// Text was just set to item.Name. A QuickTime file counts as video only when
				// QuickTime is available, so otherwise it falls through to the image/icon path.
				if( Grouper.Sharing.Utils.ThumbnailCreator.IsQuickTimeFile( Text ) && !UIUtility.Singleton.QTAvailable )
					fIsVideo = false;
				else
					fIsVideo = Grouper.Sharing.Utils.ThumbnailCreator.IsVideoFile( item.Name );

				bool fIsImage = Grouper.Sharing.Utils.ThumbnailCreator.IsImageFile( item.Name );					
				
				localPath = null;
				// Looked up before choosing the preview, because a completed remote download with
				// a file on disk turns the item into a local preview below.
				userDownload = App.AppInstance.Downloads.GetDownload( item.ID );
				
				// Folders show a fixed bitmap. Container items use the local icon; remote folders
				// use the online or offline icon depending on whether the owner's host is online
				// in the item's group.
				if( fIsFolder )
				{
					if( item is ContainerItem )
						ShowImagePanel( Resources.Manager.GetBitmap( "EbtnLocal32.png" ) );
					else
					{
						User owner = item.Owner;
						Group group = item.Group;
						if( owner != null && group != null )
						{
							if( owner.Host.IsOnlineIn( group ) )
								ShowImagePanel( Resources.Manager.GetBitmap( "EbtnRemote32.png" ) );
							else
								ShowImagePanel( Resources.Manager.GetBitmap( "EbtnRemote32Offline.png" ) );
						}
					}
				}
				else
				{
					if( item is SharedItem )
						localPath = ( item as SharedFile ).LocalPath;
					else if( item is RemoteFile && userDownload != null && userDownload.LocalFileExists )
					{
						localPath = userDownload.LocalPath;
						userDownload = null;
					}

					// Without a local copy the file icon is shown. Images and videos then also
					// request a remote thumbnail.
					if( localPath == null )
					{
						ShowIconPanel( item.Name );
						if( fIsImage || fIsVideo )
							ShowRemoteImagePreview();
					}
					else
					{
						// Local videos go to the video panel. Everything else goes through the
						// local image provider, which leaves the file icon in place when it
						// produces no image.
						if( fIsVideo )
							ShowVideoPanel( localPath );
						else
						{
							// Show local preview.
							ShowLocalImagePreview( localPath );
						}
					}
				}

				// Action label precedence: folder, audio, local copy, unfinished download, then
				// Download. Example: a remote audio file with a half-finished download shows "Play
				// Audio File", not "Cancel Download".
				if ( fIsFolder )
				{	
					actionElement.Text = "Browser Folder";
					actionElement.Visible = true;
					moreElement.Visible = false;
				}
				else if ( fIsAudioFile )
				{
					actionElement.Text = "Play Audio File";
					actionElement.Visible = true;
					moreElement.Visible = false;
				}
				else if ( localPath != null )
				{
					actionElement.Text = fIsVideo ? "Play" : "Open";
					actionElement.Visible = true;
					moreElement.Visible = false;
				}
				else if ( userDownload != null && !userDownload.IsCompleted )
				{
					actionElement.Text = "Cancel Download";
					actionElement.Visible = true;
					moreElement.Visible = false;
				}
				else
				{
					actionElement.Text = "Download";
					actionElement.Visible = true;
					moreElement.Visible = false;
				}
			}
			
			// Repaints so the download progress strip in OnPaint reflects the new userDownload.
			Invalidate();
		}

		/// <summary>
		/// The upload status is checked again at click time rather than relying on the link's
		/// visibility.
		/// </summary>
		private void OnWebViewClicked(object sender, EventArgs e)
		{
			if( publicMembership == null )
				return;
			
			// Go to the item detail page.
			if( publicMembership.GetUploadStatus( item as Grouper.Sharing.SharedItem ) != PublicMembership.UploadStatus.Uploaded )
				return;

			App.AppInstance.Commands.ShowWebMediaDetailsExternal( item );
		}

		/// <summary>
		/// Follows the same precedence as the label chosen in SetItem. Open, Play and Download all
		/// end in item.Activate.
		/// </summary>
		private void OnLinkOneClicked(object sender, EventArgs e)
		{
			bool fIsFolder = item is IBrowseFolder;
			bool fIsAudioFile = item is SharedAudioFile || item is RemoteAudioFile;

			if ( fIsFolder )				
				App.AppInstance.PrimaryWindow.BrowseGroupUserFolder( item.Group, item.Owner, item as IBrowseFolder );
			else if ( fIsAudioFile )
			{
				App.AppInstance.Commands.ShowMediaPlayer( Rectangle.Empty );
				App.AppInstance.Commands.PlayMusicItem( item as IMusicItem );
			}
			else if ( userDownload != null && !userDownload.IsCompleted )
				 userDownload.Cancel( true );
			else
				item.Activate( null, null, true, false );
		}
		
		protected void ConvertToFloat()
		{
			if ( TopLevelControl is GSmartTip )
				( TopLevelControl as GSmartTip ).ConvertToFloater();
		}

		/// <summary>
		/// The file icon stays visible as a placeholder until a thumbnail is ready. ClearAll drops
		/// earlier requests, and a fresh fakeGItem marks this request. An id of -1 means no image
		/// is available yet, and the image then arrives through sfip_OnImageReady. Otherwise a
		/// clone of the current image is shown.
		/// </summary>
		protected void ShowRemoteImagePreview()
		{
			ShowIconPanel( item.Name );

			if( sfip == null )
			{
				sfip = new SharedFileImageProvider();
				sfip.OnImageReady += new SharedFileImageProvider.ImageReadyDelegate( sfip_OnImageReady );
			}
			sfip.ClearAll();

			// Need to use a fake item because images from SharedFile are downloaded using 
			// the ItemID and Name only.
			fakeGItem = new GItem();
			fakeGItem.Visible = true;
			fakeGItem.Index = 0;

			int id = sfip.Add( item.ID, item.Name, fakeGItem );
			if ( id != -1 )
				ShowImagePanel( sfip.GetImage( id, RotateFlipType.RotateNoneFlipNone ).Clone() as Image );
		}

		/// <summary>
		/// Returns early if the control is disposed. Otherwise the call is re-posted to the UI
		/// thread, and only an image for the current fakeGItem is shown.
		/// </summary>
		private void sfip_OnImageReady( int index, GItem gitem )
		{
			if( IsDisposed || Disposing )
				return;
			
			if( this.InvokeRequired )
			{
				object[] args = new object[] { index, gitem };
				this.BeginInvoke( new SharedFileImageProvider.ImageReadyDelegate( this.sfip_OnImageReady ), args );
				return;
			}

			if( fakeGItem == gitem )
				ShowImagePanel( sfip.GetImage( index, RotateFlipType.RotateNoneFlipNone ).Clone() as Image );
		}
		
		/// <summary>
		/// The provider is created once with a maximum image size of 800 and reused. Requests are
		/// keyed by the current item, so lfip_OnImageReady can reject results for an earlier item.
		/// </summary>
		protected void ShowLocalImagePreview( string f )
		{
			ShowIconPanel( f );

			if( lfip == null )
			{
				lfip = new LocalFileImageProvider();
				lfip.MaxImageSize = 800;
				lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate( lfip_OnImageReady );
			}
			lfip.ClearAll();

			int id = lfip.Add( f, item );
			if ( id != -1 )
				ShowImagePanel( lfip.GetImage( id, RotateFlipType.RotateNoneFlipNone ) );
		}

		/// <summary>
		/// Unlike the other handlers this one marshals with Invoke, so the provider's calling
		/// thread waits until the UI thread has handled the image.
		/// </summary>
		private void lfip_OnImageReady( int index, object key )
		{
			if( IsDisposed || Disposing )
				return;

			if( this.InvokeRequired )
			{
				object[] args = new object[] { index, key };
				this.Invoke( new LocalFileImageProvider.ImageReadyDelegate( this.lfip_OnImageReady ), args );
				return;
			}

			if( key == item )
				ShowImagePanel( lfip.GetImage( index, RotateFlipType.RotateNoneFlipNone ) );
		}

		/// <summary>
		/// The video panel is shown on top, and the icon and image panels are hidden so only one
		/// preview is visible.
		/// </summary>
		protected void ShowVideoPanel( string f )
		{
			CreateVideoPanel();
			videoPanel.Visible = true;
			videoPanel.BringToFront();
			videoPanel.LocalPath = f;

			iconPanel.Visible = false;
			if( imagePanel != null )
				imagePanel.Visible = false;
		}

		#region ISmartTipClientMoved Members

		/// <summary>
		/// Passes form moves from the hosting smart tip to the video panel, if one was created.
		/// </summary>
		public void FormMoved()
		{
			if( videoPanel != null )
				videoPanel.FormMoved();
		}

		#endregion

		/// <summary>
		/// The icon, image and video panels overlap, so showing one means hiding the others.
		/// </summary>
		protected void ShowIconPanel( string f )
		{
			iconPanel.BringToFront();
			iconPanel.Visible = true;
			if ( imagePanel != null )
				imagePanel.Visible = false;
			if ( videoPanel != null )						
				videoPanel.Visible = false;
			
			iconPanel.FileName = f;
		}

		/// <summary>
		/// Created on first use with the icon panel's bounds, anchor and back color, so it overlays
		/// the icon panel exactly and resizes with it.
		/// </summary>
		protected void CreateVideoPanel()
		{
			if( videoPanel == null )
			{
				videoPanel = new GSimpleVideoControl();
				videoPanel.Bounds = iconPanel.Bounds;
				videoPanel.Anchor = iconPanel.Anchor;
				videoPanel.BackColor = iconPanel.BackColor;
				Controls.Add( videoPanel );
			}
		}

		/// <summary>
		/// Created on first use and laid over the icon panel in the same way as the video panel.
		/// </summary>
		protected void CreateImagePanel()
		{
			if( imagePanel == null )
			{
				imagePanel = new BitmapPanel();
				imagePanel.Bounds = iconPanel.Bounds;
				imagePanel.Anchor = iconPanel.Anchor;
				imagePanel.BackColor = iconPanel.BackColor;
				Controls.Add( imagePanel );
			}
		}

		/// <summary>
		/// Small images are centered and larger ones scaled to fit. Example in a 200×200 client
		/// area: a 64×64 image is centered, and an 800×600 image is scaled.
		/// </summary>
		protected void ShowImagePanel( Image i )
		{
			CreateImagePanel();
				
			imagePanel.SetPicture( i );
			if( i.Width <= imagePanel.ClientRectangle.Width && i.Height <= imagePanel.ClientRectangle.Height )
				imagePanel.ImageMode = BitmapPanel.ImageModes.Centered;
			else
				imagePanel.ImageMode = BitmapPanel.ImageModes.Scaled;

			imagePanel.SetPicture( i );
			imagePanel.Visible = true;
			imagePanel.BringToFront();
			iconPanel.Visible = false;
		}

		/// <summary>
		/// The download strip is a hidden panel, so the progress bar is painted here over its
		/// bounds. It is painted only while the download is between 0 and 100 percent and the clip
		/// touches the strip. Example: bounds (0,205,200,9) inflate by −1 to (1,206,198,7).
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint( e );

			if( userDownload != null && UIUtility.Singleton.Intersects( e.ClipRectangle, downloadArea.Bounds ) )
			{
				if( userDownload.PercentDone > 0 && userDownload.PercentDone < 100 )
				{
					Rectangle r = downloadArea.Bounds;
					r = Rectangle.Inflate( r, -1, -1 );
					GShareBrowser.PaintProgress( e, userDownload.PercentDone, r, userDownload.ConnectionType );
				}
			}
		}

		/// <summary>
		/// Progress updates repaint only the strip. On completion a full SetItem runs so the
		/// preview switches to the local file and its action changes.
		/// </summary>
		private void _downloads_DownloadBytesEvent(UserDownload dl)
		{
			// Event comes from an external thread.
			if( this.InvokeRequired )
			{
				object[] args = new object[] { dl };
				this.BeginInvoke( new UserDownloads.DownloadEventHandler( this._downloads_DownloadBytesEvent ), args );
				return;
			}


			if ( item == null )
				// Nothing to update if no item is shown.
				return;

			if ( userDownload == dl )
			{
				if ( dl.IsCompleted )
					SetItem( item, publicMembership );
				else
					Invalidate( downloadArea.Bounds );
			}
		}

		/// <summary>
		/// Only the download shown for the current item triggers a rebuild.
		/// </summary>
		private void _downloads_DownloadStatusChangedEvent(UserDownload dl)
		{
			// Event comes from an external thread.
			if( this.InvokeRequired )
			{
				object[] args = new object[] { dl };
				this.BeginInvoke( new UserDownloads.DownloadEventHandler( this._downloads_DownloadStatusChangedEvent ), args );
				return;
			}


			if ( item == null || userDownload != dl )
				return;

			SetItem( item, publicMembership );
		}

		/// <summary>
		/// Matches by file ID because userDownload is null before the download exists. The SetItem
		/// call then finds the new download through GetDownload.
		/// </summary>
		private void _downloads_DownloadAddedEvent(UserDownload dl)
		{
			// Event comes from an external thread.
			if( this.InvokeRequired )
			{
				object[] args = new object[] { dl };
				this.BeginInvoke( new UserDownloads.DownloadEventHandler( this._downloads_DownloadAddedEvent ), args );
				return;
			}


			if ( item == null || !(dl.FileID == item.ID) )
				return;

			SetItem( item, publicMembership );
		}

		/// <summary>
		/// When the shown download disappears, SetItem rebuilds without it, so the action falls
		/// back to Download or Open.
		/// </summary>
		private void _downloads_DownloadRemovedEvent(UserDownload dl)
		{
			// Event comes from an external thread.
			if( this.InvokeRequired )
			{
				object[] args = new object[] { dl };
				this.BeginInvoke( new UserDownloads.DownloadEventHandler( this._downloads_DownloadRemovedEvent ), args );
				return;
			}


			if ( item == null || dl != userDownload )
				return;

			SetItem( item, publicMembership );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			iconPanel = new GFileIconPanel();
			link1 = new TextRegion();
			webLink = new TextRegion();
			downloadArea = new System.Windows.Forms.Panel();
			actionElement = new Grouper.CustomControls.GUIElement();
			moreElement = new Grouper.CustomControls.GUIElement();
			SuspendLayout();
			// 
			// iconPanel
			// 
			iconPanel.Anchor = ( (AnchorStyles)( ( ( AnchorStyles.Top | AnchorStyles.Bottom )
				| AnchorStyles.Left )
				| AnchorStyles.Right ) );
			iconPanel.BackColor = System.Drawing.Color.Transparent;
			iconPanel.FileName = "";
			iconPanel.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			iconPanel.Location = new System.Drawing.Point( 0, 0 );
			iconPanel.Name = "iconPanel";
			iconPanel.Size = new System.Drawing.Size( 200, 200 );
			iconPanel.TabIndex = 0;
			iconPanel.Text = "";
			// 
			// link1
			// 
			link1.Anchor = ( (AnchorStyles)( ( AnchorStyles.Bottom | AnchorStyles.Left )
				| AnchorStyles.Right ) );
			link1.BackColor = System.Drawing.Color.Transparent;
			link1.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			link1.HAlign = System.Drawing.StringAlignment.Near;
			link1.HoverFont = null;
			link1.ImageBorder = 2;
			link1.ImageSize = new System.Drawing.Size( 0, 0 );
			link1.Location = new System.Drawing.Point( 0, 217 );
			link1.Name = "link1";
			link1.Size = new System.Drawing.Size( 200, 17 );
			link1.StringTrimming = System.Drawing.StringTrimming.None;
			link1.TabIndex = 3;
			link1.Text = "Link One ";
			link1.TextColorDisabled = System.Drawing.Color.FromArgb( ( (System.Byte)( 28 ) ), ( (System.Byte)( 49 ) ), ( (System.Byte)( 92 ) ) );
			link1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// webLink
			// 
			webLink.Anchor = ( (AnchorStyles)( ( AnchorStyles.Bottom | AnchorStyles.Left )
				| AnchorStyles.Right ) );
			webLink.BackColor = System.Drawing.Color.Transparent;
			webLink.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			webLink.HAlign = System.Drawing.StringAlignment.Near;
			webLink.HoverFont = null;
			webLink.ImageBorder = 2;
			webLink.ImageSize = new System.Drawing.Size( 0, 0 );
			webLink.Location = new System.Drawing.Point( 0, 239 );
			webLink.Name = "webLink";
			webLink.Size = new System.Drawing.Size( 200, 17 );
			webLink.StringTrimming = System.Drawing.StringTrimming.None;
			webLink.TabIndex = 4;
			webLink.Text = "View on the Web";
			webLink.TextColorDisabled = System.Drawing.Color.FromArgb( ( (System.Byte)( 28 ) ), ( (System.Byte)( 49 ) ), ( (System.Byte)( 92 ) ) );
			webLink.VAlign = System.Drawing.StringAlignment.Near;
			webLink.Click += new System.EventHandler( OnWebViewClicked );
			// 
			// downloadArea
			// 
			downloadArea.Anchor = ( (AnchorStyles)( ( AnchorStyles.Bottom | AnchorStyles.Left )
				| AnchorStyles.Right ) );
			downloadArea.Enabled = false;
			downloadArea.Location = new System.Drawing.Point( 0, 205 );
			downloadArea.Name = "downloadArea";
			downloadArea.Size = new System.Drawing.Size( 200, 9 );
			downloadArea.TabIndex = 6;
			downloadArea.Visible = false;
			// 
			// actionElement
			// 
			actionElement.Description = null;
			actionElement.DrawOnlyTextRegionIcon = false;
			actionElement.ImageBorder = 0;
			actionElement.Region = null;
			actionElement.RollOver = false;
			actionElement.Shortcut = System.Windows.Forms.Shortcut.None;
			actionElement.Tag = null;
			actionElement.Text = null;
			actionElement.TextRegionSize = new System.Drawing.Size( 0, 0 );
			actionElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate( OnLinkOneClicked );
			// 
			// moreElement
			// 
			moreElement.Description = null;
			moreElement.DrawOnlyTextRegionIcon = false;
			moreElement.ImageBorder = 0;
			moreElement.Region = null;
			moreElement.RollOver = false;
			moreElement.Shortcut = System.Windows.Forms.Shortcut.None;
			moreElement.Tag = null;
			moreElement.Text = null;
			moreElement.TextRegionSize = new System.Drawing.Size( 0, 0 );
			// 
			// GShareBrowserPreview
			// 
			BackColor = System.Drawing.Color.FromArgb( ( (System.Byte)( 247 ) ), ( (System.Byte)( 247 ) ), ( (System.Byte)( 247 ) ) );
			Controls.Add( downloadArea );
			Controls.Add( link1 );
			Controls.Add( iconPanel );
			Controls.Add( webLink );
			Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			Name = "GShareBrowserPreview";
			Size = new System.Drawing.Size( 200, 260 );
			ResumeLayout( false );

		}
		#endregion
	}
}
