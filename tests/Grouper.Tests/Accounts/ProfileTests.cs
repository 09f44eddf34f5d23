using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Tests.Network;
using Grouper.Tests.PeerToPeer;
using Xunit;

namespace Grouper.Tests.Accounts
{
	/// <summary>
	/// The whole program with its main window (ProgramApp), started as Main starts it; its user's
	/// profile and group edited as Tools > Edit my Profile and Edit Group Profile edit them.
	/// </summary>
	public sealed class ProfileApp : ProgramApp
	{
		private Group _group;

		/// <summary>
		/// Starts as Main and App.Run do: the App made, the splash (the program's first window, on
		/// a thread of its own) shown while the program starts and closed before the first screen.
		/// </summary>
		public void Start(string strServiceUrl, string strFolder)
		{
			string strSite = strServiceUrl.Substring(0, strServiceUrl.IndexOf("/PriterenWebService/") + 1);
			string[] args = new string[] { "-test", "-data", strFolder, "-service", strServiceUrl, "-site", strSite };
			new App(args);
			GSplash splash = GSplash.Start();
			Start(args, SoapListener.FreePort(), true);
			splash.ReallyClose();
		}

		/// <summary>
		/// Runs f on the screens' thread; false when it has not returned within nTimeout ms.
		/// </summary>
		private bool Within(int nTimeout, MethodInvoker f)
		{
			return _app.InvokeForm.BeginInvoke(f).AsyncWaitHandle.WaitOne(nTimeout);
		}

		/// <summary>
		/// Tools > Edit my Profile (its modal dialog): types strLocation and presses OK; false when
		/// it has not closed within nTimeout ms.
		/// </summary>
		public bool SaveProfile(string strLocation, int nTimeout)
		{
			return Within(nTimeout, delegate()
			{
				_app.InvokeForm.BeginInvoke(new MethodInvoker(delegate()
				{
					foreach (Form form in Application.OpenForms)
						if (form is UserProfile)
						{
							form.Controls.Find("locationBox", true)[0].Text = strLocation;
							form.DialogResult = DialogResult.OK;
						}
				}));
				_app.Commands.EditMyProfileCommand();
			});
		}

		/// <summary>
		/// Opens Edit my Profile and returns its location as loaded; null when it has not opened
		/// within nTimeout ms.
		/// </summary>
		public string OpenProfile(int nTimeout)
		{
			string strLocation = null;
			Within(nTimeout, delegate()
			{
				using (UserProfile form = new UserProfile())
				{
					form.Show();
					strLocation = form.Controls.Find("locationBox", true)[0].Text;
				}
			});
			return strLocation;
		}

		/// <summary>
		/// Edit my Profile with strNickname and OK: how many pixels behind the message of its
		/// balloon (Invalid Nickname) the screen shows black.
		/// </summary>
		public int BlackInTheBalloon(string strNickname)
		{
			return (int)Run(delegate()
			{
				using (UserProfile form = new UserProfile())
				{
					form.Show();
					form.Controls.Find("nicknameTextbox", true)[0].Text = strNickname;
					form.DialogResult = DialogResult.OK;
					form.Close();
					Form balloon = null;
					foreach (Form f in Application.OpenForms)
						balloon = f as VBalloon ?? balloon;
					Control message = balloon.Controls.Find("balloonMessage", true)[0];
					return Grouper.Tests.Groovie.TitleClipTests.Black(message, message.ClientRectangle, Rectangle.Empty);
				}
			});
		}

		private static Bitmap Picture(Color color)
		{
			Bitmap bitmap = new Bitmap(50, 50);
			using (Graphics g = Graphics.FromImage(bitmap))
				g.Clear(color);
			return bitmap;
		}

		private static ImageSelector Selector(Form form)
		{
			return (ImageSelector)form.Controls.Find(form is UserProfile ? "userImageSelector" : "groupImageSelector", true)[0];
		}

		/// <summary>
		/// A picture from the disk chosen in Edit my Profile (saved as soon as chosen), then OK or Cancel.
		/// </summary>
		private void ChooseInEditMyProfile(Color color, DialogResult result)
		{
			using (UserProfile form = new UserProfile())
			{
				form.Show();
				ImageSelector selector = Selector(form);
				selector.Items[0].Image = Picture(color);
				selector.SelectedIndex = 0;
				((UserImageSelector)selector).PersistImage(_user);
				form.DialogResult = result;
				form.Close();
			}
		}

