/*
 * A borderless, topmost drop-down window that shows a GCombo owner's choices in a one-column GList
 * and reports how it was dismissed. The owner calls Run to size the form, place it under the owner
 * (or above it if it would leave the screen's working area), optionally fade it in and show it.
 * Choosing an item, Escape, losing activation or Cancel each end in Close. OnClosing turns that
 * into a hide, returns focus to the owner and raises OnDropDownClosed, so the same instance can be
 * run again. Item drawing is handed back to the owner through GIDrawSubItems.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Grouper.CustomControls
{
	#region GComboListForm
	public class GComboListForm : Form, GIDrawSubItems 
	{
		#region Members
		public enum DropDownResults
		{ 
			None,   // No result yet.
			Ok,	// User selected an item.
			Cancel	// User dismissed the list.
		}

		#region Constants.
		protected const int kMAX_ITEMS_VERTICAL = 10;
		protected const int kMIN_WIDTH = 250;
		#endregion

		/// <summary>
		/// Reset to None by each Run. Escape keeps a result already set, while Deactivate, Cancel
		/// and item activation overwrite it.
		/// </summary>
		protected DropDownResults dropDownResult = DropDownResults.None;
		/// <summary>
		/// Set by OnClosing when the form hides and cleared only by Run. It stops a Deactivate
		/// raised during hiding from turning the result into Cancel, and it makes any further Close
		/// calls no-ops.
		/// </summary>
		protected bool closing = false;

		#region Delegates & Events.
		public delegate void DropDownClosingDelegate();
		/// <summary>
		/// Backing delegate for OnDropDownClosed, invoked at the end of OnClosing.
		/// </summary>
		DropDownClosingDelegate cf;

		public event DropDownClosingDelegate OnDropDownClosed
		{
			add 
			{
				cf += value;
			}
			remove
			{
				cf -= value;
			}
		}
		#endregion // Delegates & Events.
		#region Properties & Fields.
		public DropDownResults DropDownResult
		{
			get { return this.dropDownResult; }
		}

		public GList List
		{
			get { return this.list; }
		}
		#endregion // Properties & Fields.

		protected GCombo owner;
		#endregion // Members

		public GComboListForm(GCombo o)
		{
			this.owner = o;
			// InitializeComponent must run first because it creates the list. InitializeList then
			// overrides several designer settings, such as single select, hidden headers and
			// vertical scrolling only.
			this.InitializeComponent();
			this.InitializeList();
			this.TopMost = true;
			this.StartPosition = FormStartPosition.Manual;
			this.ShowInTaskbar = false;

			// Keeps the single column as wide as the client area whenever the anchored list is
			// resized.
			this.List.SizeChanged += new System.EventHandler(List_SizeChanged);

			this.list.SubItemRenderer = this;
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

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Capture the ESCAPE key.
			if (keyData == Keys.Escape)
			{
				if (this.dropDownResult == DropDownResults.None)
				{
					this.dropDownResult = DropDownResults.Cancel;
				}

				this.Close();
				// Returning true marks Escape as handled so it goes no further.
				return true; 
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		public void Run()
		{
			if (this.IsDisposed) return;

			this.closing = false;
			this.dropDownResult = DropDownResults.None;
			this.owner.TextBox.SelectAll();

			// Set the font of the list items to the font of the owner text.
			this.List.Appearance.ItemFont = this.owner.Font;

			// Calculate the desired size of the list.
			int itemsVertical= Math.Max(1, Math.Min(this.list.Items.Count, kMAX_ITEMS_VERTICAL));
			int borderSizeW = SystemInformation.BorderSize.Width;
			int borderSizeH = SystemInformation.BorderSize.Height;
			// Shows between 1 and 10 rows and is at least 250 wide. Example: 25 items with
			// ItemHeight 20 and border height 1 give 10*20+2 = 202. With 0 items it still shows
			// one row, for a height of 22.
			this.ClientSize = new Size(Math.Max(this.owner.Width, GComboListForm.kMIN_WIDTH)
				, (itemsVertical * this.list.ItemHeight)+(borderSizeH*2));

			// Calculate where the list will go.
			Point p = this.owner.PointToScreen(new Point(-borderSizeW, owner.Height-(borderSizeH*2)));

			// Make sure we have a handle.
            if (!this.IsHandleCreated)
			{
				// Screen.FromControl below finds the monitor from the window handle, so a handle
				// must exist first.
				this.CreateHandle();
			}

			// Should we be above the owner box instead? Check if we fit.
			this.SetBounds(p.X, p.Y
				, this.Size.Width, this.Size.Height
				, BoundsSpecified.Location | BoundsSpecified.Size);

			Screen scr = Screen.FromControl(this);
			if (scr != null)
			{
				// The first placement puts the form just under the owner, overlapping its lower
				// edge by two border heights. If that pushes the bottom past the working area, the
				// form moves above the owner.
				if (this.Bottom > scr.WorkingArea.Bottom)
				{
					p = this.owner.PointToScreen(new Point(-borderSizeW, -borderSizeH));
					// Subtracting the form height puts the form's bottom at the owner's top,
					// overlapping it by one pixel.
					this.SetBounds(p.X, p.Y - this.Size.Height+1
						, this.Size.Width, this.Size.Height
						, BoundsSpecified.Location | BoundsSpecified.Size);
				}
			}

			// Handle the deactivation and fading in
			this.Deactivate += new EventHandler(GComboListForm_Deactivate);

			if (UIUtility.Singleton.IsXP())
			{
				// Opacity starts at 0. The 10 ms timer adds 0.08 per tick, so it reaches 1 after
				// 13 ticks.
				this.fadeInTimer.Enabled = true;
				this.Opacity = 0;
			}
			else
			{
				this.Opacity = 1;
			}

			// If our parent owner is a form, set it to us.
			if (this.owner.TopLevelControl is Form)
			{
				Form parent = this.owner.TopLevelControl as Form;
				// Makes the popup an owned form of the owner's top-level form so it stays in front
				// of it.
				parent.AddOwnedForm(this);
			}

			// Bring into display.
			this.Show();
		}

		private void GComboListForm_Deactivate(object sender, EventArgs e)
		{
			// Unsubscribes itself because Run subscribes again each time. This way one Run gets at
			// most one deactivation.
			this.Deactivate -= new EventHandler(GComboListForm_Deactivate);

			if (!this.closing)
			{
				this.dropDownResult = DropDownResults.Cancel;
				this.Close();
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);
			if (e.Cancel) return;
			if (this.closing)
			{
				e.Cancel = true;
				return;
			}

			// The real close is always cancelled and the form is only hidden for reuse. closing is
			// set before parent.Activate and Hide, so the Deactivate they cause does not overwrite
			// the result.
			e.Cancel = true;
			this.closing = true;
			// Stops a fade still in progress from changing opacity while the form is hidden.
			this.fadeInTimer.Enabled = false;

			if (this.owner.TopLevelControl is Form)
			{
				Form parent = this.owner.TopLevelControl as Form;
				parent.Activate();
				this.owner.Focus();
				this.owner.Select();
			}
			this.Hide();

			// Raised after hiding, so handlers can read DropDownResult and the list selection.
			if (this.cf != null) this.cf();
		}

		#region Operations.
		public override Font Font
		{
			set
			{
				base.Font = value;
				// Keeps the item font in step with the form font. Note that Run later sets it to
				// the owner's font.
				this.list.Appearance.ItemFont = this.Font;
			}
		}

		protected void InitializeList()
		{
			this.List.ViewMode = GList.ViewModes.Details;
			this.List.MultiSelect = false;
			this.List.KeepOne = true;

			this.list.ShowColumnHeaders = false;
			this.List.ShowSelection = true;
			this.List.ComboSelect = true;
			this.List.GridStyle = GList.GridStyles.None;
			this.List.ScrollBarFlag = GList.ScrollBarFlags.VerticalScroll;

			this.List.Appearance.BackgroundColor = this.BackColor;
			this.List.Appearance.AlternateColor = this.BackColor;
			this.List.Appearance.ItemColor = UIPalette.Singleton.kTEXT_COLOR;

			GColumn c = new GColumn("List");
			this.List.Columns.Add(c);

			// Activating an item in the list counts as an Ok result.
			this.List.ActivateItems += new GList.GList_ActivationDelegate(list_ActivateItems);
		}

		private void list_ActivateItems()
		{
			this.dropDownResult = DropDownResults.Ok;
			this.Close();
		}

		public void Cancel()
		{
			this.dropDownResult = DropDownResults.Cancel;
			this.Close();
		}
        #endregion // Operations.

		#region Windows Drawing Messages.
		/// <summary>
		/// Skipped because the list covers the client area except for the one-pixel margin where
		/// OnPaint draws the frame.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Don't do anything.
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

			using (Pen p = new Pen(Color.Gray, 1.0f))
			{
				// Draws a one-pixel gray frame around the window. The list sits inside it at
				// (1,1), anchored on all sides.
				e.Graphics.DrawRectangle(p, 0, 0, this.Width-1, this.Height-1);
			}
		}

		private void OnFadeInTimerTick(object sender, EventArgs e)
		{
			this.Opacity = Math.Min(1.0, (double)this.Opacity+0.08);
			// Once fully opaque, the timer is stopped.
			if (this.Opacity >= 1.0) this.fadeInTimer.Enabled = false;
		}

		private void List_SizeChanged(object sender, System.EventArgs e)
		{
			this.list.Columns[0].Width = this.ClientRectangle.Width;
		}

		#endregion // Windows Drawing Messges.

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Timer fadeInTimer;
		private GList list;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.list = new GList();
			this.fadeInTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// list
			// 
			this.list.AllowColumnReorder = true;
			this.list.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.list.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.list.ComboSelect = false;
			this.list.CustomComparer = null;
			this.list.DrawSubItemImageMoreDetails = false;
			this.list.EnableInsertCursor = false;
			this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Both;
			this.list.HeaderHeight = 32;
			this.list.ImageSize = 75;
			this.list.InsertCursorId = -1;
			this.list.ItemHeight = 20;
			this.list.KeepOne = false;
			this.list.Location = new System.Drawing.Point(1, 1);
			this.list.MultiSelect = true;
			this.list.Name = "list";
			this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
			this.list.ShowColumnHeaders = true;
			this.list.ShowSelection = false;
			this.list.Size = new System.Drawing.Size(238, 302);
			this.list.SortColumn = -1;
			this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.None;
			this.list.SubItemRenderer = null;
			this.list.TabIndex = 0;
			this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
			// 
			// fadeInTimer
			// 
			this.fadeInTimer.Interval = 10;
			this.fadeInTimer.Tick += new System.EventHandler(this.OnFadeInTimerTick);
			// 
			// GComboListForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(240, 304);
			this.ControlBox = false;
			this.Controls.Add(this.list);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GComboListForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "GComboListForm";
			this.ResumeLayout(false);

		}
		#endregion

		#region GIDrawSubItems
		public bool DrawGListSubItem(GList list
			, int itemIndex
			, int subItemIndex
			, System.Windows.Forms.PaintEventArgs e
			, Rectangle r
			, bool inList)
		{
			if (this.owner == null) return false;
			// Every sub item is drawn by the owner's DrawItem, and subItemIndex is not passed on.
			// With no owner it returns false.
			return this.owner.DrawItem(list, itemIndex, e, r, inList);
		}

		public int GListSubItemWidth(GList list, int itemIndex, int subItemIndex)
		{
			// Reads the width from this form's own list, not from the list argument.
			return this.list.Columns[subItemIndex].Width;
		}
		#endregion // GIDrawSubItems
	}
	#endregion // GComboListForm
}
