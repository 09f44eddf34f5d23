/*
 * Loads named bitmaps from the application resources once, keeps them in a table keyed by the
 * name's hash, and draws them scaled into a row rectangle. Add returns that key, and DrawImage,
 * ImageSize and GetImage look the image up by it; none of these take a lock.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections;

using GLib = global::Resources;

using Tools = BriraRex.Picture.ImageUtility;


namespace Grouper.CustomControls
{
	public class ResourceImageProvider : GIImageProvider
	{
		protected Hashtable table = new Hashtable();
		
		protected bool autoSize = false;

		public bool AutoSize
		{
			get{ return this.autoSize; }
			set{ this.autoSize = value; }
		}
		
		protected Size displaySize;

		public Size DisplaySize
		{
			get{ return displaySize; }
			set{ displaySize = value; }
		}

		public int Add ( string n )
		{
			int key = n.GetHashCode();
			
			// The bitmap is stored even when GetBitmap returns null. Later Adds of that name then
			// return the key without loading again, and drawing that key returns 0.
			if ( table.ContainsKey(key) == true ) {
				return key;
			}
			
			Image image = Resources.Manager.GetBitmap(n);
			
			table.Add(key, image);
			
			return key;
		}
	
		public Image GetImage ( int index, RotateFlipType rotate )
		{
			// The rotate argument is ignored, and an unknown key gives null.
			return table[index] as Image;
		}
		
		public int DrawImage ( Rectangle r, int index, System.Drawing.Graphics g, StringAlignment h, bool gray, System.Drawing.RotateFlipType rotate, uint flags )
		{
			Image image = table[index] as Image;
			if(image == null)
				return 0;

			Size displaySize = autoSize == true ? r.Size : this.displaySize;
			System.Drawing.Point thumbSize = Tools.GetThumbSizeAR(image.Width, image.Height, displaySize.Width, displaySize.Height, false);

			Rectangle imageRect = Rectangle.Empty;
			// The horizontal place follows h, while the image is always centred vertically in r.
			switch (h)
			{
				case StringAlignment.Near:
					imageRect = new Rectangle(r.X, r.Y + r.Height / 2 - thumbSize.Y / 2, thumbSize.X, thumbSize.Y);
					break;
				case StringAlignment.Center:
					imageRect = new Rectangle(r.X + r.Width / 2 - thumbSize.X / 2, r.Y + r.Height / 2 - thumbSize.Y / 2, thumbSize.X, thumbSize.Y);
					break;
				case StringAlignment.Far:
					imageRect = new Rectangle(r.Right - thumbSize.X, r.Y + r.Height / 2 - thumbSize.Y / 2, thumbSize.X, thumbSize.Y);
					break;
			}
			
			g.CompositingMode = CompositingMode.SourceOver;
			g.SmoothingMode = SmoothingMode.None;

			// No border is drawn and the rectangle is not shrunk here, so the full thumb width is
			// returned; gray is passed on as a bool.
			Tools.DrawImageWithCorrectAspectRatio(g, image, imageRect, Color.Transparent, false, gray);
			return thumbSize.X;
		}	

		public Size ImageSize ( int index, Rectangle r, RotateFlipType rotate )
		{
			Image image = table[index] as Image;
			if(image == null)
				return Size.Empty;

            // Uses the same size rule as DrawImage, so callers can lay out before painting.
            Size displaySize = autoSize == true ? r.Size : this.displaySize;
			System.Drawing.Point thumbSize = Tools.GetThumbSizeAR(image.Width, image.Height, displaySize.Width, displaySize.Height, false);
			return new Size(thumbSize.X, thumbSize.Y);
		}
		
		public void ClearAll() { }
		
		public bool Gallery() { return false; }
	}
}
