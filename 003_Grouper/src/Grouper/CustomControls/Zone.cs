using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Xml;

using Resources;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Helper class for dealing with zones in bitmaps
	/// </summary>
	public class Zone
	{
		protected		string				name;
		protected		System.Drawing.Rectangle	b;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets or sets the bounding rectangle of the zone
		/// </summary>
		public System.Drawing.Rectangle Bounds
		{
			get { return b; }
			set { b = value; }
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public Zone()
		{
		}

		/// <summary>
		/// Constructor which intializes an instance from the provided args
		/// </summary>
		public Zone(string n, Rectangle r)
		{
			Name = n;
			Bounds = r;
		}

		/// <summary>
		/// Locates a zone in an array by string key
		/// </summary>
		public static Zone FindZone(ArrayList a, string name)
		{
			// Returns null for a null list or an empty name. When names repeat, the first match in
			// list order wins.
			if(a == null || name == null || name.Length == 0)
				return null;

			foreach(Zone z in a)
				if(z.Name == name)
					return z;

			return null;
		}

		/// <summary>
		/// Draws the provided zone of the provided bitmap to the provided graphics device at the specified offset
		/// </summary>
		public static void DrawZone(Graphics g, Bitmap b, Zone z, int x, int y)
		{
			// Draws at the zone's own size, without scaling.
			Rectangle dst = new Rectangle(x,y,z.Bounds.Width,z.Bounds.Height);

			if(dst.Width <= 0 || dst.Height <= 0)
				return;

			if(z.Bounds.Width <= 0 || z.Bounds.Height <= 0)
				return;

			g.DrawImage(b, dst, z.Bounds, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Draws the provided zone of the provided bitmap to the provided graphics device, using the provided image destinatioin
		/// </summary>
		public static void DrawZone(Graphics g, Bitmap b, Zone z, Rectangle dst)
		{
			if(dst.Width <= 0 || dst.Height <= 0)
				return;

			if(z.Bounds.Width <= 0 || z.Bounds.Height <= 0)
				return;

			DrawStretched(g, b, dst, z.Bounds);
		}

		/// <summary>
		/// Draws the src rectangle of the image stretched over dst, as GDI+ does. libgdiplus's
		/// DrawImage(image, dst, src, GraphicsUnit.Pixel) stretches only when both sides change (else
		/// it draws src unstretched and leaves the rest of dst), so the stretch is the transform's; and
		/// it always interpolates, so a stretched side's source is taken half a pixel in, or its edges
		/// blend with what lies beyond src (at the picture's edge, transparent black).
		/// </summary>
		public static void DrawStretched(Graphics g, Image image, Rectangle dst, Rectangle src)
		{
			float ix = dst.Width == src.Width ? 0 : 0.5f, iy = dst.Height == src.Height ? 0 : 0.5f;
			RectangleF s = RectangleF.FromLTRB(src.Left + ix, src.Top + iy, src.Right - ix, src.Bottom - iy);
			using(Matrix m = g.Transform)
			{
				g.TranslateTransform(dst.X, dst.Y);
				g.ScaleTransform(dst.Width / s.Width, dst.Height / s.Height);
				g.DrawImage(image, new RectangleF(0, 0, s.Width, s.Height), s, GraphicsUnit.Pixel);
				g.Transform = m;
			}
		}

		/// <summary>
		/// Draws the specified zone of the provided bitmap onto the provided graphics device,
		/// at the specified destination rectangle, centering the zone
		/// </summary>
		public static void CenterZone(Graphics g, Bitmap b, Zone z, Rectangle dst)
		{
			if(dst.Width <= 0 || dst.Height <= 0)
				return;

			if(z.Bounds.Width <= 0 || z.Bounds.Height <= 0)
				return;

			// Centres by halving each size separately, so odd sizes round toward the top-left. For
			// example, a 100-wide destination at X 10 and a 31-wide zone give 10 + 50 - 15 = 45. A
			// zone larger than the destination gets a negative offset and spills outside it.
			Rectangle r = new Rectangle(
				dst.X + dst.Width/2-z.Bounds.Width/2,
				dst.Y + dst.Height/2-z.Bounds.Height/2,
				z.Bounds.Width,
				z.Bounds.Height);

			g.DrawImage(b, r, z.Bounds, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Draws the provided zone of the provided bitmap, stretching the zone to the provided destinatioin rectangle
		/// </summary>
		public static void StretchZone(Graphics g, Bitmap b, Zone z, Rectangle dst)
		{
			if(dst.Width <= 0 || dst.Height <= 0)
				return;

			if(z.Bounds.Width <= 0 || z.Bounds.Height <= 0)
				return;

			DrawStretched(g, b, dst, z.Bounds);
		}

		/// <summary>
		/// Draws the provided zone of the provided bitmap, tiling the zone to the provided destination rectangle
		/// </summary>
		public static void TileZone(Graphics g, Bitmap b, Zone z, Rectangle dst)
		{
			if(dst.Width <= 0 || dst.Height <= 0)
				return;

			if(z.Bounds.Width <= 0 || z.Bounds.Height <= 0)
				return;

			// The zone is cut out first, then tiled over dst (UIUtility tiles whole images only).
			using(System.Drawing.Image zoneImage = UIUtility.Singleton.CreateImage(b, z.Bounds))
				UIUtility.Singleton.TileImage(g, zoneImage, dst);
		}

		/// <summary>
		/// Extracts the provided zone of the provided bitmap and returns it in a new bitmap of the zone's size.
		/// </summary>
		public static System.Drawing.Image GetZone(Zone z, Bitmap b)
		{
			int width = z.Bounds.Width;			//width of the source image
			int height = z.Bounds.Height;		//height of the source image
			int deltaX = z.Bounds.Left;			//the X coordinate of top-left corner of the source image in relation to the destination image
			int deltaY = z.Bounds.Top;			//the Y coordinate of top-left corner of the source image in relation to the destination image

			// The result has the zone's size and no alpha channel, so transparent pixels in the
			// source do not stay transparent.
			Bitmap retVal = new Bitmap(width,height,PixelFormat.Format32bppRgb);
			Graphics g = Graphics.FromImage(retVal);
			try
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.CompositingMode = CompositingMode.SourceOver;

				g.DrawImage(b, new Rectangle(0,0,width,height),new Rectangle(deltaX,deltaY,width,height), GraphicsUnit.Pixel);
			}
			finally { if(g != null) g.Dispose(); }

			return retVal;
		}

		/// <summary>
		/// Reads the provided XML file as a zone image information. THe Zone array contains the zones found in the file
		/// and the bitmap is set to the image file extracted from the file.
		/// </summary>
		public static bool ReadZones(string file, ref ArrayList zones, ref Bitmap bitmap)
		{
			try
			{
				// Zones is cleared before parsing, so it stays null when the file holds no valid
				// ZONE entry, and callers must check for null as well as the return value.
				zones = null;
				XmlDocument doc = (XmlDocument)Manager.GetXmlDocument(file);

				//Get the first node.
				XmlElement root = doc.DocumentElement;
				while(root != null)
				{
					if(root.Name == "ZoneData")
					{
						foreach(XmlNode node in root.ChildNodes)
						{
							if(node.Name == "ImageFile")
							{
								// Only the file name part of the path is used, so any directory in
								// the XML is ignored. A later ImageFile node replaces an earlier
								// bitmap.
								bitmap = Manager.GetBitmap(Path.GetFileName(node.InnerText));
							}
							if(node.Name == "Zones")
							{
					
								foreach(XmlNode zmap in node.ChildNodes)
								{
									if(zmap.Name == "ZONE")
									{
										string str = zmap.InnerText;
										string[] arr = str.Split(',');
										// Each ZONE must hold exactly five comma-separated fields
										// (name, x, y, width, height). Entries with any other
										// count are skipped silently, but a non-numeric field
										// makes int.Parse throw and the whole read returns false.
										if(arr != null && arr.Length == 5)
										{
											Zone z = new Zone();
											z.Name = arr[0];
											z.Bounds = new Rectangle(
												int.Parse(arr[1]),
												int.Parse(arr[2]),
												int.Parse(arr[3]),
												int.Parse(arr[4]));

											if(zones == null)
												zones = new ArrayList();

											zones.Add(z);
										}
									}
								}
							}
						}
					}

					// Top-level sibling elements are walked as well as the document element, so
					// each ZoneData block found appends to the same list. The walk stops at the
					// first sibling that is not an element.
					XmlNode node1 = root.NextSibling;
					if(node1 != null && node1 is XmlElement)
						root = node1 as XmlElement;
					else
						root = null;
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

	}
}
