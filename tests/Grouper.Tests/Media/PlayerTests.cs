using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BriraRex.Player;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.Media
{
	// The media player's playlist: music files dropped on it, played through the media player
	// stand-in (stubs/WMPLib), Next and Previous moving through the list.
	public class PlayerTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-player-" + Guid.NewGuid().ToString("N"));

		public PlayerTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch { }
		}

		internal static T Find<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T)
					return (T)c;
				T inner = Find<T>(c);
				if (inner != null)
					return inner;
			}
			return null;
		}

		// Files dropped on the playlist as Explorer drops them (FileDrop); the list raises its
		// DragDrop event as WinForms does on a drop.
		internal static void Drop(GList list, string[] files)
		{
			DataObject data = new DataObject(DataFormats.FileDrop, files);
			DragEventArgs e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { e });
		}

		[Fact]
		public void NextAndPreviousChangeTheItemPlayed()
		{
			string a = Path.Combine(_dir, "a.mp3"), b = Path.Combine(_dir, "b.mp3"), c = Path.Combine(_dir, "c.mp3");
			string notMusic = Path.Combine(_dir, "notes.txt");
			foreach (string f in new string[] { a, b, c, notMusic })
				File.WriteAllBytes(f, new byte[16]);

			using (Form form = new Form())
			using (PlayerControl player = new PlayerControl())
			{
				form.Controls.Add(player);
				form.Show();

				GList list = Find<GList>(player);
				Drop(list, new string[] { a, notMusic, b, c });
				Assert.Equal(3, list.Items.Count);

				AxWMPLib.AxWindowsMediaPlayer ax = Find<AxWMPLib.AxWindowsMediaPlayer>(player);
				WMPLib.WindowsMediaPlayer wmp = (WMPLib.WindowsMediaPlayer)ax.GetOcx();

				player.Play();
				Assert.Equal("file://" + a, wmp.URL);
				Assert.True(player.IsPlaying);

				player.Next();
				Assert.Equal("file://" + b, wmp.URL);
				player.Next();
				Assert.Equal("file://" + c, wmp.URL);
				// past the end it wraps to the first
				player.Next();
				Assert.Equal("file://" + a, wmp.URL);
				// and before the first to the last
				player.Previous();
				Assert.Equal("file://" + c, wmp.URL);

				player.Pause();
				Assert.False(player.IsPlaying);
				form.Close();
			}
		}
	}
}
