/*
 * Draws two fixed shell icons through the GIImageProvider interface, where the image index is cast
 * to the Icons enum. Only DrawImage and ImageSize do real work, and GetImage always returns null.
 */
using System.Drawing;
using System.Collections;
using Grouper;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Image provider that draws fixed icons.
	/// </summary>
	public class IconImageProvider : GIImageProvider
	{
		public				enum Icons
		{
			Desktop_Small = 0,
			Desktop_Large = 1
		}

		protected Hashtable				idToIcon;

		public Size						IconSize {get{return iconSize;} set{iconSize = value;}}
		/// <summary>
		/// Stays Size.Empty (0 by 0) until set, and every layout calculation below uses it.
		/// </summary>
		protected Size					iconSize;

		public IconImageProvider()
		{
			idToIcon	= new Hashtable();
			// Both entries load the same shell icon and differ only in the boolean argument.
			idToIcon[Icons.Desktop_Small]	= UIUtility.Singleton.GetShellIcon(34, false);
			idToIcon[Icons.Desktop_Large]	= UIUtility.Singleton.GetShellIcon(34, true);
		}

		public int DrawImage(Rectangle r, int index, Graphics g, StringAlignment h, bool gray, System.Drawing.RotateFlipType rotate, uint flags)
		{
			Icons	icon	= (Icons)index;
			Rectangle	ir	= System.Drawing.Rectangle.Empty;
			Size		size= iconSize;

			switch(h)
			{
				// iconSize positions the icon but does not scale it. For example, with r =
				// (0,0,100,40), a 32x32 size and Center alignment, the icon is drawn at (34,4).
				case StringAlignment.Near:		ir	= new Rectangle(r.X,	r.Y + r.Height/2 - size.Height/2, size.Width, size.Height);		break;
				case StringAlignment.Center:	ir	= new Rectangle(r.X + r.Width/2 - size.Width/2, r.Y + r.Height/2 - size.Height/2, size.Width, size.Height);		break;
				case StringAlignment.Far:		ir	= new Rectangle(r.Right - size.Width,	r.Y + r.Height/2 - size.Height/2, size.Width, size.Height);	break;
			}
			g.DrawIcon(idToIcon[icon] as System.Drawing.Icon, ir.X, ir.Y);
			return size.Width;
		}

		public Image GetImage(int index, System.Drawing.RotateFlipType rotate)
		{
			return null;
		}

		public Size ImageSize(int index, Rectangle r, System.Drawing.RotateFlipType rotate)
		{
			return iconSize;
		}

		public void ClearAll()
		{
		}

		public bool Gallery()
		{
			return false;
		}
	}
}
