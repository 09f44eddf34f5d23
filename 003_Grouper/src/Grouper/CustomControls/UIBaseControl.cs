using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Base of the custom controls: holds a picture (by resource ID or set directly), a user click
	/// event, hover (RollOver), focus forwarding, a tooltip, hit-test pass-through and a border colour.
	/// </summary>
	[Designer(typeof(UIBaseDesigner))]
	public class UIBaseControl : UserControl
	{
		private const int WM_NCHITTEST = 0x0084;
		private const int HTTRANSPARENT = -1;

		private static ToolTip sharedToolTip;

		protected Image picture;
		protected string pictureID;
		protected bool forwardFocus = false;
		protected bool rollOver = false;
		protected bool htPassThrough = false;
		protected bool redrawOnFocusChange = true;
		protected string tooltipText = "";
		protected Color borderColor = Color.Transparent;

		public event EventHandler UserClicked;
		public event EventHandler PictureChanged;

		public UIBaseControl()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		#region Properties
		[Category("Grouper"), Description("Resource name of the picture"), DefaultValue(null)]
		[Editor(typeof(PictureIDEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string PictureID
		{
			get { return pictureID; }
			set
			{
				pictureID = value;
				if (value == null || value.Length == 0)
				{
					ClearPicture();
					return;
				}
				Image i = null;
				try
				{
					i = global::Resources.Manager.GetBitmap(value);
				}
				catch (Exception)
				{
					i = null;
				}
				SetPictureInternal(i);
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Image Picture
		{
			get { return picture; }
			set { SetPicture(value); }
		}

		[Category("Grouper"), DefaultValue(false)]
		public virtual bool ForwardFocus
		{
			get { return forwardFocus; }
			set { forwardFocus = value; }
		}

		[Category("Grouper"), DefaultValue(false), Description("Track the mouse and draw the hover state")]
		public bool RollOver
		{
			get { return rollOver; }
			set { rollOver = value; Invalidate(); }
		}

		[Category("Grouper"), DefaultValue(false), Description("Mouse hits go through to the parent")]
		public bool HtPassThrough
		{
			get { return htPassThrough; }
			set { htPassThrough = value; }
		}

		[Category("Grouper"), DefaultValue(true)]
		public bool RedrawOnFocusChange
		{
			get { return redrawOnFocusChange; }
			set { redrawOnFocusChange = value; }
		}

		[Category("Grouper"), DefaultValue("")]
		public string TooltipText
		{
			get { return tooltipText; }
			set
			{
				tooltipText = value == null ? "" : value;
				if (sharedToolTip == null)
					sharedToolTip = new ToolTip();
				sharedToolTip.SetToolTip(this, tooltipText);
			}
		}

		[Category("Grouper")]
		public Color BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; Invalidate(); }
		}
		#endregion

		#region Picture
		/// <summary>
		/// Sets a picture the caller made; the ID is cleared, since the picture no longer comes
		/// from the resources.
		/// </summary>
		public void SetPicture(Image i)
		{
			pictureID = null;
			SetPictureInternal(i);
		}

		public void ClearPicture()
		{
			SetPictureInternal(null);
		}

		/// <summary>
		/// Clears the picture; with dispose, a picture the caller set (not one from the
		/// resources, which are shared) is disposed too.
		/// </summary>
		public void ClearPicture(bool dispose)
		{
			Image old = picture;
			bool owned = pictureID == null || pictureID.Length == 0;
			SetPictureInternal(null);
			if (dispose && owned && old != null)
				old.Dispose();
		}

		private void SetPictureInternal(Image i)
		{
			picture = i;
			OnPictureChanged(EventArgs.Empty);
		}

		protected virtual void OnPictureChanged(EventArgs e)
		{
			if (PictureChanged != null)
				PictureChanged(this, e);
		}
		#endregion

		#region Click, focus, invalidation
		/// <summary>
		/// Raises UserClicked when the control is enabled.
		/// </summary>
		public void PerformUserClick()
		{
			if (!Enabled)
				return;
			if (UserClicked != null)
				UserClicked(this, EventArgs.Empty);
		}

		/// <summary>
		/// Passes the focus to the next control of the parent.
		/// </summary>
		protected void DoForwardFocus()
		{
			if (Parent != null)
				Parent.SelectNextControl(this, true, true, true, true);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			if (forwardFocus)
				DoForwardFocus();
			else if (redrawOnFocusChange)
				Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (redrawOnFocusChange)
				Invalidate();
		}

		/// <summary>
		/// Invalidates from any thread; an empty rectangle stands for the whole control.
		/// </summary>
		public void InvokeInvalidate(Rectangle r, bool invalidateChildren)
		{
			if (IsDisposed || !IsHandleCreated)
				return;
			if (InvokeRequired)
			{
				BeginInvoke(new InvokeInvalidateDelegate(InvokeInvalidate), new object[] { r, invalidateChildren });
				return;
			}
			if (r.IsEmpty)
				Invalidate(invalidateChildren);
			else
				Invalidate(r, invalidateChildren);
		}

		public void InvokeInvalidate()
		{
			InvokeInvalidate(Rectangle.Empty, false);
		}

		private delegate void InvokeInvalidateDelegate(Rectangle r, bool invalidateChildren);

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_NCHITTEST && htPassThrough && !DesignMode)
			{
				m.Result = (IntPtr)HTTRANSPARENT;
				return;
			}
			base.WndProc(ref m);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && sharedToolTip != null && tooltipText.Length > 0)
				sharedToolTip.SetToolTip(this, null);
			base.Dispose(disposing);
		}
	}
}
