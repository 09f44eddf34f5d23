/*
 * Checks GroovieStyle. A style saved as .gxl and loaded back keeps its id, still duration,
 * transition GUIDs and effects, and a file saved over it is fully replaced. MakeValuesFor turns a
 * chosen effect into start and end pan rectangles on the canvas. Effects are filtered by the
 * image's orientation, and KBAlternateZoomInOut makes successive calls swap zoom direction. Effect
 * builds a bare KB3Param with only a description, an aspect and a zoom range set.
 */
using System;
using System.Drawing;
using System.IO;
using Grouper.GroovieLib;
using Xunit;

namespace Grouper.Tests.Groovie
{
	public class StyleTests
	{
		static KB3Param Effect(string description, GroovieStyle.KBEffectAspectType aspect, double zoomStart, double zoomEnd)
		{
			KB3Param p = new KB3Param();
			p.description = description;
			p.aspectType = aspect;
			p.zoomStart = zoomStart;
			p.zoomEnd = zoomEnd;
			return p;
		}

		[Fact]
		public void StyleSavedAsGxlLoadsBackWithItsEffects()
		{
			GroovieStyle style = new GroovieStyle(Effect("pan left", GroovieStyle.KBEffectAspectType.vertical, 0.1, 0.5));
			style.Id = "medium";
			style.StillDuration = 5.5;
			style.TransitionGuids.Add(new Guid("0CFDD07E-581A-11D2-9CA3-0060B0EC3D39"));
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".gxl");
			try
			{
				style.SaveToGxl(path);
				GroovieStyle loaded = GroovieStyle.CreateFromFile(path);

				Assert.Equal("medium", loaded.Id);
				Assert.Equal(5.5, loaded.StillDuration);
				Assert.Equal(new Guid("0CFDD07E-581A-11D2-9CA3-0060B0EC3D39"), (Guid)loaded.TransitionGuids[0]);
				KB3Param effect = (KB3Param)loaded.StillEffects[0];
				Assert.Equal("pan left", effect.GetDescription());
				Assert.Equal(GroovieStyle.KBEffectAspectType.vertical, effect.aspectType);
				Assert.Equal(0.5, effect.zoomEnd);

				// a shorter style saved over it leaves nothing of the longer one behind
				new GroovieStyle(Effect("in", GroovieStyle.KBEffectAspectType.either, 0.2, 0.6)).SaveToGxl(path);
				// The new style adds no transition GUIDs, so an empty list on reload shows the
				// earlier GUID did not survive in the file.
				Assert.Empty(GroovieStyle.CreateFromFile(path).TransitionGuids);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void PanAndZoomKeepsTheCanvasAspectInsideTheImage()
		{
			// zoom 0 shows the whole usable part, zoom 1 half of it; x and y (0.2, then 0.6) place it
			KB3Param p = Effect("in", GroovieStyle.KBEffectAspectType.either, 0.0, 1.0);
			GroovieStyle style = new GroovieStyle(p);
			Size canvas = new Size(320, 240);
			Size image = new Size(1000, 400);

			ClipStyleParams values = style.MakeValuesFor(canvas, image, new Random(1));

			// the usable part of a 1000x400 image with the 4:3 canvas aspect is 533x400 at x 233;
			// squished to 320x240 the image is scaled by 0.32 across and 0.6 down
			Assert.Equal("in", values.kbEffectDescription);
			// Start: zoom 0 takes all 533x400 of the usable part at x 233. Scaled, that is
			// 533*0.32≈170 wide and 400*0.6=240 high at x 233*0.32≈74. End: zoom 1 gives about
			// 266x200, or 85x120 scaled. Placing it at 0.6 of the 267x200 px of slack puts it near
			// (393,120) in the image, which is (125,72) on the canvas.
			Assert.Equal(new Rectangle(74, 0, 170, 240), values.kbStartRect);
			Assert.Equal(new Rectangle(125, 72, 85, 120), values.kbEndRect);
		}

		[Fact]
		public void PortraitImageGetsOnlyEffectsMeantForPortraits()
		{
			GroovieStyle style = new GroovieStyle(Effect("wide", GroovieStyle.KBEffectAspectType.horizontal, 0.2, 0.6));
			style.StillEffects.Add(Effect("tall", GroovieStyle.KBEffectAspectType.vertical, 0.2, 0.6));
			// Round-trips the style through a .gxl file, so the aspect filter is tested on loaded
			// effects.
			style = Reload(style);
			Random random = new Random(7);

			for (int i = 0; i < 10; i++)
			{
				// Over ten draws, the tall 300x800 image only ever gets the vertical-aspect effect
				// and the wide 800x300 image only the horizontal one.
				Assert.Equal("tall", style.MakeValuesFor(new Size(320, 240), new Size(300, 800), random).kbEffectDescription);
				Assert.Equal("wide", style.MakeValuesFor(new Size(320, 240), new Size(800, 300), random).kbEffectDescription);
			}
		}

		[Fact]
		public void AlternatingStyleTakesTurnsZoomingInAndOut()
		{
			GroovieStyle style = new GroovieStyle(Effect("in", GroovieStyle.KBEffectAspectType.either, 0.2, 0.6));
			style.KBAlternateZoomInOut = true;
			Random random = new Random(3);

			ClipStyleParams first = style.MakeValuesFor(new Size(320, 240), new Size(640, 480), random);
			ClipStyleParams second = style.MakeValuesFor(new Size(320, 240), new Size(640, 480), random);

			// The first call keeps the effect's direction (zoom 0.2 to 0.6, so the window
			// shrinks). The second reverses it, so the window grows.
			Assert.True(first.kbStartRect.Width > first.kbEndRect.Width);
			Assert.True(second.kbStartRect.Width < second.kbEndRect.Width);
		}

		static GroovieStyle Reload(GroovieStyle style)
		{
			// The temp file is deleted in finally, whether or not loading throws.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".gxl");
			try
			{
				style.SaveToGxl(path);
				return GroovieStyle.CreateFromFile(path);
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
