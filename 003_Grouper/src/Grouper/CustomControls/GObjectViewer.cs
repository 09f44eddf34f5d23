using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The preview pane beside a browser's list: shows the first of the items given to it (its
	/// thumbnail through the list's image providers, and its name) and tells subclasses when the
	/// items change.
	/// </summary>
	public class GObjectViewer : UIBaseControl
	{
		public delegate void ItemChangedDelegate();

		public event ItemChangedDelegate OnItemChanged;

		protected ArrayList items;
		protected GItem item;

		public GObjectViewer()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// The items to preview (GItems); null or empty shows nothing.
		/// </summary>
		public ArrayList Items
		{
			get { return items; }
			set
			{
				items = value == null ? null : new ArrayList(value);
				item = (items != null && items.Count > 0) ? items[0] as GItem : null;
				if (OnItemChanged != null)
					OnItemChanged();
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (item == null)
				return;
			Rectangle r = ClientRectangle;
			r.Inflate(-8, -8);
			int textH = Font.Height * 2;
			Rectangle ir = new Rectangle(r.X, r.Y, r.Width, Math.Max(0, r.Height - textH - 4));
			GSubItem si = item.SubItems[0];
			GList owner = item.Owner;
			if (owner != null && si.HasThumbnailsModeImages && si.ThumbnailsModeImageIndexes.Count > 0)
			{
				GImageIndex gi = si.ThumbnailsModeImageIndexes[0];
				if (gi != null && gi.ImageProviderIndex >= 0 && gi.ImageProviderIndex < owner.ThumbnailModeImageProviders.Count)
					owner.ThumbnailModeImageProviders[gi.ImageProviderIndex].DrawImage(ir, gi.ImageIndex, e.Graphics,
						StringAlignment.Center, gi.Gray, gi.Rotation, gi.Flags);
			}
			using (StringFormat sf = new StringFormat())
			using (SolidBrush b = new SolidBrush(ForeColor))
			{
				sf.Alignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisPath;
				e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
				e.Graphics.DrawString(si.Text, Font, b, new Rectangle(r.X, ir.Bottom + 4, r.Width, textH), sf);
			}
		}
	}
}
