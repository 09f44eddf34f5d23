/*
 * Holds a loaded image and an optional proxy image that is drawn in its place until ApplyProxy
 * copies it into the bitmap. Loading through Filename, rotating and cropping all discard any proxy
 * because it would no longer match the bitmap. Rotating and cropping then raise
 * PictureSizeChanged, while assigning Proxy raises PictureChanged. Render scales a pixel source
 * rectangle onto a destination with high-quality settings, and the object owns both bitmaps and
 * releases them in Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BriraRex.Picture
{
    public class Picture : IDisposable
    {
        protected Bitmap bitmap;
        protected Bitmap proxy;
        protected string filename;

        public Bitmap Bitmap { get { return bitmap; } }
        /// <summary>
        /// Disposes the previous proxy before taking the new one, so a bitmap assigned here becomes
        /// owned by this object; listeners are then told through PictureChanged.
        /// </summary>
        public Bitmap Proxy { get { return proxy; } set { if (proxy != null) { proxy.Dispose(); proxy = null; } proxy = value; InvokePictureChanged(); } }
        public delegate void OnPictureChanged(Picture p);
        private OnPictureChanged pictureChanged;
        public delegate void OnPictureSizeChanged(Picture p);
        private OnPictureSizeChanged pictureSizeChanged;
        /// <summary>
        /// Each raise method calls the handlers only when at least one is attached, passing this
        /// picture.
        /// </summary>
        public void InvokePictureChanged() { if (pictureChanged != null) { pictureChanged(this); } }
        public void InvokePictureSizeChanged() { if (pictureSizeChanged != null) { pictureSizeChanged(this); } }

        /// <summary>
        /// Empty when nothing is loaded; otherwise the whole bitmap area from the origin, which
        /// Crop uses as its clip rectangle and ApplyProxy as its copy area.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                if (bitmap == null)
                {
                    return Rectangle.Empty;
                }
                return new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            }
        }

        public string Filename
        {
            get { return filename; }
            set {
                filename = value;
                // A proxy made for the previous image is dropped before the new file is loaded;
                // the result of Load is not passed back to the caller.
                if (proxy != null) { proxy.Dispose(); proxy = null; }
                Load(filename);
            }
        }
        
        public event OnPictureChanged PictureChanged { add { pictureChanged += value; } remove { pictureChanged -= value; } }
        public event OnPictureSizeChanged PictureSizeChanged { add { pictureSizeChanged += value; } remove { pictureSizeChanged -= value; } }

        protected bool Load(string f)
        {
            try
            {
                // The old bitmap is disposed only after a new one is assigned, and not when
                // CreateImage hands back the same instance; if CreateImage throws, the current
                // bitmap stays as it was.
                Bitmap old = bitmap;
                bitmap = ImageUtility.CreateImage(f, PixelFormat.Format32bppArgb) as Bitmap;
                if (old != null && old != bitmap) { old.Dispose(); }
                // True only when a Bitmap was obtained; a result that is not a Bitmap becomes null
                // through the as cast.
                return bitmap != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Source is measured in image pixels and is scaled onto destination; any exception from
        /// drawing is swallowed.
        /// </summary>
        public void Render(Graphics g, RectangleF source, RectangleF destination)
        {
            if (bitmap == null)
            {
                return;
            }
            try
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                // The proxy, when present, is shown instead of the bitmap.
                g.DrawImage((proxy == null) ? bitmap : proxy, destination, source, GraphicsUnit.Pixel);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A 90 degree turn swaps width and height, hence the size-changed event.
        /// </summary>
        public void RotateFlip(RotateFlipType r)
        {
            if (proxy != null)
            {
                proxy.Dispose();
            }
            proxy = null;
            Bitmap.RotateFlip(r);
            InvokePictureSizeChanged();
        }
        public void Crop(Rectangle r)
        {
            if (r.Width > 0 && r.Height > 0)
            {
                // Intersect with bounds
                Rectangle q = Rectangle.Intersect(Bounds, r);
                if (q.Width > 0 && q.Height > 0)
                {
                    // The cropped copy is read from the current bitmap, so it must be made before
                    // that bitmap is disposed.
                    Bitmap b = ImageUtility.CreateImage(Bitmap, q) as Bitmap;
                    bitmap.Dispose();
                    if (proxy != null)
                    {
                        proxy.Dispose();
                    }
                    bitmap = proxy = null;
                    bitmap = b;
                    InvokePictureSizeChanged();
                }
            }
        }
        public void ApplyProxy()
        {
        	if(bitmap == null || proxy == null)
        	{
        		return;
        	}
        	using(Graphics g = Graphics.FromImage(bitmap))
        	{
        		// SourceCopy replaces the bitmap's pixels, alpha included, instead of blending the
        		// proxy over them.
        		g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
        		g.DrawImage(proxy, Bounds, Bounds, GraphicsUnit.Pixel);
        	}
        	if(proxy != null)
        	{
        		proxy.Dispose();
        		proxy = null;
        	}
        }
        public Picture()
        {
        }

        public void Dispose()
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
            if (proxy != null)
            {
                proxy.Dispose();
                proxy = null;
            }
        }
    }
}
