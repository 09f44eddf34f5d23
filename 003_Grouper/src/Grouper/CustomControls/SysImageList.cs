using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The icons of files, folders and drives by type, in one size. Each kind (folder, drive, file
	/// extension) gets one index the first time it is asked for; its icon is drawn once and kept.
	/// The icons are drawn here (a folder, a drive, a page marked with the extension), so the list
	/// works where no system image list exists.
	/// </summary>
	public class SysImageList : IDisposable
	{
		protected SysImageListSize imageListSize = SysImageListSize.smallIcons;
		protected Hashtable indexes = new Hashtable();
		protected ArrayList icons = new ArrayList();
		private bool disposed = false;

		public SysImageList()
		{
		}

		public SysImageList(SysImageListSize size)
		{
			imageListSize = size;
		}

		public SysImageListSize ImageListSize
		{
			get { return imageListSize; }
			set
			{
				if (imageListSize == value)
					return;
				imageListSize = value;
				ClearIcons();
			}
		}

		/// <summary>
		/// Pixel size of the icons.
		/// </summary>
		public Size Size
		{
			get
			{
				switch (imageListSize)
				{
					case SysImageListSize.largeIcons: return new Size(32, 32);
					case SysImageListSize.extraLargeIcons: return new Size(48, 48);
					default: return new Size(16, 16);
				}
			}
		}

		public int IconIndex(string path)
		{
			return IconIndex(path, false);
		}

		/// <summary>
		/// The index of the icon for path: its kind is read from the disk (folder, drive root)
		/// or from the extension. checkDisk is accepted for the callers that pass it.
		/// </summary>
		public int IconIndex(string path, bool checkDisk)
		{
			string key = KeyOf(path);
			object o = indexes[key];
			if (o != null)
				return (int)o;
			int i = icons.Add(MakeIcon(key));
			indexes[key] = i;
			return i;
		}

		protected static string KeyOf(string path)
		{
			if (path == null || path.Length == 0)
				return "<file>";
			if (path.StartsWith("::"))
				return "<computer>";
			try
			{
				if (Directory.Exists(path))
				{
					DirectoryInfo di = new DirectoryInfo(path);
					return di.Parent == null ? "<drive>" : "<folder>";
				}
			}
			catch (Exception)
			{
			}
			string ext = Path.GetExtension(path);
			return ext.Length > 0 ? ext.ToLower() : "<file>";
		}

		protected Bitmap MakeIcon(string key)
		{
			Size s = Size;
			Bitmap b = new Bitmap(s.Width, s.Height);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				float w = s.Width, h = s.Height;
				if (key == "<folder>")
				{
					using (SolidBrush br = new SolidBrush(Color.FromArgb(240, 200, 80)))
					using (Pen p = new Pen(Color.FromArgb(160, 120, 20)))
					{
						g.FillRectangle(br, 1, h * 0.25f, w - 3, h * 0.65f);
						g.FillRectangle(br, 1, h * 0.15f, w * 0.4f, h * 0.15f);
						g.DrawRectangle(p, 1, h * 0.25f, w - 3, h * 0.65f);
					}
				}
				else if (key == "<drive>" || key == "<computer>")
				{
					using (SolidBrush br = new SolidBrush(Color.Silver))
					using (Pen p = new Pen(Color.DimGray))
					{
						g.FillRectangle(br, 1, h * 0.35f, w - 3, h * 0.4f);
						g.DrawRectangle(p, 1, h * 0.35f, w - 3, h * 0.4f);
						g.FillEllipse(Brushes.LimeGreen, w * 0.7f, h * 0.5f, w * 0.12f, h * 0.12f);
					}
				}
				else
				{
					using (Pen p = new Pen(Color.DimGray))
					{
						g.FillRectangle(Brushes.White, w * 0.15f, 1, w * 0.7f, h - 3);
						g.DrawRectangle(p, w * 0.15f, 1, w * 0.7f, h - 3);
					}
					if (key.StartsWith(".") && s.Width >= 32)
						using (Font f = new Font("Arial", s.Height / 5f, FontStyle.Bold, GraphicsUnit.Pixel))
						using (StringFormat sf = new StringFormat())
						{
							sf.Alignment = StringAlignment.Center;
							sf.LineAlignment = StringAlignment.Center;
							g.DrawString(key.Substring(1).ToUpper(), f, Brushes.Navy, new RectangleF(0, 0, w, h), sf);
						}
				}
			}
			return b;
		}

		public Image GetIcon(int index)
		{
			if (index < 0 || index >= icons.Count)
				return null;
			return (Image)icons[index];
		}

		public void DrawIcon(Graphics g, int index, int x, int y)
		{
			Image i = GetIcon(index);
			if (i != null)
				g.DrawImage(i, x, y, i.Width, i.Height);
		}

		/// <summary>
		/// Draws an icon into a device context at (x, y) scaled to cx by cy; a selected or
		/// saturated state is drawn greyed.
		/// </summary>
		public void DrawImage(IntPtr hdc, int index, int x, int y, ImageListDrawItemConstants flags, int cx, int cy,
			Color foreColor, ImageListDrawStateConstants state, Color saturateColor, Color glowColor)
		{
			Image i = GetIcon(index);
			if (i == null)
				return;
			using (Graphics g = Graphics.FromHdc(hdc))
			{
				Rectangle r = new Rectangle(x, y, cx > 0 ? cx : i.Width, cy > 0 ? cy : i.Height);
				if ((state & ImageListDrawStateConstants.ILS_SATURATE) != 0 || (flags & ImageListDrawItemConstants.ILD_SELECTED) != 0)
				{
					using (Bitmap gray = new Bitmap(i, r.Size))
					{
						System.Windows.Forms.ControlPaint.DrawImageDisabled(g, gray, r.X, r.Y, Color.Transparent);
					}
				}
				else
					g.DrawImage(i, r);
			}
		}

		protected void ClearIcons()
		{
			foreach (Image i in icons)
				i.Dispose();
			icons.Clear();
			indexes.Clear();
		}

		public virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;
			disposed = true;
			if (disposing)
				ClearIcons();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
