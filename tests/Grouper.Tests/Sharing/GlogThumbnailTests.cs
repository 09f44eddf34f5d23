using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Glog;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.Tests.Accounts;
using Grouper.Tests.Network;
using Grouper.Tests.PeerToPeer;
using Xunit;

namespace Grouper.Tests.Sharing
{
	/// <summary>
	/// The whole program with its main window (ProgramApp) and the group's glog as its home page
	/// shows it (GlogViewer).
	/// </summary>
	public sealed class GlogApp : ProgramApp
	{
		private Form _form;
		private GlogViewer _viewer;

		/// <summary>
		/// Shares the folder into the group and posts an entry with its picture, as the glog's New
		/// Entry with Add Items does (GlogViewer.FireNewThreadCreated).
		/// </summary>
		public void PostPicture(string strGroup, string strFolder, string strTitle)
		{
			Run(delegate()
			{
				Group group = Group(strGroup);
				Membership mship = _app.SharingManager.GetMembership(_user, group);
				mship.AddFiles(new string[] { strFolder }, null, new ArrayList());
				SharedFile file = null;
				foreach (SharedItem folder in mship.Children)
					if (folder.Name == Path.GetFileName(strFolder))
						foreach (SharedItem item in ((ContainerItem)folder).Children)
							file = item as SharedFile;
				GlogItem gi = new GlogItem(_user, "look", strTitle, DateTime.Now, null);
				ItemReference ir = new ItemReference();
				ir.item = file;
				gi.sharedItems.Add(ir);
				Viewer(group).FireNewThreadCreated(gi);
				return null;
			});
		}

		private GlogViewer Viewer(Group group)
		{
			if (_viewer == null)
			{
				_form = new Form();
				_form.Size = new Size(900, 900);
				_viewer = new GlogViewer();
				_viewer.Dock = DockStyle.Fill;
				_form.Controls.Add(_viewer);
				_form.Show();
			}
			_viewer.Group = group;
			return _viewer;
		}

		/// <summary>
		/// Closes the glog's window; the next look at the glog opens a new one.
		/// </summary>
		public void CloseViewer()
		{
			Run(delegate()
			{
				_form.Dispose();
				_viewer = null;
				return null;
			});
		}

		/// <summary>
		/// The glog's entries with pictures as the viewer shows them, after painting it: "title:picture"
		/// where the viewer has the picture's thumbnail, "title:none" where not; sorted by title.
		/// </summary>
		public string Thumbnails(string strGroup)
		{
			return (string)Run(delegate()
			{
				Group group = Group(strGroup);
				GlogViewer viewer = Viewer(group);
				viewer.Refresh();
				ArrayList rows = new ArrayList();
				foreach (SharedItem si in _app.SharingManager.GetMembership(_user, group).Glog.Children)
				{
					GlogEntry entry = si as GlogEntry;
					if (entry != null)
						foreach (SharedItem child in entry.Children)
							if (child is SharedItemReference)
								rows.Add(entry.Name + ":" + (viewer.GetThumbnail((SharedItemReference)child) != null ? "picture" : "none"));
				}
				rows.Sort();
				return string.Join(" ", (string[])rows.ToArray(typeof(string)));
			});
		}

		public string WaitThumbnails(string strGroup, string strExpected, int nTimeout)
		{
			string str = null;
			for (int t = 0; t < nTimeout && (str = Thumbnails(strGroup)) != strExpected; t += 300)
				Thread.Sleep(300);
			return str;
		}

		/// <summary>
		/// The glog's modification counts: the owner's, then each other author's (GlogModCount).
		/// </summary>
		public string ModCounts(string strGroup)
		{
			return (string)Run(delegate()
			{
				Glog glog = _app.SharingManager.GetMembership(_user, Group(strGroup)).Glog;
				string str = glog.ModCount.ToString();
				foreach (GlogModCount count in glog.ModCounts)
					str += " " + count.ModCount;
				return str;
			});
		}

		/// <summary>
		/// Clicks the glog's entry titled strTitle and presses Ctrl+D (xdotool); whether the delete
		/// confirmation came up within nTimeout ms (it is answered No, so nothing is deleted).
		/// </summary>
		public bool CtrlDAsksToDelete(string strGroup, string strTitle, int nTimeout)
		{
			string strPoint = (string)Run(delegate()
			{
				GlogViewer viewer = Viewer(Group(strGroup));
				_form.BringToFront();
				SortedList items = (SortedList)typeof(GlogViewer).GetField("items", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
				foreach (GlogItem gi in items.Keys)
					if (gi.title == strTitle)
					{
						viewer.SetSelected(gi);
						viewer.Refresh();
						Point p = viewer.PointToScreen(new Point(gi.bounds.Right - 40, gi.bounds.Top + 8));
						return p.X + " " + p.Y;
					}
				return null;
			});
			ProfileApp.Xdotool("mousemove " + strPoint + " click 1");
			ProfileApp.Xdotool("key ctrl+d");
			for (int t = 0; t < nTimeout; t += 200)
			{
				if ((bool)Run(delegate()
				{
					foreach (Form form in Application.OpenForms)
						if (form.Text == "Delete Glog Entry ?")
						{
							form.DialogResult = DialogResult.No;
							return true;
						}
					return false;
				}))
					return true;
				Thread.Sleep(200);
			}
			return false;
		}
	}

