using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Tests.PeerToPeer;

namespace Grouper.Tests.Groups
{
	/// <summary>
	/// The whole program with its main window (ProgramApp).
	/// </summary>
	public sealed class GroupApp : ProgramApp
	{
		/// <summary>
		/// Makes a group (Hobbies / Music, built-in picture 5), as the new group wizard does.
		/// </summary>
		public void CreateGroup(string strName)
		{
			Run(delegate()
			{
				Group group;
				if (_app.ConnManager.CreateGroup(_user, _strHash, strName, "a club", true, out group) != CreateGroupResCode.OK)
					throw new InvalidOperationException("group not made");
				GroupInfo gi = group.GetGroupInfo();
				gi.Category = 3;
				gi.SubCategory = 301;
				_app.Commands.UpdateGroupProfile(group, gi);
				_app.ConnManager.SetGroupImageType(_user, _strHash, group, 5);
				_app.FireGroupCreatedEvent(group);
				return null;
			});
		}

		public void Invite(string strGroup, string strEmail)
		{
			Run(delegate()
			{
				return _app.ConnManager.Invite(_user, _strHash, Group(strGroup).ID, new string[] { strEmail }, "", "join us");
			});
		}

		/// <summary>
		/// The rows the glog's Add Items picker (SharePicker) shows for the group: its members.
		/// </summary>
		public string PickerRows(string strGroup)
		{
			return (string)Run(delegate()
			{
				using (SharePicker picker = new SharePicker())
				{
					picker.Group = Group(strGroup);
					GShareBrowser browser = (GShareBrowser)picker.Controls.Find("browser", true)[0];
					ArrayList names = new ArrayList();
					foreach (GItem item in browser.List.Items)
						names.Add(item.Text);
					names.Sort();
					return string.Join(" ", (string[])names.ToArray(typeof(string)));
				}
			});
		}

		/// <summary>
		/// The group's node in the main window's Private Groups, as the tree shows it: "name: member
		/// member ..." (by name), a leader's name followed by "+"; "" without one.
		/// </summary>
		public string Tree(string strGroup)
		{
			return (string)Run(delegate()
			{
				StringBuilder sb = new StringBuilder();
				foreach (GNode node in FindTree(_app.PrimaryWindow).Nodes)
				{
					if (!(node is GroupsProxyNode))
						continue;
					foreach (GNode n in node.Children)
					{
						GroupNode gn = n as GroupNode;
						if (gn == null || gn.Text != strGroup)
							continue;
						gn.Expanded = true;
						ArrayList names = new ArrayList();
						foreach (GNode c in gn.Children)
						{
							MemberNode mn = c as MemberNode;
							if (mn != null)
								names.Add(" " + mn.FText.Text + (mn.User.IsLeaderOf(gn.Group) ? "+" : ""));
						}
						names.Sort();
						sb.Append(gn.Text + ":" + String.Concat(names.ToArray()));
					}
				}
				return sb.ToString();
			});
		}

		private static GTree FindTree(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				GTree tree = control as GTree ?? FindTree(control);
				if (tree != null)
					return tree;
			}
			return null;
		}

		public string WaitTree(string strGroup, string strExpected, int nTimeout)
		{
			string str = null;
			for (int t = 0; t < nTimeout && (str = Tree(strGroup)) != strExpected; t += 200)
				Thread.Sleep(200);
			return str;
		}

		/// <summary>
		/// What the screens do after their dialogs: leave (LeaveGroupCommand), remove a member
		/// (RemoveControl), delete (DeleteGroupCommand), make all members leaders (GEditGroup).
		/// </summary>
		public void Change(string strGroup, string strWhat, int idUser)
		{
			Run(delegate()
			{
				Group group = Group(strGroup);
				if (strWhat == "leave" && _app.ConnManager.LeaveGroup(group, _user, _strHash, "moving on") == GroupOpResCode.OK)
					_app.FireUserLeaveGroupEvent(_user, group);
				if (strWhat == "remove")
					_app.ConnManager.RemoveMembers(group, _user, _strHash, new User[] { _app.ConnManager.GetUser(new UserID(idUser)) }, "bye");
				if (strWhat == "delete" && _app.ConnManager.DeleteGroup(_user, _strHash, group, "done") == GroupOpResCode.OK)
					_app.FireGroupDeletedEvent(group);
				if (strWhat == "leaders")
					_app.Commands.ChangeMembershipLeaders(group, true);
				return null;
			});
		}

		/// <summary>
		/// Types the new nickname in My Profile and presses OK.
		/// </summary>
		public void ChangeNickname(string strNickname)
		{
			Run(delegate()
			{
				UserProfile form = new UserProfile();
				form.Show();
				Application.DoEvents();
				form.Controls.Find("nicknameTextbox", true)[0].Text = strNickname;
				form.DialogResult = DialogResult.OK;
				form.Close();
				return null;
			});
		}

