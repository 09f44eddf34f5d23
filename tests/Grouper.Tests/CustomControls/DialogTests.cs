using System;
using System.Windows.Forms;
using Grouper.CustomControls;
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
	}
}
