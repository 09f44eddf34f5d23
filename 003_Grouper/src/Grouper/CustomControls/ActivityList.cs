/*
 * Shows a scrolling column of activity entries, 65 pixels per row, which the entries draw
 * themselves, and copies every added entry into the main window's activity history panel. Entries
 * come in through Add, which moves the work onto the UI thread, drops near-duplicates and trims
 * the oldest past 500. It then recomputes the scroll range and shared item layout and scrolls the
 * new row into view. On logout the list is saved to the user's history file and cleared, and on
 * login it is read back and a sharing summary is appended. Mouse input is mapped to a row through
 * the pixel scroll offset and passed to that item in item-local coordinates, while items that fade
 * register for a shared timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;

using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


using Grouper.Network.UsersService;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	public class ActivityList : BillBoardPanel, IMouseWheelConsumer
	{
		public delegate void OnActivityDetailsDelegate();
		public event OnActivityDetailsDelegate OnActivityDetails;

		/// <summary>
		/// Row height in pixels; a row's top within the scrolled content is its index times this,
		/// so every scroll value in this class is in pixels, not rows.
		/// </summary>
		public const int kHEIGHT = 65;

		/// <summary>
		/// Cap on aic; once reached, each new entry first removes and disposes the oldest one.
		/// </summary>
		protected const int kMAX_HISTORY = 500;
		protected const int kFADE_INTERVAL = 10;
		
		/// <summary>
		/// Set by the most recently constructed non-designer instance and null before that.
		/// </summary>
		public static ActivityList Singleton = null;

		/// <summary>
		/// Date only, no time of day; OnDayTimer compares it with the current date to notice a day
		/// change.
		/// </summary>
		protected DateTime today = DateTime.Now.Date;
		/// <summary>
		/// Items in display order, oldest at index 0. Null until Restore runs, and layout, paint
		/// and hit-test paths return early while it is null.
		/// </summary>
		protected ActivityItemCollection aic = null;
		/// <summary>
		/// Emptied collections are reset to null, so null is the signal that the fade timer can be
		/// stopped.
		/// </summary>
		protected ActivityItemCollection timerItems;	// only non-null if we have timed objects
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer dayTimer;
		private GScroll scroll;
		private System.Windows.Forms.Timer fadeTimer;
		private System.Windows.Forms.ContextMenu historyContextMenu;
		private GUIElement oldElement;
		private GUIElement allElement;
		private BitmapButton showListButton;
		/// <summary>
		/// Item under the pointer; it gets MouseEnter/MouseLeave as the pointer crosses rows and
		/// must be cleared whenever its item leaves aic.
		/// </summary>
		protected ActivityItem mouseInItem = null;
		/// <summary>
		/// Stays true until the first layout that has items, which then scrolls to the newest
		/// entry.
		/// </summary>
		protected bool firstSizeChanged = true;
		/// <summary>
		/// Last tooltip text and the item it came from; OnMouseMove only shows the tooltip again
		/// when either changes.
		/// </summary>
		protected string lastTT = null;
		protected ActivityItem lastTTitem = null;
		#region Constructor
		public ActivityList()
		{
			// OnPaint fills the background itself and OnPaintBackground is empty, so double
			// buffering with all painting in WM_PAINT avoids a separate erase pass.
			SetStyle(ControlStyles.DoubleBuffer|ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();

			if (DesignMode)
				// get out of the constructor, when in the designer
				return;
			
			Singleton = this;

			// Resize does not repaint automatically; OnSizeChanged recomputes layout first and
			// then invalidates.
			SetStyle(ControlStyles.ResizeRedraw,false);
			today = DateTime.Now.Date;

			if(App.AppInstance != null)
			{
				// Login and logout drive saving and restoring the history; profile changes refresh
				// item titles.
				App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(App_LocalUserLoginEvent);
				App.AppInstance.UserProfileChanged +=new App.UserProfileChangedHandler(AppInstance_UserProfileChanged);
			}
		}
		#endregion

		#region Overrides
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			if (DesignMode)
				return;
			
			UpdateStyles();
			// The clear commands come from the two GUIElements as menu items; OnContextMenuPopup
			// enables them only when there are entries.
			historyContextMenu.MenuItems.Add(oldElement.GetMenuItem());
			historyContextMenu.MenuItems.Add(allElement.GetMenuItem());
		}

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
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.scroll = new Grouper.CustomControls.GScroll();
			this.dayTimer = new System.Windows.Forms.Timer(this.components);
			this.fadeTimer = new System.Windows.Forms.Timer(this.components);
			this.historyContextMenu = new System.Windows.Forms.ContextMenu();
			this.oldElement = new Grouper.CustomControls.GUIElement();
			this.allElement = new Grouper.CustomControls.GUIElement();
			this.showListButton = new Grouper.CustomControls.BitmapButton();
			this.SuspendLayout();
			// 
			// scroll
			// 
			this.scroll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Bottom)));
			this.scroll.LargeChange = 10;
			this.scroll.Location = new System.Drawing.Point(201, 21);
			this.scroll.Maximum = 100;
			this.scroll.Minimum = 0;
			this.scroll.Name = "scroll";
			this.scroll.Orient = Grouper.CustomControls.GScroll.Orientation.Vertical;
			this.scroll.Size = new System.Drawing.Size(13, 200);
			this.scroll.SmallChange = 1;
			this.scroll.TabIndex = 0;
			this.scroll.Text = "";
			this.scroll.Value = 0;
			this.scroll.VisibleRange = 100;
			this.scroll.valueChanged += new Grouper.CustomControls.GScroll.OnValueChanged(this.OnScroll);
			// 
			// dayTimer
			// 
			this.dayTimer.Enabled = true;
			this.dayTimer.Interval = 30000;
			this.dayTimer.Tick += new System.EventHandler(this.OnDayTimer);
			// 
			// fadeTimer
			// 
			this.fadeTimer.Interval = 10;
			// 
			// historyContextMenu
			// 
			this.historyContextMenu.Popup += new System.EventHandler(this.OnContextMenuPopup);
			// 
			// oldElement
			// 
			this.oldElement.Description = null;
			this.oldElement.DrawOnlyTextRegionIcon = false;
			this.oldElement.ImageBorder = 0;
			this.oldElement.Region = null;
			this.oldElement.RollOver = false;
			this.oldElement.Shortcut = System.Windows.Forms.Shortcut.None;
			this.oldElement.Tag = null;
			this.oldElement.Text = "Clear Old Items";
			this.oldElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.oldElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnClearOldItems);
			// 
			// allElement
			// 
			this.allElement.Description = null;
			this.allElement.DrawOnlyTextRegionIcon = false;
			this.allElement.ImageBorder = 0;
			this.allElement.Region = null;
			this.allElement.RollOver = false;
			this.allElement.Shortcut = System.Windows.Forms.Shortcut.None;
			this.allElement.Tag = null;
			this.allElement.Text = "Clear All Items";
			this.allElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.allElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnClearAllItems);
			// 
			// showListButton
			// 
			this.showListButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.showListButton.BackColor = System.Drawing.Color.Transparent;
			this.showListButton.Location = new System.Drawing.Point(192, 0);
			this.showListButton.Name = "showListButton";
			this.showListButton.PictureID = "ButtonsAlerts.png";
			this.showListButton.Size = new System.Drawing.Size(21, 21);
			this.showListButton.TabIndex = 1;
			this.showListButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.showListButton.TooltipText = "Show the complete activity in the main view.";
			this.showListButton.Click += new System.EventHandler(this.OnShowListClicked);
			// 
			// ActivityList
			// 
			this.ContextMenu = this.historyContextMenu;
			this.Controls.Add(this.showListButton);
			this.Controls.Add(this.scroll);
			this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Name = "ActivityList";
			this.Size = new System.Drawing.Size(213, 221);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Timer-releated
		/// <summary>
		/// Hooks the item's Tick to the shared fade timer and starts it; an item already registered
		/// is ignored so its handler is never attached twice.
		/// </summary>
		public void TickMe(ActivityItem ai)
		{
			if (timerItems != null && timerItems.Contains(ai))
				return;
			
			if (timerItems == null)
				timerItems = new ActivityItemCollection();
			timerItems.Add(ai);

			fadeTimer.Tick+=new EventHandler(ai.Tick);
			this.fadeTimer.Enabled = true;
		}

		/// <summary>
		/// Unregisters the item and stops the fade timer once no registered items remain.
		/// </summary>
		public void TickMeNot(ActivityItem ai)
		{
			if (timerItems != null)
			{
				if (timerItems.Contains(ai))
					timerItems.Remove(ai);
				
				if (timerItems.Count == 0)
					timerItems = null;
				
				this.fadeTimer.Tick-=new EventHandler(ai.Tick);
			}

			try
			{		
				if (timerItems == null)
					fadeTimer.Enabled = false;
			}
			catch {}
		}
		
		/// <summary>
		/// Detaches every registered item and resets the alpha of each listed item to 0, but only
		/// when something was registered; it does not disable the timer itself. Called before aic
		/// is replaced.
		/// </summary>
		protected void TickMeNotAll()
		{
			if (timerItems != null)
			{
				foreach(ActivityItem ai in timerItems)
					this.fadeTimer.Tick-=new EventHandler(ai.Tick);
				
				timerItems.Clear();
				timerItems = null;

				if (aic != null)
				{
					foreach(ActivityItem ai in aic)
						ai.Alpha = 0;
				}
			}
		}
		#endregion

		/// <summary>
		/// On logout the list is saved for the departing user before it is cleared; clearing first
		/// would save an empty collection. On login the history is restored before the summary
		/// entry is added. Any exception is swallowed.
		/// </summary>
		protected void App_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
		{
			try
			{
				if(!args.Login && args.User != null)
				{
					
					Persist(args.User);
					OnClearAllItems(this, System.EventArgs.Empty);
					App.AppInstance.PrimaryWindow.View.ActivityHistoryPanel.Clear();
					if(App.AppInstance.CurrentUserSetting != null)
					{
						App.AppInstance.CurrentUserSetting.ActivityHistoryListState = App.AppInstance.PrimaryWindow.View.ActivityHistoryPanel.GetStateString();
					}
				}
				if(args.Login && args.User != null)
				{
					Restore(args.User);
					App.AppInstance.PrimaryWindow.View.ActivityHistoryPanel.SetStateString(App.AppInstance.CurrentUserSetting.ActivityHistoryListState, true);
					int userLists = args.User.Buddies.Count;
					int groupLists = args.User.Groups.Count;
					int ownedGroupLists = args.User.OwnedGroups.Count;


					// Example: 1 buddy, 3 groups, 0 owned gives "You are sharing files with 1
					// person in 3 groups. You have created 0 groups."
					string activityMessage = string.Format("You are sharing files with {0} {1} in {2} {3}. You have created {4} {5}.",
						userLists, userLists == 1 ? "person" : "people",
						groupLists, groupLists == 1 ? "group" : "groups",
						ownedGroupLists, ownedGroupLists == 1 ? "group" : "groups");

					ActivityParameters parameters = new NewGroupActivityParameters();
					
					Add(parameters, args.User.ID, activityMessage, ActivityItem.ImageTypes.Document, null);
		
				}
			}
			catch {}
		}

		/// <summary>
		/// Rebuilds the title of every entry that belongs to the changed user.
		/// </summary>
		private void AppInstance_UserProfileChanged(object sender, Grouper.Network.User user, System.Xml.XmlDocument docChanges)
		{
			UserID userId = user.ID;
			foreach (ActivityItem ai in this.aic)
			{
				if(ai.UserID == userId)
					ai.UpdateTitleString();
			}
			

		}
		/// <summary>
		/// Serializes the whole collection with BinaryFormatter into history.bin in the user's
		/// settings directory, overwriting any earlier file. Does nothing without a list or sharing
		/// manager, and errors are ignored.
		/// </summary>
		public void Persist(Grouper.Network.User user)
		{
			try
			{
				if (this.aic != null && App.AppInstance != null && App.AppInstance.SharingManager != null)
				{
					UserSettings settings = App.AppInstance.SharingManager.GetUserSettings(user.ID);
					if(settings!=null)
					{
						String path= Path.Combine(settings.SettingsDir,"history.bin");
						
						Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write,FileShare.None);  
						IFormatter formatter = new BinaryFormatter();  
						formatter.Serialize(stream, aic); 
						stream.Close();
					}
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Clears the list, hover item and fade registrations, then reads history.bin back. If the
		/// file is missing or does not deserialize, aic stays null and the finally block
		/// substitutes an empty collection, so aic is non-null afterwards. Each restored item
		/// rebuilds its date string and image index and is added to the history panel inside one
		/// update context.
		/// </summary>
		public void Restore(Grouper.Network.User user)
		{
			try
			{
				try
				{
					this.aic = null;
					this.mouseInItem = null;
					TickMeNotAll();
					if (user !=null && App.AppInstance != null && App.AppInstance.SharingManager != null)
					{
						UserSettings settings = App.AppInstance.SharingManager.GetUserSettings(user.ID);
						if(settings!=null)
						{
							String path = Path.Combine(settings.SettingsDir,"history.bin");
							Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);  
							IFormatter formatter = new BinaryFormatter();  
							this.aic = formatter.Deserialize(stream) as ActivityItemCollection; 
							stream.Close();
							
							using(IDisposable id = App.AppInstance.PrimaryWindow.View.ActivityHistoryPanel.GetUpdateContext())
							{
								foreach(ActivityItem ai in this.aic)
								{
									ai.SetDateTimeString();
									ai.SetItemImageIndex();
									App.AppInstance.PrimaryWindow.View.ActivityHistoryPanel.Add(ai);
								}
							}
						}
					}
				}
				catch {}
			}
			finally
			{
				if (this.aic == null)
					this.aic = new ActivityItemCollection();
				// Recomputes scrolling and layout for the new contents and, the first time there
				// are items, scrolls to the newest.
				SizeChangedHandler();
			}
		}
		#region sizing logic

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			SizeChangedHandler();
			Invalidate();
		}

		/// <summary>
		/// Returns early with no list, when disposed or without a handle, when not on a form, or
		/// when minimized, so layout is only computed for a real visible size.
		/// </summary>
		public void SizeChangedHandler()
		{
			if (this.aic == null)
				return;
			if (IsDisposed || !IsHandleCreated)
				return;

			Form f = FindForm();
			if (f == null || f.WindowState == FormWindowState.Minimized)
				return;

			UpdateScrollBar();
			// Layout is computed once through a static call for all items from the usable area and
			// row height.
			ActivityItem.CalculateLayout(GetUseableArea(), kHEIGHT);
			if (firstSizeChanged && aic != null && aic.Count > 0)
			{
				ShowItem(aic.Count-1);
				firstSizeChanged = false;
			}
		}
		#endregion

		#region painting
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{			
		}

		protected override void OnPaint(PaintEventArgs e) 
		{
			using(SolidBrush bkg = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(bkg, e.Graphics.VisibleClipBounds);
			
			if (aic == null || aic.Count == 0)
				return;

			Rectangle rect = GetUseableArea();
			if (!rect.IntersectsWith(e.ClipRectangle))
				return;

			// Starts at the first row that reaches the top. With scroll.Value 130, the index
			// starts at 130/65 = 2 and row 2 is drawn at y 0. The loop stops at the first row
			// below the usable area.
			for(int index = (scroll.Enabled) ? scroll.Value/kHEIGHT : 0; index < aic.Count; index++)
			{
				Rectangle itemRect = new Rectangle(rect.Left, rect.Top + index*kHEIGHT - ((scroll.Enabled) ? scroll.Value : 0), rect.Width, kHEIGHT);

				if (!rect.IntersectsWith(itemRect))
					break;
				if (itemRect.IntersectsWith(e.ClipRectangle))
				{
					ActivityItem ai = aic[index] as ActivityItem;
					ai.Render(e.Graphics, itemRect);
				}
			}
			
		}

		delegate void AddDelegate(ActivityItem ai, bool refresh);
		/// <summary>
		/// Add may run off the UI thread. BeginInvoke queues the add and returns at once, so the
		/// item may not be in aic yet when the caller continues.
		/// </summary>
		protected void AddInternal(ActivityItem ai, bool refresh)
		{
			if (InvokeRequired)
			{
				AddDelegate d = new AddDelegate(this.AddInternalSafe);
				BeginInvoke(d, new object[] {ai,refresh});
				return;
			}
			this.AddInternalSafe (ai, refresh);
		}

		protected void AddInternalSafe(ActivityItem ai, bool refresh)
		{
			if (IsDisposed)
				return;
			
			// adds the item, updates scrollbar, and paints the new item
			lock (this)
			{
				if (IsDuplicate(ai))
					return;

				// Example: with 500 entries, adding another removes aic[0] from the history panel
				// and the list, clears the hover item if it was that entry, and disposes it even
				// if the removal throws.
				if (aic.Count >= kMAX_HISTORY)
				{
					ActivityItem aiOld = ((ActivityItem)aic[0]);
					try
					{
						App.AppInstance.PrimaryWindow.View.ActivityHistoryPanel.RemoveTag(aiOld);
						if (aiOld == mouseInItem)
						{
							mouseInItem = null;
						}
						aic.RemoveAt(0);
					}
					finally
					{
						if (aiOld != null)
							aiOld.Dispose();
					}
				}
				aic.Add(ai);

				// Without a window handle only the collection and history panel change;
				// SizeChangedHandler does the layout later.
				if (this.IsHandleCreated)
				{
					UpdateScrollBar();
					ActivityItem.CalculateLayout(GetUseableArea(), kHEIGHT);
					if (refresh)
					{
						// shows this item
						ShowItem(aic.Count-1);
		
						// repaint
						Invalidate(GetUseableArea());
					}
				}

				App.AppInstance.PrimaryWindow.View.ActivityHistoryPanel.Add(ai);
			}
		}

		/// <summary>
		/// An entry is a duplicate if an earlier one with the same message and user is no more than
		/// one minute older. Example: earlier at 10:00:00; a new one at 10:00:45 is dropped, while
		/// one at 10:01:30 is kept.
		/// </summary>
		protected bool IsDuplicate(ActivityItem ai)
		{
			double duplicateLimit = 1;
			if (this.aic != null)
			{
				foreach(ActivityItem item in this.aic)
				{
					if (ai.Message == item.Message && ai.UserID == item.UserID)
					{
						DateTime timePadding = item.Time.AddMinutes(duplicateLimit);
		
						if (timePadding >= ai.Time)
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Scrolls as little as needed to show the whole row. A row above the view is aligned to
		/// the top, and one below it to the bottom. Example: height 200, value 0, index 4 gives pos
		/// 260; 325 &gt; 200, so value becomes 125. Does nothing while the scroll bar is disabled.
		/// </summary>
		protected void ShowItem(int index)
		{
			if (index < 0 || aic == null || index >= aic.Count || scroll == null || !scroll.Enabled)
				return;

			// if the item starts before the current beginning off the view
			int pos = index*kHEIGHT;
			if (pos < scroll.Value)
			{
				scroll.Value = pos;
				return;
			}
			// if the item ends beyond the end of the view
			if (pos + kHEIGHT > scroll.Value + ClientRectangle.Height)
			{
				scroll.Value = pos + kHEIGHT - ClientRectangle.Height;
			}
		}

		/// <summary>
		/// The range is in pixels, with Maximum = content height minus client height so that the
		/// last row sits at the bottom at maximum. Example: 10 items and height 200 give content
		/// 650, Maximum 450 and LargeChange 100. When everything fits, the bar is hidden and value
		/// 0, so paint and hit tests use no offset.
		/// </summary>
		protected void UpdateScrollBar()
		{
			if (this.aic != null)
			{
				int contentHeight = this.aic.Count*kHEIGHT;
				if (contentHeight > ClientRectangle.Height)
				{
					scroll.Minimum = 0;
					scroll.Maximum = contentHeight - ClientRectangle.Height;
					scroll.VisibleRange = ClientRectangle.Height;
					scroll.LargeChange = Math.Max(ClientRectangle.Height/2, 1);
					scroll.SmallChange = 4;
					scroll.Visible = scroll.Enabled = true;
				}
				else
				{
					scroll.Visible = scroll.Enabled = false;
					scroll.Value = 0;
				}
			}
		}

		/// <summary>
		/// Rows run from the left edge to the left edge of showListButton over the full height; the
		/// strip to the right holds the button and scroll bar.
		/// </summary>
		protected Rectangle GetUseableArea()
		{
			return Rectangle.FromLTRB(0, 0, showListButton.Left, ClientRectangle.Height);
		}

		/// <summary>
		/// Subtracts the row's scrolled top-left from control coordinates; returns Point.Empty for
		/// an item no longer listed.
		/// </summary>
		protected Point PointToItem(ActivityItem ai, int x, int y)
		{
			int index = aic.IndexOf(ai);
			if (index == -1)
				return Point.Empty;

			Rectangle rect = GetUseableArea();
			int view  = scroll.Enabled ? scroll.Value : 0;
			Rectangle itemRect = new Rectangle(rect.X, rect.Y + index*kHEIGHT - view, rect.Width, kHEIGHT);

			return new Point(x - itemRect.X, y - itemRect.Y);
		}
		#endregion

		#region event handlers
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);


			// Makes this control the wheel target while the pointer is inside, so
			// ConsumeMouseWheel gets wheel input; it is cleared again on leave.
			MouseWheelTracker.Singleton.SetMouseWheel(this);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			MouseWheelTracker.Singleton.SetMouseWheel(null);
			if (this.mouseInItem != null)
			{
				this.mouseInItem.MouseLeave();
				this.mouseInItem = null;
			}

			GToolTip.HideToolTip();
			this.lastTT = null;
			this.lastTTitem = null;
			
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Order: hide the tooltip if no row is hit, leave the old hover item, enter the new one,
		/// then forward the move in item coordinates. The item returns the cursor and an optional
		/// tooltip text.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			ActivityItem ai = GetItemAt(e.X, e.Y);
			
			// stop any tooltips if there is no item hit
			if (ai == null)
			{
				GToolTip.HideToolTip();
				this.lastTT = null;
				this.lastTTitem = null;
			}
			// if previous hit item and current hit item are not the same
			if (this.mouseInItem != null && (ai != this.mouseInItem))
			{
				this.mouseInItem.MouseLeave();
				this.mouseInItem = null;
			}
			// new hit item
			if (ai != null && (ai != this.mouseInItem))
			{
				this.mouseInItem = ai;
				this.mouseInItem.MouseEnter();
			}
			// mouse move for the selected item
			if (this.mouseInItem != null)
			{
				Point p = PointToItem(this.mouseInItem, e.X, e.Y);
				string ttString = null;
				this.Cursor = this.mouseInItem.MouseMove(p, ref ttString);

				// update tooltip
				if (ttString != null)
				{
					if (ttString != this.lastTT || ai != this.lastTTitem)
					{
						GToolTip.ShowToolTip(ttString);
						this.lastTT = ttString;
						this.lastTTitem = ai;
					}
				}
				else
				{
					GToolTip.HideToolTip();
				}
			}
			else
			{
				this.Cursor = Cursors.Default;
			}
			base.OnMouseMove (e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			ActivityItem ai = GetItemAt(e.X, e.Y);
			if (ai != null)
			{
				Point p = PointToItem(ai, e.X, e.Y);
				// The item gets the same button, clicks and delta, but with an item-local
				// position.
				MouseEventArgs convArg = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
				ai.MouseDown(convArg);
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Only left-button releases reach items, and exceptions from the item's MouseUp are
			// swallowed here.
			if (e.Button == MouseButtons.Left)
			{
				ActivityItem ai = GetItemAt(e.X, e.Y);
				if (ai != null)
				{
					Point p = PointToItem(ai, e.X, e.Y);
					MouseEventArgs convArg = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
					try
					{
						ai.MouseUp(convArg);
					}
					catch(Exception)
					{
					}
				}
			}
			base.OnMouseUp (e);
		}

		private void OnShowListClicked(object sender, EventArgs e)
		{
			if (this.OnActivityDetails != null)
			{
				this.OnActivityDetails();
			}
		}


		/// <summary>
		/// Row index = (y + scroll offset) / 65. Example: y 40 with value 100 gives 140/65 = 2.
		/// Points outside the usable area or past the last row give null.
		/// </summary>
		protected ActivityItem GetItemAt(int x, int y)
		{
			if (aic == null || aic.Count == 0)
				return null;

			if (!GetUseableArea().Contains(x, y))
				return null;
				
			int view  = scroll.Enabled ? scroll.Value : 0;
			int index = (y + view)/kHEIGHT;
			if (index < 0 || index >= aic.Count)
				return null;

			return this.aic[index] as ActivityItem;
		}
		#endregion

		#region carry-on
		private delegate void AddWithImageTypeDelegate(ActivityParameters parameters, UserID userID, string strText, string filename);
		/// <summary>
		/// Ignored until there is a current user with settings, so entries raised before login are
		/// dropped.
		/// </summary>
		public void Add(ActivityParameters parameters, UserID userID, string strText, ActivityItem.ImageTypes imageType, string filename)
		{
			if (App.AppInstance == null || App.AppInstance.CurrentUser == null || App.AppInstance.CurrentUserSetting == null)
				return;

			ActivityItem activityItem = new ActivityItem();
			activityItem.Message = strText;
			activityItem.UserID = userID;
			activityItem.Parameters = parameters;
			activityItem.ImageType = imageType;
			activityItem.FileItem = filename;
			AddInternal(activityItem, true);
		}

		/// <summary>
		/// Moves to the UI thread itself, then derives the image type from the file name and calls
		/// the overload above.
		/// </summary>
		public void Add(ActivityParameters parameters, UserID userID, string strText, string filename)
		{
			if (InvokeRequired)
			{
				AddWithImageTypeDelegate d = new AddWithImageTypeDelegate(this.Add);
				BeginInvoke(d, new object[] {parameters, userID, strText, filename});
				return;
			}
			Add(parameters, userID, strText, ActivityItem.GetImageType(filename), filename);
		}

		/// <summary>
		/// Invalidates only the visible part of the item's row and asks the history panel to update
		/// the item; unlisted items are ignored.
		/// </summary>
		public void RefreshItem(ActivityItem ai)
		{
			if (ai == null || aic == null)
				return;

			int index = aic.IndexOf(ai);
			if (index == -1)
				return;

			Rectangle rect = GetUseableArea();
			int view  = scroll.Enabled ? scroll.Value : 0;
			Rectangle itemRect = new Rectangle(rect.X, rect.Y + index*kHEIGHT - view, rect.Width, kHEIGHT);
			if (rect.IntersectsWith(itemRect))
			{
				itemRect.Intersect(rect);
				Invalidate(itemRect);
			}

			if(BriraRex.Core.App.AppInstance != null && BriraRex.Core.App.AppInstance.PrimaryWindow != null && 
				BriraRex.Core.App.AppInstance.PrimaryWindow.View != null && 
				BriraRex.Core.App.AppInstance.PrimaryWindow.View.ActivityHistoryPanel != null)
			{
				BriraRex.Core.App.AppInstance.PrimaryWindow.View.ActivityHistoryPanel.UpdateItem(ai);
			}
		}

		private void OnScroll(object sender, int newValue)
		{
			Invalidate(GetUseableArea());
			// Update repaints at once rather than waiting for a later paint message.
			Update();
		}

		#region timer
		/// <summary>
		/// Runs every 30 seconds; when the date has changed, each entry rebuilds its date string
		/// and the control repaints.
		/// </summary>
		private void OnDayTimer(object sender, EventArgs e)
		{
			DateTime day = DateTime.Now.Date;
			if (day != today)
			{
				today = day;
				if (aic != null)
				{
					foreach(ActivityItem ai in aic)
						ai.SetDateTimeString();
					Refresh();
				}
			}
		}
		#endregion

		private void OnContextMenuPopup(object sender, EventArgs e)
		{
			if (aic != null && aic.Count > 0)
				allElement.Enabled =  oldElement.Enabled = true;
			else
				allElement.Enabled =  oldElement.Enabled = false;
		}

		/// <summary>
		/// Keeps entries from the last 24 hours counted from now, not from midnight. Example: at
		/// 09:00, an entry from 10:00 the previous day stays and one from 08:59 is dropped. The
		/// hover item is cleared because it may be gone.
		/// </summary>
		private void OnClearOldItems(object sender, EventArgs e)
		{
			if (aic == null || aic.Count == 0)
				return;
			ActivityItemCollection aicNew = new ActivityItemCollection();
			DateTime limit = DateTime.Now.Subtract(TimeSpan.FromHours(24));
			foreach(ActivityItem ai in aic)
				if (ai.Time >= limit)
					aicNew.Add(ai);
			TickMeNotAll();
			aic = aicNew;
			mouseInItem = null;
			UpdateScrollBar();
			ActivityItem.CalculateLayout(GetUseableArea(), kHEIGHT);
			Invalidate(GetUseableArea());
		}
		/// <summary>
		/// Replaces the list with an empty one; the history panel is not changed here.
		/// </summary>
		private void OnClearAllItems(object sender, EventArgs e)
		{
			TickMeNotAll();
			aic = new ActivityItemCollection();
			mouseInItem = null;
			UpdateScrollBar();
			ActivityItem.CalculateLayout(GetUseableArea(), kHEIGHT);
			Invalidate(GetUseableArea());
		}

		/// <summary>
		/// Each wheel event moves by SmallChange in the wheel's direction, whatever the delta size,
		/// clamped to 0..Maximum. A made-up mouse move then updates hover and tooltip for the row
		/// now under the still pointer.
		/// </summary>
		public void ConsumeMouseWheel(int delta)
		{
			//Do we have a valid scroll control??
			if ((scroll != null) && (scroll.Visible == true))
			{
				//Get current value
				int value = scroll.Value;

				//Get new value for scroll bar
				value -= Math.Sign(delta) * scroll.SmallChange;

				//Make sure value is in scroll range
				value = Math.Max(0, Math.Min(scroll.Maximum, value));

				//Set new value of scroll bar
				scroll.Value = value;
				//Figure out mouse position in order to trigger mouse move
				//so that tooltips and mouse messages know what to do
				Point p = this.PointToClient(Control.MousePosition);
				OnMouseMove (new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));				
			}
		}


		#endregion

	}

	/// <summary>
	/// Carries an activity item together with the action area of it that an event concerns.
	/// </summary>
	internal class ActivityListEventArgs : System.EventArgs
	{
		public ActivityItem.ActionArea Area;
		public ActivityItem Item;

		public ActivityListEventArgs(ActivityItem.ActionArea _area, ActivityItem _item)
		{
			this.Area = _area;
			this.Item = _item;
		}
	}
}
