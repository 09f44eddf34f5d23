/*
 * Shows a preview of one local shell item. Setting ShellItem resolves a path, which is the link
 * target for links and the item's own path otherwise, and then picks a display. Video files go to
 * a video panel. Other files go to a LocalFileImageProvider, and the icon panel is used when the
 * provider rejects the file. The image and video panels are created on first use with the icon
 * panel's bounds, and each Show method hides the other two panels. Images that finish loading
 * later arrive through OnImageReady, which is marshalled to the UI thread and dropped unless its
 * key is still the current item. A logout clears the preview, and Dispose unhooks both the login
 * event and the provider.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Grouper.Sharing;
using BriraRex.Core;
using Grouper.Sharing.Utils;
using BriraRex.Forms;

namespace Grouper.CustomControls{
	public class GLocalBrowserPreview : UIBaseControl
	{
		private Grouper.CustomControls.GFileIconPanel iconPanel;
		private Grouper.CustomControls.TextRegion link1;
		private Grouper.CustomControls.TextRegion moreLink;
		private System.Windows.Forms.Panel downloadArea;

		/// <summary>
		/// Holds link1 from the constructor onward, and its ElementClicked runs OnLinkOneClicked;
		/// SetItem changes its text for folders and files.
		/// </summary>
		private GUIElement actionElement;
		/// <summary>
		/// Holds moreLink; every branch of SetItem hides it.
		/// </summary>
		private GUIElement moreElement;
		
		public GShellItem ShellItem{
			get{
				return shellItem;
			}
			
			// Goes through SetItem, so assigning null clears every panel and hides the links.
			set{
				SetItem(value);
			}
		}
		
		protected GShellItem shellItem;

		/// <summary>
		/// Applied only when ShowImagePanel runs; changing it does not redraw a picture already
		/// shown.
		/// </summary>
		public RotateFlipType Rotation{
			get{return rotation;}
			set{rotation = value;}
		}
		protected RotateFlipType rotation = RotateFlipType.RotateNoneFlipNone;

		protected string localPath;
		protected GItem fakeGItem;

		/// <summary>
		/// Created by the first ShowLocalImagePreview and reused for later items; Dispose unhooks
		/// and releases it.
		/// </summary>
		protected LocalFileImageProvider lfip = null;
		protected GSimpleVideoControl videoPanel = null;
		protected BitmapPanel imagePanel = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GLocalBrowserPreview(){
			BriraRex.Core.App.FixFPU();
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// In design mode the app-wide login subscription and the element wiring are skipped.
			if(this.DesignMode)
				return;

			BriraRex.Core.App.AppInstance.LocalUserLoginEvent += new BriraRex.Core.App.LocalUserLoginEventHandler(this.AppInstance_LocalUserLoginEvent);

			// Replays the current login through the same handler so a control created after login
			// starts in the same state as one that saw the event.
			if(BriraRex.Core.App.AppInstance.CurrentUser != null){
				App.LocalUserLoginEventArgs args = new App.LocalUserLoginEventArgs(BriraRex.Core.App.AppInstance.CurrentUser, true, false);
				this.AppInstance_LocalUserLoginEvent(this, args);
			}

			actionElement.AddControl(link1);
			moreElement.AddControl(moreLink);
		}

		public GLocalBrowserPreview(GShellItem i) : this(){
			this.SetItem(i);
		}

		/// <summary>
		/// The login handler is removed before the provider is released, so neither can call back
		/// into a disposed control.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if (disposing){
				if(!this.DesignMode){
					BriraRex.Core.App.AppInstance.LocalUserLoginEvent -= new BriraRex.Core.App.LocalUserLoginEventHandler(this.AppInstance_LocalUserLoginEvent);

					if(lfip != null){
						// The handler is removed before Dispose so a late image callback cannot
						// reach this control.
						lfip.OnImageReady -= new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
						lfip.Dispose();
						lfip = null;
					}
				}

				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Debug functions
		public void DebugPlayVideo(){
			if(videoPanel != null && videoPanel.Visible)
				videoPanel.DebugPlayVideo();
		}
		#endregion

		#region manage link controls
		/// <summary>
		/// Takes both links out of their elements and out of Controls, then moves downloadArea to
		/// the bottom edge and stretches iconPanel. With the designer sizes, deltaY = 200 - 205 =
		/// -5, downloadArea.Top becomes 260 - 9 = 251, and iconPanel.Height becomes 251 + 5 - 0 =
		/// 256.
		/// </summary>
		public void HideLinks(){
			// hide the actions
			actionElement.RemoveControl(link1);
			moreElement.RemoveControl(moreLink);
			
			// Focus is moved to this control first so it does not stay on a link that is about to
			// be removed.
			if(link1.ContainsFocus) this.Focus();
			Controls.Remove(link1);

			if(moreLink.ContainsFocus) this.Focus();
			Controls.Remove(moreLink);
			
			int deltaY = iconPanel.Bottom - downloadArea.Top;

			downloadArea.Top = ClientRectangle.Height - downloadArea.Height;

			iconPanel.Height = (downloadArea.Top - deltaY) - iconPanel.Top;
		}			
			
		public void AddActionControl(Control c){
			actionElement.AddControl(c);
		}

		#endregion

		#region local item delegate functions

		/// <summary>
		/// When the preview sits inside a GSmartTip, the whole tip is closed; otherwise only the
		/// preview is cleared.
		/// </summary>
		protected void ItemInvalid(){
			Control parent = this.TopLevelControl;

			if(parent != null && parent is GSmartTip){
				((GSmartTip)parent).Close();
			}
			else{
				SetItem(null);
			}
		}

		private void AppInstance_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args) {
			// Clears the preview on logout or when the event carries no user; a login with a user
			// leaves it unchanged.
			if(args.User == null || !args.Login)
				SetItem(null);
		}

		#endregion

		protected void SetItem(GShellItem si){
			shellItem = si;
			
			bool isFolder = false;
			bool isAudioFile = false;
			bool isVideoFile = false;

			if(shellItem == null){
				actionElement.Visible = moreElement.Visible = false;
				
				localPath = null;
				iconPanel.Visible = false;

				if(imagePanel != null){
					imagePanel.ClearPicture(true);
					imagePanel.Visible = false;
				}
                
                if(videoPanel != null){
                    videoPanel.LocalPath = null;
                    videoPanel.Visible = false;
                }
			}
			else{
				Text = shellItem.Name;
					
				// A link that points to a folder counts as a folder here because TargetFolder is
				// set.
				isFolder = shellItem.IsFolder || shellItem.TargetFolder != null;
				localPath = shellItem.IsLink ? shellItem.Target : shellItem.Path;

				isAudioFile = false;

				isVideoFile = false;
				
				// QuickTime files are treated as non-video when QuickTime is unavailable, so they
				// take the image and icon path instead.
				if(ThumbnailCreator.IsQuickTimeFile(localPath) && !UIUtility.Singleton.QTAvailable)
					isVideoFile = false;
				else
	                isVideoFile = ThumbnailCreator.IsVideoFile(localPath);

				bool testIsImageFile = ThumbnailCreator.IsImageFile(localPath);

				if(isVideoFile)
					ShowVideoPanel(localPath);
				else
					ShowLocalImagePreview(localPath);	
			
				// Only the caption differs between branches; the action element is always shown
				// and the more element is always hidden.
				if(isFolder){
					actionElement.Text = "Browser Folder";
					actionElement.Visible = true;
					moreElement.Visible = false;
				}
				else if(isAudioFile){
					actionElement.Text = "Play Audio File";
					actionElement.Visible = true;
					moreElement.Visible = false;
				}
				else{
					actionElement.Text = "Open";
					actionElement.Visible = true;
					moreElement.Visible = false;
				}
			}

			this.Invalidate();
		}

		/// <summary>
		/// Wired to both actionElement.ElementClicked and moreLink.Click. It tests only
		/// shellItem.IsFolder, so a link whose target is a folder goes to ActivateFileSystemItem
		/// with the resolved localPath.
		/// </summary>
		private void OnLinkOneClicked(object sender, EventArgs e) {
			if(shellItem.IsFolder){
				BriraRex.Core.App.AppInstance.Commands.ExplorerFolder(localPath);				
			}
			else{
				BriraRex.Core.App.AppInstance.Commands.ActivateFileSystemItem(localPath);
			}
		}

		protected void ConvertToFloat(){
			// Does nothing unless the top-level control is a GSmartTip.
			if(TopLevelControl is BriraRex.Forms.GSmartTip){
				((GSmartTip)TopLevelControl).ConvertToFloater();
			}
		}
		#region handle local image loading

		protected void ShowLocalImagePreview(string f){
			if(lfip == null){
				lfip = new LocalFileImageProvider();
				lfip.MaxImageSize = 800;
				lfip.RenderQuality = LocalFileImageProvider.RenderQualityTypes.Highest;
				lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
			}
			
			// Clearing first keeps only the current file in the provider, so the returned index
			// refers to it.
			lfip.ClearAll();
			int idx = lfip.Add(f, shellItem);
			
			// An index of -1 selects the icon panel. Any other index is shown at once and may be
			// replaced when lfip_OnImageReady fires for the same item.
			if(idx != -1){
				ShowImagePanel(lfip.GetImage(idx, RotateFlipType.RotateNoneFlipNone));
			}
			else{
				ShowIconPanel(f);
			}
		}
		
		private void lfip_OnImageReady(int index, object key) {
			// Callbacks from another thread are re-posted with BeginInvoke so panel changes happen
			// on the UI thread.
			if(this.InvokeRequired){
				LocalFileImageProvider.ImageReadyDelegate d = new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
				this.BeginInvoke(d, new object[]{index, key});
				return;
			}

			// This is a reference comparison with the item passed to Add, so a result for an item
			// that has since been replaced is ignored.
			if(key == shellItem)
				ShowImagePanel(lfip.GetImage(index, RotateFlipType.RotateNoneFlipNone));
		}

		#endregion
		#region panel display/create functions

		protected void ShowVideoPanel(string f){
			CreateVideoPanel();
			videoPanel.Visible = true;
			videoPanel.BringToFront();
			videoPanel.LocalPath = f;
			
			iconPanel.Visible = false;

			if(imagePanel != null)
				imagePanel.Visible = false;
		}

		protected void ShowIconPanel(string f){
			iconPanel.BringToFront();
			iconPanel.Visible = true;
			
			if(imagePanel != null)
				imagePanel.Visible = false;
			
			if(videoPanel != null)
				videoPanel.Visible = false;

			iconPanel.FileName = f;
		}

		/// <summary>
		/// Copying the icon panel's bounds, anchor and colour makes the video panel fill the same
		/// area and resize with it.
		/// </summary>
		protected void CreateVideoPanel(){
			if(videoPanel == null){
				videoPanel = new GSimpleVideoControl();

				videoPanel.Bounds = iconPanel.Bounds;
				videoPanel.Anchor = iconPanel.Anchor;
				videoPanel.BackColor = iconPanel.BackColor;
	
				Controls.Add(videoPanel);
			}
		}

		/// <summary>
		/// Made the same way as the video panel so all three panels overlap exactly.
		/// </summary>
		protected void CreateImagePanel(){
			if(imagePanel == null){
				imagePanel = new Grouper.CustomControls.BitmapPanel();
				imagePanel.Bounds = iconPanel.Bounds;
				imagePanel.Anchor = iconPanel.Anchor;
				imagePanel.BackColor = iconPanel.BackColor;
	
				Controls.Add(imagePanel);
			}
		}

		protected void ShowImagePanel(Image i){
			CreateImagePanel();

			// The rotated clone replaces the original, and the passed image is disposed, so
			// callers must not use it afterwards.
			if(this.Rotation != RotateFlipType.RotateNoneFlipNone){
				Image n = i.Clone() as Image;
				n.RotateFlip(this.Rotation);
				i.Dispose();
				i = n;
			}
			
			imagePanel.SetPicture(i);
			// An image that fits is centered, and a larger one is scaled. With a 200x200 panel, a
			// 150x100 image is centered and an 800x600 image is scaled.
			if(i.Width <= imagePanel.ClientRectangle.Width && i.Height <= imagePanel.ClientRectangle.Height)
				imagePanel.ImageMode = BitmapPanel.ImageModes.Centered;
			else
				imagePanel.ImageMode = BitmapPanel.ImageModes.Scaled;
			
			imagePanel.SetPicture(i);
			imagePanel.Visible = true;
			imagePanel.BringToFront();
			iconPanel.Visible = false;

			if(videoPanel != null){
				videoPanel.LocalPath = null;
				videoPanel.Visible = false;
			}
		}

		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.iconPanel = new Grouper.CustomControls.GFileIconPanel();
			this.link1 = new Grouper.CustomControls.TextRegion();
			this.moreLink = new Grouper.CustomControls.TextRegion();
			this.downloadArea = new System.Windows.Forms.Panel();
			this.actionElement = new Grouper.CustomControls.GUIElement();
			this.moreElement = new Grouper.CustomControls.GUIElement();
			this.SuspendLayout();
			// 
			// iconPanel
			// 
			this.iconPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.iconPanel.BackColor = System.Drawing.Color.Transparent;
			this.iconPanel.FileName = "";
			this.iconPanel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.iconPanel.Location = new System.Drawing.Point(0, 0);
			this.iconPanel.Name = "iconPanel";
			this.iconPanel.Size = new System.Drawing.Size(200, 200);
			this.iconPanel.TabIndex = 0;
			this.iconPanel.Text = "";
			// 
			// link1
			// 
			this.link1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.link1.BackColor = System.Drawing.Color.Transparent;
			this.link1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.link1.HAlign = System.Drawing.StringAlignment.Near;
			this.link1.HoverFont = null;
			this.link1.ImageBorder = 2;
			this.link1.ImageSize = new System.Drawing.Size(0, 0);
			this.link1.Location = new System.Drawing.Point(0, 217);
			this.link1.Name = "link1";
			this.link1.Size = new System.Drawing.Size(200, 17);
			this.link1.StringTrimming = System.Drawing.StringTrimming.None;
			this.link1.TabIndex = 3;
			this.link1.Text = "Link One ";
			this.link1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.link1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// moreLink
			// 
			this.moreLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.moreLink.BackColor = System.Drawing.Color.Transparent;
			this.moreLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.moreLink.HAlign = System.Drawing.StringAlignment.Near;
			this.moreLink.HoverFont = null;
			this.moreLink.ImageBorder = 2;
			this.moreLink.ImageSize = new System.Drawing.Size(0, 0);
			this.moreLink.Location = new System.Drawing.Point(0, 239);
			this.moreLink.Name = "moreLink";
			this.moreLink.Size = new System.Drawing.Size(200, 17);
			this.moreLink.StringTrimming = System.Drawing.StringTrimming.None;
			this.moreLink.TabIndex = 4;
			this.moreLink.Text = "More Options ...";
			this.moreLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.moreLink.VAlign = System.Drawing.StringAlignment.Near;
			this.moreLink.Click += new System.EventHandler(this.OnLinkOneClicked);
			// 
			// downloadArea
			// 
			this.downloadArea.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.downloadArea.Enabled = false;
			this.downloadArea.Location = new System.Drawing.Point(0, 205);
			this.downloadArea.Name = "downloadArea";
			this.downloadArea.Size = new System.Drawing.Size(200, 9);
			this.downloadArea.TabIndex = 6;
			this.downloadArea.Visible = false;
			// 
			// actionElement
			// 
			this.actionElement.Description = null;
			this.actionElement.DrawOnlyTextRegionIcon = false;
			this.actionElement.ImageBorder = 0;
			this.actionElement.Region = null;
			this.actionElement.RollOver = false;
			this.actionElement.Shortcut = System.Windows.Forms.Shortcut.None;
			this.actionElement.Tag = null;
			this.actionElement.Text = null;
			this.actionElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.actionElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnLinkOneClicked);
			// 
			// moreElement
			// 
			this.moreElement.Description = null;
			this.moreElement.DrawOnlyTextRegionIcon = false;
			this.moreElement.ImageBorder = 0;
			this.moreElement.Region = null;
			this.moreElement.RollOver = false;
			this.moreElement.Shortcut = System.Windows.Forms.Shortcut.None;
			this.moreElement.Tag = null;
			this.moreElement.Text = null;
			this.moreElement.TextRegionSize = new System.Drawing.Size(0, 0);
			// 
			// GLocalBrowserPreview
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.Controls.Add(this.downloadArea);
			this.Controls.Add(this.link1);
			this.Controls.Add(this.iconPanel);
			this.Controls.Add(this.moreLink);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "GLocalBrowserPreview";
			this.Size = new System.Drawing.Size(200, 260);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
