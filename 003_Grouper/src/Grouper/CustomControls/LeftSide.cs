/*
 * A left-hand panel lays out a profile header, two billboards, an activity list, a splitter, a
 * separator strip and a player control, all placed by the designer code. The constructor builds
 * the children and then collapses the invites by moving the activity list up over the invite
 * billboard. Dragging the horizontal splitter stretches the activity list, then shifts the
 * separator and the top of the player below it. OnResize keeps the splitter's range so 210 pixels
 * stay below it. LeftSideSplit paints the separator strip from a bitmap cut into a left cap, a
 * tiled center and a right cap.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BriraRex;
using BriraRex.Core;
using Client = BriraRex;

namespace Grouper.CustomControls
{
	public class LeftSide : BitmapFramePanel
	{
		/// <summary>
		/// Pixels of the invite billboard left showing when invites are minimized. With the
		/// designer layout the billboard's Y is 196, so the activity list's top moves to 196 + 24 =
		/// 220.
		/// </summary>
		private const int kMIN_INVITES = 24;

        public WhatsNewBillboard whatsNewBillboard;
        public InviteBillboard inviteBillboard;
        public Client.Player.PlayerControl playerControl;
        private BitmapPanel playlistTab;
        private BitmapButton playListButton;
        public TextRegion userEmail;
        public TextRegion userName;
        public ArrowControl userNameArrow;
        public ActivityList activityList;
        private HSplitter hSplitter;
        private LeftSideSplit seperator;
        public UserImageSelector userImageSelector;
        private BitmapPanel profileShadow;
        private BusyControl busy;

        private System.ComponentModel.Container components = null;


        /// <summary>
        /// Starts true because the designer layout is the maximized state, so the constructor's
        /// MinimizeInvites call actually moves the list.
        /// </summary>
        bool _invitesMaximized = true;

		public LeftSide()
		{
			InitializeComponent();

            // Must follow InitializeComponent, since it reads the designer-set bounds of the
            // billboard and the list.
            MinimizeInvites();

            // Palette colors replace the colors set in the designer code.
            userName.TextColor = UIPalette.Singleton.ItemText;
            userName.TextColorDisabled = UIPalette.Singleton.ItemText;
            userName.TextColorHover = UIPalette.Singleton.ItemTextHover;

            userEmail.TextColor = UIPalette.Singleton.ItemText;
            userEmail.TextColorDisabled = UIPalette.Singleton.ItemText;
            userEmail.TextColorHover = UIPalette.Singleton.ItemTextHover;

            userNameArrow.ArrowColor = UIPalette.Singleton.ItemText;
            userNameArrow.ArrowColorHover = UIPalette.Singleton.OrangeSelection;
		}

        public int Split
        {
            get
            {
                return hSplitter.Split;
            }
            set
            {
                hSplitter.Split = value;
            }
        }

        /// <summary>
        /// Visibility follows the busy flag, so the indicator is hidden whenever the player is
        /// idle.
        /// </summary>
        public void SetPlayerBusy(bool busy)
        {
            this.busy.Busy = busy;
            this.busy.Visible = busy;
        }
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.whatsNewBillboard = new Grouper.CustomControls.WhatsNewBillboard();
            this.inviteBillboard = new Grouper.CustomControls.InviteBillboard();
            this.playerControl = new BriraRex.Player.PlayerControl();
            this.playlistTab = new BitmapPanel();
            this.playListButton = new BitmapButton();
            this.userEmail = new Grouper.CustomControls.TextRegion();
            this.userName = new Grouper.CustomControls.TextRegion();
            this.userNameArrow = new Grouper.CustomControls.ArrowControl();
            this.seperator = new Grouper.CustomControls.LeftSideSplit();
            this.busy = new Grouper.CustomControls.BusyControl();
            this.activityList = new Grouper.CustomControls.ActivityList();
            this.hSplitter = new Grouper.CustomControls.HSplitter();
            this.userImageSelector = new Grouper.CustomControls.UserImageSelector();
            this.profileShadow = new BitmapPanel();
            this.playlistTab.SuspendLayout();
            this.seperator.SuspendLayout();
            this.profileShadow.SuspendLayout();
            this.SuspendLayout();
            // 
            // whatsNewBillboard
            // 
            this.whatsNewBillboard.AlignLeft = true;
            this.whatsNewBillboard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.whatsNewBillboard.FillColor = System.Drawing.Color.Transparent;
            this.whatsNewBillboard.FrameID = "TextBox.png";
            this.whatsNewBillboard.Location = new System.Drawing.Point(10, 87);
            this.whatsNewBillboard.Name = "whatsNewBillboard";
            this.whatsNewBillboard.PictureID = "LframeTextWN.png";
            this.whatsNewBillboard.Size = new System.Drawing.Size(232, 111);
            this.whatsNewBillboard.TabIndex = 1;
            // 
            // inviteBillboard
            // 
            this.inviteBillboard.AlignLeft = true;
            this.inviteBillboard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.inviteBillboard.FillColor = System.Drawing.Color.Transparent;
            this.inviteBillboard.FrameID = "TextBox.png";
            this.inviteBillboard.Location = new System.Drawing.Point(10, 196);
            this.inviteBillboard.Name = "inviteBillboard";
            this.inviteBillboard.PictureID = "LframeTextIN.png";
            this.inviteBillboard.Size = new System.Drawing.Size(232, 128);
            this.inviteBillboard.TabIndex = 2;
            // 
            // playerControl
            // 
            this.playerControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.playerControl.Location = new System.Drawing.Point(4, 470);
            this.playerControl.Name = "playerControl";
            this.playerControl.Size = new System.Drawing.Size(244, 167);
            this.playerControl.TabIndex = 3;
            // 
            // playlistTab
            // 
            this.playlistTab.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.playlistTab.BackColor = System.Drawing.Color.Transparent;
            this.playlistTab.Controls.Add(this.playListButton);
            this.playlistTab.HtPassThrough = true;
            this.playlistTab.ImageMode = BitmapPanel.ImageModes.Centered;
            this.playlistTab.Location = new System.Drawing.Point(-5, 1);
            this.playlistTab.Name = "playlistTab";
            this.playlistTab.PictureID = "PlayList.png";
            this.playlistTab.RollOver = false;
            this.playlistTab.Size = new System.Drawing.Size(108, 24);
            this.playlistTab.TabIndex = 4;
            this.playlistTab.TooltipText = "Stream audio by dragging and dropping files from the share browser into the audi" +
                "o player below";

            // 
            // playListButton
            // 
            this.playListButton.Location = new System.Drawing.Point(9, 1);
            this.playListButton.Name = "playListButton";
            this.playListButton.PictureID = "DbtnPlay.png";
            this.playListButton.Size = new System.Drawing.Size(25, 24);
            this.playListButton.TabIndex = 0;
            this.playListButton.UserClicked += new System.EventHandler(this.OnPlayListButtonClicked);

            // 
            // userEmail
            // 
            this.userEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.userEmail.BackColor = System.Drawing.Color.Transparent;
            this.userEmail.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((Byte)(0)));
            this.userEmail.HAlign = System.Drawing.StringAlignment.Near;
            this.userEmail.HoverFont = null;
            this.userEmail.ImageBorder = 2;
            this.userEmail.ImageSize = new System.Drawing.Size(0, 0);
            this.userEmail.IsTextBitmapped = false;
            this.userEmail.Location = new System.Drawing.Point(70, 54);
            this.userEmail.Name = "userEmail";
            this.userEmail.RollOver = false;
            this.userEmail.Size = new System.Drawing.Size(171, 14);
            this.userEmail.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.userEmail.TabIndex = 30;
            this.userEmail.TextColor = System.Drawing.Color.FromArgb(((Byte)(8)), ((Byte)(21)), ((Byte)(74)));
            this.userEmail.TextColorHover = System.Drawing.Color.FromArgb(((Byte)(94)), ((Byte)(121)), ((Byte)(226)));
            this.userEmail.TextColorShadow = System.Drawing.SystemColors.ActiveBorder;
            this.userEmail.TextColorShadowHover = System.Drawing.Color.FromArgb(((Byte)(64)), ((Byte)(0)), ((Byte)(0)), ((Byte)(0)));
            this.userEmail.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // userName
            // 
            this.userName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.userName.BackColor = System.Drawing.Color.Transparent;
            this.userName.Cursor = System.Windows.Forms.Cursors.Hand;
            this.userName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((Byte)(0)));
            this.userName.HAlign = System.Drawing.StringAlignment.Near;
            this.userName.HoverFont = null;
            this.userName.ImageBorder = 2;
            this.userName.ImageSize = new System.Drawing.Size(0, 0);
            this.userName.IsTextBitmapped = false;
            this.userName.Location = new System.Drawing.Point(70, 37);
            this.userName.Name = "userName";
            this.userName.Size = new System.Drawing.Size(171, 16);
            this.userName.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.userName.TabIndex = 28;
            this.userName.TextColor = System.Drawing.Color.FromArgb(((Byte)(8)), ((Byte)(21)), ((Byte)(74)));
            this.userName.TextColorHover = System.Drawing.Color.FromArgb(((Byte)(94)), ((Byte)(121)), ((Byte)(226)));
            this.userName.TextColorShadow = System.Drawing.SystemColors.ActiveBorder;
            this.userName.TextColorShadowHover = System.Drawing.Color.FromArgb(((Byte)(64)), ((Byte)(0)), ((Byte)(0)), ((Byte)(0)));
            this.userName.TooltipText = "Click here to access your main menu options";
            this.userName.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // userNameArrow
            // 
            this.userNameArrow.ArrowColor = System.Drawing.Color.FromArgb(((Byte)(8)), ((Byte)(21)), ((Byte)(74)));
            this.userNameArrow.ArrowColorDisabled = System.Drawing.Color.FromArgb(((Byte)(47)), ((Byte)(60)), ((Byte)(113)));
            this.userNameArrow.ArrowColorHover = System.Drawing.Color.FromArgb(((Byte)(94)), ((Byte)(121)), ((Byte)(226)));
            this.userNameArrow.ArrowStyle = Grouper.CustomControls.ArrowControl.ArrowStyles.South;
            this.userNameArrow.BackColor = System.Drawing.Color.Transparent;
            this.userNameArrow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.userNameArrow.Location = new System.Drawing.Point(54, 40);
            this.userNameArrow.Name = "userNameArrow";
            this.userNameArrow.Size = new System.Drawing.Size(15, 8);
            this.userNameArrow.TabIndex = 29;
            // 
            // seperator
            // 
            this.seperator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.seperator.Controls.Add(this.playlistTab);
            this.seperator.Controls.Add(this.busy);
            this.seperator.HtPassThrough = true;
            this.seperator.Location = new System.Drawing.Point(0, 446);
            this.seperator.Name = "seperator";
            this.seperator.Size = new System.Drawing.Size(257, 24);
            this.seperator.TabIndex = 31;
            // 
            // busy
            // 
            this.busy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.busy.Busy = false;
            this.busy.Location = new System.Drawing.Point(188, 12);
            this.busy.Name = "busy";
            this.busy.Size = new System.Drawing.Size(61, 9);
            this.busy.TabIndex = 5;
            this.busy.Visible = false;
            // 
            // activityList
            // 
            this.activityList.AlignLeft = true;
            this.activityList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.activityList.FillColor = System.Drawing.Color.Transparent;
            this.activityList.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((Byte)(0)));
            this.activityList.FrameID = "TextBox.png";
            this.activityList.Location = new System.Drawing.Point(10, 323);
            this.activityList.Name = "activityList";
            this.activityList.PictureID = "LframeTextPC.png";
            this.activityList.Size = new System.Drawing.Size(232, 116);
            this.activityList.TabIndex = 32;
            // 
            // hSplitter
            // 
            this.hSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.hSplitter.BackColor = System.Drawing.Color.FromArgb(((Byte)(234)), ((Byte)(236)), ((Byte)(235)));
            this.hSplitter.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.hSplitter.Location = new System.Drawing.Point(10, 440);
            this.hSplitter.Name = "hSplitter";
            this.hSplitter.ResID = "GrabH3.png";
            this.hSplitter.Size = new System.Drawing.Size(232, 7);
            this.hSplitter.Split = 440;
            this.hSplitter.TabIndex = 0;
            this.hSplitter.Ymax = 2000;
            this.hSplitter.Ymin = 420;
            this.hSplitter.OnHSplitMove += new Grouper.CustomControls.HSplitter.OnHSplitMoved(this.OnHSplitterMoved);
            // 
            // userImageSelector
            // 
            this.userImageSelector.AllowBrowse = true;
            this.userImageSelector.AllowSelection = true;
            this.userImageSelector.BackColor = System.Drawing.Color.Transparent;
            this.userImageSelector.ImageSize = new System.Drawing.Size(100, 100);
            this.userImageSelector.Location = new System.Drawing.Point(0, 1);
            this.userImageSelector.MenuItemSize = new System.Drawing.Size(100, 100);
            this.userImageSelector.Name = "userImageSelector";
            this.userImageSelector.SelectedIndex = -1;
            this.userImageSelector.Size = new System.Drawing.Size(40, 40);
            this.userImageSelector.TabIndex = 33;
            this.userImageSelector.OnSelectionChanged += new Grouper.CustomControls.ImageSelector.SelectionChanged(this.OnUserImageChanged);
            // 
            // profileShadow
            // 
            this.profileShadow.Controls.Add(this.userImageSelector);
            this.profileShadow.ImageMode = BitmapPanel.ImageModes.Centered;
            this.profileShadow.Location = new System.Drawing.Point(10, 34);
            this.profileShadow.Name = "profileShadow";
            this.profileShadow.PictureID = "ProfileShadow.png";
            this.profileShadow.Size = new System.Drawing.Size(44, 44);
            this.profileShadow.TabIndex = 34;
            // 
            // LeftSide
            // 
            this.Controls.Add(this.profileShadow);
            this.Controls.Add(this.activityList);
            this.Controls.Add(this.userEmail);
            this.Controls.Add(this.userName);
            this.Controls.Add(this.userNameArrow);
            this.Controls.Add(this.inviteBillboard);
            this.Controls.Add(this.whatsNewBillboard);
            this.Controls.Add(this.playerControl);
            this.Controls.Add(this.seperator);
            this.Controls.Add(this.hSplitter);
            this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((Byte)(0)));
            this.FrameID = "LframeJ.png";
            this.HtPassThrough = true;
            this.Name = "LeftSide";
            this.Size = new System.Drawing.Size(257, 645);
            this.playlistTab.ResumeLayout(false);
            this.seperator.ResumeLayout(false);
            this.profileShadow.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion


        private void OnPlayListButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // The menu opens at the mouse position converted into the button's coordinates.
                // Any exception, including a sender that is not a Control, is swallowed here.
                Point pt = (sender as Control).PointToClient(Control.MousePosition);
                playerControl.PlaylistMenu.Show((Control)sender, pt);
            }
            catch
            {
            }

        }


        public void MinimizeInvites()
        {
            if (_invitesMaximized)
            {
                // The list's bottom stays fixed and only its top moves. Designer values: bottom
                // 323 + 116 = 439, new top 220, new height 439 - 220 = 219.
                int left = activityList.Bounds.X;
                int top = inviteBillboard.Bounds.Y + kMIN_INVITES;
                int width = inviteBillboard.Width;
                int height = activityList.Bounds.Bottom - top;

                activityList.SetBounds(left, top, width, height);
                // Brought to front so the list covers all but the top 24 pixels of the billboard.
                activityList.BringToFront();

                _invitesMaximized = false;
            }
        }


        public void MaximizeInvites()
        {
            if (_invitesMaximized == false)
            {
                int left = activityList.Bounds.X;
                // The list starts just under the full billboard: top 196 + 128 = 324, height 439 -
                // 324 = 115, with the billboard brought to the front.
                int top = inviteBillboard.Bounds.Bottom;
                int width = inviteBillboard.Width;
                int height = activityList.Bounds.Bottom - top;

                activityList.SetBounds(left, top, width, height);
                inviteBillboard.BringToFront();

                _invitesMaximized = true;
            }
        }


        /// <summary>
        /// The activity list's bottom follows the area above the splitter, and the separator moves
        /// to the top of the area below. The player's top then snaps to the separator's new bottom
        /// while its own bottom stays put. The separator must move first, because the player reads
        /// seperator.Bottom.
        /// </summary>
        private void OnHSplitterMoved(object sender, Rectangle above, Rectangle below)
        {
            activityList.SetBounds(activityList.Left, activityList.Top, activityList.Width, above.Bottom - activityList.Top);
            seperator.SetBounds(seperator.Left, below.Y, seperator.Width, seperator.Height);
            playerControl.SetBounds(playerControl.Left, seperator.Bottom, playerControl.Width, playerControl.Bottom - seperator.Bottom);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Below 420 pixels of height the limits are left alone. Otherwise Ymax is the client
            // height minus 210, clamped up to Ymin. For example, 645 gives 435, while 600 gives
            // 390, which is raised to 420.
            if(Height >= 420) 
            {
                hSplitter.Ymin = 420;
                hSplitter.Ymax = ClientRectangle.Height - 210;
                if (hSplitter.Ymax < hSplitter.Ymin)
                    hSplitter.Ymax = hSplitter.Ymin;

                // Called only after both limits are set, so the splitter re-fits to the new range.
                hSplitter.ContainerResized();
            }
        }

        

        /// <summary>
        /// The sender is ignored; the selector's current image is stored for the app's current
        /// user.
        /// </summary>
        void OnUserImageChanged(ImageSelector sender)
        {
            // persist the image in the user's preferences
            userImageSelector.PersistImage(App.AppInstance.CurrentUser);
        }

	}



    /// <summary>
    /// This was just split out of its own control as a way of not having to draw the whole left panel.
    /// </summary>
    public class LeftSideSplit : UIBaseControl
    {

        /// <summary>
        /// Slices of one source bitmap, filled by GetImages and released in Dispose.
        /// </summary>
        protected Image left;
        protected Image center;
        protected Image right;

        private System.ComponentModel.Container components = null;

        public LeftSideSplit()
        {
            // Opaque, together with the empty OnPaintBackground, means OnPaint must cover every
            // pixel itself.
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, false);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            InitializeComponent();

            htPassThrough = true;
        }



        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            return;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // SourceCopy writes the slice pixels without blending with what is underneath.
            e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

            // Until OnLoad has loaded the slices, the strip is filled red.
            if (left == null)
            {
                e.Graphics.FillRectangle(Brushes.Red, ClientRectangle);
                return;
            }

            int lw = left.Width;
            e.Graphics.DrawImageUnscaled(left, 0, 0);
            // The center slice is tiled from the left cap's edge to the full width. The right cap
            // is then drawn over the tail of that tile, at Width minus the left cap's width, since
            // all three slices share one width.
            UIUtility.Singleton.TileImage(e.Graphics, center, new Rectangle(lw, 0, Width - lw, Height));
            e.Graphics.DrawImageUnscaled(right, Width - lw, 0);
        }


        protected override void OnLoad(EventArgs e)
		{
            GetImages();

			base.OnLoad (e);
		}



        protected void GetImages()
        {
            // The source is cut into three equal columns. Integer division drops any leftover
            // pixels at the right edge, and the using block releases only the source bitmap.
            using (Bitmap all = Resources.Manager.GetBitmap("LframeK.png"))
            {
                int w = all.Width / 3;
                int h = all.Height;

                left = Client.Picture.ImageUtility.CreateImage(all, new Rectangle(0, 0, w, h));
                center = Client.Picture.ImageUtility.CreateImage(all, new Rectangle(w, 0, w, h));
                right = Client.Picture.ImageUtility.CreateImage(all, new Rectangle(w * 2, 0, w, h));
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            Refresh();
        }

		protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                    components.Dispose();
            }

            // The slices are released whatever the disposing flag is.
            if (left != null)
                left.Dispose();
            if (right != null)
                right.Dispose();
            if (center != null)
                center.Dispose();

            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
        

    }

}
