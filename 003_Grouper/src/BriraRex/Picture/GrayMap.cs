using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace BriraRex.Picture
{
	/// <summary>
	/// GrayMap is a simple linear representation of a gray-scale image of the provided width and height
	/// </summary>
	public class GrayMap
	{
		protected int width;
		protected int height;
		protected byte[] pixels;

		/// <summary>
		/// Width of the grayscale image
		/// </summary>
		public int Width
		{
			get{ return width; }
		}
		
		/// <summary>
		/// Height of the grayscale image
		/// </summary>
		public int Height
		{
			get { return height; }
		}

		/// <summary>
		/// Access the underlying grayscale image.  Indexed such that pixel (X, Y) is represented by pixel[Y*width + X]
		/// </summary>
		public byte[] Pixels
		{
			get{ return pixels; }
		}

		/// <summary>
		/// Only code inside this class can create a map without dimensions.
		/// </summary>
		private GrayMap() 
		{
		}

		/// <summary>
		/// Create a map of width w, height h and initialize all of the pixels to initialValue
		/// </summary>
		public GrayMap(int w, int h, byte initialValue) 
		{
			if (w <= 0 || h <= 0)
			{
				throw (new Exception("GrayMap objects must have a positive, non-zero width/height"));
			}
			width = w;
			height = h;
			pixels = new byte[w * h];
			for(int i = 0; i < w*h; i++) 
			{
				pixels[i] = initialValue;
			}
		}

		/// <summary>
		/// Create a map of width w, height h
		/// </summary>
		public GrayMap(int w, int h) 
		{
			if (w <= 0 || h <= 0)
			{
				throw (new Exception("GrayMap objects must have a positive, non-zero width/height"));
			}
			width = w;
			height = h;
			pixels = new byte[w * h];
		}

		/// <summary>
		/// Get the pixel at the location specified
		/// </summary>
		public byte GetPixel(int x, int y) 
		{
			// Only the array bounds are enforced. Callers must keep 0 <= x < width, because a
			// larger x reads into the next row.
			return pixels[y * width + x];
		}
        
		/// <summary>
		/// Set the pixel at the location specified to the value specified.
		/// </summary>
		public void SetPixel(int x, int y, byte v) 
		{
			pixels[y*width + x] = v;
		}

		/// <summary>
		/// Apply a thresholding algorithm to the map.  All pixels in the map with value <= t will be set to
		/// zero (0).  All pixels in the map with value greater than t will be set to 255.  (in other words, t
		/// is used as a threshold value on the gray map)
		/// </summary>
		public void Threshold(byte t)
		{
			// The 256-entry lookup table means each pixel costs one index instead of a comparison.
			// With t = 128, values 0..128 become 0 and 129..255 become 255; t = 255 makes every
			// pixel 0.
			byte[] thresholder = new byte[256];
			for(int i = 0; i < 256; i++)
			{
				if(i <= t) { thresholder[i] = 0; }
				else { thresholder[i] = 255; }
			}
			for(int i = 0; i < width*height; i++)
			{
				pixels[i] = thresholder[pixels[i]];
			}
		}
        
		/// <summary>
		/// Generate a Bitmap from the GrayMap object... (the caller must dispose it)
		/// </summary>
		public Bitmap GetBitmap() 
		{
			// Alpha is always 255, so the premultiplied format leaves the gray values unchanged.
			Bitmap b = new Bitmap(width,height, PixelFormat.Format32bppPArgb);
			for(int y = 0; y < height; y++)
			{
				for(int x = 0; x < width; x++)
				{
					byte val = GetPixel(x,y);
					b.SetPixel(x,y, Color.FromArgb(255,val,val,val));
				}
			}
			return b;
		}
	}
}