		/// <summary>
		/// Opens the user's home page, as its node does; returns the port the pages are served on.
		/// </summary>
		public int OpenHomePage()
		{
			return (int)Run(delegate()
			{
				Pages.HomePages.GetHomePage(_user.ID);
				return _app.ConnManager.BoundPort;
			});
		}

		/// <summary>
		/// Opens Edit Group Profile, types the new name (picks category nCategory, if given) and
		/// presses Update; returns the group's name, category, sub-category and picture as the
		/// program then holds them. Without a new name it returns the name and category shown.
		/// </summary>
		public string EditGroup(string strGroup, string strNewName, short nCategory = 0)
		{
			return (string)Run(delegate()
			{
				Group group = Group(strGroup);
				using (GEditGroup form = ShowEditGroup(group))
				{
					GCombo categories = (GCombo)form.Controls.Find("categoryList", true)[0];
					if (strNewName == null)
						return form.Controls.Find("groupName", true)[0].Text + " " + ((GroupCategory)categories.SelectedTag).Id;
					foreach (GItem item in categories.Items)
						if (((GroupCategory)item.Tag).Id == nCategory)
							categories.SelectedIndex = item.Index;
					form.Controls.Find("groupName", true)[0].Text = strNewName;
					form.DialogResult = DialogResult.OK;
					form.Close();
				}
				return group.Name + " " + group.Category + " " + group.SubCategory + " " + group.ImageType;
			});
		}

		/// <summary>
		/// Opens Edit Group Profile, sets the text of one of its boxes (groupName, groupDescription),
		/// leaves it (Tab) and presses Update; with strThen, then clicks into that box, types strThen
		/// at its end and presses Update again; returns whether the dialog stayed open, whether the first
		/// Update showed a balloon, then the group's name and description as the program then holds them.
		/// With fCancel it presses Cancel instead of the first Update (a message box is answered OK).
		/// </summary>
		public string EditGroupText(string strGroup, string strBox, string strText, string strThen = null, bool fCancel = false)
		{
			return (string)Run(delegate()
			{
				Group group = Group(strGroup);
				using (GEditGroup form = ShowEditGroup(group))
				{
					TextBox box = (TextBox)form.Controls.Find(strBox, true)[0];
					box.Text = strText;
					form.SelectNextControl(box, true, true, true, true);
					EventHandler answer = delegate
					{
						foreach (Form shown in Application.OpenForms)
							if (shown != form && shown.Visible && shown.Modal)
							{
								shown.DialogResult = DialogResult.OK;
								return;
							}
					};
					if (fCancel)
						Application.Idle += answer;
					form.DialogResult = fCancel ? DialogResult.Cancel : DialogResult.OK;
					form.Close();
					Application.Idle -= answer;
					bool fBalloon = VBalloon.BalloonShown;
					VBalloon.HideAllBalloons();
					if (strThen != null)
					{
						box.Focus();
						box.AppendText(strThen);
						form.DialogResult = DialogResult.OK;
						form.Close();
					}
					return form.Visible + " " + fBalloon + " " + group.Name + "|" + group.Description;
				}
			});
		}

		/// <summary>
		/// Whether a member's node under the group's node in the main window's tree shows the
		/// group's picture (the same slot of the tree's ProfileImageProvider).
		/// </summary>
		public bool MemberWearsGroupsPicture(string strGroup)
		{
			return (bool)Run(delegate()
			{
				foreach (GNode node in FindTree(_app.PrimaryWindow).Nodes)
					foreach (GNode n in node.Children)
						if (node is GroupsProxyNode && n.Text == strGroup)
						{
							n.Expanded = true;
							foreach (GNode c in n.Children)
								if (c is MemberNode && c.ImageIndexes[0].ImageIndex == n.ImageIndexes[0].ImageIndex)
									return true;
						}
				return false;
			});
		}

		/// <summary>
		/// Shows Edit Group Profile and waits (15 seconds at most) for the group's picture, which
		/// Update checks too: a built-in picture not among the resources comes from the site.
		/// </summary>
		private static GEditGroup ShowEditGroup(Group group)
		{
			GEditGroup form = new GEditGroup(group);
			form.Show();
			ImageSelector picture = (ImageSelector)form.Controls.Find("groupImageSelector", true)[0];
			for (int t = 0; t < 15000 && !picture.IsImageSelected; t += 50)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			return form;
		}

		/// <summary>
		/// A picture of one colour from the disk (Browse...) chosen in Edit my Profile (saved as
		/// soon as chosen), or with strGroup in its Edit Group Profile (saved on Update), then OK.
		/// </summary>
		public void ChoosePicture(string strGroup, Color color)
		{
			Run(delegate()
			{
				Bitmap bitmap = new Bitmap(50, 50);
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(color);
				using (Form form = strGroup == null ? (Form)new UserProfile() : ShowEditGroup(Group(strGroup)))
				{
					form.Show();
					ImageSelector selector = (ImageSelector)form.Controls.Find(strGroup == null ? "userImageSelector" : "groupImageSelector", true)[0];
					selector.Items[0].Image = bitmap;
					selector.SelectedIndex = 0;
					if (strGroup == null)
						((UserImageSelector)selector).PersistImage(_user);
					form.DialogResult = DialogResult.OK;
					form.Close();
				}
				return null;
			});
		}