		/// <summary>
		/// A picture from the disk chosen in Edit my Profile (saved as soon as chosen) and in Edit
		/// Group Profile of a new group (saved on Update), then both saved with OK.
		/// </summary>
		public void ChoosePictures(Color user, Color group)
		{
			Run(delegate()
			{
				if (_app.ConnManager.CreateGroup(_user, _strHash, "Painters", "a club", true, out _group) != CreateGroupResCode.OK)
					throw new InvalidOperationException("group not made");
				ChooseInEditMyProfile(user, DialogResult.OK);
				using (GEditGroup form = new GEditGroup(_group))
				{
					form.Show();
					ImageSelector selector = Selector(form);
					selector.Items[0].Image = Picture(group);
					selector.SelectedIndex = 0;
					form.DialogResult = DialogResult.OK;
					form.Close();
				}
				return null;
			});
		}

		/// <summary>
		/// A picture from the disk chosen in Edit my Profile (saved as soon as chosen), then Cancel.
		/// </summary>
		public void ChoosePictureAndCancel(Color color)
		{
			Run(delegate()
			{
				ChooseInEditMyProfile(color, DialogResult.Cancel);
				return null;
			});
		}

		/// <summary>
		/// The picture Edit my Profile (fGroup: Edit Group Profile) opens with, as the colour of its
		/// middle, once loaded.
		/// </summary>
		public Color ShownPicture(bool fGroup)
		{
			return (Color)Run(delegate()
			{
				using (Form form = fGroup ? (Form)new GEditGroup(_group) : new UserProfile())
				{
					form.Show();
					ImageItem item = Selector(form).SelectedItem;
					using (Bitmap bitmap = new Bitmap(item.ProfileImage.GetImage()))
						return bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
				}
			});
		}

		/// <summary>
		/// A new group's Edit Group Profile: its picture clicked with the mouse (xdotool), the menu's
		/// last picture looked for on the screen and clicked; whether it is then the chosen one.
		/// </summary>
		public bool ChooseLastPictureWithTheMouse()
		{
			ImageSelector selector = null;
			Color last = Color.Empty;
			Run(delegate()
			{
				Group group;
				_app.ConnManager.CreateGroup(_user, _strHash, "Weavers", "a club", true, out group);
				Form form = new GEditGroup(group);
				form.Show();
				selector = Selector(form);
				for (int t = 0; t < 15000 && selector.Items[selector.Items.Count - 1].Image == null; t += 50)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				using (Bitmap bitmap = new Bitmap(selector.Items[selector.Items.Count - 1].Image))
					last = bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
				return null;
			});
			Point p = (Point)Run(delegate() { return selector.PointToScreen(new Point(selector.Width / 2, selector.Height / 2)); });
			Xdotool("mousemove " + p.X + " " + p.Y + " click 1");
			p = Point.Empty;
			for (int t = 0; t < 10000 && p.IsEmpty; t += 200)
			{
				Thread.Sleep(200);
				p = OnScreen(last);
			}
			Xdotool(p.IsEmpty ? "key Escape" : "mousemove " + (p.X + 20) + " " + (p.Y + 20) + " click 1");
			bool fChosen = false;
			for (int t = 0; t < 10000 && !fChosen; t += 200)
			{
				Thread.Sleep(200);
				fChosen = (bool)Run(delegate() { return selector.SelectedIndex == selector.Items.Count - 1; });
			}
			Run(delegate() { selector.FindForm().Dispose(); return null; });
			return fChosen;
		}

		internal static void Xdotool(string strArgs)
		{
			Process.Start("xdotool", strArgs).WaitForExit();
		}

