using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using Win32NameSpace;
using BriraRex.Core;
using Grouper.CustomControls;
using System.Drawing.Drawing2D;

namespace BriraRex.Forms
{
	/// <summary>
	/// GSmartTip is used to display "hint" popup windows to the user and make it easy for them
	/// to preserve the information.
	/// </summary>
	public class GSmartTip : GForm, IMessageFilter
	{
                /// <summary>
                /// how many pixels to bump window by when displaying it
                /// </summary>
                protected const int kB = 8;

                /// <summary>
                /// kBUMP is the ms to bump timer out for continuous close
                /// given that we're still inside the respective window.
                /// </summary>
                protected const int kBUMP = 400;

                /// <summary>
                /// How many floating windows do we allow at any given
                /// time?
                /// </summary>
                protected const int kMAX_FLOATERS = 10;

                /// <summary>
                /// When the window first appears, it is a "hover" window that fades when
                /// the mouse leaves it. On a move or resize of the window,
                /// it becomes a "floater", which means
                /// the user has indicated they want to keep it around for a bit.
                /// </summary>
                protected enum States
                {
                        Hover,
                        Running,
                        Floater
                }

                /// <summary>
                /// Current UI state
                /// </summary>
                protected States state = States.Hover;

                /// <summary>
                /// Is the filter still installed?
                /// </summary>
                protected bool filterInstalled = true;

                private System.Windows.Forms.Timer closeTimer;
                private System.ComponentModel.IContainer components;
                [ThreadStaticAttribute]
                private static ArrayList instances = new ArrayList();

                [ThreadStaticAttribute]
                protected static ArrayList floaters = new ArrayList();

                private GrouperBox mainBox;
                private Panel placeHolder;
                private BitmapButton closeButton;
                private TextRegion hintLabel;

                /// <summary>
                /// owner in owned form sense
                /// </summary>
                protected Form owner;

                /// <summary>
                /// The client is our child control.
                /// </summary>
                protected Control _client;

                /// <summary>
                /// We close when the mouse is no longer in our window
                /// and this is after closeAfter
                /// </summary>
                protected DateTime closeAfter;

                /// <summary>
                /// Save the initial starting mouse position to determine when user is dragging
                /// our hover window around
                /// </summary>
                protected Point startMouse;

                /// <summary>
                /// value used to draw the outline
                /// </summary>
                private int CS_DROPSHADOW = (UIUtility.Singleton.IsXP()) ? 0x00020000 : 0;

                /// <summary>
                /// resize gripper
                /// </summary>
                protected Image gripper;

                /// <summary>
                /// Construct with the specified client.
                /// </summary>
                /// <param name="client">control to show</param>
                /// <param name="flexible">control any be resized</param>
                private GSmartTip(Control client, bool flexible, Form owner, string title)
                {
                        gripper = Resources.Manager.GetBitmap("resize.png");
                        SetStyle(ControlStyles.UserPaint, true);
                        App.FixFPU();
                        InitializeComponent();

                        this.mainBox.SetOutside(this.BackColor);

                        // In the designer, only the layout built above is used.
                        if (DesignMode) return;

                        this._client = client;
                        this.ShowInTaskbar = false;

                        this.owner = owner;

                        Resizable   = flexible;
                        // Recorded for the Hover drag-square test in PreFilterMessage.
                        startMouse  = Control.MousePosition;

                        // idea is to size ourselves to the control we're show, place control
                        // in our body, set its anchor styles to work with resizing the
                        // floating window, and then activate our close timer to
                        // expire us when the user moves us away
                        client.Location = placeHolder.Location;
                        client.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                        client.BackColor = mainBox.BackColor;
                        mainBox.Controls.Add(client);

                        // Grows the form by the difference between the client and the placeholder.
                        // For example, placeholder 152x24 and client 300x50 adds 148 to the width
                        // and 26 to the height. MinimumSize then keeps the user from shrinking it
                        // below that.
                        SetClientSizeCore(
                                Width + client.Width - placeHolder.Width,
                                Height + client.Height - placeHolder.Height
                        );
                        MinimumSize = Size;
 
                        // Full anchoring is set only after the initial sizing, so later user
                        // resizes stretch the client with the window.
                        client.Anchor = 
                                AnchorStyles.Top | 
                                AnchorStyles.Bottom |
                                AnchorStyles.Left | 
                                AnchorStyles.Right
                        ;

                        // size the window (we want the control inside to be the size of this window,
                        // so we size it to the size of the window less border around the final size of the window).
                        //
                        // now we can move it around, and the control goes with us, integrated into the container.
                        Application.AddMessageFilter(this);

                        // The "move or resize" hint is shown only for resizable tips.
                        hintLabel.Visible = Resizable;

                        if (title != null)
                        {
                                Text = title;
                        }
                        else
                        {
                                Text = client.Text;
                        }
                }

