using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using BriraRex.Wizards;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Tests.Accounts;
using Grouper.Tests.CustomControls;
using Grouper.WebServiceClientUtils;
using Xunit;

namespace Grouper.Tests.Wizards
{
	// The wizards on the program started against the users service stand-in, under Xvfb.
	public class WizardTests : IClassFixture<UsersServiceFixture>, IDisposable
	{
		readonly UsersServiceFixture _service;
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-wizards-" + Guid.NewGuid().ToString("N"));
		readonly App _app;

		public WizardTests(UsersServiceFixture service)
		{
			_service = service;
			_app = new App(new string[] { "-test", "-data", _dir, "-service", service.Url, "-site", "http://127.0.0.1:1/" });
			Assert.Equal(0, _app.Start());
		}

		public void Dispose()
		{
			_app.Shutdown();
			try { Directory.Delete(_dir, true); } catch { }
		}

		User SignIn(string email)
		{
			bool fExists;
			Assert.Equal(VerifyEmailResCode.OK, _app.ConnManager.VerifyEmailAddress(email, false, out fExists));
			string hash = HashUtils.GetPasswordHash("secret");
			AccountCreationInfo info = new AccountCreationInfo { Nickname = "ann", Password = "secret", PwordHash = hash, IdToken = _service.MailedCode(email, "verification") };
			User user;
			int nInvites;
			Assert.Equal(CreateAccountResCode.OK, _app.ConnManager.CreateAccount(info, out user, out nInvites));
			UserEmailsInfo uei;
			short nMaxGroups, nMaxMembers;
			Assert.Equal(LoginValidAccountResCode.OK, _app.ConnManager.LoginAccount(email, hash, out user, out uei, out nMaxGroups, out nMaxMembers));
			_app.OnLoginSucceeded(user, email, true, false, hash, null);
			return user;
		}

		static void Click(WizardWindow wiz, WizardWindow.DialogButtons button)
		{
			wiz.FireButtonClickEvent(new WizardWindow.ButtonClickEventArgs(wiz.PageControl, button));
			Application.DoEvents();
		}

		static T Find<T>(Control page, string name) where T : Control
		{
			return (T) page.Controls.Find(name, true)[0];
		}

		[Fact]
		public void CreateGroupPagesComeInOrderAndAnEmptyRequiredFieldKeepsThePage()
		{
			User user = SignIn("ann@example.org");
			using (WizardWindow wiz = new WizardWindow(_app, new CreateGroupControl(_app, user, false)))
			{
				wiz.Show();
				Application.DoEvents();
				CreateGroupControl create = (CreateGroupControl) wiz.PageControl;
				// the bundled group picture (the others come from the web site)
				Find<GroupImageSelector>(create, "groupImageSelector").SelectedIndex = 1;

				// no name: the group is not made and the page stays
				Click(wiz, WizardWindow.DialogButtons.B2);
				Assert.Same(create, wiz.PageControl);
				Assert.Null(create.Group);

				Find<TextBox>(create, "groupName").Text = "Ann's friends";
				Click(wiz, WizardWindow.DialogButtons.B2);
				GroupProfileControl profile = Assert.IsType<GroupProfileControl>(wiz.PageControl);
				Assert.Equal("Ann's friends", create.Group.Name);

				// a listed group needs a category
				Find<RadioButton>(profile, "listedButton").Checked = true;
				Click(wiz, WizardWindow.DialogButtons.B3);
				Assert.Same(profile, wiz.PageControl);

				ComboBox cats = Find<ComboBox>(profile, "cBoxCats");
				cats.SelectedIndex = 1;
				Click(wiz, WizardWindow.DialogButtons.B3);
				Assert.IsType<InviteControl>(wiz.PageControl);
				Assert.True(create.Group.Listed);
				Assert.Equal(((GroupCategory) cats.SelectedItem).Id, create.Group.Category);
			}
		}

		// Enter in the name box does what Create does: the group is made and its profile follows.
		[Fact]
		public void EnterInTheGroupNameCreatesTheGroupAsCreateDoes()
		{
			User user = SignIn("dee@example.org");
			using (WizardWindow wiz = new WizardWindow(_app, new CreateGroupControl(_app, user, false)))
			{
				wiz.Show();
				Application.DoEvents();
				CreateGroupControl create = (CreateGroupControl) wiz.PageControl;
				Find<GroupImageSelector>(create, "groupImageSelector").SelectedIndex = 1;

				TextBox name = Find<TextBox>(create, "groupName");
				name.Text = "Dee's friends";
				typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(name, new object[] { new KeyEventArgs(Keys.Enter) });
				Application.DoEvents();
				Assert.IsType<GroupProfileControl>(wiz.PageControl);
				Assert.Equal("Dee's friends", create.Group.Name);
			}
		}

