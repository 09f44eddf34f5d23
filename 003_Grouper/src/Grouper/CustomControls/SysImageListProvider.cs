/*
 * Draws icons from the system image list for the GIImageProvider interface, loading two
 * link-overlay bitmaps on construction and releasing them in Dispose. DrawImage places the icon
 * horizontally by the given alignment, always centers it vertically in the target rectangle, then
 * can stamp an overlay at its bottom-left corner. An explicitly set IconSize overrides the list's
 * own Size for layout and measurement. GetImage returns no image.
 */
using System.Drawing;

namespace Grouper.CustomControls
{
	public class SysImageListProvider : SysImageList, GIImageProvider
	{
		protected Bitmap link;
		protected Bitmap linkSmall;

		/// <summary>
		/// Size.Empty means unset, and DrawImage and ImageSize then fall back to the base list's
		/// Size.
		/// </summary>
		protected Size iconSize = Size.Empty;

		public SysImageListProvider()
		{
			link = Resources.Manager.GetBitmap("LinkOverlayLarge.png");
			linkSmall = Resources.Manager.GetBitmap("LinkOverlaySmall.png");
		}

		public SysImageListProvider(SysImageListSize size)
			: this()
		{
			imageListSize = size;
		}

		public override void Dispose(bool disposing)
		{
			if (link != null)
			{
				link.Dispose();
				// Nulling the fields lets a second Dispose call skip them.
				link = null;
			}
			if (linkSmall != null)
			{
				linkSmall.Dispose();
				linkSmall = null;
			}
			base.Dispose(disposing);
		}

		public Size IconSize
		{
			get { return this.iconSize; }
			set { this.iconSize = value; }
		}

		#region IGIImageProvider Members

		public Image GetImage(int index, System.Drawing.RotateFlipType rotate)
		{
			return null;
		}

		public int DrawImage(Rectangle r, int index, Graphics g, StringAlignment h, bool gray, System.Drawing.RotateFlipType rotate, uint flags)
		{
			Rectangle destination = Rectangle.Empty;
			Size iconSize = this.iconSize == Size.Empty ? this.Size : this.iconSize;
			switch (h)
			{
				case StringAlignment.Near:
					destination = new Rectangle(r.X, r.Y + r.Height / 2 - iconSize.Height / 2, iconSize.Width, iconSize.Height);
					break;
				case StringAlignment.Center:
					// For r = (0,0,100,40) and a 16x16 icon this gives x = 50-8 = 42 and y = 20-8
					// = 12.
					destination = new Rectangle(r.X + r.Width / 2 - iconSize.Width / 2,
												r.Y + r.Height / 2 - iconSize.Height / 2,
												iconSize.Width,
												iconSize.Height);
					break;
				case StringAlignment.Far:
					destination = new Rectangle(r.Right - iconSize.Width, r.Y + r.Height / 2 - iconSize.Height / 2, iconSize.Width, iconSize.Height);
					break;
			}
			DrawIcon(g, index, destination.X, destination.Y);
			// Bit 1 of flags requests the link overlay.
			if ((flags & 1u) != 0)
			{
				// Draw overlay
				System.Drawing.Drawing2D.SmoothingMode oldSmoothing = g.SmoothingMode;
				System.Drawing.Drawing2D.CompositingMode oldCompositing = g.CompositingMode;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
				// This tests the field, not the local size, so an unset IconSize (width 0) selects
				// the small overlay.
				Bitmap overlay = (this.iconSize.Width < 32) ? linkSmall : link;
				g.DrawImage(overlay,
					new Rectangle(destination.X, destination.Bottom - overlay.Height, overlay.Width, overlay.Height),
					new Rectangle(Point.Empty, overlay.Size),
					GraphicsUnit.Pixel);
				// Restoring the saved modes leaves the caller's Graphics state as it was.
				g.SmoothingMode = oldSmoothing;
				g.CompositingMode = oldCompositing;
			}
			// The result is the icon width used for layout, not the overlay's width.
			return iconSize.Width;
		}

		public Size ImageSize(int index, Rectangle r, System.Drawing.RotateFlipType rotate)
		{
			if (iconSize != Size.Empty) return iconSize;
			return Size;
		}

		public void ClearAll()
		{
		}

		public bool Gallery()
		{
			return false;
		}
		#endregion
	}
}