	public class GlogThumbnailTests : IDisposable
	{
		readonly string _folder = Path.Combine(Path.GetTempPath(), "glogthumbs-" + Guid.NewGuid().ToString("N"));
		readonly UsersServiceFixture _service = new UsersServiceFixture();
		GlogApp _ann, _bob;

		public void Dispose()
		{
			if (_bob != null)
				try { _bob.Stop(); } catch (Exception) { }
			if (_ann != null)
				try { _ann.Stop(); } catch (Exception) { }
			_service.Dispose();
			try { Directory.Delete(_folder, true); } catch (Exception) { }
		}

		string Pictures(string strName, Color color)
		{
			string strDir = Path.Combine(_folder, strName + "-pictures");
			Directory.CreateDirectory(strDir);
			using (Bitmap bmp = new Bitmap(200, 150))
			{
				using (Graphics g = Graphics.FromImage(bmp))
					g.Clear(color);
				bmp.Save(Path.Combine(strDir, strName + ".png"), ImageFormat.Png);
			}
			return strDir;
		}

		/// <summary>
		/// ann and bob, in one group, each post an entry with a picture of their own: both glogs
		/// show both pictures' thumbnails, the own one made from the file, the other member's
		/// fetched from that member's program.
		/// </summary>
		[Fact]
		public void GlogShowsTheThumbnailsOfLocalAndRemotePictures()
		{
			ProgramApp.StartInOneGroup(_service, _folder, "Photos", ref _ann, ref _bob);

			_ann.PostPicture("Photos", Pictures("ann", Color.Red), "ann's");
			_bob.PostPicture("Photos", Pictures("bob", Color.Blue), "bob's");

			Assert.Equal("ann's:picture bob's:picture", _ann.WaitThumbnails("Photos", "ann's:picture bob's:picture", 30000));
			Assert.Equal("ann's:picture bob's:picture", _bob.WaitThumbnails("Photos", "ann's:picture bob's:picture", 30000));
		}

		/// <summary>
		/// ann's glog closed and opened again: bob's picture posted after that shows there too.
		/// </summary>
		[Fact]
		public void GlogOpenedAgainShowsTheThumbnailOfAPicturePostedThen()
		{
			ProgramApp.StartInOneGroup(_service, _folder, "Photos", ref _ann, ref _bob);

			_ann.PostPicture("Photos", Pictures("ann", Color.Red), "ann's");
			_ann.CloseViewer();
			_bob.PostPicture("Photos", Pictures("bob", Color.Blue), "bob's");

			Assert.Equal("ann's:picture bob's:picture", _ann.WaitThumbnails("Photos", "ann's:picture bob's:picture", 30000));
		}

		/// <summary>
		/// ann's entry copied into bob's glog leaves bob's modification counts as they were (his
		/// own 0, the new count for ann 0), so the copy is not taken for an edit of bob's.
		/// </summary>
		[Fact]
		public void EntryCopiedFromAnotherLeavesTheModCountsAsTheyWere()
		{
			ProgramApp.StartInOneGroup(_service, _folder, "Photos", ref _ann, ref _bob);

			_ann.PostPicture("Photos", Pictures("ann", Color.Red), "ann's");
			Assert.Equal("ann's:picture", _bob.WaitThumbnails("Photos", "ann's:picture", 30000));
			Assert.Equal("0 0", _bob.ModCounts("Photos"));
		}

		/// <summary>
		/// bob's Ctrl+D in the glog asks to delete his own entry and, as the menu's Delete Entry,
		/// does nothing on ann's.
		/// </summary>
		[Fact]
		public void CtrlDDeletesOnlyTheOwnEntry()
		{
			ProgramApp.StartInOneGroup(_service, _folder, "Photos", ref _ann, ref _bob);

			_ann.PostPicture("Photos", Pictures("ann", Color.Red), "ann's");
			_bob.PostPicture("Photos", Pictures("bob", Color.Blue), "bob's");
			Assert.Equal("ann's:picture bob's:picture", _bob.WaitThumbnails("Photos", "ann's:picture bob's:picture", 30000));

			Assert.True(_bob.CtrlDAsksToDelete("Photos", "bob's", 10000));
			Assert.False(_bob.CtrlDAsksToDelete("Photos", "ann's", 3000));
		}
	}
}
