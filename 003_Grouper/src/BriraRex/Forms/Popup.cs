using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Grouper.Sharing;
using BriraRex.Core;
using Grouper.CustomControls;

namespace BriraRex.Forms
{
	/// <summary>
	/// Manager for the popup window
	/// </summary>
	public class PopupFormManager
	{
		static PopupFormManager pfm = null;
		bool suppressAllPopups = false;
		PopupParameterBlock ppb;
		Thread idleThread = null;
		System.Collections.ArrayList popupQueue;

		public static PopupFormManager Singleton
		{
			get
			{
				lock(typeof(PopupFormManager))
				{
					if (pfm == null)
						pfm = new PopupFormManager();
					return pfm;
				}
			}
		}

		public bool SuppressAllPopups
		{
			get { return suppressAllPopups; }
			set
			{
				lock(this)
				{
					suppressAllPopups = value;
				}
			}
		}



		/// <summary>
		/// Construct a new popup window manager
		/// </summary>
		private PopupFormManager()
		{
		}

		/// <summary>
		/// Makes the popup window on this thread, the main window's, and initializes the
		/// PopupFormManager object
		/// </summary>
		public void Initialize()
		{
			// Under Mono the popup has no thread of its own: a second thread running a message loop
			// reads the X connection the two threads share and takes events the main thread waits
			// for (XplatUIX11.ScrollWindow waits for its GraphicsExpose), which then hangs.
			ppb = new PopupParameterBlock();
			ppb.Popup = new Popup();
			// Forces handle creation on this thread so later Invoke calls marshal to its message
			// loop.
			ppb.Popup.CreateControl();
			using ( Graphics gx = Graphics.FromHwnd(ppb.Popup.Handle) )
				gx.ResetClip();
			// The first show, which the popup turns into a hide, as Application.Run gave it on the
			// popup's own thread.
			ppb.Popup.Show();

			// The queue is created only after the popup is ready; until then QueuePopup returns
			// null and PumpQueue does nothing.
			popupQueue = new System.Collections.ArrayList();
			idleThread = Thread.CurrentThread;
			Application.Idle += new EventHandler(this.Application_Idle);
		}

		/// <summary>
		/// Idle pumping picks up requests that were skipped because of NotBefore or because a popup
		/// was still visible.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			// Windows raises Idle only on the thread that subscribed; Mono raises it on every
			// thread's loop.
			if (Thread.CurrentThread != idleThread)
				return;
			this.PumpQueue();
		}
		
