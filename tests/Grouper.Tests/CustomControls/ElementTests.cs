/*
 * Each test builds its own control and puts it on a form shown under Xvfb, except the menu item
 * test, which needs no form. The tests cover three things: a GUIElement's click, Enabled and Text
 * reaching the BitmapButton or MenuItem it drives; GText showing its EmptyText while reporting no
 * text; and a few drawing and timing details. Those details are how a BitmapButton draws a
 * MakeButtonImage picture, whether ArrowControl's private repeat timer stops, and how wide
 * GProgress's first child control is.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.CustomControls
{
	// Elements of the custom controls shown through a bitmap button and a menu item, on a form
	// under Xvfb.
	public class ElementTests
	{
		[Fact]
		public void ButtonClickReachesTheElementsDelegateOnlyWhileEnabled()
		{
			// The delegate captures these, so the test can count clicks and check that the sender
			// is the element itself, not the button.
			int clicks = 0;
			object from = null;
			GUIElement element = new GUIElement("&Open", new GUIElement.ClickDelegate(delegate(object s, EventArgs e) { clicks++; from = s; }));
			using (Form f = new Form())
			{
				BitmapButton button = new BitmapButton();
				f.Controls.Add(button);
				element.AddControl(button);
				f.Show();

				button.PerformClick();
				Assert.Equal(1, clicks);
				Assert.Same(element, from);
				Assert.Equal("&Open", button.Text);

				// Disabling the element must also disable the button, so the second PerformClick
				// leaves the count at 1.
				element.Enabled = false;
				Assert.False(button.Enabled);
				button.PerformClick();
				Assert.Equal(1, clicks);
			}
		}

		[Fact]
		public void MenuItemHandsTheElementsOwnArgumentsToItsHandlers()
		{
			EventArgs given = new EventArgs();
			EventArgs got = null;
			// The third constructor argument is the EventArgs the element hands to its delegate in
			// place of the menu's own.
			GUIElement element = new GUIElement("Group", new GUIElement.ClickDelegate(delegate(object s, EventArgs e) { got = e; }), given);
			MenuItem item = element.GetMenuItem();
			// The element returns the same MenuItem each time, which is why renaming the element
			// later shows on this item.
			Assert.Same(item, element.GetMenuItem());

			item.PerformClick();
			Assert.Same(given, got);

			element.Text = "Renamed";
			Assert.Equal("Renamed", item.Text);
		}

		[Fact]
		public void TextBoxShowsItsEmptyTextOnlyWhileEmptyAndReportsNoText()
		{
			using (Form f = new Form())
			{
				Button other = new Button();
				GText box = new GText();
				box.EmptyText = "Search Grouper";
				f.Controls.Add(other);
				f.Controls.Add(box);
				f.Show();
				// Focus goes to the other button so the box is checked while it is not focused.
				other.Focus();

				Assert.Equal("", box.Text);
				// The inner TextBox holds the empty text while the box's Text reports "".
				Assert.Equal("Search Grouper", box.InnerTextBox.Text);

				box.Text = "cats";
				Assert.Equal("cats", box.Text);
				Assert.Equal("cats", box.InnerTextBox.Text);

				box.Text = "";
				Assert.Equal("", box.Text);
				Assert.Equal("Search Grouper", box.InnerTextBox.Text);
			}
		}

		[Fact]
		public void AButtonPictureMadeInOneStateIsDrawnWhole()
		{
			// as Getting Started makes its three choice buttons
			Bitmap picture = UIUtility.Singleton.MakeButtonImage(UIPalette.Singleton.kCAPTION_FONT_BOLD, "Create a group",
				Color.White, Color.FromArgb(255, 199, 124), Color.FromArgb(204, 203, 207), Color.White, Color.FromArgb(28, 49, 92), 5);
			Assert.True(picture.Height >= 32);
			using (BitmapButton button = new BitmapButton())
			using (Bitmap drawn = new Bitmap(picture.Width, picture.Height))
			{
				button.SetPicture(picture);
				// AutoSize must size the button exactly to the picture.
				button.AutoSize();
				Assert.Equal(picture.Size, button.Size);

				using (Graphics g = Graphics.FromImage(drawn))
					button.Draw(new PaintEventArgs(g, new Rectangle(Point.Empty, drawn.Size)));
				// the bottom of the face, below the caption, is the picture's own bottom
				Color want = picture.GetPixel(picture.Width / 2, picture.Height - 3);
				Color got = drawn.GetPixel(picture.Width / 2, picture.Height - 3);
				// Allow a small colour drift: a difference of 7 in each of R, G and B sums to 21
				// and passes.
				Assert.True(Math.Abs(want.R - got.R) + Math.Abs(want.G - got.G) + Math.Abs(want.B - got.B) < 24, want + " drawn as " + got);
			}
		}

		/// <summary>
		/// Subclass that reaches ArrowControl's protected mouse handlers so the test can press and
		/// release at chosen points.
		/// </summary>
		private class PressedArrow : ArrowControl
		{
			public void Mouse(int x, int y, bool fDown, bool fUp)
			{
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
				// A buttonless move comes first, so the control sees where the pointer is before
				// the press or release.
				OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
				if (fDown)
					OnMouseDown(e);
				if (fUp)
					OnMouseUp(e);
			}
		}

		[Fact]
		public void AnArrowReleasedOffItsTriangleRepeatsNoMore()
		{
			using (Form f = new Form())
			{
				PressedArrow arrow = new PressedArrow();
				arrow.Size = new Size(20, 20);
				f.Controls.Add(arrow);
				f.Show();
				// pressed on the triangle, released on the control's corner beside it
				arrow.Mouse(10, 15, true, false);
				arrow.Mouse(0, 0, false, true);
				// the repeat timer, which would click on while the pointer is back over the triangle
				Timer repeat = (Timer)typeof(ArrowControl).GetField("repeatTimer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(arrow);
				Assert.False(repeat.Enabled);
			}
		}

		[Fact]
		public void ANewProgressBarIsFilledAsFarAsItsValue()
		{
			// as made, 50 of 0..100, and 50 set again at once
			using (BriraRex.Controls.UI2.GProgress progress = new BriraRex.Controls.UI2.GProgress())
			{
				progress.Value = 50;
				// For 50 of 0..100, the first child's width must be half the client width, in
				// integer division: a client 201 wide expects 100.
				Assert.Equal(progress.ClientSize.Width / 2, progress.Controls[0].Width);
			}
		}
	}
}
