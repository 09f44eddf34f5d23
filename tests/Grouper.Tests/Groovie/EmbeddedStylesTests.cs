/*
 * Loads the styles shipped with the library. For a 1024x768 image on a 320x240 canvas, "medium"
 * must give distinct start and end rectangles, both inside the canvas. "none" must give the whole
 * canvas for both.
 */
using System;
using System.Drawing;
using Grouper.GroovieLib;
using Xunit;

namespace Grouper.Tests.Groovie
{
	public class EmbeddedStylesTests
	{
		[Fact]
		public void EditorStylesShipInTheLibraryAndOnlyMediumMoves()
		{
			GroovieStyles styles = new GroovieStyles();
			GroovieStyle medium = styles.FindStyleById("medium");
			GroovieStyle none = styles.FindStyleById("none");
			Assert.NotNull(medium);
			Assert.NotNull(none);

			Rectangle canvas = new Rectangle(0, 0, 320, 240);
			// A seeded Random makes the chosen effect repeatable from run to run.
			ClipStyleParams moving = medium.MakeValuesFor(canvas.Size, new Size(1024, 768), new Random(1));
			Assert.NotEqual(moving.kbStartRect, moving.kbEndRect);
			Assert.True(canvas.Contains(moving.kbStartRect) && canvas.Contains(moving.kbEndRect));

			ClipStyleParams still = none.MakeValuesFor(canvas.Size, new Size(1024, 768), new Random(1));
			Assert.Equal(canvas, still.kbStartRect);
			Assert.Equal(canvas, still.kbEndRect);
		}
	}
}