		/// <summary>
		/// The first place (every fourth pixel looked at) where the screen shows colour; empty where none.
		/// </summary>
		private static Point OnScreen(Color color)
		{
			Rectangle screen = Screen.PrimaryScreen.Bounds;
			using (Bitmap bitmap = new Bitmap(screen.Width, screen.Height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
				for (int y = 0; y < screen.Height; y += 4)
					for (int x = 0; x < screen.Width; x += 4)
						if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
							return new Point(screen.X + x, screen.Y + y);
			}
			return Point.Empty;
		}

		/// <summary>
		/// The picture the main window's header (MainUser) shows, as the colour of its middle.
		/// </summary>
		public Color HeaderPicture()
		{
			return (Color)Run(delegate()
			{
				ImageItem item = ((ImageSelector)_app.PrimaryWindow.Controls.Find("userImageSelector", true)[0]).SelectedItem;
				using (Bitmap bitmap = new Bitmap(item.ProfileImage.GetImage()))
					return bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
			});
		}

		/// <summary>
		/// The address of the user's picture on the home page (My Home's profileimg) as the program
		/// serves that page.
		/// </summary>
		public string HomePagePicture()
		{
			string strPage = (string)Run(delegate()
			{
				Pages.HomePages.PurgeAllPages();
				return Pages.HomePages.GetHomePage(_user.ID).GetXmlDataFile();
			});
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(new WebClient().DownloadString(strPage));
			return doc.SelectSingleNode("//profileimg/@path").Value;
		}
	}

	/// <summary>
	/// One program against the users web service stand-in (also its web site), ann signed in.
	/// </summary>
	public sealed class AnnsProgram : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "profile-" + Guid.NewGuid().ToString("N"));
		public readonly UsersServiceFixture Service = new UsersServiceFixture();
		public readonly ProfileApp Ann;

		public AnnsProgram()
		{
			Ann = Peer.InDomain<ProfileApp>("ann");
			Ann.Start(Service.Url, _dir);
			Ann.CreateAccount("ann@example.org", "HA", Service.VerificationCode("ann@example.org"));
		}

		public void Dispose()
		{
			Ann.Stop();
			Service.Dispose();
			try { Directory.Delete(_dir, true); } catch (Exception) { }
		}
	}

	public class ProfileTests : IClassFixture<AnnsProgram>
	{
		readonly AnnsProgram _program;

		public ProfileTests(AnnsProgram program)
		{
			_program = program;
		}

		static int Status(string strUrl)
		{
			try
			{
				using (HttpWebResponse response = (HttpWebResponse)WebRequest.Create(strUrl).GetResponse())
					return (int)response.StatusCode;
			}
			catch (WebException e)
			{
				if (e.Response == null)
					throw;
				e.Response.Close();
				return (int)((HttpWebResponse)e.Response).StatusCode;
			}
		}

		[Fact]
		public void ProfileOpensWithItsFieldsAfterFiveSaves()
		{
			for (int i = 1; i <= 5; i++)
				Assert.True(_program.Ann.SaveProfile("Hill " + i, 30000), "save " + i);
			Assert.Equal("Hill 5", _program.Ann.OpenProfile(30000));
		}

		[Fact]
		public void UploadedPicturesShowInTheProfilesAndTheHomePage()
		{
			Assert.Equal(200, Status(_program.Ann.HomePagePicture()));
			_program.Ann.ChoosePictures(Color.FromArgb(220, 30, 30), Color.FromArgb(30, 30, 220));
			Color user = _program.Ann.ShownPicture(false), group = _program.Ann.ShownPicture(true), header = _program.Ann.HeaderPicture();
			Assert.True(user.R > 180 && user.B < 80, "user " + user);
			Assert.True(header.R > 180 && header.B < 80, "header " + header);
			Assert.True(group.B > 180 && group.R < 80, "group " + group);
			string strPicture = _program.Ann.HomePagePicture();
			Assert.EndsWith("/avatar.jpg", strPicture);
			Assert.Equal(200, Status(strPicture));
		}

		[Fact]
		public void TheInvalidNicknameBalloonIsNotBlack()
		{
			Assert.Equal(0, _program.Ann.BlackInTheBalloon("vera!"));
		}

		[Fact]
		public void TheLastPictureOfEditGroupProfilesMenuIsChosenWithTheMouse()
		{
			Assert.True(_program.Ann.ChooseLastPictureWithTheMouse());
		}

		[Fact]
		public void APictureChosenInEditMyProfileShowsInTheHeaderAfterCancel()
		{
			// the second is uploaded over the first
			foreach (Color color in new Color[] { Color.FromArgb(30, 200, 30), Color.FromArgb(30, 30, 220) })
			{
				_program.Ann.ChoosePictureAndCancel(color);
				Color header = _program.Ann.HeaderPicture();
				Assert.True(Math.Abs(header.R - color.R) + Math.Abs(header.G - color.G) + Math.Abs(header.B - color.B) < 60, "header " + header);
			}
		}
	}
}
