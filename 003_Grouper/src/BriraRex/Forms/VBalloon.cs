/*
 * Shows a borderless popup with a title, a message and a warning icon, drawn as a rounded box with
 * a tail pointing down at a control. ShowBalloon builds a balloon, places it just above the
 * control, closes any balloons already open, shows it without activating it, hands focus back, and
 * subscribes to control and form events. Those events, any key or click on the balloon, or a
 * 10-second timer all lead to Close. OnClosed then removes the balloon from the shared static
 * list, unsubscribes those events and disposes it. GetOutline supplies the shape for both the clip
 * region and the painted border.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Grouper.CustomControls;
using BriraRex.Core;
using Win32NameSpace;

namespace BriraRex.Forms {
    /// <summary>
    /// The static instances list is shared by every balloon. It is filled only by ShowBalloon and
    /// emptied only by OnClosed.
    /// </summary>
    public class VBalloon : GForm {
		// kOFFSET: The height of the tail pointing to the control.
		private static readonly int kOFFSET = 18;

		// instances: A collection of currently open balloons.
        private static System.Collections.ArrayList instances = new ArrayList();

		// hookedControl, hookedForm: The control and form whose events this balloon listens to.
		private Control hookedControl;
		private Form hookedForm;
        public enum BalloonResult {
            Clear,
            Reset,
            None
        }

        #region Constructors and Destructors
        /// <summary>
        /// Private, so balloons are created only through ShowBalloon. On XP the window starts fully
        /// transparent and OnFadeIn raises its opacity.
        /// </summary>
        private VBalloon() {
            SetStyle( ControlStyles.DoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true );

			// Set up FPU exceptions.
			App.FixFPU();

            InitializeComponent();

            if( UIUtility.Singleton.IsXP() ) {
                // It is important that the fade in doesn't happen on non xp boxes because this kills the tail wagging.
                fadeInTimer.Enabled = true;
                this.Opacity = 0d;
            }
        }
        /// <summary>
        /// The components container owns both timers, so disposing it stops them.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && components != null ) {
                components.Dispose();
            }
            
			base.Dispose( disposing );
        }
        #endregion

        /// <summary>
        /// Indicates if there are any balloons currently open.
        /// </summary>
        public static bool BalloonShown {
            get {
                return ( instances.Count > 0 );
            }
        }

		/// <summary>
		/// Hide all currently visible balloons.
		/// </summary>
        public static void HideAllBalloons() {
            // This loop ends only because Close raises Closed and OnClosed removes instances[0].
            // If that removal failed, the same balloon would be closed again forever.
            while( instances.Count > 0 ) {
                VBalloon v = instances[0] as VBalloon;
                v.Close();
            }
        }

        /// <summary>
        /// Show a balloon that is relative to and associated with the control specified.
        /// </summary>
        public static void ShowBalloon( Control c, string title, string message ) {
            // The order matters here. The new balloon is configured and positioned, then older
            // balloons are closed before this one joins instances, so HideAllBalloons cannot close
            // the new one.
            VBalloon v = new VBalloon();
            v.balloonMessage.Text = message;
            v.balloonTitle.Text = title;

            // Positioning
            Point p = c.PointToScreen( Point.Empty );
            // The tail tip sits at the bottom-left of the client area. With a window height of 114
            // and the control at screen point (100, 200), Y = 200 - 114 + 9 = 95. The tip then
            // lands 9 pixels below the control's top edge, 7 pixels in from its left edge.
            v.Location = new Point( p.X, p.Y - v.Height + kOFFSET / 2 );

            // Things may have changed since last showballoon call. Hide the previous balloon.
            VBalloon.HideAllBalloons();

            // If the parent control has a form, call the control's AddOwnedForm function so that the
            // balloon will always remain on top of its parent.
			if( c.FindForm() != null ) {
				c.FindForm().AddOwnedForm( v );
			}
            
			// Visiblity
            instances.Add( v );
            // The balloon joins instances before it is shown, so BalloonShown is already true
            // while the window appears.
            W32.ShowWindow( v.Handle, 4 );	// SHOWNOACTIVATE

			// Keyboard focus was stolen by the balloon window.  Give it back.
            c.Select();
            c.Focus();

            // hooks for hiding this control when specific events happen
            if( c is GCombo ) {
                ( c as GCombo ).TextBox.TextChanged += new EventHandler( v.ControlTextChanged );
            }
            else {
                c.TextChanged += new EventHandler( v.ControlTextChanged );
            }
            
			// These handlers are detached again when the balloon closes.
			c.Leave += new EventHandler( v.ControlLeave );
			// Stored so that DetachHooks can later remove exactly these handlers.
			v.hookedControl = c;

            // hooks for catching when the associated form closes or moves
            if( c.FindForm() != null ) {
                // The position is fixed in screen coordinates when the balloon is shown. For that
                // reason, moving, resizing, deactivating or closing the owning form closes the
                // balloon rather than letting it drift away from the control.
                Form f = c.FindForm();
                f.Closed += new EventHandler( v.f_Closed );
                f.LocationChanged += new EventHandler( v.f_LocationChanged );
                f.SizeChanged += new EventHandler( v.f_SizeChanged );
                f.Deactivate += new EventHandler( v.f_Deactivate );
                v.hookedForm = f;
            }
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.closeButton = new Grouper.CustomControls.BitmapButton();
            this.closeTimer = new System.Windows.Forms.Timer( this.components );
            this.balloonMessage = new Grouper.CustomControls.TextRegion();
            this.fadeInTimer = new System.Windows.Forms.Timer( this.components );
            this.balloonTitle = new Grouper.CustomControls.TextRegion();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.closeButton.BackColor = System.Drawing.Color.Transparent;
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point( 286, 7 );
            this.closeButton.Name = "closeButton";
            this.closeButton.PictureID = "smallclose.png";
            this.closeButton.Size = new System.Drawing.Size( 13, 13 );
            this.closeButton.TabIndex = 2;
            this.closeButton.Text = "X";
            this.closeButton.TextColorDisabled = System.Drawing.Color.FromArgb( ( (System.Byte)( 105 ) ), ( (System.Byte)( 105 ) ), ( (System.Byte)( 105 ) ) );
            this.closeButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.OnKeyPress );
            this.closeButton.KeyDown += new System.Windows.Forms.KeyEventHandler( this.OnKeyDown );
            this.closeButton.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnMouseDown );
            // 
            // closeTimer
            // 
            this.closeTimer.Enabled = true;
            this.closeTimer.Interval = 10000;
            this.closeTimer.Tick += new System.EventHandler( this.OnCloseTimer );
            // 
            // balloonMessage
            // 
            this.balloonMessage.BackColor = System.Drawing.Color.Transparent;
            this.balloonMessage.Enabled = false;
            this.balloonMessage.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
            this.balloonMessage.HAlign = System.Drawing.StringAlignment.Near;
            this.balloonMessage.HoverFont = null;
            this.balloonMessage.HtPassThrough = true;
            this.balloonMessage.ImageBorder = 2;
            this.balloonMessage.ImageSize = new System.Drawing.Size( 0, 0 );
            this.balloonMessage.Location = new System.Drawing.Point( 16, 29 );
            this.balloonMessage.Name = "balloonMessage";
            this.balloonMessage.Size = new System.Drawing.Size( 283, 57 );
            this.balloonMessage.StringTrimming = System.Drawing.StringTrimming.Character;
            this.balloonMessage.TabIndex = 11;
            this.balloonMessage.Text = "";
            this.balloonMessage.TextColor = System.Drawing.Color.FromArgb( ( (System.Byte)( 28 ) ), ( (System.Byte)( 49 ) ), ( (System.Byte)( 92 ) ) );
            this.balloonMessage.TextColorDisabled = System.Drawing.Color.FromArgb( ( (System.Byte)( 28 ) ), ( (System.Byte)( 49 ) ), ( (System.Byte)( 92 ) ) );
            this.balloonMessage.VAlign = System.Drawing.StringAlignment.Near;
            this.balloonMessage.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.OnKeyPress );
            this.balloonMessage.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnMouseDown );
            this.balloonMessage.KeyDown += new System.Windows.Forms.KeyEventHandler( this.OnKeyDown );
            // 
            // fadeInTimer
            // 
            this.fadeInTimer.Interval = 10;
            this.fadeInTimer.Tick += new System.EventHandler( this.OnFadeIn );
            // 
            // balloonTitle
            // 
            this.balloonTitle.BackColor = System.Drawing.Color.Transparent;
            this.balloonTitle.Enabled = false;
            this.balloonTitle.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel );
            this.balloonTitle.HoverFont = null;
            this.balloonTitle.HtPassThrough = true;
            this.balloonTitle.ImageBorder = 2;
            this.balloonTitle.ImageSize = new System.Drawing.Size( 0, 0 );
            this.balloonTitle.Location = new System.Drawing.Point( 34, 8 );
            this.balloonTitle.Name = "balloonTitle";
            this.balloonTitle.Size = new System.Drawing.Size( 245, 16 );
            this.balloonTitle.StringTrimming = System.Drawing.StringTrimming.Character;
            this.balloonTitle.TabIndex = 12;
            this.balloonTitle.Text = "";
            this.balloonTitle.TextColor = System.Drawing.Color.FromArgb( ( (System.Byte)( 28 ) ), ( (System.Byte)( 49 ) ), ( (System.Byte)( 92 ) ) );
            this.balloonTitle.TextColorDisabled = System.Drawing.Color.FromArgb( ( (System.Byte)( 28 ) ), ( (System.Byte)( 49 ) ), ( (System.Byte)( 92 ) ) );
            // 
            // VBalloon
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
            this.BackColor = System.Drawing.Color.FromArgb( ( (System.Byte)( 247 ) ), ( (System.Byte)( 247 ) ), ( (System.Byte)( 247 ) ) );
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size( 309, 114 );
            this.ControlBox = false;
            this.Controls.Add( this.balloonTitle );
            this.Controls.Add( this.balloonMessage );
            this.Controls.Add( this.closeButton );
            this.Font = new System.Drawing.Font( "Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (System.Byte)( 0 ) ) );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VBalloon";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "VBalloon";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler( this.OnKeyDown );
            this.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnMouseDown );
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.OnKeyPress );
            this.Closed += new System.EventHandler( this.OnClosed );
            this.ResumeLayout( false );

        }

        /// <summary>
        /// Every non-client rectangle is empty, so the balloon declares no caption or border areas.
        /// </summary>
        protected override NonClient GetNonClient() {
            NonClient nc = new NonClient();
            nc.leftBorder = nc.topBorder = nc.rightBorder = nc.bottomBorder =
                nc.topRight = nc.topLeft = nc.bottomLeft = nc.bottomRight = Rectangle.Empty;
            nc.caption = Rectangle.Empty;
            return nc;
        }

        /// <summary>
        /// Traced for a 309x114 client area, h is 96. The path runs along the top edge from x 7 to
        /// 302, down the right side, and back along the bottom to x 25. It then goes diagonally
        /// down to the tail tip at (7, 114), straight up to (7, 96), and round the bottom-left
        /// corner up the left edge.
        /// </summary>
        protected GraphicsPath GetOutline() {
			// corner:	The degree of rounding for the corners of the balloon.
            // w, h:	The width and height of the balloon excluding the tail portion.
			int corner = 7;
            int w = this.ClientRectangle.Width;
            int h = this.ClientRectangle.Height - kOFFSET;

            GraphicsPath path = new GraphicsPath();
            path.AddArc( 0, 0, corner * 2, corner * 2, 180, 90 );
            path.AddLine( corner, 0, w - corner, 0 );
            path.AddArc( w - corner * 2, 0, corner * 2, corner * 2, 270, 90 );
            path.AddLine( w, corner, w, h - corner );
            path.AddArc( w - corner * 2, h - corner * 2, corner * 2, corner * 2, 0, 90 );
            path.AddLine( w - corner, h, corner + kOFFSET, h );

            // add the tail of the balloon
            path.AddLine( corner + kOFFSET, h, corner, h + kOFFSET );
            path.AddLine( corner, h + kOFFSET, corner, h );

            path.AddArc( 0, h - corner * 2, corner * 2, corner * 2, 90, 90 );
            path.AddLine( 0, h - corner, 0, corner );
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// If building the region throws, null is returned instead of propagating the error.
        /// </summary>
        protected override Region GetClipRegion() {
            try {
                using( GraphicsPath path = GetOutline() ) {
                    return new Region( path );
                }
            }
            catch( Exception ) {
                return null;
            }
        }

        /// <summary>
        /// Skipped because OnPaint fills the whole client rectangle itself.
        /// </summary>
        protected override void OnPaintBackground( PaintEventArgs pevent ) {
            // Disable background painting.
            return;
        }

        /// <summary>
        /// Painting happens in three steps: an opaque fill of the client area, the 16x16 warning
        /// icon at the title's top and the message's left, and then the outline. The outline is
        /// drawn last so that it stays on top.
        /// </summary>
        protected override void OnPaint( PaintEventArgs e ) {
            // Draw the background
            using( SolidBrush backgroundBrush = new SolidBrush( UIPalette.Singleton.kLIGHT_STRIPE ) ) {
                e.Graphics.SmoothingMode = SmoothingMode.None;
                // SourceCopy writes the fill without blending; the icon below switches back to
                // SourceOver, as libgdiplus draws a picture in SourceCopy by clearing the rest of
                // the clip.
                e.Graphics.CompositingMode = CompositingMode.SourceCopy;
                e.Graphics.FillRectangle( Brushes.White, this.ClientRectangle );
            }

			// Draw warning icon.
            System.Drawing.Rectangle boundIconRect = new Rectangle( this.balloonMessage.Left, this.balloonTitle.Top, 16, 16 );
            e.Graphics.CompositingMode = CompositingMode.SourceOver;
            e.Graphics.DrawIcon( SystemIcons.Warning, boundIconRect );

            // Draw Border
            using( GraphicsPath gp = GetOutline() ) {
                // The border is 3 pixels wide with alpha 128, so it blends with whatever lies
                // beneath it.
                using( Pen border = new Pen( Color.FromArgb( 128, 28, 48, 92 ) ) ) {
                    border.Width = 3;
                    e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                    e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    e.Graphics.CompositingMode = CompositingMode.SourceOver;
                    e.Graphics.DrawPath( border, gp );
                }
            }
        }
        #region Event Handlers
        /// <summary>
        /// Fires once, 10000 ms after creation, unless an earlier close path has disabled it.
        /// </summary>
        private void OnCloseTimer( object sender, EventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        private void OnMouseDown( object sender, MouseEventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        private void OnKeyDown( object sender, KeyEventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        /// <summary>
        /// Any exception during cleanup is swallowed, so a failed detach or dispose does not escape
        /// from the Closed event.
        /// </summary>
        private void OnClosed( object sender, EventArgs e ) {
            try {
                instances.Remove( this );
                DetachHooks();
                this.Dispose();
            }
            catch( Exception ) {
            }
        }

        /// <summary>
        /// This must stay in step with the subscriptions made in ShowBalloon. Removing a newly
        /// created delegate works because delegates compare equal by target and method. Nulling the
        /// fields makes a second call do nothing.
        /// </summary>
        private void DetachHooks() {
            if( hookedControl != null ) {
                if( hookedControl is GCombo ) {
                    ( hookedControl as GCombo ).TextBox.TextChanged -= new EventHandler( this.ControlTextChanged );
                }
                else {
                    hookedControl.TextChanged -= new EventHandler( this.ControlTextChanged );
                }
                hookedControl.Leave -= new EventHandler( this.ControlLeave );
                hookedControl = null;
            }
            if( hookedForm != null ) {
                hookedForm.Closed -= new EventHandler( this.f_Closed );
                hookedForm.LocationChanged -= new EventHandler( this.f_LocationChanged );
                hookedForm.SizeChanged -= new EventHandler( this.f_SizeChanged );
                hookedForm.Deactivate -= new EventHandler( this.f_Deactivate );
                hookedForm = null;
            }
        }

        private void OnKeyPress( object sender, KeyPressEventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        /// <summary>
        /// Each of these handlers stops the close timer and closes the balloon, so every path ends
        /// in OnClosed.
        /// </summary>
        private void ControlTextChanged( object sender, System.EventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        private void ControlLeave( object sender, System.EventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        private void f_Closed( object sender, EventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        private void f_LocationChanged( object sender, EventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        private void f_SizeChanged( object sender, EventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        private void f_Deactivate( object sender, EventArgs e ) {
            closeTimer.Enabled = false;
            this.Close();
        }

        /// <summary>
        /// Each 10 ms tick adds 0.04, so full opacity takes 25 ticks, nominally 250 ms. Math.Min
        /// caps the value at 1 so that the stop test is met.
        /// </summary>
        private void OnFadeIn( object sender, EventArgs e ) {
            this.Opacity = Math.Min( 1, Opacity + 0.04 );
            if( Opacity >= 1 ) {
                fadeInTimer.Enabled = false;
            }
        }
        #endregion

		#region Private Component Memebers
        private Grouper.CustomControls.BitmapButton closeButton;
        private System.Windows.Forms.Timer closeTimer;
        /// <summary>
        /// Public so that ShowBalloon can set the text after construction.
        /// </summary>
        public TextRegion balloonMessage;
        private System.Windows.Forms.Timer fadeInTimer;
        public TextRegion balloonTitle;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
