/*
 * Exercises GList sorting and selection, and the drop-down list of a GCombo in DropDownList mode.
 * MakeList fills two columns, the second holding each word's length as both text and tag. The sort
 * test sets a column and then a direction, and reads the items back in order. The drop-down tests
 * open the list through a subclass and replay mouse down and up on an entry by reflection. They
 * then check the combo's text and index and whether the drop-down's form is visible.
 */
using System.Drawing;
using System.Reflection;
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
			// Name is near-aligned and Size far-aligned. The Size subitem carries an int tag
			// beside its text, presumably for sorting by number.
			l.Columns.Add(new GColumn("Name", 120, StringAlignment.Near));
			l.Columns.Add(new GColumn("Size", 60, StringAlignment.Far));
			foreach (string s in new string[] { "pear", "Apple", "fig" })
			{
				// The tag is the upper-cased word, which is why FindTag("FIG") finds the fig item.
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

				// Descending by length gives Apple (5), pear (4), fig (3), so Apple is first and
				// fig last.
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

				// FindTag looks the item up by tag. Selecting it must set SelectedTag and raise
				// SelectionChanged at least once.
				l.SelectItem(l.FindTag("FIG"));
				Assert.Equal("FIG", l.SelectedTag);
				Assert.True(changes > 0);

				l.ClearSelections();
				// With nothing selected, SelectOne falls back to the first item.
				l.SelectOne();
				Assert.Same(l.Items[0], l.SingleSelectedItem());
			}
		}

		// A drop-down list opened as the arrow or Alt+Down opens it.
		private class DroppedCombo : GCombo
		{
			/// <summary>
			/// Exposes RunDropDown so the test can open the list without a real arrow click.
			/// </summary>
			public void DropDown()
			{
				RunDropDown();
			}
		}

		[Fact]
		public void OneClickInTheDropDownListChoosesTheEntryAndClosesTheList()
		{
			using (Form f = new Form())
			{
				DroppedCombo combo = new DroppedCombo();
				combo.Mode = GCombo.Modes.DropDownList;
				combo.Size = new Size(200, 22);
				f.Controls.Add(combo);
				foreach (string s in new string[] { "Family", "Friends", "Hobbies" })
					combo.AddItem(s);
				f.Show();

				combo.DropDown();
				GList list = combo.List;
				Form dropDown = list.FindForm();
				Assert.True(dropDown.Visible);

				// the mouse goes down and up on the second entry, as GList gets a click from the window
				Rectangle r = list.GetItemRect(list.Items[1]);
				// The handlers are not public on GList, so they are invoked by reflection. The
				// point is 4 px into the entry's row, at mid-height.
				foreach (string name in new string[] { "OnMouseDown", "OnMouseUp" })
					typeof(GList).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
						.Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 1, r.X + 4, r.Y + r.Height / 2, 0) });

				Assert.Equal("Friends", combo.Text);
				Assert.Equal(1, combo.SelectedIndex);
				Assert.False(dropDown.Visible);
			}
		}

		[Fact]
		public void ADoubleClickInTheDropDownListLeavesTheListToOpenAgain()
		{
			using (Form f = new Form())
			{
				DroppedCombo combo = new DroppedCombo();
				combo.Mode = GCombo.Modes.DropDownList;
				combo.Size = new Size(200, 22);
				f.Controls.Add(combo);
				foreach (string s in new string[] { "Family", "Friends", "Hobbies" })
					combo.AddItem(s);
				f.Show();

				combo.DropDown();
				GList list = combo.List;
				Form dropDown = list.FindForm();

				// the second click of the double click reaches the list as it closes
				Rectangle r = list.GetItemRect(list.Items[1]);
				// Two down/up pairs, the second with a click count of 2, as a double click
				// arrives. The list may already have closed after the first pair; the test then
				// checks that the combo can still open it again.
				for (int clicks = 1; clicks <= 2; clicks++)
					foreach (string name in new string[] { "OnMouseDown", "OnMouseUp" })
						typeof(GList).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
							.Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, clicks, r.X + 4, r.Y + r.Height / 2, 0) });

				Assert.Equal("Friends", combo.Text);
				combo.DropDown();
				Assert.True(dropDown.Visible);
			}
		}
	}
}
