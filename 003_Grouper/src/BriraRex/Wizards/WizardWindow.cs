/*
 * Hosts one WizardControl page at a time inside a form with rounded bottom corners, with three
 * configurable bitmap buttons beneath it. Assigning PageControl detaches the previous page, sizes
 * the window by the new page's rules, docks the page into the holder panel and takes its title and
 * caption image; assigning null ends the dialog with OK. Pages call ConfigureWizardButtons with
 * exactly three configurations to set button text, visibility and accept or cancel roles. Each
 * button click copies that button's DialogResult onto the form and then raises ButtonClickEvent,
 * whose handlers can stop later handlers by setting Cancel.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Grouper.CustomControls;
using BriraRex.Forms;

namespace BriraRex.Wizards
{
	/// <summary>
	/// Summary description for WizardWindow
	/// </summary>
	public class WizardWindow : GenericForm
	{
		/// <summary>
		/// Win32 message ids and hit-test codes; DefWndProc switches on WM_PAINT, WM_ERASEBKGND and
		/// WM_SYSCOMMAND.
		/// </summary>
		const int
			// Nonclient area hit codes
			WM_NCHITTEST = 0x0084,
			WM_SYSCOMMAND = 0x0112,
			WM_PAINT = 15,
			WM_ERASEBKGND = 20,
			HTERROR = (-2),
			HTTRANSPARENT = (-1),
			HTNOWHERE = 0,
			HTCLIENT = 1,
			HTCAPTION = 2,
			HTSYSMENU = 3,
			HTGROWBOX = 4,
			HTSIZE = HTGROWBOX,
			HTMENU = 5,
			HTHSCROLL = 6,
			HTVSCROLL = 7,
			HTMINBUTTON = 8,
			HTMAXBUTTON = 9,
			HTLEFT = 10,
			HTRIGHT = 11,
			HTTOP = 12,
			HTTOPLEFT = 13,
			HTTOPRIGHT = 14,
			HTBOTTOM = 15,
			HTBOTTOMLEFT = 16,
			HTBOTTOMRIGHT = 17,
			HTBORDER = 18,
			HTREDUCE = HTMINBUTTON,
			HTZOOM = HTMAXBUTTON,
			HTSIZEFIRST = 10,
			HTSIZELAST = 17,
			HTOBJECT = 19,
			HTCLOSE = 20,
			HTHELP = 21,
			
			WM_NCLBUTTONDBLCLK = 0x00A3,
			
			kLEFT_WIDTH = 10,
			kRIGHT_WIDTH = 10,
			kTOP_CAPTION = 43,
			kTOP_RESIZE = 10,
			kBOTTOM_HEIGHT = 9;
		
		/// <summary>
		/// Panel that receives the current page; PageControl empties it, adds the page docked to
		/// fill, and copies its back colour onto the page.
		/// </summary>
		private System.Windows.Forms.UserControl holder;
		private WizardControl _mainControl;
		private Grouper.CustomControls.BitmapButton b3;
		private Grouper.CustomControls.BitmapButton b2;
		private Grouper.CustomControls.BitmapButton b1;
		
		public enum DialogButtons
		{
			B1, B2, B3, Cancel
		};
		private IWizardObject _wObject;

		/// <summary>
		/// Setting a non-null object also points its WizardWindow back at this form, so the two
		/// reference each other; null only clears the field.
		/// </summary>
		public IWizardObject WizardObject
		{
			get {return _wObject;}
			set
			{
				_wObject = value;
				if (_wObject!=null)
					_wObject.WizardWindow = this;
			}
		}

		protected String captionID;

		/// <summary>
		/// Backing delegate for ButtonClickEvent; FireButtonClickEvent walks its invocation list
		/// one handler at a time.
		/// </summary>
		private ButtonClickEventHandler gt;

		public class ButtonClickEventArgs : EventArgs
		{
			protected DialogButtons _btn;
			protected WizardControl _control;
			protected bool _fCancel;

			/// <summary>
			/// Set by a handler to stop FireButtonClickEvent from calling the handlers after it.
			/// </summary>
			public bool Cancel
			{ 
				get
				{ 
					return _fCancel;
				}
				set
				{ 
					_fCancel = value;
				}
			}

			public DialogButtons DialogButtons
			{ 
				get
				{ 
					return _btn;
				}
			}

			public WizardControl Control
			{ 
				get
				{ 
					return _control;
				}
				set
				{ 
					_control = value;
				}
			}


			public ButtonClickEventArgs(WizardControl control, DialogButtons btn)
			{
				_control = control;
				_btn = btn;
			}
		}

		public delegate void ButtonClickEventHandler(object sender, ButtonClickEventArgs ags);
		public event ButtonClickEventHandler ButtonClickEvent
		{
			// MethodImplOptions.Synchronized makes add and remove lock on this instance, so
			// concurrent subscriptions do not lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.gt += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.gt -= value;
			}
		}

		/// <summary>
		/// Calls handlers in subscription order and returns as soon as one sets e.Cancel. An
		/// exception from a handler is swallowed and also ends the loop, so the remaining handlers
		/// are skipped.
		/// </summary>
		public void FireButtonClickEvent(ButtonClickEventArgs e)
		{
			try
			{
				if (gt!=null)
				{
					// Taking the invocation list lets the loop check Cancel between handlers,
					// which a single gt(this, e) call could not do.
					System.Delegate[] invokeListArray = gt.GetInvocationList();
					ButtonClickEventHandler nextcalltoinvoke;

					for(int i=0; i < invokeListArray.Length; i++)
					{
						nextcalltoinvoke  = (ButtonClickEventHandler)invokeListArray[i];
						nextcalltoinvoke (this, e);
						if (e.Cancel)
							return;
					}
				}
			}catch (Exception)
			{
			}
		}
	
		[Category("Grouper")]
		[Description("The resource ID of the caption image")]
		[DefaultValue(null)]
		public string CaptionID
		{
			// Loads the picture by resource ID; when it resolves, the panel is sized to the image
			// and right-aligned with holder, keeping its top. With the designer layout
			// holder.Right is 31 + 451 = 482, so a 311-pixel-wide image lands at x = 171. If no
			// picture resolves, the panel is hidden.
			set
			{
				captionID = value;
				captionPanel.PictureID = captionID;
				if (captionPanel.Picture != null)
				{
					// move and show the caption panel
					captionPanel.SetBounds(holder.Right - captionPanel.Picture.Width, captionPanel.Top,
						captionPanel.Picture.Width, captionPanel.Picture.Height,
						BoundsSpecified.Location | BoundsSpecified.Size);
					captionPanel.Visible = true;
				}
				else
				{
					// hide the caption
					captionPanel.Visible = false;
				}

			}// set

			get
			{	return captionID;	}
		}// CaptionID

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Filled with b1, b2 and b3 in OnLoad; all entries are null before then.
		/// </summary>
		protected BitmapButton[] wizardButtons = new BitmapButton[3];
		/// <summary>
		/// Parameterless constructor: no page is set and control styles stay at their defaults;
		/// like the other constructor it registers the form with ModalTracker.Singleton after
		/// InitializeComponent.
		/// </summary>
		public WizardWindow()
		{
			BriraRex.Core.App.FixFPU();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			ModalTracker.Singleton.AddForm( this );
		}
		
		public WizardWindow( BriraRex.Core.App app, WizardControl control )
		{
			// Double-buffered user painting; ResizeRedraw is off because OnResize invalidates the
			// form itself after reshaping its region.
			this.SetStyle( ControlStyles.Opaque, false );
			this.SetStyle( ControlStyles.DoubleBuffer, true );
			this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			this.SetStyle( ControlStyles.ResizeRedraw, false );
			this.SetStyle( ControlStyles.UserPaint, true );
			this.SetStyle( ControlStyles.UserMouse, true );
			this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );
			
			BriraRex.Core.App.FixFPU();

			// Required for Windows Form Designer support
			InitializeComponent();

			// Assigned after InitializeComponent because the PageControl setter uses holder and
			// captionPanel, which must exist by then.
			this.PageControl = control;
			ModalTracker.Singleton.AddForm( this );
		}

		/// <summary>
		/// Rebuilds the window region on every resize, with square top corners and 10-pixel-radius
		/// rounded bottom corners. For a 515x385 client area, the bottom-right arc fills the 20x20
		/// box at (495, 365), sweeping 0 to 90 degrees.
		/// </summary>
		override protected void OnResize(EventArgs e)
		{
			base.OnResize(e);
			int
				nROUNDED_CORNER_WIDTH = 10;

			int
				theWidth = this.ClientRectangle.Width,
				theHeight = this.ClientRectangle.Height;

			GraphicsPath
				gp = new GraphicsPath();

			try
			{
				gp.AddLine(0, 0, theWidth ,0);
				gp.AddLine(theWidth, 0, theWidth, theHeight - nROUNDED_CORNER_WIDTH);
				gp.AddArc(theWidth-(nROUNDED_CORNER_WIDTH * 2), theHeight-(nROUNDED_CORNER_WIDTH * 2),
					(nROUNDED_CORNER_WIDTH * 2),
					(nROUNDED_CORNER_WIDTH * 2),
					0, 90);
				gp.AddLine(theWidth - nROUNDED_CORNER_WIDTH, theHeight,
			 nROUNDED_CORNER_WIDTH, theHeight);
				gp.AddArc(0, theHeight-(nROUNDED_CORNER_WIDTH * 2),
					(nROUNDED_CORNER_WIDTH * 2), (nROUNDED_CORNER_WIDTH * 2),
					90, 90);
				gp.AddLine(0, theHeight - nROUNDED_CORNER_WIDTH, 0, 0);
				gp.CloseFigure();

				this.Region = new Region(gp);
			}
			finally
			{
				if (gp != null)
					((IDisposable)gp).Dispose();
			}

			// Forces a repaint, since ResizeRedraw is disabled by the app constructor.
			Invalidate();
		}
		#region General Parent form business
		/// <summary>
		/// Routes through UIUtility.Singleton.ShowDialogSmart; because this hides rather than
		/// overrides Form.ShowDialog, a call made through a Form reference skips it.
		/// </summary>
		public DialogResult ShowDialog()
		{
			return UIUtility.Singleton.ShowDialogSmart( this );
		}
		#endregion
		#region User Control management
		#region Main Content panel management
		/// <summary>
		///  Takes ownership of the <paramref name="control" /> object and displays it.
		///  </summary>
		/// <remarks>Releases ownership of the previously displayed user control, if any</remarks>
		public WizardControl PageControl
		{
			get{	return _mainControl;	}	// get
			// Order matters: the old page is detached, the new one linked, holder emptied, the
			// window sized, the page docked, then title, caption and focus applied. Reassigning
			// the same page or DummyControl does nothing; null ends the dialog with
			// DialogResult.OK.
			set
			{
				// Captured before any resize so a visible window can be re-centred on the same
				// point; e.g. Left 100 and Width 515 give X 357, and a new width of 600 then puts
				// Left at 57.
				Point center = new Point( Left + Width / 2, Top + Height / 2 );
				/// we don't want any actions if we're trying to set a control to itself
				if ( _mainControl == value || value == WizardControl.DummyControl )
					return;

				/// release control ownership if there is an object to release ...
				if (_mainControl != null)
					_mainControl.DetachFromWizard();

				/// register control object
				_mainControl = value;

				if (_mainControl != null)
					_mainControl.WizardWindow = this;
                
				/// bring focus to ClientWindow
				Focus();
				
				/// remove existing control(s)
				holder.Controls.Clear();

				/// add control to the containing client window
				if (_mainControl != null)
				{
					Size sz;
					// configure window size per the control
					if ( _mainControl.Resizable )
					{
						// Resizable pages bound the window between RequestedSize and MaxSize; the
						// window itself is only resized when both RequestedSize dimensions are
						// nonzero.
						this.Resizable = true;
						this.MaximumSize = _mainControl.MaxSize;
						this.MinimumSize = _mainControl.RequestedSize;
						if (_mainControl.RequestedSize.Width != 0 && _mainControl.RequestedSize.Height != 0)
						{
							this.Size = _mainControl.RequestedSize;
							// Only a visible window is moved; before it is shown, its location is
							// left alone.
							if (Visible)
								Location = new Point( center.X - Width / 2, center.Y - Height / 2 );
						}
					}
					else
					{
						this.Resizable = false;
						// Fixed-size pages pin Size, MinimumSize and MaximumSize to PreferredSize,
						// or to the current MaximumSize when PreferredSize is empty, so the user
						// cannot resize the window.
						if ( !_mainControl.PreferredSize.Equals( Size.Empty ) )
						{
							sz = this.Size = _mainControl.PreferredSize;
							sz = this.MinimumSize = sz;
							sz = this.MaximumSize = sz;
						}
						else
						{
							sz = this.Size = this.MaximumSize;
							sz = this.MinimumSize = sz;
						}
						// Leaves any maximised state so the pinned size is what is shown.
						this.WindowState = FormWindowState.Normal;
					}

					// configure the detail
					_mainControl.Name = "Main Control";
					_mainControl.TabIndex = 0;
					_mainControl.Dock = System.Windows.Forms.DockStyle.Fill;
					// The page takes holder's colour so it blends with the panel around it.
					_mainControl.BackColor = holder.BackColor;
					
					// add the control
					holder.Controls.Add(_mainControl);

					// configure the title per the control
					this.Text = _mainControl.Title;
					// Runs the CaptionID setter, which reloads the caption image for this page and
					// then repositions or hides it.
					this.CaptionID = _mainControl.CaptionID;

					// proactively set the focus
					if ( this._mainControl.DefaultControl != null )
					{
                        // focus on the default control within the new control
						this._mainControl.DefaultControl.Select();
						// Select then Focus: focus goes to the page's default control, or else to
						// the accept button left by the last ConfigureWizardButtons call.
						this._mainControl.DefaultControl.Focus();
					}
					else if ( base.AcceptButton != null )
					{
						// focus on the default button for the dialog
						(base.AcceptButton as Control).Select();
						(base.AcceptButton as Control).Focus();
					}
				}
				else
				{
					// kill this nasty dialog form
                    this.DialogResult = DialogResult.OK;
				}
			}	// set
		}
		#endregion Main Content panel management
		#region Content specific configuration
		/// <summary>
		/// Requires exactly three configs, applied to b1, b2 and b3 in order; any other count, or
		/// null, throws. AcceptButton is cleared and CancelButton reset to closeButton first, so
		/// only this call's flags decide them; when several configs set IsAccept or IsCancel, the
		/// last one wins.
		/// </summary>
		public void ConfigureWizardButtons( params WizardButtonConfig[] wbca )
		{
			if ( wbca == null || wbca.Length != 3 )
				throw new Exception( "You must configure three buttons !" );

			int
				numVisible;

			// start with no default, then count them as we reconfigure
			this.AcceptButton = null;
			this.CancelButton = closeButton;
			
			ConfigureButton( this.b1, wbca[0] );
			ConfigureButton( this.b2, wbca[1] );
			ConfigureButton( this.b3, wbca[2] );
			// Counts visible buttons to pick the strip background; e.g. b1 hidden with b2 and b3
			// shown gives 2. With none visible, no case matches and the previous image stays.
			numVisible = ( wbca[0].Visible ? 1 : 0 );
			numVisible = numVisible + ( wbca[1].Visible ? 1 : 0 );
			numVisible = numVisible + ( wbca[2].Visible ? 1 : 0 );

			// adjust the holder panel
			switch ( numVisible )
			{
				case 3:
					buttonHolder.PictureID = "DialogBtnBack01.png";
					break;
				case 2:
					buttonHolder.PictureID = "DialogBtnBack02.png";
					break;
				case 1:
					buttonHolder.PictureID = "DialogBtnBack03.png";
					break;
			}
		}
		/// <summary>
		/// Roles are only assigned, never cleared, by a false flag, which is why
		/// ConfigureWizardButtons resets AcceptButton and CancelButton before calling this.
		/// </summary>
		protected void ConfigureButton( BitmapButton b, WizardButtonConfig wbc )
		{
			b.Enabled = wbc.Enabled;
			b.Visible = wbc.Visible;
			b.Text = wbc.Text;
			/// this might otherwise be lost when we 'reconfigure' on top of the persistent buttons
			b.DialogResult = wbc.DialogResult;
            if ( wbc.IsAccept )
				this.AcceptButton = b;
			if ( wbc.IsCancel )
				this.CancelButton = b;
		}
		#endregion Content specific configuration
		#endregion // User Control Management
		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.holder = new System.Windows.Forms.UserControl();
			this.b2 = new Grouper.CustomControls.BitmapButton();
			this.b3 = new Grouper.CustomControls.BitmapButton();
			this.b1 = new Grouper.CustomControls.BitmapButton();
			this.buttonHolder.SuspendLayout();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(496, 4);
			this.closeButton.Name = "closeButton";
			// 
			// buttonHolder
			// 
			this.buttonHolder.Controls.Add(this.b2);
			this.buttonHolder.Controls.Add(this.b3);
			this.buttonHolder.Controls.Add(this.b1);
			this.buttonHolder.Location = new System.Drawing.Point(226, 344);
			this.buttonHolder.Name = "buttonHolder";
			this.buttonHolder.PictureID = "DialogBtnBack01.png";
			this.buttonHolder.Size = new System.Drawing.Size(256, 31);
			// 
			// captionPanel
			// 
			this.captionPanel.Name = "captionPanel";
			this.captionPanel.PictureID = "HdrCNA.png";
			this.captionPanel.Size = new System.Drawing.Size(311, 32);
			// 
			// holder
			// 
			this.holder.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.holder.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(223)), ((System.Byte)(223)), ((System.Byte)(223)));
			this.holder.Location = new System.Drawing.Point(31, 62);
			this.holder.Name = "holder";
			this.holder.Size = new System.Drawing.Size(451, 272);
			this.holder.TabIndex = 2;
			// 
			// b2
			// 
			this.b2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.b2.BackColor = System.Drawing.Color.Transparent;
			this.b2.ForceDown = false;
			this.b2.ForeColor = System.Drawing.Color.Black;
			this.b2.Location = new System.Drawing.Point(87, 3);
			this.b2.Name = "b2";
			this.b2.Size = new System.Drawing.Size(81, 29);
			this.b2.TabIndex = 0x64;
			this.b2.Text = "&OK";
			this.b2.TextColorDisabled = System.Drawing.Color.FromArgb(105, 105, 105);
			this.b2.UserClicked += new System.EventHandler(this.OnB2Clicked);
			// 
			// b3
			// 
			this.b3.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.b3.BackColor = System.Drawing.Color.Transparent;
			this.b3.ForceDown = false;
			this.b3.ForeColor = System.Drawing.Color.Black;
			this.b3.Location = new System.Drawing.Point(170, 3);
			this.b3.Name = "b3";
			this.b3.Size = new System.Drawing.Size(81, 29);
			this.b3.TabIndex = 0x65;
			this.b3.Text = "Cancel";
			this.b3.TextColorDisabled = System.Drawing.Color.FromArgb(105, 105, 105);
			this.b3.UserClicked += new System.EventHandler(this.OnB3Clicked);
			// 
			// b1
			// 
			this.b1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.b1.BackColor = System.Drawing.Color.Transparent;
			this.b1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.b1.ForceDown = false;
			this.b1.ForeColor = System.Drawing.Color.Black;
			this.b1.Location = new System.Drawing.Point(4, 3);
			this.b1.Name = "b1";
			this.b1.Size = new System.Drawing.Size(81, 29);
			this.b1.TabIndex = 0x66;
			this.b1.Text = "Invite";
			this.b1.TextColorDisabled = System.Drawing.Color.FromArgb(105, 105, 105);
			this.b1.UserClicked += new System.EventHandler(this.OnB1Clicked);
			// 
			// WizardWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(515, 385);
			this.Controls.Add(this.holder);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.MinimumSize = new System.Drawing.Size(515, 385);
			this.Name = "WizardWindow";
			this.Controls.SetChildIndex(this.holder, 0);
			this.Controls.SetChildIndex(this.closeButton, 0);
			this.Controls.SetChildIndex(this.captionPanel, 0);
			this.Controls.SetChildIndex(this.buttonHolder, 0);
			this.buttonHolder.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion // Component Designer generated code
		#region Private mutators
        /// <summary>
        /// wizardButtons is filled before the DesignMode check, so it is populated in the designer
        /// too; the application icon is applied only at run time.
        /// </summary>
        protected override void OnLoad(EventArgs e)
		{
			base.OnLoad( e );
			this.wizardButtons[0] = b1;
			this.wizardButtons[1] = b2;
			this.wizardButtons[2] = b3;

			if ( this.DesignMode )
				return;
						
			this.Icon = BriraRex.Core.App.AppInstance.Icon;
		}

		/// <summary>
		/// The button's DialogResult is set before the event fires, so a non-None result closes a
		/// modal dialog even if a handler sets Cancel, unless some handler resets DialogResult.
		/// </summary>
		public void OnB1Clicked( object sender, EventArgs e )
		{
			this.DialogResult = b1.DialogResult;
			FireButtonClickEvent(new ButtonClickEventArgs(_mainControl, DialogButtons.B1));
		}
        
		public void OnB2Clicked( object sender, EventArgs e )
		{ 
			this.DialogResult = b2.DialogResult;
			FireButtonClickEvent(new ButtonClickEventArgs(_mainControl, DialogButtons.B2));
		}

		public void OnB3Clicked( object sender, EventArgs e )
		{
			this.DialogResult = b3.DialogResult;
			FireButtonClickEvent(new ButtonClickEventArgs(_mainControl, DialogButtons.B3));
		}
		#endregion // Private mutators
		#region Grouper specific magic
		#region Window Procedure override
		/// <summary>
		/// WM_PAINT and WM_ERASEBKGND never reach default processing here; WM_SYSCOMMAND goes to
		/// ResizeFaker first and reaches the default procedure only when that returns false.
		/// </summary>
		protected override void DefWndProc(ref Message m)
		{
			switch ( m.Msg )
			{
				case WM_PAINT:
					break;
				case WM_ERASEBKGND:
					break;
				case WM_SYSCOMMAND:
					if(!ResizeFaker.Process_WM_SYSCOMMAND(ref m, this))
						base.DefWndProc (ref m);
					break;
				default:
					base.DefWndProc (ref m);
					break;
			}	// end switch
		}	// userWindowProc
		#endregion // Window Procedure overrride
		#endregion // Grouper specific magic
	}
}
