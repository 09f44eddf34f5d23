/*
 * Checks the notices GNotifyDialog looks up by number. Notice 14 builds a dialog whose accept
 * button reads "&Yes" and answers Yes, and whose cancel button answers No. An unknown number gives
 * no notice and answers No.
 */
using System.Windows.Forms;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.CustomControls
{
	// The notices the controls ask by number: a question answers Yes or No.
	public class NotifyDialogTests
	{
		[Fact]
		public void SkipQuestionOffersYesAndEscapeMeansNo()
		{
			using (GNotifyDialog dlg = new GNotifyDialog(GNotifyDialog.GetNotification(14)))
			{
				Button yes = (Button)dlg.AcceptButton;
				Button no = (Button)dlg.CancelButton;
				Assert.Equal("&Yes", yes.Text);
				Assert.Equal(DialogResult.Yes, yes.DialogResult);
				Assert.Equal(DialogResult.No, no.DialogResult);
			}
		}

		[Fact]
		public void UnknownNumberAnswersNoWithoutShowingAnything()
		{
			Assert.Null(GNotifyDialog.GetNotification(999));
			Assert.Equal(DialogResult.No, GNotifyDialog.ShowNotification(999));
		}
	}
}
