/*
 * Hosts a vertical stack of CollapsingPanel objects that this control paints and hit-tests itself.
 * AddPanel puts a panel in collapsingPanels and subscribes to its size and visibility changes.
 * Those changes, resizes and loading all call RepositionControls, which lays the visible panels
 * out top to bottom at full width, shifted by scrollOffsetY. OnPaint draws each visible panel
 * through a translated Graphics. The mouse handlers convert the pointer to panel-local coordinates
 * and forward it to the first visible panel under it. Scroll buttons and the mouse wheel move
 * scrollOffsetY, clamped between -maxOffset and 0.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

#endregion

namespace Grouper.CustomControls
{
	/// <summary>
	/// ParentControlDesigner lets this control accept child controls at design time.
	/// </summary>
	[DesignerAttribute(typeof(System.Windows.Forms.Design.ParentControlDesigner),
	typeof(IDesigner))]
	public class CollapsingPanelContainer : UIBaseControl, IMouseWheelConsumer
	{
		/// <summary>
		/// Pixels added below every visible panel, including the last, both when stacking and when
		/// measuring the total height.
		/// </summary>
		private const int groupBoxVerticalSpacing = 2;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The order of this collection is the stacking order, the paint order and the hit-test
		/// priority.
		/// </summary>
		private CollapsingPanelCollection collapsingPanels = new CollapsingPanelCollection();
		/// <summary>
		/// Panel that last received a forwarded mouse move; it gets a mouse-leave when the pointer
		/// moves to another panel or off every panel, and is null otherwise.
		/// </summary>
		private CollapsingPanel currentCP = null;
		/// <summary>
		/// Last tooltip text, compared so that the tooltip is only shown or hidden when the text
		/// changes.
		/// </summary>
		private string currentTooltip = null;

		public CollapsingPanelContainer()
		{
			App.FixFPU();
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CollapsingPanelContainer
			// 
			this.Name = "CollapsingPanelContainer";
			this.Size = new System.Drawing.Size(160, 152);
			this.ResumeLayout(false);
		}
		#endregion

		#region Overridden Event Handlers
		protected override void OnPaint(PaintEventArgs e)
		{
			using (Matrix originalTransform = e.Graphics.Transform.Clone())
			{
				foreach (CollapsingPanel cp in collapsingPanels)
				{
					if (cp.Visible)
					{
						// Each panel's translation starts again from the saved transform; without
						// this reset the offsets would add up, so panels at Y 0, 102 and 154 would
						// put the third one at 256.
						e.Graphics.Transform = originalTransform;
						e.Graphics.TranslateTransform(cp.Location.X, cp.Location.Y);
						cp.Draw(e);
					}
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Only left-button releases are handled; other buttons skip even base.OnMouseUp.
			if (e.Button == MouseButtons.Left)
			{
				base.OnMouseUp(e);
				foreach (CollapsingPanel cp in collapsingPanels)
				{
					Rectangle rect = cp.ClientRectangle;
					// The point is converted into panel-local coordinates. Only the first visible panel
					// that contains it gets the event, so for overlapping panels the order in the
					// collection decides which one wins.
					if (cp.Visible && rect.Contains(new Point(e.X - cp.Location.X, e.Y - cp.Location.Y)))
					{
						MouseEventArgs mouseEventArgs = new MouseEventArgs(e.Button, e.Clicks, e.X - cp.Location.X, e.Y - cp.Location.Y, e.Delta);
						cp.FireMouseUp(mouseEventArgs);
						break;
					}
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				base.OnMouseDown(e);
				foreach (CollapsingPanel cp in collapsingPanels)
				{
					Rectangle rect = cp.ClientRectangle;
					if (cp.Visible && rect.Contains(new Point(e.X - cp.Location.X, e.Y - cp.Location.Y)))
					{
						MouseEventArgs mouseEventArgs = new MouseEventArgs(e.Button, e.Clicks, e.X - cp.Location.X, e.Y - cp.Location.Y, e.Delta);
						cp.FireMouseDown(mouseEventArgs);
						break;
					}
				}
				// Repaints after every left press, whether or not a panel was hit.
				Invalidate(true);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			bool pointInControl = false;
			foreach (CollapsingPanel cp in collapsingPanels)
			{
				// Hidden panels are skipped here, as in the mouse-down and mouse-up handlers.
				if (cp.Visible)
				{
					Rectangle rect = cp.ClientRectangle;
					if (rect.Contains(new Point(e.X - cp.Location.X, e.Y - cp.Location.Y)))
					{
						pointInControl = true;
						MouseEventArgs mouseEventArgs = new MouseEventArgs(e.Button, e.Clicks, e.X - cp.Location.X, e.Y - cp.Location.Y, e.Delta);
						string newToolTip = cp.ToolTipTextAt(new Point(e.X - cp.Location.X, e.Y - cp.Location.Y));
						// A null result from the panel hides the tooltip.
						if (currentTooltip != newToolTip)
						{
							currentTooltip = newToolTip;
							if (newToolTip != null)
							{
								GToolTip.ShowToolTip(newToolTip);
							}
							else
							{
								GToolTip.HideToolTip();
							}
						}
						// On a switch of panel, the previous one gets its leave before the new one
						// gets its move.
						if (currentCP != cp)
						{
							if (currentCP != null)
							{
								currentCP.FireMouseLeave(EventArgs.Empty);
							}
							currentCP = cp;
						}
						cp.FireMouseMove(mouseEventArgs);
						break;
					}
				}
			}
			// The pointer is over the container but in no visible panel, for example in a spacing
			// gap or below the last panel, so the previous panel gets a leave and both trackers
			// reset.
			if (!pointInControl && currentCP != null)
			{
				currentCP.FireMouseLeave(EventArgs.Empty);
				currentCP = null;
				currentTooltip = null;
			}
			Invalidate(true);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// The wheel target is this container only while the pointer is over it; null clears
			// it.
			MouseWheelTracker.Singleton.SetMouseWheel(null);
			GToolTip.HideToolTip();
			if (currentCP != null)
			{
				currentCP.FireMouseLeave(e);
				currentCP = null;
				currentTooltip = null;
				Invalidate(true);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			MouseWheelTracker.Singleton.SetMouseWheel(this);
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			// Only panels are tracked, so removing any other child control causes no relayout.
			if (e.Control is CollapsingPanel)
			{
				collapsingPanels.Remove((CollapsingPanel) e.Control);
				RepositionControls();
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			RepositionControls();
		}
		#endregion

		#region Public Custom Methods
		public void BeginUpdate()
		{
			foreach (CollapsingPanel cp in collapsingPanels)
			{
				cp.BeginUpdate();
			}
		}

		public void EndUpdate()
		{
			foreach (CollapsingPanel cp in collapsingPanels)
			{
				cp.EndUpdate();
			}
		}

		public void Minimize()
		{
			BeginUpdate();
			foreach (CollapsingPanel cp in collapsingPanels)
			{
				cp.Minimize();
			}
			// The offset is reset before relayout so the collapsed stack starts at the top.
			scrollOffsetY = 0;
			RepositionControls();
			EndUpdate();
		}

		public void Maximize()
		{
			BeginUpdate();
			foreach (CollapsingPanel cp in collapsingPanels)
			{
				cp.Maximize();
			}
			EndUpdate();
		}

		public void AddPanel(CollapsingPanel cp)
		{
			// A panel added twice is ignored, so its handlers are subscribed only once.
			if (!collapsingPanels.Contains(cp))
			{
				collapsingPanels.Add(cp);
				RepositionControls();
				cp.SizeChanging += new SizeChangingHandler(CollapsingPanelContainer__SizeChanging);
				cp.VisibleChanging += new VisibleChangingHandler(CollapsingPanelContainer__VisibleChanging);
			}
		}
		#endregion

		#region Public Custom Methods and Structures
		/// <summary>
		/// Raised at the end of every RepositionControls with whether the stacked panels are taller
		/// than the client area.
		/// </summary>
		public delegate void ScrollStatusChange(bool scrollStatus);

		public event ScrollStatusChange changeScrollStatus;

		/// <summary>
		/// Vertical shift applied to all panels; negative values move the content up.
		/// </summary>
		private int scrollOffsetY = 0;
		/// <summary>
		/// How far the content can move up: total stacked height minus client height, or 0 when
		/// everything fits.
		/// </summary>
		private int maxOffset = 0;
		private bool isScrollActive = false;

		public void ScrollUp(object sender, EventArgs e)
		{
			Scroll(2);
		}

		public void ScrollDown(object sender, EventArgs e)
		{
			Scroll(-2);
		}

		public void ConsumeMouseWheel(int delta)
		{
			if (isScrollActive)
			{
				// Integer division by 15 means a standard notch of 120 scrolls 8 pixels and a
				// delta below 15 scrolls nothing; nothing happens unless scrolling is active.
				Scroll(delta / 15);
			}
		}

		public void Scroll(int delta)
		{
			int tempY = scrollOffsetY;
			// The delta is added only while the offset is in range, and the result is clamped
			// either way; with maxOffset 34 and offset -30, Scroll(-8) gives -38, which becomes
			// -34.
			if ((tempY >= -maxOffset) && (tempY <= 0))
			{
				tempY += delta;
			}
			if (tempY < -maxOffset)
			{
				tempY = -maxOffset;
			}
			else if (tempY > 0)
			{
				tempY = 0;
			}
			// The layout is redone only when the offset changed, so scrolling at a limit does
			// nothing.
			if (scrollOffsetY != tempY)
			{
				scrollOffsetY = tempY;
				RepositionControls();
			}
		}

		/// <summary>
		/// The first pass stacks visible panels from scrollOffsetY and sums their heights plus
		/// spacing. For example, panels 100 and 50 high in a 120-high client area total 154, so
		/// scrolling becomes active with maxOffset 34. Hidden panels keep their position and take
		/// no space.
		/// </summary>
		public void RepositionControls()
		{
			isScrollActive = false;
			int offset = scrollOffsetY;
			maxOffset = 0;
			int panelHeight = 0;
			foreach (CollapsingPanel cp in collapsingPanels)
			{
				if (cp.Visible)
				{
					cp.Left = 0;
					cp.Width = Width;
					cp.Top = offset;
					offset += cp.Height + groupBoxVerticalSpacing;
					panelHeight += cp.Height + groupBoxVerticalSpacing;
				}
			}
			isScrollActive = (panelHeight > ClientRectangle.Size.Height);
			if (isScrollActive)
			{
				maxOffset = panelHeight - ClientRectangle.Size.Height;
			}
			else
			{
				// When everything fits, any earlier offset is dropped and the panels are restacked
				// from the top.
				scrollOffsetY = 0;
				offset = 0;
				foreach (CollapsingPanel cp in collapsingPanels)
				{
					if (cp.Visible)
					{
						cp.Top = offset;
						offset += cp.Height + groupBoxVerticalSpacing;
					}
				}
			}
			if (changeScrollStatus != null)
			{
				changeScrollStatus(isScrollActive);
			}
			this.Invalidate();
		}
		#endregion

		protected override void OnLoad(EventArgs args)
		{
			base.OnLoad (args);
			RepositionControls();
		}

		private void CollapsingPanelContainer__SizeChanging(object sender, EventArgs e)
		{
			RepositionControls();
		}

		private void CollapsingPanelContainer__VisibleChanging(object sender, EventArgs e)
		{
			// Visibility changes reset the scroll to the top, while size changes keep the current
			// offset.
			scrollOffsetY = 0;
			RepositionControls();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			RepositionControls();
		}

		/// <summary>
		/// Collapses every other panel in the collection; if the given panel is not in it, all of
		/// them collapse.
		/// </summary>
		public void ExpandOnlyOneGroupBox(CollapsingPanel expandGroupBox)
		{
			foreach (CollapsingPanel cp in collapsingPanels)
			{
				if (cp == expandGroupBox)
				{
					cp.Expand();
				}
				else
				{
					cp.Collapse();
				}
			}
		}
	}
}
