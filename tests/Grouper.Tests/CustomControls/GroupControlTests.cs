/*
 * Reads GroupControl's three layout rectangles (picture, title and description) through a subclass
 * that exposes GetItemRects, for a tall control and for a short one.
 */
using System.Drawing;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.CustomControls
{
	// The group header control paints a picture, a title row and the description from one layout.
	public class GroupControlTests
	{
		private class LaidOutGroupControl : GroupControl
		{
			public Rectangle[] Rects() { return GetItemRects(); }
		}

		[Fact]
		public void PictureSitsLeftWithTitleAboveDescriptionBesideIt()
		{
			using (LaidOutGroupControl c = new LaidOutGroupControl())
			{
				c.Size = new Size(300, 100);
				Rectangle[] r = c.Rects();

				// For 300x100 with 6 px margins, the picture is 100-12=88 square. Title and
				// description start at 6+88+6=100 and are 300-100-6=194 wide. The description runs
				// from 38 down to 94.
				Assert.Equal(new Rectangle(6, 6, 88, 88), r[0]);
				Assert.Equal(new Rectangle(100, 6, 194, 26), r[1]);
				Assert.Equal(new Rectangle(100, 38, 194, 56), r[2]);
			}
		}

		[Fact]
		public void ATooShortControlHasNoDescription()
		{
			using (LaidOutGroupControl c = new LaidOutGroupControl())
			{
				c.Size = new Size(300, 40);
				Rectangle[] r = c.Rects();

				Assert.False(r[0].IsEmpty);
				Assert.False(r[1].IsEmpty);
				Assert.True(r[2].IsEmpty);
			}
		}
	}
}