		/// <summary>
		/// Pump the popup queue to display the next items scheduled
		/// </summary>
		public void PumpQueue()
		{
			lock(this)
			{
				if (popupQueue == null || popupQueue.Count == 0)
					return;

				// Only the popup's thread starts a popup (a request queued on another thread waits
				// for its Idle), so no thread holds the lock while it waits on the popup's thread.
				if (ppb == null || ppb.Popup == null || ppb.Popup.Visible || ppb.Popup.InvokeRequired)
					return;

				// Scans in priority order and shows the first request whose NotBefore has passed;
				// later-due requests stay queued even if a lower one is ready. Only one popup is
				// started per call, and never while the popup is visible.
				for(int i=0; i<popupQueue.Count; i++)
				{
					PopupRequest pr = popupQueue[i] as PopupRequest;
					if (DateTime.Now >= pr.NotBefore)
					{
						// Removing at i is safe only because the loop breaks right after;
						// continuing would skip the next element.
						this.popupQueue.RemoveAt(i);
						ppb.Popup.StartPopup(pr);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Queue a popup by Text
		/// </summary>
		/// <param name="o">The Object describing the request, its ToString() is the text</param>
		/// <returns>PopupRequest that identifies this request or null if Popup suppressed</returns>
		public PopupRequest QueuePopup(object o)
		{
			return this.QueuePopup(o, 0);
		}

		/// <summary>
		/// Queue a popup by Text
		/// </summary>
		/// <param name="o">The Object describing the request, its ToString() is the text</param>
		/// <param name="category">The Category of the this PopupRequest, defined by Grouper.Sharing.PopupFlags</param>
		/// <returns>PopupRequest that identifies this request or null if this request was suppressed</returns>
		public PopupRequest QueuePopup(object o, Grouper.Sharing.PopupFlags category)
		{
			lock(this)
			{
				if (SuppressAllPopups)
					return null;

				if (popupQueue == null)
					return null;

				if (FilterOnlineOffline(category))
					return null;

				// Only the text from ToString is kept; o must not be null.
				PopupRequest pr = new PopupRequest(o.ToString());
				pr.Category = category;

				if (FilterDuplicates(pr))
					return null;

				this.InsertQueue(pr);

				this.PumpQueue();
				return pr;
			}
		}

		/// <summary>
		/// Same filters as the object overload, but the caller's request object itself is queued
		/// and returned, so its ID can be used with CancelPopup.
		/// </summary>
		public PopupRequest QueuePopup(PopupRequest pr)
		{
			return this.QueuePopup(pr, 0);
		}

		public PopupRequest QueuePopup(PopupRequest pr, Grouper.Sharing.PopupFlags category)
		{
			lock(this)
			{
				if (SuppressAllPopups)
					return null;

				if (popupQueue == null)
					return null;

				if (FilterOnlineOffline(category))
					return null;

				pr.Category = category;

				if (FilterDuplicates(pr))
					return null;

				this.InsertQueue(pr);

				this.PumpQueue();
				return pr;
			}
		}


		/// <summary>
		/// When the new request is online/offline and the queue already holds one, the queue is
		/// rebuilt without the online/offline entries and the new request is rejected (returns
		/// true). With no such entry queued, nothing changes and the request goes through.
		/// </summary>
		protected bool FilterOnlineOffline(Grouper.Sharing.PopupFlags category)
		{
			if ((category & Grouper.Sharing.PopupFlags.CategoryOnlineOffline) != 0)
			{
				bool found = false;
				foreach(PopupRequest pr in popupQueue)
				{
					if ((pr.Category & Grouper.Sharing.PopupFlags.CategoryOnlineOffline) != 0)
					{
						found = true;
						break;
					}
				}

				if (found)
				{
					System.Collections.ArrayList na = new System.Collections.ArrayList();
					foreach(PopupRequest pr in popupQueue)
					{
						if ((pr.Category & Grouper.Sharing.PopupFlags.CategoryOnlineOffline) != 0)
						{
							continue;
						}
						na.Add(pr);
					}

					popupQueue = na;

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Busy requests are never treated as duplicates, and a queued busy request never
		/// suppresses another; otherwise a request is dropped when a non-busy queued one has
		/// identical text. The popup currently on screen is not compared.
		/// </summary>
		protected bool FilterDuplicates(PopupRequest pr)
		{
			if (pr.ShowBusy)
				return false;

			foreach(PopupRequest localPr in popupQueue)
			{
				if (localPr.Text == pr.Text && !localPr.ShowBusy)
				{
					return true;
				}
			}

			return false;
		}		

		/// <summary>
		/// Insert PopupRequest into the queue based on Priority
		/// </summary>
		/// <param name="pr">PopupRequest</param>
		protected void InsertQueue(PopupRequest pr)
		{
			// Just throw this at the end of the queue and then sort the thing
			this.popupQueue.Add(pr);
			// Append then full sort keeps the queue in priority order; ArrayList.Sort is not
			// stable, so equal-priority requests may not stay in arrival order.
			this.popupQueue.Sort(new PopupRequestPrioritySorter());
		}

		/// <summary>
		/// Cancel a popup request
		/// </summary>
		/// <param name="pr">Popup Request</param>
		public void CancelPopup(PopupRequest pr)
		{
			// Checked before taking the lock; a non-null pr is required.
			if (pr == null || this.popupQueue == null)
				return;

			lock(this)
			{
				// If we're actively showing this popup, cancel it
				if (ppb != null && ppb.Popup != null && ppb.Popup.Visible)
				{
					// The visible popup is cancelled by request ID, which starts the fade-out
					// instead of hiding it at once.
					if (pr.RequestID == ppb.Popup.PopupRequest.RequestID)
					{
						ppb.Popup.CancelPopup();
						return;
					}
				}

				// Otherwise...find it in the queue and remove it
				foreach(PopupRequest localPr in this.popupQueue)
				{
					if (localPr.RequestID == pr.RequestID)
					{
						// Modifying the list inside foreach is allowed only because the method
						// returns right after.
						this.popupQueue.Remove(localPr);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// A popup window that exists in a separate thread
	/// </summary>
	public partial class Popup : GForm
	{
		/// <summary>
		/// Pretty straight forward delegate that allows InvokeRequests
		/// </summary>
		public delegate void StartPopupDelegate(PopupRequest pr);
		public delegate void CancelPopupDelegate();

		// Constants
		const double kOPACITY_CHANGE = 0.01; // fade in/out...lower numbers mean longer time
		const int kANIMATE_RATE = 10; // 10ms gives a 1-second animation with steps of 0.01
		[DllImport("user32.dll")]
		private static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);
		const int SW_SHOWNOACTIVATE = 4;
		[DllImport("shell32.dll")]
		private static extern bool SHAppBarMessage(int dwMessage, ref AppBarData pData);
		const int SW_HIDE = 0;
		const int ABM_GETTASKBARPOS = 0x00000005;
		const int ABE_LEFT = 0;
		const int ABE_TOP = 1;
		const int ABE_RIGHT = 2;
		const int ABE_BOTTOM = 3;
		const int WS_EX_TOPMOST = 0x0008;
		const int WS_EX_TOOLWINDOW = 0x0080;
		const int WM_SYSCOMMAND = 0x112;
		const int WM_NCRBUTTONUP = 0X0A5;

		private Grouper.CustomControls.BitmapButton cancelActionButton;
		private Grouper.CustomControls.TextRegion testLabel;
		private Grouper.CustomControls.GUIElement elementDock;
		private Grouper.CustomControls.GUIElement elementConfigure;
		private Grouper.CustomControls.GUIElement elementClose;
		private Grouper.CustomControls.BitmapButton closeButton;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Timer textUpdateTimer;
		private System.Windows.Forms.ContextMenu contextMenu;
		private Grouper.CustomControls.BusyControl busyControl;
		private System.ComponentModel.IContainer components;

		PopupState state;
		protected PopupRequest prequest;
		protected Image captionImage;
		Point targetPosition;
		Point targetOut;
		protected Point manualLocation;

		Region clip = null;
		bool cancel = false;
		bool fadeAnimation = true;
		protected bool inMenu = false;
		protected bool manualLocationEnabled = false;

		/// <summary>
		/// Current state of the popup
		/// </summary>
		enum PopupState
		{
			FadeIn,		// fading in
			Showing,	// steady state....
			FadeOut,	// fade out
			Hidden		// hidden...
		};

		/// <summary>
		/// Structure used by SHAppBarMessage()
		/// </summary>
		private struct AppBarData 
		{
			public int cbSize;
			public IntPtr hWnd;
			public uint uCallbackMessage;
			public uint uEdge;
			public System.Drawing.Rectangle rc;
			public uint lParam; // message specific
		};

		/// <summary>
		/// Find the current location and rectangle of the taskbar
		/// </summary>
		/// <param name="taskbar">Rectangle to receive the taskbar coordinates</param>
		/// <param name="edge">The edge upon which the taskbar resides</param>
		/// <param name="workingArea">Working area of the screen holding the taskbar</param>
		/// <returns>Whether the taskbar was found</returns>
		public static bool GetTaskBarConfiguration(ref System.Drawing.Rectangle taskbar, ref uint edge, ref System.Drawing.Rectangle workingArea)
		{
			try
			{
				AppBarData bar = new AppBarData();
				bar.cbSize = Marshal.SizeOf(typeof(AppBarData));

				if (SHAppBarMessage(ABM_GETTASKBARPOS, ref bar)) 
				{
					taskbar = System.Drawing.Rectangle.FromLTRB(
						bar.rc.X,
						bar.rc.Y,
						bar.rc.Width,
						bar.rc.Height);
					edge = bar.uEdge;
					foreach(Screen s in System.Windows.Forms.Screen.AllScreens)
					{
						if (s.Bounds.Contains(taskbar))
						{
							workingArea = s.WorkingArea;
							return true;
						}
					}
				}
			}
			catch
			{
			}
			return false;
		}


		/// <summary>
		/// Construct a new popup window
		/// </summary>
		public Popup()
		{
			App.FixFPU();
			InitializeComponent();

			// Are we XP?
			try
			{
				fadeAnimation = HostSettings.OSVersion.IsWinXPOrLater();
			}
			catch
			{
				fadeAnimation = false;
			}
	

			// Visibility
			this.Visible = false;

			// ContextMenu here because they need access to private members
			contextMenu.MenuItems.Add(elementDock.GetMenuItem());
			contextMenu.MenuItems.Add("-");
			contextMenu.MenuItems.Add(elementConfigure.GetMenuItem());
			contextMenu.MenuItems.Add("-");
			contextMenu.MenuItems.Add(elementClose.GetMenuItem());
			this.ContextMenu = contextMenu;

			if (this.DesignMode)
				return;

			this.Icon = App.AppInstance.Icon;
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (captionImage != null)
				{
					captionImage.Dispose();
					captionImage = null;
				}
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Overriden so we can set more styles for the form
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Topmost keeps the popup above other windows; tool-window style keeps it out of
				// the taskbar and Alt+Tab.
				cp.ExStyle |= WS_EX_TOPMOST | WS_EX_TOOLWINDOW;
				return cp;
			}
		}

		protected override Region GetClipRegion()
		{
			return null;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.textUpdateTimer = new System.Windows.Forms.Timer(this.components);
			this.busyControl = new Grouper.CustomControls.BusyControl();
			this.closeButton = new Grouper.CustomControls.BitmapButton();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.cancelActionButton = new Grouper.CustomControls.BitmapButton();
			this.testLabel = new Grouper.CustomControls.TextRegion();
			this.elementDock = new Grouper.CustomControls.GUIElement();
			this.elementConfigure = new Grouper.CustomControls.GUIElement();
			this.elementClose = new Grouper.CustomControls.GUIElement();
			this.testLabel.SuspendLayout();
			this.SuspendLayout();
			// 
			// timer
			// 
			this.timer.Interval = 10;
			this.timer.Tick += new System.EventHandler(this.OnTimerTick);
			// 
			// textUpdateTimer
			// 
			this.textUpdateTimer.Interval = 10;
			this.textUpdateTimer.Tick += new System.EventHandler(this.textUpdateTimer_Tick);
			// 
			// busyControl
			// 
			this.busyControl.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.busyControl.Location = new System.Drawing.Point(8, 77);
			this.busyControl.Name = "busyControl";
			this.busyControl.Size = new System.Drawing.Size(283, 5);
			this.busyControl.TabIndex = 1;
			this.busyControl.Text = "busyControl";
			// 
			// closeButton
			// 
			this.closeButton.BackColor = System.Drawing.Color.Transparent;
			this.closeButton.CapInset = 2;
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.ForceDown = false;
			this.closeButton.Location = new System.Drawing.Point(280, 5);
			this.closeButton.Name = "closeButton";
			this.closeButton.PictureID = "FrameControlButtonsClose.png";
			this.closeButton.Size = new System.Drawing.Size(14, 16);
			this.closeButton.TabIndex = 2;
			this.closeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.closeButton.TooltipText = "Close the Popup";
			this.closeButton.UserClicked += new System.EventHandler(this.OnCloseClicked);
			// 
			// contextMenu
			// 
			this.contextMenu.Popup += new System.EventHandler(this.OnContextMenuPopup);
			// 
			// cancelActionButton
			// 
			this.cancelActionButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelActionButton.CapInset = 2;
			this.cancelActionButton.ForceDown = false;
			this.cancelActionButton.Location = new System.Drawing.Point(230, 25);
			this.cancelActionButton.Name = "cancelActionButton";
			this.cancelActionButton.Size = new System.Drawing.Size(48, 20);
			this.cancelActionButton.TabIndex = 5;
			this.cancelActionButton.Text = "Cancel";
			this.cancelActionButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.cancelActionButton.Click += new System.EventHandler(this.cancelActionButton_Click);
			// 
			// testLabel
			// 
			this.testLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.testLabel.BackColor = System.Drawing.Color.Transparent;
			this.testLabel.Controls.Add(this.cancelActionButton);
			this.testLabel.Enabled = false;
			this.testLabel.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.testLabel.HoverFont = null;
			this.testLabel.ImageBorder = 2;
			this.testLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.testLabel.Location = new System.Drawing.Point(9, 28);
			this.testLabel.Name = "testLabel";
			this.testLabel.RollOver = false;
			this.testLabel.Size = new System.Drawing.Size(282, 51);
			this.testLabel.StringTrimming = System.Drawing.StringTrimming.Character;
			this.testLabel.TabIndex = 6;
			this.testLabel.TabStop = false;
			this.testLabel.Text = "Grouper Is Saving the Scripts! Please Stand By";
			this.testLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.testLabel.TextColorHover = System.Drawing.Color.White;
			// 
			// elementDock
			// 
			this.elementDock.Description = null;
			this.elementDock.DrawOnlyTextRegionIcon = false;
			this.elementDock.ImageBorder = 0;
			this.elementDock.Region = null;
			this.elementDock.RollOver = false;
			this.elementDock.Shortcut = System.Windows.Forms.Shortcut.None;
			this.elementDock.Tag = null;
			this.elementDock.Text = "Dock to Task Bar";
			this.elementDock.TextRegionSize = new System.Drawing.Size(0, 0);
			this.elementDock.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnDockClicked);
			// 
			// elementConfigure
			// 
			this.elementConfigure.Description = null;
			this.elementConfigure.DrawOnlyTextRegionIcon = false;
			this.elementConfigure.ImageBorder = 0;
			this.elementConfigure.Region = null;
			this.elementConfigure.RollOver = false;
			this.elementConfigure.Shortcut = System.Windows.Forms.Shortcut.None;
			this.elementConfigure.Tag = null;
			this.elementConfigure.Text = "Configure Popups ...";
			this.elementConfigure.TextRegionSize = new System.Drawing.Size(0, 0);
			this.elementConfigure.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnConfigurePopups);
			// 
			// elementClose
			// 
			this.elementClose.Description = null;
			this.elementClose.DrawOnlyTextRegionIcon = false;
			this.elementClose.ImageBorder = 0;
			this.elementClose.Region = null;
			this.elementClose.RollOver = false;
			this.elementClose.Shortcut = System.Windows.Forms.Shortcut.None;
			this.elementClose.Tag = null;
			this.elementClose.Text = "Close Popup";
			this.elementClose.TextRegionSize = new System.Drawing.Size(0, 0);
			this.elementClose.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnCloseClicked);
			// 
			// Popup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(300, 90);
			this.ControlBox = false;
			this.Controls.Add(this.testLabel);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.busyControl);
			this.FillCenter = false;
			this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.FrameID = "PUbckgrnd.png";
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(300, 90);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 90);
			this.Name = "Popup";
			this.PaintSimple = true;
			this.Resizable = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Grouper Alert";
			this.TopMost = true;
			this.testLabel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Start a popup (thread safe)
		/// </summary>
		/// <param name="pr">The PopupRequest object containing popup state</param>
		public void StartPopup(PopupRequest pr)
		{
            App.FixFPU();
			try 
			{
				Popup.StartPopupDelegate d = new StartPopupDelegate(this.StartPopupInternal);
				// Invoke runs synchronously on the popup thread; the call is made while PumpQueue
				// holds the manager lock, and failures such as a destroyed handle are swallowed.
				this.Invoke(d, new object[] { pr });
			}
			catch
			{
			}
		}

		/// <summary>
		/// Cancel a popup (thread safe)
		/// </summary>
		public void CancelPopup()
		{
			// Trigger animate out; not waited for, as the caller holds the manager's lock
			this.BeginInvoke(new Popup.CancelPopupDelegate(this.CancelPopupInternal));
		}

		/// <summary>
		/// Get the currently displayed request
		/// </summary>
		public PopupRequest PopupRequest
		{
			get { return this.prequest; }
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Filter out PopupRequests based on preferences and state
		/// </summary>
		/// <param name="pr"></param>
		/// <returns></returns>
		private bool FilterPopup(PopupRequest pr)
		{
			// Never filter popups that have a busy signal on them
			if (pr.ShowBusy)
				return false;

			// Default
			if (App.AppInstance == null || App.AppInstance.CurrentUserSetting == null)
				return false;

			UserSettings us = App.AppInstance.CurrentUserSetting;

			// PopupUnconditionallyPopup suppresses every non-busy popup.
			if ((us.PopupSettings & Grouper.Sharing.PopupFlags.PopupUnconditionallyPopup) != 0)
				return true;

			// Check the session flags
			if ((pr.Category & Grouper.Sharing.PopupFlags.SessionFlags) == 0)
				return false;

			// Popups aren't filtered
			if ((us.PopupSettings & Grouper.Sharing.PopupFlags.SessionFlags) == 0)
				return true;

			bool mainWindowVisible = false;
			if ((App.AppInstance.PrimaryWindow != null) 
				&& (App.AppInstance.PrimaryWindow.Form.Visible) 
				&& (App.AppInstance.PrimaryWindow.Form.WindowState != FormWindowState.Minimized))
			{
				mainWindowVisible = true;
			}

			// Main window is visible and the user no wants wants popups when it's visible
			if (mainWindowVisible && (us.PopupSettings & Grouper.Sharing.PopupFlags.PopupWhenMainWindowShowing) == 0)
				return true;

			// Strip the session bits from both masks.
			UInt32 flags = (UInt32) us.PopupSettings & ~(UInt32)PopupFlags.SessionFlags;
			UInt32 reqFlags = (UInt32) pr.Category & ~(UInt32)PopupFlags.SessionFlags;

			// Suppressed when the user enabled none of the request's remaining category bits.
			if ((flags & reqFlags) == 0)
				return true;

			return false;
		}

		/// <summary>
		/// Actually start the popup (must be executed on the proper thread)
		/// </summary>
		/// <param name="pr">The PopupRequest object</param>
		private void StartPopupInternal(PopupRequest pr)
		{
			if (FilterPopup(pr))
				return;

			prequest = pr;
			this.SetPopupLocation();
			this.testLabel.Text = prequest.Text;
			// Fade mode starts fully transparent; slide mode starts opaque and moves from the
			// location set by SetPopupLocation.
			this.Opacity = fadeAnimation ? 0 : 1;
			this.busyControl.Busy = prequest.ShowBusy;
			this.busyControl.Visible = prequest.ShowBusy;
			this.closeButton.Visible = !prequest.ShowBusy;
			this.cancelActionButton.Visible = prequest.CanCancelPopup;
			this.cancelActionButton.Enabled = true;
			this.testLabel.Enabled = true;
			this.textUpdateTimer.Enabled = prequest.CanUpdateText;

			this.captionImage = UIUtility.Singleton.MakeCaptionImage(UIPalette.Singleton.kFORM_CAPTION_FONT, prequest.Caption, UIPalette.Singleton.kFORM_CAPTION_TEXT,
				UIPalette.Singleton.kFORM_CAPTION_BLUR, 3);

			// Initialize animation
			this.cancel = false;
			this.state = PopupState.FadeIn;
			this.timer.Interval = kANIMATE_RATE;
			this.timer.Enabled = true;

			// SW_SHOWNOACTIVATE displays the popup without taking focus from the window the user
			// is working in.
			Win32NameSpace.W32.ShowWindow(this.Handle, SW_SHOWNOACTIVATE);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

			if (captionImage != null)
				e.Graphics.DrawImage(captionImage, this.Width / 2 - captionImage.Width / 2, 4);
		}

		/// <summary>
		/// Cancel the popup
		/// </summary>
		protected void CancelPopupInternal()
		{
			cancel = true;
			this.StartAnimateOut();
		}

		/// <summary>
		/// Hide the popup for good and clean up timer
		/// </summary>
		protected void HidePopup()
		{
			state = PopupState.Hidden;
			this.timer.Enabled = false;
			this.busyControl.Busy = false;
			this.Hide();
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Dock button clicked in context menu
		/// </summary>
		private void OnDockClicked(object sender, System.EventArgs e)
		{
			manualLocationEnabled = false;

			if (this.Visible)
				this.Redock ();
		}

		private void OnContextMenuPopup(object sender, System.EventArgs e)
		{
			if (!fadeAnimation)
				elementDock.Enabled = false;
			else
				elementDock.Enabled = manualLocationEnabled;
			// prequest must be set, so the menu is only valid after a popup has started.
			elementClose.Enabled = !prequest.ShowBusy;

			bool bcd = false;
			if (!prequest.ShowBusy &&  App.AppInstance != null && App.AppInstance.PrimaryWindow != null && App.AppInstance.CurrentUser != null)
				bcd = true;
			elementConfigure.Enabled = bcd;
		}

		protected override void OnMenuStart(EventArgs e)
		{
			base.OnMenuStart (e);
			inMenu = true;
		}

		protected override void OnMenuComplete(EventArgs e)
		{
			base.OnMenuComplete (e);
			inMenu = false;
		}

		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (endSession)
			{
				e.Cancel = false;
				return;
			}
			e.Cancel = true;
		}

		private bool firstTimeShown = true;
		/// <summary>
		/// The first request to become visible is turned into a hide so Application.Run on the
		/// popup thread does not show the empty form; later show calls pass through.
		/// </summary>
		protected override void SetVisibleCore(bool value)
		{
			if (firstTimeShown)
			{
				if (value)
				{
					// Do nothing, not ready to be shown quite yet
					base.SetVisibleCore(false);
					firstTimeShown = false;
					return;
				}
			}

			base.SetVisibleCore (value);
		}

		/// <summary>
		/// Timer tick...this happens regularly to update the animation etc.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			switch (state)
			{
				case PopupState.FadeIn:
					AnimateIn();
					break;
				case PopupState.Showing:
					if (!Revive())
					{
						this.StartAnimateOut();
					}
					break;
				case PopupState.FadeOut:
					// Hovering during fade-out reverses into fade-in from the current opacity or
					// position rather than restarting.
					if (Revive())
					{
						state = PopupState.FadeIn;
						timer.Interval = kANIMATE_RATE;
					}
					else
					{
						this.AnimateOut();
					}
					break;
				case PopupState.Hidden:
					// Should NEVER get here
					break;
			}
		}

		/// <summary>
		/// Start the animation to fade out
		/// </summary>
		protected void StartAnimateOut()
		{
			state = PopupState.FadeOut;
			timer.Interval = kANIMATE_RATE;
			this.busyControl.Busy = this.busyControl.Visible = false;
		}

		/// <summary>
		/// Animate the popup out
		/// </summary>
		protected void AnimateOut()
		{
			if (fadeAnimation)
			{
				// Clamped so the opacity never goes below 0; at 0.01 per 10ms tick a full fade
				// takes about 100 ticks, roughly 1 second.
				this.Opacity = Math.Max(0.0, this.Opacity - kOPACITY_CHANGE);

				if (this.Opacity <= 0.0)
					HidePopup();
			}
			else
			{
				int hpos = this.Location.X;
				int vpos = this.Location.Y;
				// Slide moves at most one pixel per axis per tick, so a 90-pixel slide takes about
				// 90 ticks.
				if (hpos < targetOut.X)
					hpos++;
				if (hpos > targetOut.X)
					hpos--;
				if (vpos < targetOut.Y)
					vpos++;
				if (vpos > targetOut.Y)
					vpos--;

				this.Location = new Point(hpos, vpos);
				if (!fadeAnimation)
					SetSlideClip(this.Bounds, new Rectangle(targetPosition, this.Size));

				if (this.Location == targetOut)
					HidePopup();
			}
		}

		/// <summary>
		/// Clips the window to the part overlapping its resting rectangle, so while sliding it
		/// looks like it emerges from the taskbar edge instead of drawing over it.
		/// </summary>
		protected void SetSlideClip(Rectangle current, Rectangle target)
		{
			Rectangle intersect = Rectangle.Intersect(current, target);
			intersect = this.RectangleToClient(intersect);
			Region reg = new Region(intersect);
			if (clip != null) 
				reg.Intersect(clip);
			this.Region = reg;
		}

		protected void AnimateIn()
		{
			if (fadeAnimation)
			{
				this.Opacity = Math.Min(1.0, this.Opacity + kOPACITY_CHANGE);

				if (this.Opacity >= 1.0)
				{
					state = PopupState.Showing;
					// After full opacity the timer switches from the 10ms animation step to the
					// request's timeout, so the next tick comes after the display time and checks
					// Revive.
					timer.Interval = this.prequest.Timeout;
				}
			}
			else
			{
				int hpos = this.Location.X;
				int vpos = this.Location.Y;
				if (hpos < targetPosition.X)
					hpos+=1;
				if (hpos > targetPosition.X)
					hpos-=1;
				if (vpos < targetPosition.Y)
					vpos+=1;
				if (vpos > targetPosition.Y)
					vpos-=1;

				this.Location = new Point(hpos, vpos);
				if (!fadeAnimation)
					SetSlideClip(this.Bounds, new Rectangle(targetPosition, this.Size));

				if (this.Location == targetPosition)
				{
					state = PopupState.Showing;
					// Same switch to the display timeout once the slide reaches its target.
					timer.Interval = this.prequest.Timeout;
				}
			}
		}

		/// <summary>
		/// Decides whether the popup stays (or comes back while fading out): an active busy bar
		/// always holds it, cancel overrides menu and hover, an open context menu holds it,
		/// otherwise the mouse must be over the window.
		/// </summary>
		protected bool Revive()
		{		
			if (prequest.ShowBusy && this.busyControl.Visible)
				return true;

			if (cancel)
				return false;
			
			if (inMenu)
				return true;

			return this.Bounds.Contains(Control.MousePosition);
		}

		/// <summary>
		/// Event handler for "close" clicked
		/// </summary>
		private void OnCloseClicked(object sender, EventArgs e)
		{
			HidePopup();
		}

		protected override void DefWndProc(ref Message m)
		{
			if (m.Msg == WM_SYSCOMMAND)
			{
				// 0xF012 is the system move command; dragging is blocked in slide mode because the
				// slide targets fixed positions.
				if (((int) m.WParam) == 0XF012 && !fadeAnimation)
				{
					m.Result = IntPtr.Zero;
					return;
				}
				if (((int) m.WParam) == 0XF012 && fadeAnimation)
				{
					Point loc = this.Location;
					base.DefWndProc (ref m);
					// Only an actual move records a manual location and enables the Dock menu
					// item.
					if (this.Location != loc)
					{
						manualLocationEnabled = true;
						manualLocation = this.Location;
					}
					return;
				}
			}

			// A right click on the non-client area shows the custom context menu; the message is
			// consumed so the default system menu does not appear.
			if (m.Msg == WM_NCRBUTTONUP)
			{
				try
				{
					this.ContextMenu.Show(this, this.PointToClient(Control.MousePosition));
				}
				catch
				{
				}
				return;
			}

			base.DefWndProc (ref m);
		}

		private void OnConfigurePopups(object sender, EventArgs e)
		{
			if (!prequest.ShowBusy && App.AppInstance != null && App.AppInstance.PrimaryWindow != null && !UIUtility.Singleton.IsModal())
			{
				App.AppInstance.Commands.ShowOptionsCommand(OptionsDialog.Tab.options);
			}
		}

		private void cancelActionButton_Click(object sender, System.EventArgs e)
		{
			// Send the message
			this.prequest.FireCancelEvent();
		}

		private void textUpdateTimer_Tick(object sender, System.EventArgs e)
		{
			if (this.InvokeRequired)
			{
				// System.Windows.Forms.Timer ticks on the UI thread, so this branch normally never
				// runs.
				this.BeginInvoke(new System.EventHandler(textUpdateTimer_Tick));
				return;
			}
			this.testLabel.Text = prequest.LatestText;
		}
		#endregion


	}

	/// <summary>
	/// Parameter block used to hold reference to popup and event
	/// referenced by popup management object.
	/// </summary>
	public class PopupParameterBlock : ThreadParameterBlock
	{
		protected Popup popup;
		protected AutoResetEvent are;

		public Popup Popup
		{
			get { return this.popup; }
			set { this.popup = value; }
		}

		public AutoResetEvent AutoResetEvent
		{
			get { return this.are; }
			set { this.are = value; }
		}

		public PopupParameterBlock()
		{
			this.AutoResetEvent = new AutoResetEvent(false);
		}
	}	
}
