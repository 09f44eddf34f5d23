using System;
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
			GUIElement element = new GUIElement("Group", new GUIElement.ClickDelegate(delegate(object s, EventArgs e) { got = e; }), given);
			MenuItem item = element.GetMenuItem();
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
				other.Focus();

				Assert.Equal("", box.Text);
				Assert.Equal("Search Grouper", box.InnerTextBox.Text);

				box.Text = "cats";
				Assert.Equal("cats", box.Text);
				Assert.Equal("cats", box.InnerTextBox.Text);

				box.Text = "";
				Assert.Equal("", box.Text);
				Assert.Equal("Search Grouper", box.InnerTextBox.Text);
			}
		}
	}
}
