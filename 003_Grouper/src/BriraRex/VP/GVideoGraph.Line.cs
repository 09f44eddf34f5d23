using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BriraRex.VP
{
	/// <summary>
	/// The rest of GVideoGraph: the line through the samples, laid out in the plot area right of
	/// the left strip and above the bottom strip, on the same scales OnPaint uses for the
	/// position (time across) and the cutoff (value up).
	/// </summary>
	public partial class GVideoGraph
	{
		protected void UpdateGraph()
		{
			if(path != null)
			{
				path.Dispose();
				path = null;
			}

			if(values == null || times == null || duration <= 0)
				return;

			int width = ClientRectangle.Width - kGUTTER;
			int height = ClientRectangle.Height - kGUTTER;
			int count = Math.Min(values.Length, times.Length);
			if(width <= 0 || height <= 0 || count < 2)
				return;

			float scalex = width/duration;
			PointF[] points = new PointF[count];
			for(int i = 0; i < count; i++)
			{
				points[i] = new PointF(kGUTTER + scalex*times[i], ClientRectangle.Bottom - kGUTTER - height*values[i]);
			}

			path = new GraphicsPath();
			path.AddLines(points);
		}
	}
}
