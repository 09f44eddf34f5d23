/*
 * Provides a fixed catalog of camera image sizes, each paired with a display label, for picking
 * from a list. The constructor is private, so the entries of the static List are the only
 * instances that can exist. ToString formats an entry as its width and height followed by the
 * label.
 */
using System;
using System.Drawing;

namespace BriraRex.Picture
{
    /// <summary>
	/// Representing several image sizes commonly used by mainstream digital cameras...
	/// </summary>
	public class VideoResolution
	{
		public static readonly VideoResolution[] List = {new VideoResolution(new Size(1280, 960), "1.3 Mega Pixel Camera"),
															   new VideoResolution(new Size(2048, 1536), "3.3 Mega Pixel Camera"),
															   new VideoResolution(new Size(2368, 1776), "4.3 Mega Pixel Camera"),
															   new VideoResolution(new Size(2400, 1800), "4.4 Mega Pixel Camera"),
															   new VideoResolution(new Size(2560, 1920), "5.0 Mega Pixel Camera"),
															   new VideoResolution(new Size(2700, 2025), "5.5 Mega Pixel Camera"),
															   new VideoResolution(new Size(2800, 2100), "6.0 Mega Pixel Camera"),
															   new VideoResolution(new Size(3072, 2048), "6.3 Mega Pixel Camera"),
															   new VideoResolution(new Size(2700, 2025), "5.5 Mega Pixel Camera"),
															   new VideoResolution(new Size(3000, 2300), "7.0 Mega Pixel Camera"),
															  };
		
		protected Size size;
		protected String name;

		public Size Size
		{
			get{ return size; }
		}
		public String Name
		{
			get { return name; }
		}

		private VideoResolution(Size s, String n) 
		{
			size = s;
			name = n;
		}
		/// <summary>
		/// Example: the first entry renders as "1280 x 960   1.3 Mega Pixel Camera", with three
		/// spaces before the label.
		/// </summary>
		public override String ToString()
		{
			return String.Format("{0} x {1}   {2}", size.Width, size.Height, name);
		}
	}
}
