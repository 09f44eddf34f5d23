/*
 * Builds a temporary folder holding a subfolder and two files, then checks how the My Computer
 * browser lists it and how GShellItem reports each entry. Expand gives a root node the folder's
 * own shell item and a "DUMMYNODE" child, calls ExpandBranch, and returns the children that
 * result. Item finds a child by its text and wraps the shell item stored in its XNodeExtra tag in
 * a GShellItem. The constructor builds a fresh folder for each test and Dispose deletes it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.Shell
{
	// My Computer browsing on a temp folder: the tree expands it as ShareControl's browser does,
	// and each node's shell item is read into a GShellItem for its details.
	public class MyComputerTests : IDisposable
	{
		/// <summary>
		/// A GUID-named folder for each instance keeps the tests from seeing each other's files.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-mycomputer-" + Guid.NewGuid().ToString("N"));

		public MyComputerTests()
		{
			// Creating the subfolder also creates _dir itself.
			Directory.CreateDirectory(Path.Combine(_dir, "sub"));
			File.WriteAllText(Path.Combine(_dir, "sub", "inner.txt"), "x");
			// WriteAllText with no encoding writes UTF-8 without a byte order mark, so "hello"
			// takes five bytes, the Size checked for notes.txt.
			File.WriteAllText(Path.Combine(_dir, "notes.txt"), "hello");
			File.WriteAllText(Path.Combine(_dir, "photo.jpg"), "abc");
			// The browser reads the Windows folder from the environment, which only Windows sets.
			if (Environment.GetEnvironmentVariable("SYSTEMROOT") == null && Environment.GetEnvironmentVariable("windir") == null)
				Environment.SetEnvironmentVariable("windir", @"C:\Windows");
		}

		public void Dispose()
		{
			// Errors on deletion are swallowed so that cleanup cannot fail a test.
			try { Directory.Delete(_dir, true); } catch { }
		}

		TreeNodeCollection Expand()
		{
			MyComputerBrowser browser = new MyComputerBrowser();
			XNodeExtra root = new XNodeExtra(new TreeNode());
			// Folder2.Self is the shell's FolderItem for the folder itself, which the node carries
			// in Fi.
			root.Fi = (UIUtility.Singleton.NameSpace(_dir) as Shell32.Folder2).Self;
			// The same placeholder child that the test later finds under the unexpanded "sub"
			// node.
			XNodeExtra dummy = new XNodeExtra(new TreeNode());
			dummy.Text = "DUMMYNODE";
			root.Node.Nodes.Add(dummy.Node);
			// The expanded entries end up under root.Node.Nodes, which is what Expand returns.
			browser.ExpandBranch(root.Node);
			return root.Node.Nodes;
		}

		static GShellItem Item(TreeNodeCollection nodes, string name)
		{
			foreach (TreeNode n in nodes)
				if (n.Text == name)
					return new GShellItem(((XNodeExtra) n.Tag).Fi);
			return null;
		}

		[Fact]
		public void ListsTheFolderFirstThenItsFilesWithTheirDetails()
		{
			TreeNodeCollection nodes = Expand();

			// The three entries are sub, notes.txt and photo.jpg. inner.txt lies one level down
			// and is not listed.
			Assert.Equal(3, nodes.Count);
			Assert.Equal("sub", nodes[0].Text);
			Assert.Equal("DUMMYNODE", ((XNodeExtra) nodes[0].Nodes[0].Tag).Text);
			// A folder reports a Size of -1.
			Assert.Equal(-1, new GShellItem(((XNodeExtra) nodes[0].Tag).Fi).Size);

			GShellItem notes = Item(nodes, "notes.txt");
			Assert.Equal(Path.Combine(_dir, "notes.txt"), notes.Path);
			Assert.Equal(5, notes.Size);
			Assert.False(notes.IsFolder);
			Assert.Equal(File.GetLastWriteTime(notes.Path), notes.ModifyDate);
			Assert.NotEqual(DateTime.MinValue, notes.CreationDate);
		}

		[Fact]
		public void TheLookInListHoldsTheFolderWithItsParentsAndBrowsesToTheOnePicked()
		{
			using (GLocalBrowser browser = new GLocalBrowser())
			{
				browser.BrowseTo(Path.Combine(_dir, "sub"));
				GCombo lookIn = (GCombo) browser.Controls[0];
				int n = lookIn.Items.Count;
				// The last item in the Look In list is the folder just browsed to, and the item
				// before it is that folder's parent, _dir.
				Assert.Equal("sub", lookIn.Items[n - 1].Text);
				lookIn.SelectedIndex = n - 2;
				Assert.Equal(_dir, browser.CurrentPath);
			}
		}

		[Fact]
		public void AShortcutMadeAsTheDownloadsShortcutIsListedAsALinkToItsFolder()
		{
			string lnk = Path.Combine(_dir, "Grouper Downloaded Files.lnk");
			IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut) new IWshRuntimeLibrary.WshShell().CreateShortcut(lnk);
			shortcut.TargetPath = Path.Combine(_dir, "sub");
			shortcut.Description = "Grouper Downloaded Files";
			shortcut.Save();

			GShellItem item = Item(Expand(), "Grouper Downloaded Files.lnk");

			Assert.True(item.IsLink);
			Assert.Equal(Path.Combine(_dir, "sub"), item.Target);
			Assert.NotNull(item.TargetFolder);
		}

		[Fact]
		public void ThePickersPlacesDrawTheDesktopWithItsIcon()
		{
			// the picker's share browser needs the program's managers
			using (Grouper.Tests.Network.SoapListener server = new Grouper.Tests.Network.SoapListener((a, b) => a == "CreateHost2"
				? "<CreateHost2Result>OK</CreateHost2Result><idHost><HostID>5</HostID></idHost><strKey>k</strKey>" : "<" + a + "Result>OK</" + a + "Result>"))
			{
				// Shutdown runs in the finally block below, so a failed assertion still leaves the
				// process free to start another App.
				BriraRex.Core.App app = new BriraRex.Core.App(new string[] { "-test", "-data", _dir, "-service", server.Url, "-site", "http://127.0.0.1:1/" });
				Assert.Equal(0, app.Start());
				try
				{
					using (GFilePicker picker = new GFilePicker())
					using (Bitmap bmp = new Bitmap(picker.Width, picker.Height))
					{
						// the Desktop, drawn with the picker's icon provider
						Control places = picker.Controls["quickList"];
						Assert.NotEmpty(((GList) places).Items);
						// No assertion follows: the test passes as long as drawing throws nothing.
						places.DrawToBitmap(bmp, new Rectangle(Point.Empty, places.Size));
					}
				}
				finally
				{
					app.Shutdown();
				}
			}
		}
	}
}
