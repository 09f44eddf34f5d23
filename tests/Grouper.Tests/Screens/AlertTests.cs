/*
 * Tests that a desktop alert and a validation balloon appear while the text box in a test form
 * keeps the keyboard focus. The constructor makes an App over a temporary data folder, shows the
 * form, focuses the box and pumps messages. Dispose closes the form and deletes the folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.Screens
{
	// The desktop alerts and the validation balloons, under Xvfb: they show without taking the
	// keyboard focus from the window the user types in.
	public class AlertTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-alerts-" + Guid.NewGuid().ToString("N"));
		readonly Form _form = new Form();
		readonly TextBox _box = new TextBox();

		public AlertTests()
		{
			new App(new string[] { "-test", "-data", _dir });
			_form.Controls.Add(_box);
			_form.Show();
			_box.Focus();
			Application.DoEvents();
		}

		public void Dispose()
		{
			_form.Dispose();
			try { Directory.Delete(_dir, true); } catch { }
		}

		static T Open<T>() where T : Form
		{
			foreach (Form f in Application.OpenForms)
				if (f is T)
					return (T) f;
			return null;
		}

		[Fact]
		public void AlertShowsOnThisThreadWithoutTheFocusAndGoesWhenItsTimeIsUp()
		{
			PopupFormManager.Singleton.Initialize();
			PopupRequest pr = new PopupRequest("Bob is now online");
			// A 100 ms timeout makes the popup hide quickly. The loop below pumps messages for up
			// to 20 seconds until it is gone.
			pr.Timeout = 100;
			Assert.Same(pr, PopupFormManager.Singleton.QueuePopup(pr));

			Popup popup = Open<Popup>();
			Assert.True(popup.Visible);
			Assert.False(popup.InvokeRequired);
			Assert.True(_box.Focused);

			DateTime end = DateTime.Now.AddSeconds(20);
			while (popup.Visible && DateTime.Now < end)
				Application.DoEvents();
			Assert.False(popup.Visible);
		}

		[Fact]
		public void EmptyGroupNameShowsItsBalloonWithoutTheFocus()
		{
			ValidatorGroupName v = new ValidatorGroupName();
			v.AcceptBlank = false;
			v.Validatee = _box;

			// AllValid returns the first failing validator, here v, because the box is empty and
			// blanks are not accepted.
			Assert.Same(v, Validator.AllValid(_form, true));
			Assert.True(VBalloon.BalloonShown);
			Assert.True(Open<VBalloon>().Visible);
			Assert.True(_box.Focused);
			VBalloon.HideAllBalloons();
		}
	}
}
