using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The tip a video on the Groovie timeline shows: a small player of the clip (GSV), where the
	/// clip's In and Out marks can be set when ShowInOut is on.
	/// </summary>
	public class GTimeLineVideoTip : UIBaseControl
	{
		protected const int kVIDEO_WIDTH = 320;
		protected const int kCONTROLS_HEIGHT = 40;

		protected GSimpleVideoControl gsv;

		public GTimeLineVideoTip(GTimeLineItem item)
		{
			Size media = item.Clip.GetNativeMediaSizeRotated();
			int h = (media.Width > 0 && media.Height > 0) ? kVIDEO_WIDTH * media.Height / media.Width : kVIDEO_WIDTH * 3 / 4;
			Size = new Size(kVIDEO_WIDTH, h + kCONTROLS_HEIGHT);

			gsv = new GSimpleVideoControl(item);
			gsv.Dock = DockStyle.Fill;
			Controls.Add(gsv);
		}

		public GSimpleVideoControl GSV
		{
			get { return gsv; }
		}
	}
}
