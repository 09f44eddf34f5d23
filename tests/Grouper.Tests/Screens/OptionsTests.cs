using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriraRex.Forms;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.Screens
{
	// Tools > Options as the dialog lays out its pages, under Xvfb.
	public class OptionsTests
	{
		[Fact]
		public void TheAdvancedPageShowsItsDescriptionAboveEveryTickAndEachLabelWhole()
		{
			using (OptionsDialog dlg = new OptionsDialog())
			{
				// the page as OptionsDialog.InitPanel places it (outside a designer it builds its pages itself)
				ConnectionControl page = new ConnectionControl();
				Control placeholder = dlg.Controls.Find("panelPlaceholder", true)[0];
				placeholder.Controls.Add(page);
				page.Dock = DockStyle.Fill;
				dlg.Show();
				Application.DoEvents();

				Control description = page.Controls.Find("textRegion1", true)[0];
				CheckBox[] ticks = page.Controls.Find("grouperBox1", true)[0].Controls.OfType<CheckBox>().ToArray();
				Assert.Equal(8, ticks.Length);
				foreach (CheckBox tick in ticks)
				{
					Assert.True(description.Bottom <= tick.Top, "the description " + description.Bounds + " covers " + tick.Text + " at " + tick.Bounds);
					// the label and the box on its right fit the tick's width
					Assert.True(TextRenderer.MeasureText(tick.Text, tick.Font).Width + 16 <= tick.Width, tick.Text + " is cut off");
				}
			}
		}
	}
}
