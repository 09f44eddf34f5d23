/*
 * Drives GTree with left mouse-downs near the start of node rows to check expanding and
 * collapsing. The members node starts with a placeholder child, which its OnBeforeExpand handler
 * swaps for real children. The display list is read back after each click. Expanding a node above
 * another shifts the later rows down, a second click collapses the node, and no click selects
 * anything.
 */
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.CustomControls
{
	// The tree of the main window's left side: a click on a node's expander shows its children,
	// which a node may fill only as it expands (the groups' member lists do).
	public class GTreeTests
	{
		private class ClickedTree : GTree
		{
			public void LeftDown(Rectangle r)
			{
				// The x is 7 px into the node's rect, the spot the test treats as the expander.
				// The y is the row's middle.
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, r.X + 4 + 3, r.Y + r.Height / 2, 0));
			}
		}

		[Fact]
		public void ClickOnTheExpanderShowsTheChildrenFilledAsTheNodeExpands()
		{
			using (Form f = new Form())
			{
				ClickedTree tree = new ClickedTree();
				tree.Size = new Size(200, 300);
				f.Controls.Add(tree);
				GNode groups = new GNode("Private Groups");
				GNode members = new GNode("My Members");
				tree.Nodes.Add(groups);
				tree.Nodes.Add(members);
				groups.Children.Add(new GNode("Book Club"));
				members.Children.Add(new GNode("..."));
				members.OnBeforeExpand += delegate(GNode n)
				{
					n.Children.Clear();
					n.Children.Add(new GNode("Ann"));
					n.Children.Add(new GNode("Bob"));
				};
				// Only the two roots show while both are collapsed.
				Assert.Equal(2, tree.DisplayList.Count);

				tree.LeftDown(tree.GetNodeRect(members));
				Assert.True(members.Expanded);
				Assert.Equal(new string[] { "Private Groups", "My Members", "Ann", "Bob" }, Texts(tree));
				Assert.Null(tree.SelectedNode);

				tree.LeftDown(tree.GetNodeRect(groups));
				Assert.Equal(new string[] { "Private Groups", "Book Club", "My Members", "Ann", "Bob" }, Texts(tree));
				// After "Private Groups" expands, "Book Club" sits in row 1, one item height down.
				Assert.Equal(1, tree.GetNodeRect(groups.Children[0]).Y / tree.ItemHeight);

				tree.LeftDown(tree.GetNodeRect(members));
				// The second click on "My Members" collapses it, leaving the root, "Book Club" and
				// "My Members".
				Assert.Equal(3, tree.DisplayList.Count);
			}
		}

		/// <summary>
		/// Collects the visible nodes' texts in display order.
		/// </summary>
		private static string[] Texts(GTree tree)
		{
			string[] a = new string[tree.DisplayList.Count];
			for (int i = 0; i < a.Length; i++)
				a[i] = ((GNode)tree.DisplayList[i]).Text;
			return a;
		}
	}
}
