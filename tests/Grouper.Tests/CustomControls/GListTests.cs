using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.CustomControls
{
	// The list the panels and browsers fill: items keyed by tag, sorted by a column, one selection.
	public class GListTests
	{
		private static GList MakeList(Form f)
		{
			GList l = new GList();
			l.Size = new Size(300, 200);
			f.Controls.Add(l);
			l.Columns.Add(new GColumn("Name", 120, StringAlignment.Near));
			l.Columns.Add(new GColumn("Size", 60, StringAlignment.Far));
			foreach (string s in new string[] { "pear", "Apple", "fig" })
			{
				GItem i = new GItem(s, s.ToUpper());
				i.SubItems[1].Text = s.Length.ToString();
				i.SubItems[1].Tag = s.Length;
				l.Items.Add(i);
			}
			return l;
		}

		[Fact]
		public void SortingByAColumnReordersTheItems()
		{
			using (Form f = new Form())
			{
				GList l = MakeList(f);
				l.SortColumn = 0;
				l.SortDirection = GList.SortDirections.Up;
				Assert.Equal(new string[] { "Apple", "fig", "pear" }, new string[] { l.Items[0].Text, l.Items[1].Text, l.Items[2].Text });

				l.SortColumn = 1;
				l.SortDirection = GList.SortDirections.Down;
				Assert.Equal("Apple", l.Items[0].Text);
				Assert.Equal("fig", l.Items[2].Text);
			}
		}

		[Fact]
		public void SelectingByTagRaisesSelectionChangedAndSelectOneFallsBackToTheFirst()
		{
			using (Form f = new Form())
			{
				GList l = MakeList(f);
				int changes = 0;
				l.SelectionChanged += delegate { changes++; };

				l.SelectItem(l.FindTag("FIG"));
				Assert.Equal("FIG", l.SelectedTag);
				Assert.True(changes > 0);

				l.ClearSelections();
				l.SelectOne();
				Assert.Same(l.Items[0], l.SingleSelectedItem());
			}
		}
	}
}
