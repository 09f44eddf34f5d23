using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Base of the program's dialogs and windows: a GForm with its own caption (NCM), the list
	/// of the dialogs open on each thread (GetCurrentThreadGDialog), the normal-state bounds kept
	/// while maximized (LastBounds), and activation by message.
	/// </summary>
	public class GDialog : GForm
	{
		/// <summary>
		/// Message that brings a dialog to the front (WM_USER).
		/// </summary>
		public const int WM_GROUPER_ACTIVATE_GDIALOG = 0x400;
		public const int WM_PRITEREN_ACTIVATE_GDIALOG = 0x400;

		private static Hashtable openDialogs = new Hashtable();

		protected NonClientManager ncm;
		protected Rectangle lastBounds = Rectangle.Empty;
		// The caption is painted in the client area: room for it is kept above the children.
		protected int captionRoom = NonClientManager.kCAPTION_HEIGHT;
		private int ownerThread;

		public GDialog()
		{
			ncm = new NonClientManager(this);
			ShowInTaskbar = false;
			KeyPreview = true;
		}

		/// <summary>
		/// The caption manager (icon, title, caption buttons).
		/// </summary>
		public NonClientManager NCM
		{
			get { return ncm; }
		}

		/// <summary>
		/// The bounds the window had when last in its normal state.
		/// </summary>
		public Rectangle LastBounds
		{
			get { return lastBounds.IsEmpty ? Bounds : lastBounds; }
		}

		/// <summary>
		/// The dialog opened last of those still open on the calling thread, or null.
		/// </summary>
		public static GDialog GetCurrentThreadGDialog()
		{
			lock (openDialogs)
			{
				ArrayList a = openDialogs[Thread.CurrentThread.ManagedThreadId] as ArrayList;
				if (a == null || a.Count == 0)
					return null;
				return (GDialog)a[a.Count - 1];
			}
		}

		/// <summary>
		/// Maximizes the window to its screen's working area, or gives it back its normal bounds:
		/// the caption does it itself, Mono leaves it to a window manager (none under Xvfb) and
		/// does not read a maximized window back as Maximized.
		/// </summary>
		public void ToggleMaximized()
		{
			Rectangle normal = LastBounds, wa = Screen.FromControl(this).WorkingArea;
			Bounds = Bounds == wa ? normal : wa;
			lastBounds = normal;
		}

		public void CenterScreen()
		{
			Rectangle wa = Screen.FromControl(this).WorkingArea;
			Location = new Point(wa.X + (wa.Width - Width) / 2, wa.Y + (wa.Height - Height) / 2);
		}

		#region Open dialogs
		protected override void OnLoad(EventArgs e)
		{
			Register();
			// As below a caption of its own: the form grows by the room kept for the caption and the
			// children placed from the top move down by it.
			int room = captionRoom;
			foreach (Control c in Controls)
				if (c.Dock == DockStyle.None && (c.Anchor & AnchorStyles.Top) != 0)
					c.SetBounds(c.Left, c.Top + room, c.Width, (c.Anchor & AnchorStyles.Bottom) != 0 ? c.Height - room : c.Height);
			Height += room;
			base.OnLoad(e);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
				Register();
		}

		protected override void OnClosed(EventArgs e)
		{
			Unregister();
			base.OnClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			Unregister();
			base.Dispose(disposing);
		}

		private void Register()
		{
			lock (openDialogs)
			{
				if (ownerThread != 0)
					return;
				ownerThread = Thread.CurrentThread.ManagedThreadId;
				ArrayList a = openDialogs[ownerThread] as ArrayList;
				if (a == null)
				{
					a = new ArrayList();
					openDialogs[ownerThread] = a;
				}
				a.Add(this);
			}
		}

		private void Unregister()
		{
			lock (openDialogs)
			{
				if (ownerThread == 0)
					return;
				ArrayList a = openDialogs[ownerThread] as ArrayList;
				if (a != null)
				{
					a.Remove(this);
					if (a.Count == 0)
						openDialogs.Remove(ownerThread);
				}
				ownerThread = 0;
			}
		}
		#endregion

		#region Bounds, caption, painting
		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle r = base.DisplayRectangle;
				return new Rectangle(r.X, r.Y + captionRoom, r.Width, r.Height - captionRoom);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (WindowState == FormWindowState.Normal && Visible)
				lastBounds = Bounds;
			// GForm's constructor sizes the form before ncm exists.
			if (ncm != null)
				Invalidate(ncm.CaptionRect);
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			if (WindowState == FormWindowState.Normal && Visible)
				lastBounds = Bounds;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (ncm != null)
				Invalidate(ncm.CaptionRect);
		}

		protected override NonClient GetNonClient()
		{
			if (ncm == null)
				return null;
			NonClient n = new NonClient();
			int b = NonClientManager.kBORDER;
			int w = ClientSize.Width;
			int h = ClientSize.Height;
			n.caption = ncm.DragRect;
			n.topLeft = new Rectangle(0, 0, b * 2, b * 2);
			n.topRight = new Rectangle(w - b * 2, 0, b * 2, b * 2);
			n.bottomLeft = new Rectangle(0, h - b * 2, b * 2, b * 2);
			n.bottomRight = new Rectangle(w - b * 2, h - b * 2, b * 2, b * 2);
			n.leftBorder = new Rectangle(0, 0, b, h);
			n.rightBorder = new Rectangle(w - b, 0, b, h);
			n.topBorder = new Rectangle(0, 0, w, b);
			n.bottomBorder = new Rectangle(0, h - b, w, b);
			return n;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (ncm != null)
				ncm.Paint(e.Graphics);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!ncm.MouseDown(e))
				base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!ncm.MouseMove(e))
				base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!ncm.MouseUp(e))
				base.OnMouseUp(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			ncm.MouseLeave();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (Resizable && ncm.ShowMinMax && ncm.DragRect.Contains(e.X, e.Y))
				ToggleMaximized();
			base.OnMouseDoubleClick(e);
		}
		#endregion

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_GROUPER_ACTIVATE_GDIALOG)
			{
				if (WindowState == FormWindowState.Minimized)
					WindowState = FormWindowState.Normal;
				Activate();
				BringToFront();
				return;
			}
			base.WndProc(ref m);
		}
	}
}
