/*
 * Paints a two-pixel zone of a four-pixel skin across a five-pixel target with Zone.TileZone. Only
 * Lime and Blue (skin x 1 and 2) may repeat, so x 0 to 4 read Lime, Blue, Lime, Blue, Lime. The
 * fifth pixel takes the zone's first pixel again.
 */
using System.Drawing;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.CustomControls
{
	// Zones cut skin bitmaps into parts; splitters, check boxes and panels draw their edges with them.
	public class ZoneTests
	{
		[Fact]
		public void TileZoneRepeatsOnlyTheZonesPixelsAcrossTheTarget()
		{
			using (Bitmap skin = new Bitmap(4, 1))
			using (Bitmap target = new Bitmap(5, 1))
			{
				skin.SetPixel(0, 0, Color.Red);
				skin.SetPixel(1, 0, Color.Lime);
				skin.SetPixel(2, 0, Color.Blue);
				skin.SetPixel(3, 0, Color.White);
				Zone z = new Zone("middle", new Rectangle(1, 0, 2, 1));

				using (Graphics g = Graphics.FromImage(target))
				{
					g.Clear(Color.Black);
					Zone.TileZone(g, skin, z, new Rectangle(0, 0, 5, 1));
				}

				Color[] expected = { Color.Lime, Color.Blue, Color.Lime, Color.Blue, Color.Lime };
				for (int x = 0; x < 5; x++)
					Assert.Equal(expected[x].ToArgb(), target.GetPixel(x, 0).ToArgb());
			}
		}
	}
}