		/// <summary>
		/// Waits (nTimeout ms at most) for the group's picture in its Edit Group Profile (strMember
		/// null), or the picture of its member's node in the main window's tree, to show colour (its
		/// middle); returns colour, else the colour last shown.
		/// </summary>
		public Color WaitPicture(string strGroup, string strMember, Color color, int nTimeout)
		{
			Color shown = Color.Empty;
			for (int t = 0; t < nTimeout && Math.Abs(shown.R - color.R) + Math.Abs(shown.G - color.G) + Math.Abs(shown.B - color.B) > 60; t += 200)
			{
				Thread.Sleep(200);
				shown = (Color)Run(delegate()
				{
					Image image = null;
					if (strMember == null)
						using (GEditGroup form = ShowEditGroup(Group(strGroup)))
						using (Bitmap bitmap = new Bitmap(((ImageSelector)form.Controls.Find("groupImageSelector", true)[0]).SelectedItem.ProfileImage.GetImage()))
							return bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
					GTree tree = FindTree(_app.PrimaryWindow);
					foreach (GNode node in tree.Nodes)
						foreach (GNode n in node.Children)
							if (node is GroupsProxyNode && n.Text == strGroup)
							{
								n.Expanded = true;
								foreach (GNode c in n.Children)
									if (c is MemberNode && ((MemberNode)c).FText.Text == strMember)
										image = tree.ImageProviders[c.ImageIndexes[0].ImageProviderIndex].GetImage(c.ImageIndexes[0].ImageIndex, RotateFlipType.RotateNoneFlipNone);
							}
					using (Bitmap bitmap = new Bitmap(image))
						return bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
				});
			}
			return Math.Abs(shown.R - color.R) + Math.Abs(shown.G - color.G) + Math.Abs(shown.B - color.B) > 60 ? shown : color;
		}

		/// <summary>
		/// The black pixels the screen shows in the main window's toolbar row (its view's: "Go Back",
		/// "Forward", ...) and in its profile box (MainUser: the name, the status, the side strips)
		/// but for the box's toolbar ("Create a Groovie", black letters).
		/// </summary>
		public string BlackInTheMainWindowsRows()
		{
			return (string)Run(delegate()
			{
				_app.Commands.ShowPrimaryWindowCommand(true);
				GView view = _app.PrimaryWindow.View;
				Control box = _app.PrimaryWindow.Controls.Find("uc", true)[0], toolbar = view.Controls.Find("toolbar", false)[0];
				return Grouper.Tests.Groovie.TitleClipTests.Black(view, new Rectangle(0, toolbar.Top, view.Width, toolbar.Height), Rectangle.Empty) + " " + Grouper.Tests.Groovie.TitleClipTests.Black(box, box.ClientRectangle, box.Controls.Find("toolbar", false)[0].Bounds);
			});
		}

		/// <summary>
		/// Opens Completed Downloads, Incoming Files and Outgoing Files in the main window, as their
		/// menus do; returns the captions of the view's toolbar buttons narrower than their text.
		/// </summary>
		public string CutToolbarCaptions()
		{
			return (string)Run(delegate()
			{
				_app.Commands.ShowPrimaryWindowCommand(true);
				string str = "";
				foreach (MethodInvoker open in new MethodInvoker[] { _app.PrimaryWindow.BrowseCompletedDownloads, _app.PrimaryWindow.BrowseDownloads, _app.PrimaryWindow.BrowseUploads })
				{
					open();
					foreach (Control c in _app.PrimaryWindow.View.Controls.Find("toolbar", false)[0].Controls)
						if (c.Width < TextRenderer.MeasureText(c.Text, c.Font).Width)
							str += "|" + c.Text;
				}
				return str;
			});
		}

		/// <summary>
		/// Saves the profile (My Profile, OK) nTimes, then reads it again from the service;
		/// returns whether that read came back within 20 seconds.
		/// </summary>
		public bool SaveProfile(int nTimes)
		{
			Run(delegate()
			{
				for (int i = 0; i < nTimes; i++)
				{
					UserProfile form = new UserProfile();
					form.Show();
					Application.DoEvents();
					form.DialogResult = DialogResult.OK;
					form.Close();
				}
				return null;
			});
			Thread read = new Thread(delegate()
			{
				AdvancedUserInfo aui;
				_app.ConnManager.GetAdvancedUserProfile(_user, _strHash, out aui);
			});
			read.Start();
			return read.Join(20000);
		}
	}
}