		// File > New Group's wizard has one close box, its header's: a click where the caption's
		// close box would be, left of the header's, leaves it open; the header's closes it.
		[Fact]
		public void NewGroupWizardHasOneCloseBoxTheHeaders()
		{
			SignIn("cy@example.org");
			bool fOpenAfterCaption = false;
			DialogResult afterHeader = DialogResult.None;
			// on a thread of its own, whose message loop no earlier Application.ExitThread has ended
			Thread thread = new Thread(delegate()
			{
				Core.Screens.Answer<WizardWindow>(wiz =>
				{
					DialogTests.ClickCaption(wiz, 23);
					fOpenAfterCaption = wiz.Visible && wiz.DialogResult == DialogResult.None;
					DialogTests.ClickCaption(wiz, 15);
					afterHeader = wiz.DialogResult;
					wiz.DialogResult = DialogResult.Cancel;
				});
				_app.Commands.NewGroup1Command(false);
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(60000));
			Assert.True(fOpenAfterCaption);
			Assert.Equal(DialogResult.Cancel, afterHeader);
		}

		// Create New Member, Create with an empty e-mail, then a bad one: each time the e-mail
		// check's balloon, and the screen stays; then Cancel.
		[Fact]
		public void CreateNewMemberWithAnEmptyOrBadEmailShowsTheEmailCheckAndStays()
		{
			string strShown = "";
			DialogResult dr = DialogResult.None;
			// on a thread of its own, whose message loop no earlier Application.ExitThread has ended
			Thread thread = new Thread(delegate()
			{
				using (GNewAccount dlg = new GNewAccount(null))
				{
					string[] rgEmails = { "", "not an address" };
					int nStep = 0;
					EventHandler idle = delegate
					{
						// any other screen (the verification of an address taken as good) is cancelled
						foreach (Form f in Application.OpenForms)
							if (f != dlg && f.Visible && f.Modal)
								f.DialogResult = DialogResult.Cancel;
						if (!dlg.Visible)
							return;
						if (nStep < rgEmails.Length)
						{
							dlg.Email = rgEmails[nStep++];
							Find<Control>(dlg, "_tboxPassword").Text = "secret1";
							Find<Control>(dlg, "_tboxRepassword").Text = "secret1";
							dlg.DialogResult = DialogResult.OK;
							foreach (Form f in Application.OpenForms)
								if (f is VBalloon && f.Visible)
									strShown += ((VBalloon) f).balloonTitle.Text + "|";
							strShown += dlg.Visible + "|";
							VBalloon.HideAllBalloons();
						}
						else
							dlg.DialogResult = DialogResult.Cancel;
					};
					Application.Idle += idle;
					dr = dlg.ShowDialog();
					Application.Idle -= idle;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(120000));
			Assert.Equal(DialogResult.Cancel, dr);
			Assert.Equal("Invalid Email Address|True|Invalid Email Address|True|", strShown);
		}

		[Fact]
		public void NewAccountPageMailsACodeAndTheCodeLeadsToTheAccountDetails()
		{
			using (WizardWindow wiz = new WizardWindow(_app, new NewAccount1(_app)))
			{
				wiz.Show();
				Application.DoEvents();
				NewAccount1 page = (NewAccount1) wiz.PageControl;

				Find<TextBox>(page, "_tboxEmail").Text = "not an address";
				Click(wiz, WizardWindow.DialogButtons.B2);
				Assert.False(page.CodeSent);

				Find<TextBox>(page, "_tboxEmail").Text = "bo@example.org";
				Click(wiz, WizardWindow.DialogButtons.B2);
				Assert.True(page.CodeSent);
				Assert.Equal("bo@example.org", ((NewAccountWizardObject) wiz.WizardObject).Email);

				Find<TextBox>(page, "_tboxCode").Text = _service.MailedCode("bo@example.org", "verification").ToString("N");
				Click(wiz, WizardWindow.DialogButtons.B2);
				Assert.IsType<NewAccount3>(wiz.PageControl);
			}
		}
	}
}