                /// <summary>
                /// dispose
                /// </summary>
                protected override void Dispose( bool disposing )
                {
                        if ( disposing )
                        {
                                // just in case dtor called twice - can happen since close calls dtor msg and then
                                // we dtor...

                                if ( instances != null )
                                    if ( instances.Contains ( this ) )
                                        instances.Remove ( this );

                                // Dispose can run more than once, so each removal checks
                                // membership first.
                                if ( floaters != null )
                                    if ( floaters.Contains ( this ) )
                                        floaters.Remove ( this );

                                // The filter is removed at most once. The flag is also cleared
                                // when hover ends or the tip floats.
                                if ( filterInstalled )
                                {
                                        Application.RemoveMessageFilter(this);
                                        filterInstalled = false;
                                }
                                if (components != null) 
                                {
                                        components.Dispose();
                                }
                        }
                        
                        base.Dispose( disposing );
                }

                /// <summary>
                /// the styles to this to get a nice shadow
                /// </summary>
                protected override CreateParams CreateParams 
                {
                      get 
                      {
						    CreateParams cp = base.CreateParams;
						    // CS_DROPSHADOW is 0 unless IsXP reports true, so the OR then changes
						    // nothing.
						    cp.ClassStyle |= CS_DROPSHADOW;
						    return cp;
						}
                }

                /// <summary>
                /// are any SmartTips shown we should not show another one
                /// </summary>
                public static bool SmartTipShown
                {
                        get
                        {
                                return instances.Count > 0;
                        }
                }

                /// <summary>
                /// hide smart tips
                /// </summary>
                public static void HideAllSmartTips()
                {
                        // Close must remove the tip from instances (OnClosed calls Dispose, which
                        // removes it). Otherwise this loop would spin on the same entry forever.
                        while (instances.Count > 0)
                        {
                                GSmartTip g = instances[0] as GSmartTip;
                                g.Close();
                        }
                }

		/// <summary>
		/// Show a "hint" window, client tells us the size we want, and optional title
                /// gets location gets set here
		/// </summary>
		public static void ShowSmartTip(Point p, Control client, bool flexible, Form owner, string title)
		{
                        // if smart tip not showing, iff they are still holding down the
                        // mouse (ie: user dragging control) we don't want to show a hint
                        if ( SmartTipShown )
                                return;

                        // don't show the tip if the mouse is down because we get totally confused.
                        // user gets to wait until they lift the mouse default tooltip - bad, but let's wait
                        // for MC2 until we release.
                        if (W32.GetCapture() != IntPtr.Zero)
                        {
                                return;
                        }

                        // create the control
                        GSmartTip g = new GSmartTip(client, flexible, owner, title);

                        // use provided location to init this
                        g.Location = new Point(p.X + kB, p.Y + kB);

                        // bounds
	                Screen s = Screen.FromControl(g);
	                if (s != null) 
	                {
                                // ensure good size
			        Rectangle r = s.WorkingArea;
			        Rectangle r2 = g.Bounds;

			        // Keeps the tip inside the working area. The right and bottom checks run last,
			        // so a tip larger than the area is aligned to the right and bottom edges. For
			        // example, area 0..1000 and width 1200 gives X = -200.
			        if (r2.X < r.X) r2.X = r.X;
			        if (r2.Y < r.Y) r2.Y = r.Y;
			        if (r2.Right > r.Right)  r2.X = r.Right - r2.Width;
			        if (r2.Bottom > r.Bottom) r2.Y = r.Bottom - r2.Height;

			        g.Bounds = r2;
		        }

                        // Registered before showing, so SmartTipShown is already true while the
                        // window appears.
                        instances.Add(g);
                        // SW_SHOWNOACTIVATE shows the tip without taking focus from the current
                        // window.
                        W32.ShowWindow(g.Handle, W32.SW_SHOWNOACTIVATE);
		}

