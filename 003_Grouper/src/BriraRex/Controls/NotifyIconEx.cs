/*
 * Puts an icon in the Windows taskbar notification area through Shell_NotifyIcon and turns its
 * mouse and balloon messages into menu and application commands. One static hidden control is the
 * callback window for every instance. Each instance gets an id from a static counter and acts only
 * on sink events that carry that id. Setting Text, Icon or Visible calls CreateOrUpdate, which
 * adds the icon the first time an icon is set and modifies it after that; Remove deletes it and
 * resets the id to zero. A left click starts a 700 ms timer before ShowContextMenu runs, a right
 * click calls it at once, and the menu's items are re-enabled on every popup from login, modal and
 * music state.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Grouper.CustomControls;
using BriraRex.Forms;
using BriraRex.Core;

namespace BriraRex.Controls
{
	/// <summary>
	/// NotifyIconEx wraps a shell notification icon and its context menu.
	/// </summary>
	public partial class NotifyIconEx : Component
	{
		/// <summary>
		/// Adds, modifies or deletes a notification-area icon described by a NotifyIconData block.
		/// The block is passed by ref, so the struct's field order and sizes must match the native
		/// layout exactly.
		/// </summary>
		[DllImport("shell32.Dll", CharSet=CharSet.Auto)]
		static extern int Shell_NotifyIcon(NotifyCommand cmd, ref NotifyIconData data);
		
		/// <summary>
		/// Native helpers that show a popup menu at a screen point, read the cursor position and
		/// bring a window to the foreground.
		/// </summary>
		[DllImport("User32.Dll", CharSet=CharSet.Auto)]
		static extern int TrackPopupMenuEx(IntPtr hMenu, uint uFlags, int x, int y, IntPtr hWnd, IntPtr ignore);
		
		[DllImport("User32.Dll", CharSet=CharSet.Auto)]
		static extern int GetCursorPos(out System.Drawing.Point point);
		
		[DllImport("User32.Dll", CharSet=CharSet.Auto)]
		static extern int SetForegroundWindow(IntPtr hWnd);

		// The wrapped icon.
		private uint               m_id = 0;
		/// <summary>
		/// Together with m_id, this is the hWnd/uID pair that identifies the icon to the shell.
		/// Remove must send the same pair the icon was added with, so Create records the sink's
		/// handle here. An m_id of zero means no icon is currently in the shell.
		/// </summary>
		private IntPtr             m_handle = IntPtr.Zero;
		private string             m_text = null;
		private Icon               m_icon = null;
		private ContextMenu        m_contextMenu = null;
		/// <summary>
		/// When false, the icon is still registered with the shell but carries the Hidden state.
		/// </summary>
		private bool               m_visible = false;
		/// <summary>
		/// Set by OnDoubleClick and cleared by OnClick on left-button-up.
		/// </summary>
		private bool               m_doubleClick = false;

		// The sink for all wrapped icons.
		private static NotifyIconTarget m_messageSink = new NotifyIconTarget();
		/// <summary>
		/// Starts at 1 so that an m_id of 0 can mean "not created". It is static so ids stay
		/// distinct across every instance that shares the single sink.
		/// </summary>
		private static uint m_nextId = 1;

		// Window messages delivered to the sink.
		private const int WmShellNotify    = 0x0400;
		/// <summary>
		/// The shell delivers these codes in the LParam of WmShellNotify, which is the WM_USER
		/// base. The first six are the standard mouse message codes; the balloon codes are WM_USER
		/// plus 2 to 5.
		/// </summary>
		private const int WmMouseMove      = 0x0200;
		private const int WmLButtonDown    = 0x0201;
		private const int WmLButtonUp      = 0x0202;
		private const int WmLButtonDblClk  = 0x0203;
		private const int WmRButtonDown    = 0x0204;
		private const int WmRButtonUp      = 0x0205;
		private const int WmBalloonShow    = 0x0402;
		private const int WmBalloonHide    = 0x0403;
		private const int WmBalloonTimeout = 0x0404;
		private const int WmBalloonClick   = 0x0405;

		// Flags that define the data block used by Shell_NotifyIcon().
		private enum NotifyCommand { Add=0x00000000, Delete=0x00000002, Modify=0x00000001 };
		
		/// <summary>
		/// Hidden is the only state used. It goes in dwState to set the bit and in dwStateMask to
		/// say that this bit is the one being changed.
		/// </summary>
		private enum NotifyState   { Hidden=1 };
		
		/// <summary>
		/// Each flag marks a group of NotifyIconData fields as valid; the shell ignores any group
		/// whose flag is absent.
		/// </summary>
		private enum NotifyFlags   { Message=0x00000001, Icon=0x00000002, Tip=0x00000004, State=0x00000008, Info=0x00000010 };

		/// <summary>
		/// Icon kinds for a balloon notice, carried in dwInfoFlags.
		/// </summary>
		public enum NotifyInfoFlags { None=0x00000000, Info=0x00000001, Warning=0x00000002, Error=0x00000003 };

		// Shell Notification Icon Data
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		private struct NotifyIconData
		{
			/// <summary>
			/// Filled from Marshal.SizeOf, so the shell can tell which layout of the structure it
			/// has been given.
			/// </summary>
			public uint     cbSize;
			public IntPtr   hWnd;
			public uint     uID;
			public NotifyFlags   uFlags;
			public uint     uCallbackMessage;
			public IntPtr   hIcon;
			/// <summary>
			/// Marshalled as an inline fixed buffer of 128 characters, so the block holds no string
			/// pointers.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
			public string   szTip;
			public NotifyState   dwState;
			public NotifyState   dwStateMask;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
			public string   szInfo;
			/// <summary>
			/// In the native structure this storage is shared between a balloon timeout and a
			/// version number. Nothing here sets it, so it stays zero.
			/// </summary>
			public uint		uTimeoutOrVersion;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
			public string   szInfoTitle;
			public NotifyInfoFlags dwInfoFlags;
		};
		
		// Hidden window that receives the icon's shell notifications.
		private class NotifyIconTarget : System.Windows.Forms.Control
		{
			/// <summary>
			/// The id argument is the icon id taken from WParam, which lets each NotifyIconEx
			/// ignore messages meant for other icons on the shared sink.
			/// </summary>
			public delegate void NotifyIconHandler(Object sender, uint id);
			
			private NotifyIconHandler m_clickNotify = null;
			private NotifyIconHandler m_doubleClickNotify = null;
			private NotifyIconHandler m_leftClickNotify = null;
			private NotifyIconHandler m_rightClickNotify = null;
			private NotifyIconHandler m_clickBalloonNotify = null;
			
			public NotifyIconTarget(){}
			
			/// <summary>
			/// WmShellNotify is consumed here and never reaches the base default procedure; every
			/// other message is passed to base.
			/// </summary>
			protected override void DefWndProc(ref Message msg)
			{
				if(msg.Msg == WmShellNotify)
				{
					// LParam carries the mouse or balloon code, and WParam carries the uID that
					// was given at Create.
					uint mouseMsg = (uint)(int) msg.LParam;
					uint id = (uint)(int) msg.WParam;

					switch(mouseMsg)
					{
						// Moves, right-button-down and balloon show, hide and timeout are dropped;
						// the right button acts on button-up instead.
						case WmMouseMove:
						case WmRButtonDown:
						case WmBalloonShow:
						case WmBalloonHide:
						case WmBalloonTimeout:
							break;
						// Left-button-down is what starts the delayed menu through OnLeftClick,
						// while left-button-up only reaches OnClick.
						case WmLButtonDown:
							if(m_leftClickNotify != null)
								m_leftClickNotify(this, id);
							break;
						case WmLButtonUp:
							if(m_clickNotify != null)
								m_clickNotify(this, id);
							break;
						case WmLButtonDblClk:
							if(m_doubleClickNotify != null)
								m_doubleClickNotify(this, id);
							break;
						case WmRButtonUp:
							if(m_rightClickNotify != null)
								m_rightClickNotify(this, id);
							break;
						case WmBalloonClick:
							if(m_clickBalloonNotify != null)
								m_clickBalloonNotify(this, id);
							break;

						default:
							break;
					}
					return;
				}
				else
				{
					base.DefWndProc(ref msg);
				}
			}

			public event NotifyIconHandler ClickNotify
			{
				// Synchronized accessors lock the sink instance, so concurrent subscriptions
				// cannot lose each other's delegates while the multicast delegate is combined.
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add { m_clickNotify += value; }
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { m_clickNotify -= value; }
			}

			public event NotifyIconHandler DoubleClickNotify
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add { m_doubleClickNotify += value; }
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { m_doubleClickNotify -= value; }
			}

			public event NotifyIconHandler LeftClickNotify
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add { m_leftClickNotify += value; }
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { m_leftClickNotify -= value; }
			}

			public event NotifyIconHandler RightClickNotify
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add { m_rightClickNotify += value; }
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { m_rightClickNotify -= value; }
			}

			public event NotifyIconHandler ClickBalloonNotify
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add { m_clickBalloonNotify += value; }
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { m_clickBalloonNotify -= value; }
			}
		}

		/// <summary>
		/// Event handler for handling double click on notify icon.
		/// </summary>
		private event EventHandler DoubleClick
		{
			// Raised from OnDoubleClick through m_onDoubleClick with an empty EventArgs.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_onDoubleClick += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { m_onDoubleClick -= value; }
		}
		
		/// <summary>
		/// Event handler for handling click on balloon.
		/// </summary>
		private event EventHandler BalloonClick
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_onBalloonClick += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { m_onBalloonClick -= value; }
		}

		/// <summary>
		/// Assigning the current value makes no shell call. Any new value, including null, is
		/// pushed through CreateOrUpdate and sent to the shell as the tip.
		/// </summary>
		public string             Text
		{
			get { return m_text; }
			set
			{
				if(m_text != value)
				{
					m_text = value;
					CreateOrUpdate();
				}
			}
		}

		/// <summary>
		/// Unlike Text and Visible, this always calls CreateOrUpdate, even for the same icon. The
		/// first non-null icon is what causes the Create.
		/// </summary>
		public Icon               Icon
		{
			get { return m_icon; }
			set
			{
				m_icon = value;

				CreateOrUpdate();
			}
		}

		/// <summary>
		/// Only stores the menu; it changes nothing in the shell.
		/// </summary>
		public ContextMenu        ContextMenu
		{
			get { return m_contextMenu; }
			set { m_contextMenu = value; }
		}

		/// <summary>
		/// A change is sent as the Hidden state bit, not by removing the icon, so the id and
		/// subscriptions are kept.
		/// </summary>
		public bool               Visible
		{
			get { return m_visible; }
			set
			{
				if(m_visible != value)
				{
					m_visible = value;
					CreateOrUpdate();
				}
			}
		}

		EventHandler m_onDoubleClick = null;
		EventHandler m_onBalloonClick = null;

		private ContextMenu _notifyIconCMenu;
		private GUIElement _miShowMainWnd, 
			_miAcctLogin, _miAcctLogoff, _miAcctCreate,
			_miAlerts,
			_miPlayAudio, _miPauseAudio, _miNextAudio, _miPreviousAudio,
			_miAbout, _miExit;
		/// <summary>
		/// Delays the menu after left-button-down, so that a double click can stop the timer first.
		/// </summary>
		private	System.Windows.Forms.Timer clickTimer;

		/// <summary>
		/// Builds every menu item with its click handler and assembles the menu in fixed groups
		/// split by "-" separators: show/hide, account, alerts, audio, then about and exit.
		/// </summary>
		private void InitializeComponents()
		{
			clickTimer				= new Timer();
			// 700 ms passes between left-button-down and the menu; a double click inside that
			// window cancels it through NotifyIcon_DoubleClick.
			clickTimer.Interval		= 700;
			clickTimer.Tick			+= new EventHandler(this.OnClickTimer);

			_miShowMainWnd = new GUIElement("Show/Hide", "MenuBtnAbout.png",
				new GUIElement.ClickDelegate(_miShowMainWnd_Click));
			_miAcctLogin = new GUIElement("Sign in to my account...",
				new GUIElement.ClickDelegate(_miAcctLogin_Click));
			_miAcctLogoff = new GUIElement("Sign &off from my account", "MenuBtnSignOff.png",
				new GUIElement.ClickDelegate(_miAcctLogoff_Click));
			_miAcctCreate = new GUIElement("Create a new account...", "MenuBtnNewAccount.png",
				new GUIElement.ClickDelegate(_miAcctCreate_Click));

			_miAlerts = new GUIElement("Alert Options...",
				new GUIElement.ClickDelegate(_miAlertsClicked));

			_miPlayAudio = new GUIElement("Play Audio...",
				new GUIElement.ClickDelegate(_miPlayAudio_Click));
			_miPauseAudio = new GUIElement("Pause Audio...",
				new GUIElement.ClickDelegate(_miPauseAudio_Click));
			_miNextAudio = new GUIElement("Play Next Track...",
				new GUIElement.ClickDelegate(_miNextAudio_Click));
			_miPreviousAudio = new GUIElement("Play Previous Track...",
				new GUIElement.ClickDelegate(_miPreviousAudio_Click));

			_miAbout = new GUIElement("About Grouper",
				new GUIElement.ClickDelegate(_miAbout_Click));
			_miExit = new GUIElement("Exit Grouper", "MenuBtnExit.png",
				new GUIElement.ClickDelegate(_miExit_Click));												  

			// The same menu object is kept in _notifyIconCMenu and in the ContextMenu property.
			// Its Popup handler recomputes item states before each display.
			_notifyIconCMenu = this.ContextMenu = new ContextMenu();
			_notifyIconCMenu.Popup += new EventHandler(this.NotifyIcon_ContextMenu_Popup);
			
			_notifyIconCMenu.MenuItems.Add(_miShowMainWnd.GetMenuItem());
			_notifyIconCMenu.MenuItems.Add("-");

			_notifyIconCMenu.MenuItems.Add(_miAcctLogin.GetMenuItem());
			_notifyIconCMenu.MenuItems.Add(_miAcctLogoff.GetMenuItem());
			_notifyIconCMenu.MenuItems.Add(_miAcctCreate.GetMenuItem());

			_notifyIconCMenu.MenuItems.Add("-");
			_notifyIconCMenu.MenuItems.Add(_miAlerts.GetMenuItem());

			_notifyIconCMenu.MenuItems.Add("-");
			
			_notifyIconCMenu.MenuItems.Add(_miPlayAudio.GetMenuItem());
			_notifyIconCMenu.MenuItems.Add(_miPauseAudio.GetMenuItem());
			_notifyIconCMenu.MenuItems.Add(_miNextAudio.GetMenuItem());
			_notifyIconCMenu.MenuItems.Add(_miPreviousAudio.GetMenuItem());
		
			_notifyIconCMenu.MenuItems.Add("-");
			_notifyIconCMenu.MenuItems.Add(_miAbout.GetMenuItem());
			_notifyIconCMenu.MenuItems.Add(_miExit.GetMenuItem());
		}

		/// <summary>
		/// Checks in order for a modal WinForms form, a modal GDialog on this thread, and active
		/// sharing. When it finds a modal form, it also forces that form to the top before
		/// returning true.
		/// </summary>
		protected bool AppIsModal()
		{
			if(App.AppInstance == null)
			{
				return false;
			}

			// Handle non-gdialog modal forms
			Form currentForm = Form.ActiveForm;
			if(currentForm != null && !currentForm.IsDisposed && currentForm.Modal)
			{
				// Force the form to the top
				UIUtility.Singleton.ForceToTop(currentForm);
				return true;
			}

			// Handle G-Forms
			GDialog gdCurrentForm = GDialog.GetCurrentThreadGDialog();
			if(gdCurrentForm != null && !gdCurrentForm.IsDisposed && gdCurrentForm.Modal)
			{
				// Force the form to the top
				UIUtility.Singleton.ForceToTop(gdCurrentForm);
				return true;
			}

			if(UIUtility.Singleton.IsSharing)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Stops any pending click timer, so a double click does not also pop the menu. It then
		/// moves itself onto the InvokeForm thread, does nothing while the app is modal, and
		/// otherwise picks login, account creation or showing the main window.
		/// </summary>
		private void NotifyIcon_DoubleClick(object sender, System.EventArgs e)
		{
			clickTimer.Enabled = false;
			
			if(App.AppInstance == null)
			{
				return;
			}

			// The handler can be called off the UI thread, so it re-enters itself through Invoke
			// on InvokeForm and returns.
			if(App.AppInstance.InvokeForm.InvokeRequired == true)
			{
				App.AppInstance.InvokeForm.Invoke(new EventHandler(NotifyIcon_DoubleClick), new object[] {sender, e});
				return;
			}

			// Don't handle this event in modal situations; causes too many odd situations
			if(AppIsModal())
			{
				return;
			}
			
			// With no current user, the choice depends on local accounts: a count of 0 goes to
			// NewAccountCommand, and a count of 2 goes to a manual login.
			if(App.AppInstance.CurrentUser == null)
			{
				if(App.AppInstance.SharingManager.GetLocalUserCount() > 0)
				{
					App.AppInstance.Commands.LoginCommand(LoginType.AttemptManualLogin);
				}
				else
				{
					// special case where we need to send the user through the account creation wizard first
					App.AppInstance.Commands.NewAccountCommand();
				}				
			}
			else
			{				
				App.AppInstance.Commands.ShowPrimaryWindowCommand(true);
			}

		}
		
		/// <summary>
		/// A balloon click is handled exactly like a double click. Off the UI thread it invokes
		/// NotifyIcon_DoubleClick directly; on it, it calls that handler.
		/// </summary>
		private void NotifyIcon_Balloon_Click(object sender, System.EventArgs e)
		{
			if(App.AppInstance.InvokeForm.InvokeRequired == true)
			{
				App.AppInstance.InvokeForm.Invoke(new EventHandler(NotifyIcon_DoubleClick), new object[] {sender, e});
				return;
			}
			NotifyIcon_DoubleClick(sender, e);
		}


		/// <summary>
		/// Runs just before the menu opens. If there is no app or the app is modal, every item is
		/// disabled; otherwise items are enabled from ShowNotifyCommands, login state and music
		/// state.
		/// </summary>
		private void NotifyIcon_ContextMenu_Popup(object sender, System.EventArgs e)
		{
			// disable everything if a modal window is open
			if(App.AppInstance == null || AppIsModal())
			{
				this._miAbout.Enabled			= false;
				
				this._miAcctCreate.Enabled		= false;
				this._miAcctLogin.Enabled		= false;
				this._miAcctLogoff.Enabled		= false;
				this._miExit.Enabled			= false;
				this._miShowMainWnd.Enabled		= false;
				this._miPlayAudio.Enabled		= false;
				this._miPauseAudio.Enabled		= false;
				this._miNextAudio.Enabled		= false;
				this._miPreviousAudio.Enabled	= false;
				this._miAlerts.Enabled			= false;
				return;
			}
			
			// The null check on AppInstance repeats one made above, where a null app has already
			// returned.
			bool bUserLoggedIn = (App.AppInstance != null && App.AppInstance.CurrentUser != null);
			
			// Determine the state of the main window
			bool bMainWndShowing = false;
			if(App.AppInstance != null && App.AppInstance.PrimaryWindow != null &&
				App.AppInstance.PrimaryWindow.Form != null)
			{
				bMainWndShowing = Win32NameSpace.W32.IsWindowVisible(
					App.AppInstance.PrimaryWindow.Form.Handle);
			}

			if(bMainWndShowing)
			{
				this._miShowMainWnd.Text = "Hide Grouper Main Window";
			}
			else
			{
				this._miShowMainWnd.Text = "Show Grouper Main Window";
			}

			// The chained assignment gives every listed item the value of ShowNotifyCommands; some
			// items appear twice, which has no extra effect.
			this._miShowMainWnd.Enabled = 
				this._miAcctLogoff.Enabled =
				this._miAbout.Enabled =
				this._miAcctCreate.Enabled = 
				this._miAcctLogin.Enabled =
				this._miAcctLogoff.Enabled =
				this._miExit.Enabled = 
				this._miShowMainWnd.Enabled =
				App.AppInstance.ShowNotifyCommands;

			// Control option enablement
			if(App.AppInstance.ShowNotifyCommands)
			{
				// Narrows the result above. For example, with ShowNotifyCommands true and no user,
				// login, create, about and exit stay enabled while show/hide and logoff are
				// disabled.
				_miShowMainWnd.Enabled =
					_miAcctLogoff.Enabled = bUserLoggedIn;
			}

			// Login, Logoff, Create
			_miAcctLogin.Text = bUserLoggedIn?"Sign in as another user...":"Sign in to my account...";

			// Alerts depends only on login, whatever ShowNotifyCommands says.
			_miAlerts.Enabled = bUserLoggedIn;

			// Music
			bool bMusicAvailable = (bUserLoggedIn && App.AppInstance.Commands.CanPlay());
			// Play and pause exclude each other. If music can play and is playing, only pause is
			// enabled; if no user is logged in, all four audio items are disabled.
			_miPlayAudio.Enabled = bMusicAvailable && !(App.AppInstance.Commands.IsMusicPlaying());
			_miPauseAudio.Enabled = bMusicAvailable && App.AppInstance.Commands.IsMusicPlaying();
			_miPreviousAudio.Enabled = _miNextAudio.Enabled = bMusicAvailable;
		}
		
		
		/// <summary>
		/// In design mode nothing reaches the shell. Before creation with no icon set, Text and
		/// Visible are only stored and are applied later by Create.
		/// </summary>
		private void CreateOrUpdate()
		{
			if(DesignMode == true)
			{
				return;
			}

			if(m_id == 0)
			{
				if(m_icon != null)
				{
					// The post-increment hands out ids 1, 2, 3 and so on, one for each Create made
					// through this path.
					Create(m_nextId++);
				}
			}
			else
			{	
				Update();
			}
		}

		/// <summary>
		/// Registers the icon with the shell using the sink as callback window and WmShellNotify as
		/// callback message. It then subscribes this instance's handlers to the shared sink.
		/// </summary>
		private void Create(uint id)
		{
			NotifyIconData data = new NotifyIconData();

			data.cbSize = (uint) Marshal.SizeOf(data);
			// Reading Handle creates the sink's window if it does not exist yet; the handle is
			// kept for Remove.
			m_handle = m_messageSink.Handle;

			data.hWnd = m_handle;
			m_id      = id;
			data.uID  = m_id;
		
			data.uCallbackMessage = WmShellNotify;
			data.uFlags           |= NotifyFlags.Message;
			
			data.hIcon      = m_icon.Handle;
			data.uFlags     |= NotifyFlags.Icon;

			data.szTip = m_text;
			data.uFlags |= NotifyFlags.Tip;

			// dwState stays zero (shown) unless the icon is hidden, and the mask limits the change
			// to the Hidden bit.
			if(m_visible == false)
			{
				data.dwState = NotifyState.Hidden;
			}

			data.dwStateMask |= NotifyState.Hidden;
			data.uFlags |= NotifyFlags.State;

			Shell_NotifyIcon(NotifyCommand.Add, ref data);

			// Removing each handler before adding it keeps exactly one subscription per handler
			// when Create runs again, as it does from Restart. Removing a delegate that is not
			// subscribed has no effect.
			m_messageSink.ClickNotify		-= new NotifyIconTarget.NotifyIconHandler(OnClick);
			m_messageSink.DoubleClickNotify	-= new NotifyIconTarget.NotifyIconHandler(OnDoubleClick);
			m_messageSink.LeftClickNotify	-= new NotifyIconTarget.NotifyIconHandler(OnLeftClick);
			m_messageSink.RightClickNotify	-= new NotifyIconTarget.NotifyIconHandler(OnRightClick);
			m_messageSink.ClickBalloonNotify-= new NotifyIconTarget.NotifyIconHandler(OnClickBalloon);

			m_messageSink.ClickNotify		+= new NotifyIconTarget.NotifyIconHandler(OnClick);
			m_messageSink.DoubleClickNotify	+= new NotifyIconTarget.NotifyIconHandler(OnDoubleClick);
			m_messageSink.LeftClickNotify	+= new NotifyIconTarget.NotifyIconHandler(OnLeftClick);
			m_messageSink.RightClickNotify	+= new NotifyIconTarget.NotifyIconHandler(OnRightClick);
			m_messageSink.ClickBalloonNotify+= new NotifyIconTarget.NotifyIconHandler(OnClickBalloon);

		
		}

		/// <summary>
		/// Sends a Modify with icon, tip and state. The Message flag is left out, so the callback
		/// window and message stay as they were set at Create.
		/// </summary>
		private void Update()
		{	
			NotifyIconData data = new NotifyIconData();

			data.cbSize = (uint) Marshal.SizeOf(data);
			data.hWnd = m_messageSink.Handle;
			data.uID  = m_id;

			data.hIcon  = m_icon.Handle;
			data.uFlags |= NotifyFlags.Icon;

			data.szTip = m_text;
			data.uFlags |= NotifyFlags.Tip;
		
			data.uFlags |= NotifyFlags.State;
			if(m_visible == false)
			{
				data.dwState = NotifyState.Hidden;
			}
			data.dwStateMask |= NotifyState.Hidden;
			
			Shell_NotifyIcon(NotifyCommand.Modify, ref data);
		}

		/// <summary>
		/// Removes the shell icon only for explicit disposal, not when called from a finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing == true)
				Remove();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Does nothing if the icon was never created or was already removed. After the Delete,
		/// m_id is 0, so a later CreateOrUpdate adds the icon again with a new id.
		/// </summary>
		public void Remove()
		{
			if(m_id != 0)
			{
				clickTimer.Enabled = false;
				
				NotifyIconData data = new NotifyIconData();
				data.cbSize = (uint) Marshal.SizeOf(data);
				data.hWnd = m_handle;
				data.uID = m_id;
			
				Shell_NotifyIcon(NotifyCommand.Delete, ref data); 

				m_id = 0;
			}
		}

		/// <summary>
		/// Raised on left-button-up for this icon; it only clears the double-click flag.
		/// </summary>
		void OnClick(Object sender, uint id)
		{
			if(id == m_id)
			{
				m_doubleClick = false;
			}
		}

		/// <summary>
		/// Records the cursor position in menuPos and starts the timer only if it is not already
		/// running. Further button-downs inside the 700 ms are therefore ignored.
		/// </summary>
		void OnLeftClick(Object sender, uint id)
		{
			if(id == m_id && clickTimer.Enabled == false)
			{
				menuPos = Control.MousePosition;
				clickTimer.Enabled = true;
			}
		}

		/// <summary>
		/// One-shot: the timer is stopped before the menu is shown, so each left click produces one
		/// menu.
		/// </summary>
		private void OnClickTimer(Object sender, EventArgs e)
		{
			this.clickTimer.Enabled = false;
			ShowContextMenu();
		}

		/// <summary>
		/// Shows the menu at once, with no delay and no double-click check.
		/// </summary>
		void OnRightClick(Object sender, uint id)
		{
			if(id == m_id)
			{
				ShowContextMenu();
			}
		}

		/// <summary>
		/// Sets the flag and raises DoubleClick for this icon only.
		/// </summary>
		void OnDoubleClick(Object sender, uint id)
		{
			if(id == m_id)
			{
				m_doubleClick = true;

				if(m_onDoubleClick != null)
				{
					m_onDoubleClick(this, System.EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Raises BalloonClick only when the message carries this instance's id.
		/// </summary>
		void OnClickBalloon(Object sender, uint id)
		{
			if(id == m_id)
			{
				if(m_onBalloonClick != null)
				{
					m_onBalloonClick(this, System.EventArgs.Empty);
				}
			}
		}

		
		/// <summary>
		/// Starts the notify icon again.  Used mainly for restarting the icon when Explorer crashes.
		/// </summary>
		public void Restart()
		{
			// Skips icons that were never created or were already removed. It re-adds with the
			// existing id rather than taking a new one.
			if(m_id != 0)
			{
				Create(m_id);
			}
		}


		private void _miAbout_Click(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ShowAboutCommand();
		}

		private void _miAcctCreate_Click(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.NewAccountCommand();
		}


		/// <summary>
		/// Brings up the main window first, then opens the options tab.
		/// </summary>
		private void _miAlertsClicked(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.ShowPrimaryWindowCommand(true);
			App.AppInstance.Commands.ShowOptionsCommand(OptionsDialog.Tab.options);
		}

		/// <summary>
		/// The main window is shown only if the login left a current user.
		/// </summary>
		private void _miAcctLogin_Click(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.LoginCommand(LoginType.AttemptManualLogin);
			if(App.AppInstance.CurrentUser != null)
			{
				App.AppInstance.Commands.ShowPrimaryWindowCommand(true);
			}
		}

		private void _miAcctLogoff_Click(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.LogoffCommand(true);
		}
		
		/// <summary>
		/// Toggles the window: if it is visible it is hidden, and if it is not visible it is shown.
		/// </summary>
		private void _miShowMainWnd_Click(object sender, System.EventArgs e)
		{
			// Determine the state of the main window
			bool bMainWndShowing =
				Win32NameSpace.W32.IsWindowVisible(App.AppInstance.PrimaryWindow.Form.Handle);

			if(bMainWndShowing)
			{
				App.AppInstance.Commands.ShowPrimaryWindowCommand(false);
			}
			else
			{
				App.AppInstance.Commands.ShowPrimaryWindowCommand(true);
			}
		}

		


		/// <summary>
		/// Does nothing when there is no application instance.
		/// </summary>
		private void _miExit_Click(object sender, System.EventArgs e)
		{
			if(App.AppInstance != null)
			{
				App.AppInstance.Commands.ShutDownCommand(true);
			}
		}

		private void _miPlayAudio_Click(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.PlayMusic();
		}

		private void _miPauseAudio_Click(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.PauseMusic();
		}

		private void _miNextAudio_Click(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.NextMusicTrack();
		}

		private void _miPreviousAudio_Click(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.PreviousMusicTrack();
		}


		#region "SHOW CONTEXT MENU AT CORRECT POSITION"
		/// <summary>
		/// Set by OnLeftClick from the cursor position at left-button-down.
		/// </summary>
		protected Point menuPos;
		#endregion

	}
}
