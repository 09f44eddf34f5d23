using System;
using System.Drawing;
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
	}
}
