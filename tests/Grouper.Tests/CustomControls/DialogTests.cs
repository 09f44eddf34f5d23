using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Tests.Accounts;
using Xunit;

namespace Grouper.Tests.CustomControls
{
	// The program's dialogs as opened on a thread under Xvfb.
	public class DialogTests
	{
		[Fact]
		public void CurrentThreadDialogIsTheLastOneStillOpen()
		{
			using (GDialog first = new GDialog())
			using (GDialog second = new GDialog())
			{
				Assert.Null(GDialog.GetCurrentThreadGDialog());

				first.Show();
				Assert.Same(first, GDialog.GetCurrentThreadGDialog());

				second.Show();
				Assert.Same(second, GDialog.GetCurrentThreadGDialog());

				second.Close();
				Assert.Same(first, GDialog.GetCurrentThreadGDialog());

				first.Close();
				Assert.Null(GDialog.GetCurrentThreadGDialog());
			}
		}

		[Fact]
		public void TheCaptionKeepsItsRoomAboveDockedAndPlacedChildrenAndItsCloseBoxCloses()
		{
			// laid out as the designer writes a dialog: a box docked at the top, a label placed from
			// the top, and GButtonDialog's buttons docked at the bottom
			using (GButtonDialog dlg = new GButtonDialog())
			{
				Panel box = new Panel();
				box.Dock = DockStyle.Top;
				box.Height = 100;
				Label label = new Label();
				label.Location = new Point(12, 12);
				dlg.Controls.Add(label);
				dlg.Controls.Add(box);
				dlg.Controls.SetChildIndex(box, 0);
				int designed = dlg.ClientSize.Height;
				dlg.Show();

				Rectangle caption = dlg.NCM.CaptionRect;
				foreach (Control c in dlg.Controls)
					Assert.False(c.Bounds.IntersectsWith(caption), c.GetType().Name + " at " + c.Bounds + " covers the caption");
				Assert.Equal(NonClientManager.kCAPTION_HEIGHT, box.Top);
				Assert.Equal(12 + NonClientManager.kCAPTION_HEIGHT, label.Top);
				Assert.Equal(designed + NonClientManager.kCAPTION_HEIGHT, dlg.ClientSize.Height);

				// the close box sits right of the part of the caption that drags the form
				MouseEventArgs close = new MouseEventArgs(MouseButtons.Left, 1, dlg.NCM.DragRect.Right + 9, NonClientManager.kCAPTION_HEIGHT / 2, 0);
				Assert.Null(dlg.GetChildAtPoint(close.Location));
				dlg.NCM.MouseDown(close);
				dlg.NCM.MouseUp(close);
				Assert.False(dlg.Visible);
			}
		}

		// a caption box clicked with the mouse: close 15 pixels from the right, maximize 35
		internal static void ClickCaption(GDialog window, int fromRight)
		{
			Point p = window.PointToScreen(new Point(window.ClientSize.Width - fromRight, NonClientManager.kCAPTION_HEIGHT / 2));
			ProfileApp.Xdotool("mousemove " + p.X + " " + p.Y + " click 1");
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();
				Thread.Sleep(100);
			}
		}

		[Fact]
		public void TheMainWindowAndTheMusicPlayerShowTheirCaptionAndItsBoxesWork()
		{
			string dir = Path.Combine(Path.GetTempPath(), "grouper-dialogs-" + Guid.NewGuid().ToString("N"));
			UsersServiceFixture service = new UsersServiceFixture();
			App app = new App(new string[] { "-test", "-data", dir, "-service", service.Url, "-site", "http://127.0.0.1:1/" });
			try
			{
				Assert.Equal(0, app.Start());
				using (GrouperMain main = new GrouperMain())
				{
					app.PrimaryWindow = main.gmain;
					main.Show();
					app.Commands.ShowMediaPlayer(Rectangle.Empty);
					GMediaPlayer player = GMediaPlayer.MediaPlayer;
					foreach (GDialog window in new GDialog[] { main, player })
						Assert.Equal(NonClientManager.kCAPTION_HEIGHT, window.Controls[0].Top);

					// moved aside, the open player asked for again (View > Grouper Music Player) stays there
					player.Location = new Point(40, 50);
					app.Commands.ShowMediaPlayer(Rectangle.Empty);
					Assert.Equal(new Point(40, 50), player.Location);

					ClickCaption(player, 15);
					Assert.False(GMediaPlayer.Exists);

					Rectangle normal = main.Bounds;
					ClickCaption(main, 35);
					Assert.Equal(Screen.PrimaryScreen.WorkingArea, main.Bounds);
					ClickCaption(main, 35);
					Assert.Equal(normal, main.Bounds);
					// GMain's Form_Closing hides it
					ClickCaption(main, 15);
					Assert.False(main.Visible);
					app.PrimaryWindow = null;
				}
			}
			finally
			{
				if (GMediaPlayer.Exists)
					GMediaPlayer.MediaPlayer.Dispose();
				app.Shutdown();
				service.Dispose();
				try { Directory.Delete(dir, true); } catch { }
			}
		}
	}
}
