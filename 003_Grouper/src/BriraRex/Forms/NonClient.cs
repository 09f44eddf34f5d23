/*
 * Holds nine rectangles for a window's corners, borders and caption; each starts as
 * Rectangle.Empty until calling code fills it in.
 */
using System.Drawing;

namespace BriraRex.Forms
{
	public class NonClient
	{
		public Rectangle topLeft = Rectangle.Empty;
		public Rectangle topRight = Rectangle.Empty;
		public Rectangle bottomRight = Rectangle.Empty;
		public Rectangle bottomLeft = Rectangle.Empty;
		public Rectangle leftBorder = Rectangle.Empty;
		public Rectangle rightBorder = Rectangle.Empty;
		public Rectangle topBorder = Rectangle.Empty;
		public Rectangle bottomBorder = Rectangle.Empty;
		public Rectangle caption = Rectangle.Empty;
	}
}