		/// <summary>
		/// Required method for designer support.
		/// </summary>
		private void InitializeComponent()
		{
                        this.components = new System.ComponentModel.Container();
                        this.closeTimer = new System.Windows.Forms.Timer(this.components);
                        this.mainBox = new Grouper.CustomControls.GrouperBox();
                        this.placeHolder = new System.Windows.Forms.Panel();
                        this.closeButton = new Grouper.CustomControls.BitmapButton();
                        this.hintLabel = new Grouper.CustomControls.TextRegion();
                        this.mainBox.SuspendLayout();
                        this.SuspendLayout();
                        // 
                        // closeTimer
                        // 
                        this.closeTimer.Interval = 200;
                        this.closeTimer.Tick += new System.EventHandler(this.OnCloseTimer);
                        // 
                        // mainBox
                        // 
                        this.mainBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                                | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right));
                        this.mainBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(182)));
                        this.mainBox.Controls.Add(this.placeHolder);
                        this.mainBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
                        this.mainBox.HtPassThrough = true;
                        this.mainBox.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(182)));
                        this.mainBox.Location = new System.Drawing.Point(8, 32);
                        this.mainBox.Name = "mainBox";
                        this.mainBox.Size = new System.Drawing.Size(182, 46);
                        this.mainBox.TabIndex = 0;
                        this.mainBox.Text = "";
                        // 
                        // placeHolder
                        // 
                        this.placeHolder.Enabled = false;
                        this.placeHolder.Location = new System.Drawing.Point(15, 10);
                        this.placeHolder.Name = "placeHolder";
                        this.placeHolder.Size = new System.Drawing.Size(152, 24);
                        this.placeHolder.TabIndex = 0;
                        this.placeHolder.Visible = false;
                        // 
                        // closeButton
                        // 
                        this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
                        this.closeButton.BackColor = System.Drawing.Color.Transparent;
                        this.closeButton.CapInset = 2;
                        this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                        this.closeButton.ForceDown = false;
                        this.closeButton.Location = new System.Drawing.Point(178, 4);
                        this.closeButton.Name = "closeButton";
                        this.closeButton.PictureID = "smallclose.png";
                        this.closeButton.Size = new System.Drawing.Size(13, 13);
                        this.closeButton.TabIndex = 3;
                        this.closeButton.Text = "X";
                        this.closeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
                        this.closeButton.Visible = false;
                        this.closeButton.Click += new System.EventHandler(this.OnCloseClicked);
                        // 
                        // hintLabel
                        // 
                        this.hintLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom) 
                                | System.Windows.Forms.AnchorStyles.Right)));
                        this.hintLabel.BackColor = System.Drawing.Color.Transparent;
                        this.hintLabel.Enabled = false;
                        this.hintLabel.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
                        this.hintLabel.HoverFont = null;
                        this.hintLabel.ImageBorder = 2;
                        this.hintLabel.ImageSize = new System.Drawing.Size(0, 0);
                        this.hintLabel.Location = new System.Drawing.Point(8, 79);
                        this.hintLabel.Name = "hintLabel";
                        this.hintLabel.RollOver = false;
                        this.hintLabel.Size = new System.Drawing.Size(182, 12);
                        this.hintLabel.StringTrimming = System.Drawing.StringTrimming.Character;
                        this.hintLabel.TabIndex = 4;
                        this.hintLabel.TabStop = false;
                        this.hintLabel.Text = "Move or resize to make permanent";
                        this.hintLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
                        this.hintLabel.TextColorHover = System.Drawing.Color.White;
                        this.hintLabel.VAlign = System.Drawing.StringAlignment.Near;
                        // 
                        // GSmartTip
                        // 
                        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
                        this.ClientSize = new System.Drawing.Size(198, 106);
                        this.ControlBox = false;
                        this.Controls.Add(this.hintLabel);
                        this.Controls.Add(this.mainBox);
                        this.Controls.Add(this.closeButton);
                        this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
                        this.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
                        this.MaximizeBox = false;
                        this.MinimizeBox = false;
                        this.Name = "GSmartTip";
                        this.ShowInTaskbar = false;
                        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                        this.Text = "";
                        this.Closed += new System.EventHandler(this.OnClosed);
                        this.mainBox.ResumeLayout(false);
                        this.ResumeLayout(false);

                }

                /// <summary>
                /// create window region
                /// </summary>
                protected GraphicsPath GetOutline()
                {
                        // Corner radius 7, so each corner arc is drawn in a 14x14 box.
                        int r = 7;
                        int w = this.ClientRectangle.Width;
                        int h = this.ClientRectangle.Height;

	   	        GraphicsPath gp = new GraphicsPath();

                        gp.AddArc(0, 0, r * 2, r * 2, 180, 90);
		        gp.AddLine(r, 0, w - r, 0);
		        gp.AddArc(w - r * 2, 0, r * 2, r * 2, 270, 90);
		        gp.AddLine(w, r, w, h - r);
		        gp.AddArc(w - r * 2, h - r * 2, r * 2, r * 2, 0, 90);
		        gp.AddLine(w - r, h, w - r, h);
		        gp.AddArc(0, h - r * 2, r * 2, r * 2, 90, 90);
		        gp.AddLine(0, h - r, 0, r);
		        gp.CloseFigure();

	                return gp;
	        }

		/// <summary>
		/// getWindow clip region
		/// </summary>
		protected override Region GetClipRegion()
		{
                        // On failure null is returned.
                        try
                        {
        	                using (GraphicsPath gp = GetOutline())
                                return new Region(gp);
                        }
                        catch (Exception)
                        {
                                return null;
                        }
                }
                        

		/// <summary>
		/// background painting
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
                        // nothing
		}

		/// <summary>
		/// draw our window
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
                        // nice bkgrnd to bubble
                        using (SolidBrush b = new SolidBrush(UIPalette.Singleton.kLIGHT_STRIPE))
                        {
                                e.Graphics.SmoothingMode = SmoothingMode.None;
                                // SourceCopy writes the fill directly. Later steps switch to
                                // SourceOver so the outline and text blend.
                                e.Graphics.CompositingMode = CompositingMode.SourceCopy;
                                e.Graphics.FillRectangle(b, ClientRectangle);
                        }

                        // draw bkg in
        	        using (GraphicsPath gp = GetOutline())
                        {
                                // with more alpha for blinking
                                using (Pen p = new Pen(Color.FromArgb(64, 
                                        UIPalette.Singleton.kBUTTON_OUTLINE
                                )))
                                {
                                        p.Width = 3;
                                        e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                                        e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                                        e.Graphics.CompositingMode = CompositingMode.SourceOver;
                                        e.Graphics.DrawPath(p, gp);
                                }
                        }

                        // draw title
                        {
                                // Title band from y = 8 down to 4 px above mainBox (28 with
                                // mainBox at 32), ending 8 px left of the close button.
                                Rectangle rb = Rectangle.FromLTRB(
                                        mainBox.Left,
                                        8,
                                        closeButton.Left - 8,
                                        mainBox.Top - 4
                                );

                                using (StringFormat format = StringFormat.GenericTypographic.Clone() as StringFormat)
                                {
                                        format.LineAlignment = StringAlignment.Center;
                                        format.Trimming = StringTrimming.Character;

                                        using (SolidBrush b = new SolidBrush(UIPalette.Singleton.kTEXT_COLOR))
                                        {
                                                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                                                e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                                                e.Graphics.CompositingMode = CompositingMode.SourceOver;
                                                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                                                e.Graphics.DrawString(Text, UIPalette.Singleton.kITEM_FONT_BOLD, b, (RectangleF)rb, format);
                                        }
                                }
                        }

                        // draw image
                        if (Resizable)
                        {
                                e.Graphics.SmoothingMode = SmoothingMode.None;
                                e.Graphics.CompositingMode = CompositingMode.SourceOver;
                                // Gripper inset 3 px from the bottom-right corner, drawn only for
                                // resizable tips.
                                e.Graphics.DrawImage(
                                        gripper,
                                        ClientRectangle.Width - gripper.Width - 3,
                                        ClientRectangle.Height - gripper.Height - 3
                                );
                        }
                }

                /// <summary>
                /// notification that client was moved
                /// </summary>
                protected override void OnLocationChanged(EventArgs e)
                {
                        base.OnLocationChanged(e);

                        // Lets a client that implements ISmartTipClientMoved react to the window
                        // moving.
                        if (_client != null)
                                if (_client is ISmartTipClientMoved)
                                        (_client as ISmartTipClientMoved).FormMoved();
                }

                /// <summary>
                /// check to see if we need to close
                /// </summary>
                private void OnCloseTimer(object sender, System.EventArgs e)
                {
                        // Floaters never close on the timer. ConvertToFloater also disables the
                        // timer.
                        if (state == States.Floater)
                                return;

                        // check to see if the mouse is over us
                        // if so, bump timer
                        if (DateTime.Now >= closeAfter)
                        {
                                // if we are in modal mode then close=false regardless
	                        bool bModal = false;
			        // If the mouse is captured by a window whose root is this tip, the user is
			        // dragging inside it. The tip stays open even if the pointer is outside its
			        // bounds.
			        IntPtr hwndModal = W32.GetCapture();
			        if (hwndModal != IntPtr.Zero)
			        {
        			        if ((IntPtr)W32.GetAncestor(hwndModal, W32.GA_ROOT) == Handle)
				        {
					        bModal = true;
				        }
			        }

        		        if (!bModal)
		        	{
                                        if (!Bounds.Contains(Control.MousePosition))
                                        {
                                                // bah
                                                Close();
                                                return;
                                        }
                                }

                                closeAfter = DateTime.Now.AddMilliseconds(kBUMP);
                        }
                }

                /// <summary>
                /// cleanup
                /// </summary>
		private void OnClosed(object sender, System.EventArgs e)
		{
                        try
                        {
                                // Dispose takes the tip out of instances and floaters and removes
                                // the filter. Exceptions are ignored because the timer can tick
                                // during the close.
                                this.Dispose();
                        }

                        catch (Exception)
                        {
                                // happens all the time - this ticker again
                                // while closing - ignore it!
                        }
                }

                /// <summary>
                /// close clicked
                /// </summary>
                private void OnCloseClicked(object sender, EventArgs e)
                {
                        Close();
                }

                /// <summary>
                /// Implements the IMessageFilter interface that is used to determine
                /// if the mouse has moved, and if so, starts the close timer
                /// </summary>
                /// <param name="m">windows msg to filter</param>
                public bool PreFilterMessage(ref Message m)
                {
                        if (m.Msg == (int)WM.MOUSEMOVE || m.Msg == (int)WM.NCMOUSEMOVE)
                        {
                                W32.POINT p = new W32.POINT();
                                // LParam packs the pointer position as two signed 16-bit halves,
                                // low word X and high word Y. The casts to short keep negative
                                // coordinates on monitors left of or above the primary one.
                                p.x = (short)((int)m.LParam.ToInt64());
                                p.y = (short)((int)m.LParam.ToInt64() >> 16);
                                // WM_MOUSEMOVE carries client coordinates and is converted to
                                // screen coordinates here. WM_NCMOUSEMOVE already carries screen
                                // coordinates.
                                if (m.Msg == (int)WM.MOUSEMOVE) W32.ClientToScreen(m.HWnd, ref p);

                                switch (state)
                                {
                                        case States.Hover:
                                                // start from current x/y and to accomodate flickers
                                                // we expand to a drag dimension in size around our startup
                                                int drag = SystemInformation.DragSize.Width;
                                                // The square is one drag size wide and centred on
                                                // where the pointer was when the tip opened. For
                                                // example, a drag width of 4 gives startMouse ±2.
                                                // Small jitter inside it keeps the tip in Hover.
                                                Rectangle r = new Rectangle(
                                                        startMouse.X - drag / 2,
                                                        startMouse.Y - drag / 2,
                                                        drag,
                                                        drag
                                                );

                                                if (!r.Contains(Control.MousePosition))
                                                {
                                                        // Once the pointer leaves that square, the close
                                                        // timer takes over. The filter is no longer needed,
                                                        // so it is removed and the flag is cleared so
                                                        // Dispose does not remove it a second time.
                                                        closeAfter = DateTime.Now.AddMilliseconds(kBUMP);
                                                        closeTimer.Enabled = true;
                                                        Application.RemoveMessageFilter(this);
                                                        filterInstalled = false;
                                                        state = States.Running;
                                                }
                                                break;
                                }
                        }
                        // Returning false passes every message on to its window. The filter only
                        // watches.
                        return false;
                }

                /// <summary>
                /// convert to floating
                /// </summary>
                protected override void WndProc(ref Message m)
                {
                        // Any user move or resize of the window turns it into a floater, before
                        // the default handling runs.
                        if (m.Msg == (int)WM.SIZING || m.Msg == (int)WM.MOVING) ConvertToFloater();

                        if (m.Msg == (int)WM.NCLBUTTONDBLCLK)
                        {
                                // Swallowing the non-client double-click keeps a title-bar
                                // double-click from maximizing the tip.
                                return; // no maximize on self
                        }

                        base.WndProc(ref m);
                }

                /// <summary>
                /// convert to floater by id
                /// </summary>
                public static void ConvertToFloat(Control c)
                {
                        // Acts only when c is hosted in a GSmartTip. Otherwise nothing happens.
                        if (c.TopLevelControl is GSmartTip)
                        {
                                (c.TopLevelControl as GSmartTip).ConvertToFloater();
                        }
                }

                /// <summary>
                /// close smart tip
                /// </summary>
                public static void CloseSmartTip(Control c)
                {
                        if (c.TopLevelControl is GSmartTip)
                        {
                                (c.TopLevelControl as GSmartTip).Close();
                        }
                }

                /// <summary>
                /// convert this to a floating window - call this when user has expressed an interest
                /// in the window and wants to keep it around
                /// </summary>
                public void ConvertToFloater()
                {
                        if (state == States.Floater)
                                return;

                        // if we're currently at max allowable - close
                        // the oldest floater
                        if (floaters.Count >= kMAX_FLOATERS)
                        {
                                GSmartTip g = floaters[0] as GSmartTip;
                                floaters.RemoveAt(0);
                                g.Close();
                        }

	                if (filterInstalled)
	                {
                                Application.RemoveMessageFilter(this);
                                filterInstalled=false;
                        }

                        hintLabel.Text = "Close this window when done";
                        closeButton.Visible = true;
                        floaters.Add(this);
                        // Leaving instances makes SmartTipShown false, so a new hover tip can
                        // appear while floaters stay open.
                        instances.Remove(this);
                        closeTimer.Enabled = false;
                        state = States.Floater;

                        // As an owned form it stays above its owner and is minimized and closed
                        // along with it.
                        if (owner != null) owner.AddOwnedForm(this);
                }
	}
}
