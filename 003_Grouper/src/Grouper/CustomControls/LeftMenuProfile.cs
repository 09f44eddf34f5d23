/*
 * Shows a left-menu header for one user or one group: a 39-pixel rounded avatar, a bold name and
 * at most one action link (Mini Mail, Message or Profile). Setting ProfileUser or ProfileGroup
 * clears the other subject, chooses which of the three GUIElement links is visible, sets the name
 * text and asks ProfileCache for the avatar when none is loaded. Cache callbacks and the
 * application's profile-change events only refresh the name or trigger repaints. Painting,
 * hit-testing and clicks all work on the TextRegion objects taken from the GUIElements, and
 * currentHover carries the region found by mouse movement to the click in OnMouseUp. BeginUpdate
 * and EndUpdate suppress the setters' intermediate repaints while several changes are made.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Grouper;
using BriraRex;
using BriraRex.Forms;
using BriraRex.Core;
using BriraRex.Picture;
using BriraRex.ProfileCache;
using Grouper.Network;

using System.Xml;
using Group = Grouper.Network.Group;
namespace Grouper.CustomControls
{
    public class LeftMenuProfile : UIBaseControl
    {
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Bold name label at (42,2); OnPaint replaces an empty text with "Grouper", and that value
        /// is also what the tooltip shows.
        /// </summary>
        private TextRegion trName;
        /// <summary>
        /// The three action regions come from their GUIElements in the constructor and all sit at
        /// (42,16), so they overlap; the setters leave at most one of them visible.
        /// </summary>
        private TextRegion trGroupCommunicate;
        private TextRegion trUserCommunicate;
        private TextRegion trUserProfile;
        /// <summary>
        /// Region under the pointer, set by OnMouseMove and cleared by OnMouseLeave; OnMouseUp
        /// fires the click of whatever region this holds.
        /// </summary>
        private TextRegion currentHover = null;
        /// <summary>
        /// Last tooltip text shown, so the tooltip is not re-shown on every mouse move;
        /// OnMouseLeave resets it to null so re-entering shows it again.
        /// </summary>
        private string currentToolTipText = null;
        private GUIElement guiGroupCommunicate;
        private GUIElement guiUserCommunicate;
        private GUIElement guiUserProfile;
        /// <summary>
        /// When true, OnPaint draws nothing and OnPaintBackground adds a vertical black line at
        /// x=18.
        /// </summary>
        private bool minimized = false;
        /// <summary>
        /// True between BeginUpdate and EndUpdate, when the setters, image updates and the
        /// image-ready callback skip their invalidation.
        /// </summary>
        private bool accumulateChanges = false;

        /// <summary>
        /// Keeps the text regions 45 pixels narrower than the control to leave room for the avatar;
        /// at the default width of 120, regions are 75 wide and, starting at x=42, end at 117.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            trName.Size = new Size(this.Width - 45, 20);
            guiGroupCommunicate.TextRegionSize = new Size(this.Width - 45, 24);
            guiUserCommunicate.TextRegionSize = new Size(this.Width - 45, 24);
            guiUserProfile.TextRegionSize = new Size(this.Width - 45, 24);

            Invalidate(true);
        }

        /// <summary>
        /// Fills the whole client area with the palette colour, so the rounded panel drawn in
        /// OnPaint has a known colour at its corners.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);

            using (SolidBrush brush = new SolidBrush(UIPalette.Singleton.LeftMenuBackground))
            {
                pevent.Graphics.FillRectangle(brush, new Rectangle(0, 0, this.Width, this.Height));
            }

            if (minimized)
            {
                using (Pen p = new Pen(Color.Black))
                {
                    pevent.Graphics.DrawLine(p, 18, 0, 18, this.Height);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing is drawn in design mode or while minimized; only the background painted by
            // OnPaintBackground shows.
            if (!this.DesignMode)
            {
                if (!minimized)
                {
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                    e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                    e.Graphics.CompositingMode = CompositingMode.SourceOver;

                    // The panel is inset 2 pixels top and bottom, and its width is reduced by 1 so
                    // the outline stroke stays inside the control.
                    using (GraphicsPath path = UIUtility.Singleton.GetRoundedRect(
                        new RectangleF(0, 2, this.Width - 1, this.Height - 4), 4))
                    {
                        using (SolidBrush brInside = new SolidBrush(Color.FromArgb(243, 208, 168)))
                        {
                            e.Graphics.FillPath(brInside, path);
                        }

                        using (Pen pOutside = new Pen(Color.FromArgb(0, 14, 128), 1f))
                        {
                            pOutside.LineJoin = LineJoin.Round;
                            e.Graphics.DrawPath(pOutside, path);
                        }
                    }

                    // The avatar box is 39x39 at the top-left corner; clipping to its rounded path
                    // cuts the image's corners to match the outline.
                    using (GraphicsPath path2 = UIUtility.Singleton.GetRoundedRect(new RectangleF(0, 0, 39, 39), 4))
                    {
                        // The saved state undoes the clip and interpolation mode before the
                        // outline and text are drawn, so the text is not clipped to the avatar
                        // box.
                        GraphicsState state = e.Graphics.Save();
                        e.Graphics.SetClip(path2, CombineMode.Replace);
                        e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                        bool loaded = false;

                        // The setters clear the other subject, so normally only one of these two
                        // branches can draw; loaded records whether either produced an image.
                        if (_group != null)
                        {
                            Image img = ProfileCache.Singleton.GetLoadedProfileImage(_group);
                            if (img != null)
                            {
                                ImageUtility.DrawImageWithCorrectAspectRatio(e.Graphics, img, new Rectangle(0, 0, 39, 39), Color.White, false);
                                loaded = true;
                            }
                        }
                        if (_user != null)
                        {
                            Image img = ProfileCache.Singleton.GetLoadedProfileImage(_user);
                            if (img != null)
                            {
                                ImageUtility.DrawImageWithCorrectAspectRatio(e.Graphics, img, new Rectangle(0, 0, 39, 39), Color.White, false);
                                loaded = true;
                            }
                        }

                        // Falls back to the bitmap loaded in the constructor while the cache has
                        // no image yet.
                        if (!loaded)
                        {
                            ImageUtility.DrawImageWithCorrectAspectRatio(e.Graphics, defaultImage, new Rectangle(0, 0, 39, 39), Color.White, false);
                        }

                        e.Graphics.Restore(state);
                        using (Pen pOutside = new Pen(Color.FromArgb(0, 14, 128), 1f))
                        {
                            pOutside.LineJoin = LineJoin.Round;
                            e.Graphics.DrawPath(pOutside, path2);
                        }

                        // matrixCopy keeps the transform from before any translation; each region
                        // restores it before translating to its own Location, so offsets do not
                        // add up.
                        using (Matrix matrixCopy = e.Graphics.Transform)
                        {
                            e.Graphics.TranslateTransform(trName.Location.X, trName.Location.Y);

                            // Assigning the fallback here changes trName.Text itself, so it stays
                            // until a setter or profile event replaces it.
                            if (trName.Text == null || trName.Text == "")
                            {
                                trName.Text = "Grouper";
                            }
                            trName.Draw(e);

                            if (trGroupCommunicate.Visible)
                            {
                                e.Graphics.Transform = matrixCopy;
                                e.Graphics.TranslateTransform(trGroupCommunicate.Location.X, trGroupCommunicate.Location.Y);
                                trGroupCommunicate.Draw(e);
                            }
                            if (trUserCommunicate.Visible)
                            {
                                e.Graphics.Transform = matrixCopy;
                                e.Graphics.TranslateTransform(trUserCommunicate.Location.X, trUserCommunicate.Location.Y);
                                trUserCommunicate.Draw(e);
                            }
                            if (trUserProfile.Visible)
                            {
                                e.Graphics.Transform = matrixCopy;
                                e.Graphics.TranslateTransform(trUserProfile.Location.X, trUserProfile.Location.Y);
                                trUserProfile.Draw(e);
                            }
                        }
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The tooltip always shows the name, whichever part of the control the pointer is
            // over.
            if (!minimized)
            {
                string tooltip = trName.Text;
                if (tooltip != currentToolTipText)
                {
                    currentToolTipText = tooltip;
                    GToolTip.ShowToolTip(trName.Text);
                }
            }

            TextRegion newHover = null;
            // Pointer coordinates are made region-local by subtracting the region's Location
            // before testing its ClientRectangle. Because all three regions share (42,16), a later
            // test overrides an earlier one if more than one were visible.
            if (trUserCommunicate.Visible && trUserCommunicate.ClientRectangle.Contains(e.X - trUserCommunicate.Location.X, e.Y - trUserCommunicate.Location.Y))
            {
                newHover = trUserCommunicate;
            }
            if (trUserProfile.Visible && trUserProfile.ClientRectangle.Contains(e.X - trUserProfile.Location.X, e.Y - trUserProfile.Location.Y))
            {
                newHover = trUserProfile;
            }
            if (trGroupCommunicate.Visible && trGroupCommunicate.ClientRectangle.Contains(e.X - trGroupCommunicate.Location.X, e.Y - trGroupCommunicate.Location.Y))
            {
                newHover = trGroupCommunicate;
            }
            // The hover flags change and the control repaints only when the hovered region
            // changes, not on every move.
            if (currentHover != newHover)
            {
                if (currentHover != null)
                {
                    currentHover.MouseIn = false;
                }

                currentHover = newHover;

                if (currentHover != null)
                {
                    currentHover.MouseIn = true;
                }

                Invalidate(true);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Only the left button is handled; for other buttons even the base handler is skipped.
            if (e.Button == MouseButtons.Left)
            {
                base.OnMouseUp(e);

                // A click counts only on the region found by the last mouse move, so a press
                // without any prior movement over a link does nothing.
                if (currentHover != null)
                {
                    currentHover.FireClick();
                }
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears the tooltip and the hover state so the next entry starts fresh.
            GToolTip.HideToolTip();
            currentToolTipText = null;
            if (currentHover != null)
            {
                currentHover.MouseIn = false;
                currentHover = null;
            }

            Invalidate(true);
        }

        /// <summary>
        /// Called by a ProfileRequest once its image is ready; it repaints the whole control
        /// through InvokeInvalidate unless an update batch is open.
        /// </summary>
        void pr_OnImageReady(ProfileRequest pr)
        {
            if(!accumulateChanges)
                InvokeInvalidate(Rectangle.Empty, true);
        }

        /// <summary>
        /// A request goes to the cache only when no image is loaded for the user. Each request
        /// subscribes pr_OnImageReady, and the control also repaints now so the default image shows
        /// meanwhile.
        /// </summary>
        protected void UpdateUserImage()
        {
            if (ProfileCache.Singleton.GetLoadedProfileImage(_user) == null)
            {
                ProfileRequest pr = new ProfileRequest();

                pr.user = _user;
                pr.OnImageReady +=new ProfileRequest.ProfileImageReadyDelegate(pr_OnImageReady);

                ProfileCache.Singleton.GetProfileImage(pr);
            }
            if(!accumulateChanges)
                Invalidate(true);
        }

        /// <summary>
        /// Same flow as UpdateUserImage, but the request carries the group.
        /// </summary>
        protected void UpdateGroupImage()
        {
            if (ProfileCache.Singleton.GetLoadedProfileImage(_group) == null)
            {
                ProfileRequest pr = new ProfileRequest();

                pr.group = _group;
                pr.OnImageReady += new ProfileRequest.ProfileImageReadyDelegate(pr_OnImageReady);

                ProfileCache.Singleton.GetProfileImage(pr);
            }
            if (!accumulateChanges)
                Invalidate(true);
        }

        /// <summary>
        /// Uses the same condition as the visibility rule in ProfileGroup (more than one member).
        /// The mail is sent only when the dialog returns OK, and the using block disposes the form
        /// either way.
        /// </summary>
        void guiGroupCommunicate_ElementClicked(object sender, EventArgs e)
        {
            using (EmailForm ef = new EmailForm())
            {
                if (_group != null && _group.Users.Count > 1)
                {
                    ef.EmailGroup(_group, App.AppInstance.CurrentUser, EmailForm.GroupCommunicationType.MiniMail);
                    if (UIUtility.Singleton.ShowDialogSmart(ef) == DialogResult.OK)
                    {
                        ef.SendEmail();
                    }
                }
            }
        }

        /// <summary>
        /// This link is visible only when _user is set and is not the current user; see
        /// ProfileUser.
        /// </summary>
        void guiUserCommunicate_ElementClicked(object sender, EventArgs e)
        {
            App.AppInstance.Commands.IMUser(this._user);
        }

        /// <summary>
        /// The current user gets the own-profile command and any other user gets the user-profile
        /// view; nothing happens when no user is set.
        /// </summary>
        void guiUserProfile_ElementClicked(object sender, EventArgs e)
        {
            if (_user != null)
            {
                if (_user == App.AppInstance.CurrentUser)
                {
                    App.AppInstance.Commands.ShowProfileCommand();
                }
                else
                {
                    App.AppInstance.Commands.ShowUserProfile(_user);
                }
            }
        }

        /// <summary>
        /// The updated group is ignored, so any group image update repaints the whole control; the
        /// same holds for users below.
        /// </summary>
        private void OnGroupImageUpdated(Group g)
        {
            InvokeInvalidate(Rectangle.Empty, true);
        }

        private void OnUserImageUpdated(User u)
        {
            InvokeInvalidate(Rectangle.Empty, true);
        }

        /// <summary>
        /// Filled in the constructor with cloned menu items of the three action elements.
        /// </summary>
        private ContextMenu minimizeMenu;
        private Image defaultImage;
        private User _user;
        /// <summary>
        /// Write-only; switches the control to user mode and drops any group.
        /// </summary>
        public User ProfileUser
        {
            set
            {
                _user = value;
                _group = null;
                guiGroupCommunicate.Visible = false;
                guiUserCommunicate.Visible = true;
                // The chained assignment makes Message both visible and enabled only for a user
                // other than the current one. For example, the current user or null gives false,
                // so the next line shows Profile instead.
                guiUserCommunicate.Enabled = guiUserCommunicate.Visible = _user != null && _user != App.AppInstance.CurrentUser;
                guiUserProfile.Visible = !guiUserCommunicate.Visible;

                // A null user leaves the name empty, which OnPaint then draws as "Grouper".
                this.trName.Text = _user == null ? "" : _user.Nickname;
                UpdateUserImage();

                if (!accumulateChanges)
                    Invalidate();
            }
        }

        private Group _group;
        /// <summary>
        /// Write-only; switches the control to group mode and drops any user.
        /// </summary>
        public Group ProfileGroup
        {
            set
            {
                _user = null;
                _group = value;
                this.guiUserProfile.Visible = guiUserCommunicate.Visible = false;
                // Mini Mail appears only for a non-null group with more than one member; a
                // one-member group shows just the name and avatar.
                this.guiGroupCommunicate.Visible = _group != null && _group.Users.Count > 1;

                this.trName.Text = _group == null ? "" : _group.Name;
                UpdateGroupImage();

                if (!accumulateChanges)
                    Invalidate();
            }
        }

        /// <summary>
        /// InitializeComponent must run first because the code below uses the elements it creates.
        /// In design mode the constructor returns early, skipping the app and cache subscriptions
        /// and the text-region setup.
        /// </summary>
        public LeftMenuProfile()
        {
            App.FixFPU();

            InitializeComponent();

            if (this.DesignMode) return;

            App.AppInstance.UserProfileChanged += UserProfileChanged;
            App.AppInstance.GroupProfileChanged += GroupProfileChanged;

            defaultImage = Resources.Manager.GetBitmap("GroupIntrinsic_0.png");

            trName.Size = new Size(this.Width - 45, 20);

            guiGroupCommunicate.TextRegionSize = new Size(this.Width - 45, 24);
            guiUserCommunicate.TextRegionSize = new Size(this.Width - 45, 24);
            guiUserProfile.TextRegionSize = new Size(this.Width - 45, 24);


            // These events fire for any group or user, so every update repaints this control.
            ProfileCache.Singleton.OnGroupImageUpdated += new ProfileCache.GroupImageUpdatedDelegate(OnGroupImageUpdated);
            ProfileCache.Singleton.OnUserImageUpdated += new ProfileCache.UserImageUpdatedDelegate(OnUserImageUpdated);
            

            // Each action region gets the same 11-pixel Arial style at (42,16), below the name;
            // their sizes were already set through TextRegionSize above.
            this.trGroupCommunicate = guiGroupCommunicate.GetTextRegion();
            trGroupCommunicate.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            trGroupCommunicate.ImageSize = new System.Drawing.Size(0, 0);
            trGroupCommunicate.Location = new System.Drawing.Point(42, 16);
            trGroupCommunicate.BackColor = System.Drawing.Color.Transparent;
            trGroupCommunicate.TextColor = UIPalette.Singleton.ItemTextBrush.Color;
            trGroupCommunicate.TextColorDisabled = System.Drawing.Color.Black;
            trGroupCommunicate.TextColorHover = UIPalette.Singleton.ItemTextBrush.Color;
            trGroupCommunicate.TextColorShadow = System.Drawing.Color.FromArgb(64, 0, 0, 0);
            trGroupCommunicate.TextColorShadowHover = System.Drawing.Color.FromArgb(64, 0, 0, 0);
            trGroupCommunicate.HAlign = StringAlignment.Near;
            trGroupCommunicate.VAlign = StringAlignment.Center;

            this.trUserCommunicate = guiUserCommunicate.GetTextRegion();
            trUserCommunicate.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            trUserCommunicate.ImageSize = new System.Drawing.Size(0, 0);
            trUserCommunicate.Location = new System.Drawing.Point(42, 16);
            trUserCommunicate.BackColor = System.Drawing.Color.Transparent;
            trUserCommunicate.TextColor = UIPalette.Singleton.ItemTextBrush.Color;
            trUserCommunicate.TextColorDisabled = System.Drawing.Color.Black;
            trUserCommunicate.TextColorHover = UIPalette.Singleton.ItemTextBrush.Color;
            trUserCommunicate.TextColorShadow = System.Drawing.Color.FromArgb(64, 0, 0, 0);
            trUserCommunicate.TextColorShadowHover = System.Drawing.Color.FromArgb(64, 0, 0, 0);
            trUserCommunicate.HAlign = StringAlignment.Near;
            trUserCommunicate.VAlign = StringAlignment.Center;

            this.trUserProfile = guiUserProfile.GetTextRegion();
            trUserProfile.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            trUserProfile.ImageSize = new System.Drawing.Size(0, 0);
            trUserProfile.Location = new System.Drawing.Point(42, 16);
            trUserProfile.BackColor = System.Drawing.Color.Transparent;
            trUserProfile.TextColor = UIPalette.Singleton.ItemTextBrush.Color;
            trUserProfile.TextColorDisabled = System.Drawing.Color.Black;
            trUserProfile.TextColorHover = UIPalette.Singleton.ItemTextBrush.Color;
            trUserProfile.TextColorShadow = System.Drawing.Color.FromArgb(64, 0, 0, 0);
            trUserProfile.TextColorShadowHover = System.Drawing.Color.FromArgb(64, 0, 0, 0);
            trUserProfile.HAlign = StringAlignment.Near;
            trUserProfile.VAlign = StringAlignment.Center;

            // All action links stay hidden until ProfileUser or ProfileGroup picks one.
            guiGroupCommunicate.Visible = false;
            guiUserCommunicate.Visible = false;
            guiUserProfile.Visible = false;

            // The clones are taken after InitializeComponent has set each element's text and icon.
            minimizeMenu.MenuItems.Add(guiGroupCommunicate.GetClonedMenuItem());
            minimizeMenu.MenuItems.Add(guiUserCommunicate.GetClonedMenuItem());
            minimizeMenu.MenuItems.Add(guiUserProfile.GetClonedMenuItem());

            guiGroupCommunicate.ElementClicked += new GUIElement.ClickDelegate(guiGroupCommunicate_ElementClicked);
            guiUserCommunicate.ElementClicked += new GUIElement.ClickDelegate(guiUserCommunicate_ElementClicked);
            guiUserProfile.ElementClicked += new GUIElement.ClickDelegate(guiUserProfile_ElementClicked);

            // Double buffering with user painting avoids flicker, and ResizeRedraw repaints after
            // every resize.
            this.SetStyle(
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.UserPaint |
                ControlStyles.DoubleBuffer |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.ContainerControl,
                true);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Public Methods

        /// <summary>
        /// Hides the panel, avatar and text and shows the narrow line drawn in OnPaintBackground;
        /// Maximize undoes this.
        /// </summary>
        public void Minimize()
        {
            this.minimized = true;
            this.Invalidate(true);
        }

        public void Maximize()
        {
            this.minimized = false;
            this.Invalidate(true);
        }

        /// <summary>
        /// There is no nesting count; one EndUpdate ends the batch however many BeginUpdate calls
        /// were made.
        /// </summary>
        public void BeginUpdate()
        {
            this.accumulateChanges = true;
        }

        /// <summary>
        /// Performs the single repaint that the setters skipped during the batch.
        /// </summary>
        public void EndUpdate()
        {
            this.accumulateChanges = false;
            this.Invalidate();
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.guiGroupCommunicate = new GUIElement();
            this.guiUserCommunicate = new GUIElement();
            this.guiUserProfile = new GUIElement();
            this.minimizeMenu = new System.Windows.Forms.ContextMenu();
            this.trName = new TextRegion();
            // 
            // trName
            // 
            this.trName.TextColor = UIPalette.Singleton.ItemTextBrush.Color;
            this.trName.TextColorHover = UIPalette.Singleton.ItemTextBrush.Color;
            this.trName.TextColorShadow = UIPalette.Singleton.ItemTextBrush.Color;
            this.trName.TextColorShadowHover = UIPalette.Singleton.ItemTextBrush.Color;
            this.trName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.trName.BackColor = System.Drawing.Color.Transparent;
            this.trName.Location = new System.Drawing.Point(42, 2);
            this.trName.HAlign = System.Drawing.StringAlignment.Near;
            this.trName.VAlign = System.Drawing.StringAlignment.Center;
            this.trName.RollOver = false;
            this.trName.Size = new System.Drawing.Size(60, 20);
            // 
            // guiGroupCommunicate
            // 
            this.guiGroupCommunicate.Description = null;
            this.guiGroupCommunicate.ImageBorder = 2;
            this.guiGroupCommunicate.Region = null;
            this.guiGroupCommunicate.RollOver = true;
            this.guiGroupCommunicate.Text = "Mini Mail";
            this.guiGroupCommunicate.TextRegionPictureID = "LTBprofileMGicon.png";
            this.guiGroupCommunicate.TextRegionSize = new System.Drawing.Size(60, 24);
            // 
            // guiUserCommunicate
            // 
            this.guiUserCommunicate.Description = null;
            this.guiUserCommunicate.ImageBorder = 2;
            this.guiUserCommunicate.Region = null;
            this.guiUserCommunicate.RollOver = true;
            this.guiUserCommunicate.Text = "Message";
            this.guiUserCommunicate.TextRegionPictureID = "LTBprofileIMicon.png";
            this.guiUserCommunicate.TextRegionSize = new System.Drawing.Size(60, 24);
            // 
            // guiUserProfile
            // 
            this.guiUserProfile.Description = null;
            this.guiUserProfile.ImageBorder = 2;
            this.guiUserProfile.Region = null;
            this.guiUserProfile.RollOver = true;
            this.guiUserProfile.Text = "Profile";
            this.guiUserProfile.TextRegionPictureID = "LTBprofileicon.png";
            this.guiUserProfile.TextRegionSize = new System.Drawing.Size(60, 24);
            // 
            // LeftMenuProfile
            // 
            this.BackColor = Color.FromArgb(94, 121, 226);
            this.Name = "LeftMenuProfile";
            this.Size = new System.Drawing.Size(120, 40);
        }
        #endregion

        /// <summary>
        /// The changed user argument is ignored; the name is re-read from _user for any user's
        /// change, and nothing happens in group mode.
        /// </summary>
        private void UserProfileChanged(object sender, User user, XmlDocument docChanges)
        {
            if (_user != null)
            {
                this.trName.Text = this._user.Nickname;
                this.Invalidate(true);
            }
        }

        /// <summary>
        /// Like UserProfileChanged, it re-reads the name from _group whichever group changed, and
        /// does nothing in user mode.
        /// </summary>
        private void GroupProfileChanged(object sender, Group group, XmlDocument docChanges)
        {
            if (_group != null)
            {
                this.trName.Text = this._group.Name;
                this.Invalidate(true);
            }
        }
    }
}
