/*
 * Hosts a vertical stack of a profile header, up and down scroll arrows and a
 * CollapsingPanelContainer, and lets the user shrink the whole strip to a narrow tab and back. The
 * constructor lays the children out top to bottom from the designer sizes. It then wires the
 * arrows to the container's ScrollUp and ScrollDown and shows them only when the container reports
 * that scrolling is active. The collapse and expand buttons share one click handler, which toggles
 * panelState, resizes, minimizes or maximizes the children and raises SizeChanging inside a
 * BeginUpdate/EndUpdate pair.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Grouper;
using BriraRex.Core;
using Grouper.Network;
using Grouper.CustomControls;

namespace Grouper.CustomControls
{
    /// <summary>
    /// This control is a scrolling control that contains
    /// a bunch of CollapsingPanels.
    /// </summary>
    [System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner,System.Design", typeof(System.ComponentModel.Design.IDesigner))]
    public class ScrollingCollapsingPanelContainer : UIBaseControl
    {
        //--Private data
        private const int verticalSpacing = 2;
        /// <summary>
        /// Each child width is the container width less twice edgeWidth and twice borderWidth; with
        /// the designer width of 128 that is 128 - 2 - 2 = 124.
        /// </summary>
        private const int edgeWidth = 1;
        private const int borderWidth = 1;
        /// <summary>
        /// Width used while collapsed; OnSizeChanged treats a width equal to this as the collapsed
        /// state and skips relayout.
        /// </summary>
        private const int minimizedWidth = 21;
        private System.ComponentModel.Container components = null;
        private CollapsingPanelContainer mainSection;

        private BitmapButton panelCollapseButton;
        private BitmapButton panelExpandButton;
        private BitmapArrowControl arrowUp;
        private BitmapArrowControl arrowDown;
        /// <summary>
        /// Width to restore on expand; -1 until the constructor's ModifyLayout call records the
        /// real width.
        /// </summary>
        private int fullWidth = -1;
        private enum PanelState
        {
            Expanded = 0,
            Collapsed = 1
        }
        private PanelState panelState = PanelState.Expanded;
        private LeftMenuProfile leftMenuProfile;

        /// <summary>
        /// Messages with the id held in WM_POPUP are dropped here and never reach the base handler;
        /// all others pass through unchanged.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_POPUP = 0x7B;
            if (m.Msg != WM_POPUP)
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ScrollingCollapsingPanelContainer():base()
        {
            App.FixFPU();
            this.SetStyle(ControlStyles.Selectable, false);

            InitializeComponent();

            // Buttons and arrows are a quarter of their picture's height, so a 64-pixel-tall
            // picture gives a 16-pixel control; these sizes must be set before the positions
            // below, which stack on them.
            panelCollapseButton.Height = panelCollapseButton.Picture.Height / 4;
            panelCollapseButton.Width = panelCollapseButton.Picture.Width;
            panelCollapseButton.Location = new Point(1, 0);

            panelExpandButton.Height = panelExpandButton.Picture.Height / 4;
            panelExpandButton.Width = panelExpandButton.Picture.Width;
            panelExpandButton.Location = new Point(1, 0);

            // Layout runs top to bottom and each Y builds on the control above: profile below the
            // collapse button, up arrow below the profile, main section below the up arrow.
            leftMenuProfile.Location = new Point(verticalSpacing, panelCollapseButton.Location.Y + panelCollapseButton.Height + verticalSpacing);

            arrowUp.Height = arrowUp.Picture.Height / 4;
            arrowUp.Width = this.Width - 2 * edgeWidth - 2 * borderWidth;

            arrowDown.Height = arrowDown.Picture.Height / 4;
            arrowDown.Width = this.Width - 2 * edgeWidth - 2 * borderWidth;

            arrowUp.Location = new Point(verticalSpacing, leftMenuProfile.Location.Y + leftMenuProfile.Height + verticalSpacing);
            mainSection.Location = new Point(verticalSpacing, arrowUp.Location.Y + arrowUp.Height + verticalSpacing);
            // The main section takes the height left after room for the down arrow and three
            // 2-pixel gaps, measured against the current height, which is 328 from
            // InitializeComponent at this point.
            mainSection.Height = this.Height - verticalSpacing  - arrowDown.Height - verticalSpacing- mainSection.Location.Y - verticalSpacing;
            arrowDown.Location = new Point(verticalSpacing, mainSection.Location.Y + mainSection.Height + verticalSpacing);

            //----Set up event handlers
            arrowUp.ArrowClicked += new ArrowControl.OnArrowClicked(mainSection.ScrollUp);
            arrowDown.ArrowClicked += new ArrowControl.OnArrowClicked(mainSection.ScrollDown);
            mainSection.changeScrollStatus += new CollapsingPanelContainer.ScrollStatusChange(body_changeScrollStatus);

            //Initially don't show arrows
            arrowDown.Enabled = arrowUp.Enabled = false;
            arrowDown.Visible = arrowUp.Visible = false;

            // Runs here so fullWidth holds a real width before any collapse can happen.
            ModifyLayout();
        }

        private void ModifyLayout()
        {
            // Recorded on every call; since OnSizeChanged skips this method at the collapsed
            // width, fullWidth keeps the last expanded width.
            fullWidth = this.Width;

            leftMenuProfile.Width = this.Width - 2 * edgeWidth - 2 * borderWidth;

            mainSection.Width = this.Width - 2 * edgeWidth - 2 * borderWidth;

            // Centers the down arrow using arrowUp's width, which the constructor made equal to
            // arrowDown's; with width 128 and arrow width 124, X is (128 - 124) / 2 = 2, and Y is
            // 2 pixels below the main section.
            arrowDown.Location = new System.Drawing.Point((this.Width - arrowUp.Width) / 2 , mainSection.Location.Y + mainSection.Height + 2);
        }

        /// <summary>
        /// Add another panel to the bottom of the list.
        /// </summary>
        /// <param name="panel">Another panel</param>
        public void AddPanel(CollapsingPanel panel)
        {
            mainSection.AddPanel(panel);
        }

        /// <summary>
        /// Watch for the need to see the toggle arrows.
        /// </summary>
        /// <param name="scrollActive"></param>
        private void body_changeScrollStatus(bool scrollActive)
        {
            // Enabled and Visible change together, so a hidden arrow cannot be clicked.
            arrowDown.Enabled = arrowUp.Enabled = scrollActive;
            arrowDown.Visible = arrowUp.Visible = scrollActive;
        }

        /// <summary>
        /// Let the container know this is about to happen.
        /// </summary>
        public void BeginUpdate()
        {
            // Forwarded to both children; each call needs a matching EndUpdate, as OnClickMinimize
            // does.
            leftMenuProfile.BeginUpdate();
            mainSection.BeginUpdate();
        }

        /// <summary>
        /// Let the container know the updates are complete.
        /// </summary>
        public void EndUpdate()
        {
            leftMenuProfile.EndUpdate();
            mainSection.EndUpdate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            using (Pen p = new Pen(Color.Black, 1.0f))
            {
                base.OnPaintBackground(pevent);
                // The border is drawn at Width - 1 by Height - 1 because a 1-pixel outline covers
                // one pixel more than its size, which would push the right and bottom edges
                // outside the control.
                pevent.Graphics.DrawRectangle(p, 0, 0, this.Width - 1, this.Height - 1);
            }
        }

        /// <summary>
        /// This is the generated part of the code for constructing the UI.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainSection = new CollapsingPanelContainer();
            this.panelCollapseButton = new Grouper.CustomControls.BitmapButton();
            this.panelExpandButton = new Grouper.CustomControls.BitmapButton();
            this.leftMenuProfile = new Grouper.CustomControls.LeftMenuProfile();
            this.arrowDown = new Grouper.CustomControls.BitmapArrowControl();
            this.arrowUp = new Grouper.CustomControls.BitmapArrowControl();
            this.SuspendLayout();
            // 
            // mainSection
            // 
            this.mainSection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainSection.Location = new System.Drawing.Point(8, 128);
            this.mainSection.Name = "mainSection";
            this.mainSection.Size = new System.Drawing.Size(144, 168);
            this.mainSection.TabIndex = 2;
            // 
            // panelCollapseButton
            // 
            this.panelCollapseButton.Location = new System.Drawing.Point(0, 0);
            this.panelCollapseButton.Name = "panelCollapseButton";
            this.panelCollapseButton.PictureID = "LTBminimizeTab.png";
            this.panelCollapseButton.Size = new System.Drawing.Size(150, 16);
            this.panelCollapseButton.TabIndex = 3;
            this.panelCollapseButton.TooltipText = "Minimize toolbar";
            this.panelCollapseButton.Click += new System.EventHandler(this.OnClickMinimize);
            // 
            // panelExpandButton
            // 
            this.panelExpandButton.Location = new System.Drawing.Point(0, 0);
            this.panelExpandButton.Name = "panelExpandButton";
            this.panelExpandButton.PictureID = "LTBmaximizeTab.png";
            this.panelExpandButton.Size = new System.Drawing.Size(150, 16);
            this.panelExpandButton.TabIndex = 3;
            this.panelExpandButton.TooltipText = "Maximize toolbar";
            this.panelExpandButton.Visible = false;
            this.panelExpandButton.Click += new System.EventHandler(this.OnClickMinimize);
            // 
            // leftMenuProfile
            // 
            this.leftMenuProfile.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(94)))), ((int)(((byte)(121)))), ((int)(((byte)(226)))));
            this.leftMenuProfile.Location = new System.Drawing.Point(0, 0);
            this.leftMenuProfile.Name = "leftMenuProfile";
            this.leftMenuProfile.Size = new System.Drawing.Size(120, 40);
            this.leftMenuProfile.TabIndex = 0;
            // 
            // arrowDown
            // 
            this.arrowDown.ArrowColor = System.Drawing.Color.FromArgb(((int)(((byte)(8)))), ((int)(((byte)(21)))), ((int)(((byte)(74)))));
            this.arrowDown.ArrowColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(60)))), ((int)(((byte)(113)))));
            this.arrowDown.ArrowColorHover = System.Drawing.Color.FromArgb(((int)(((byte)(94)))), ((int)(((byte)(121)))), ((int)(((byte)(226)))));
            this.arrowDown.BackgroundPictureID = null;
            this.arrowDown.Cursor = System.Windows.Forms.Cursors.Hand;
            this.arrowDown.Location = new System.Drawing.Point(8, 304);
            this.arrowDown.Name = "arrowDown";
            this.arrowDown.PictureID = "LTBScrollBarDown.png";
            this.arrowDown.Responsiveness = Grouper.CustomControls.ArrowControl.ArrowResponsiveness.Fast;
            this.arrowDown.Size = new System.Drawing.Size(104, 24);
            this.arrowDown.TabIndex = 5;
            this.arrowDown.ArrowStyle = Grouper.CustomControls.ArrowControl.ArrowStyles.South;
            // 
            // arrowUp
            // 
            this.arrowUp.ArrowColor = System.Drawing.Color.FromArgb(((int)(((byte)(8)))), ((int)(((byte)(21)))), ((int)(((byte)(74)))));
            this.arrowUp.ArrowColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(60)))), ((int)(((byte)(113)))));
            this.arrowUp.ArrowColorHover = System.Drawing.Color.FromArgb(((int)(((byte)(94)))), ((int)(((byte)(121)))), ((int)(((byte)(226)))));
            this.arrowUp.BackgroundPictureID = null;
            this.arrowUp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.arrowUp.Location = new System.Drawing.Point(8, 56);
            this.arrowUp.Name = "arrowUp";
            this.arrowUp.PictureID = "LTBScrollBarUP.png";
            this.arrowUp.Responsiveness = Grouper.CustomControls.ArrowControl.ArrowResponsiveness.Fast;
            this.arrowUp.Size = new System.Drawing.Size(104, 16);
            this.arrowUp.TabIndex = 4;
            this.arrowUp.ArrowStyle = Grouper.CustomControls.ArrowControl.ArrowStyles.South;
            // 
            // ScrollingCollapsingPanelContainer
            // 
            this.Controls.Add(this.leftMenuProfile);
            this.Controls.Add(this.panelCollapseButton);
            this.Controls.Add(this.panelExpandButton);
            this.Controls.Add(this.mainSection);
            this.Controls.Add(this.arrowUp);
            this.Controls.Add(this.arrowDown);
            this.Name = "ScrollingCollapsingPanelContainer";
            this.Size = new System.Drawing.Size(128, 328);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Raised only from OnClickMinimize, after the width and child states have changed, so
        /// handlers see the new size.
        /// </summary>
        public event SizeChangingHandler SizeChanging;
        protected virtual void OnSizeChanging(EventArgs e)
        {
            if (SizeChanging != null)
                SizeChanging(this, e);
        }

        /// <summary>
        /// This allows me to handle size changes.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Skipping relayout at the collapsed width keeps the children from being narrowed to
            // 21 - 4 = 17 and keeps fullWidth from being overwritten; a width of exactly 21
            // reached any other way is treated the same.
            if (this.Width != minimizedWidth)
                ModifyLayout();

            this.Invalidate();
        }

        /// <summary>
        /// Called when the user clicks on the minimize or maximize buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickMinimize(object sender, EventArgs e)
        {
            // Setting Width below raises OnSizeChanged at once, so that call runs inside this
            // update bracket.
            BeginUpdate();
            switch (panelState)
            {
                case PanelState.Expanded:
                    panelState = PanelState.Collapsed;
                    // Width changes first; at 21, OnSizeChanged skips ModifyLayout, leaving
                    // fullWidth at the expanded value the other branch restores.
                    this.Width = minimizedWidth;
                    mainSection.Minimize();
                    leftMenuProfile.Minimize();
                    panelCollapseButton.Visible = false;
                    panelExpandButton.Visible = true;
                    break;

                case PanelState.Collapsed:
                    panelState = PanelState.Expanded;
                    // Restores the width saved by ModifyLayout; the resulting OnSizeChanged
                    // re-fits the children and records the same width again.
                    this.Width = fullWidth;
                    mainSection.Maximize();
                    leftMenuProfile.Maximize();
                    panelCollapseButton.Visible = true;
                    panelExpandButton.Visible = false;
                    break;
            }
            this.Invalidate();

            // Raised before EndUpdate, while the children are still in update mode.
            OnSizeChanging(new EventArgs());
            EndUpdate();
        }

        public User ProfileUser
        {
            set
            {
                leftMenuProfile.ProfileUser = value;
            }
        }
        public Group ProfileGroup
        {
            set
            {
                leftMenuProfile.ProfileGroup = value;
            }
        }
    }
}
