/*
 * Holds the colours and font a GList draws with: each is a field with a default value behind a
 * property that stores whatever is set, with no checks and no change notice to the list.
 */
using System;
using System.Drawing;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Colours and font a GList draws with.
	/// </summary>
	public class GListAppearance
	{
		private Color backgroundColor = Color.White;
		private Color alternateColor = Color.FromArgb(241, 243, 247);
		private Color headerColor = Color.FromArgb(124, 136, 162);
		private Color itemColor = Color.FromArgb(28, 49, 92);
		/// <summary>
		/// The size is given in pixels through GraphicsUnit.Pixel, so item text is 12 pixels high
		/// rather than 12 points.
		/// </summary>
		private Font itemFont = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);

		public Color BackgroundColor
		{
			get { return backgroundColor; }
			set { backgroundColor = value; }
		}

		/// <summary>
		/// Colour of every other row in details mode.
		/// </summary>
		public Color AlternateColor
		{
			get { return alternateColor; }
			set { alternateColor = value; }
		}

		public Color HeaderColor
		{
			get { return headerColor; }
			set { headerColor = value; }
		}

		public Color ItemColor
		{
			get { return itemColor; }
			set { itemColor = value; }
		}

		public Font ItemFont
		{
			get { return itemFont; }
			set { itemFont = value; }
		}
	}
}
