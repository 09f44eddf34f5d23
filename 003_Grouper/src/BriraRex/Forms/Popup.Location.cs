using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Forms
{
	/// <summary>
	/// Where the status popup shows: in the corner of the screen's working area next to the
	/// taskbar, or where the user dragged it (fade mode only).
	/// </summary>
	public partial class Popup
	{
		/// <summary>
		/// Sets the resting place (targetPosition) and the place behind the taskbar edge a slide
		/// comes from and goes to (targetOut), and puts the popup where its animation starts.
		/// </summary>
		protected void SetPopupLocation()
		{
			Rectangle taskbar = Rectangle.Empty;
			uint edge = ABE_BOTTOM;
			Rectangle work = Screen.PrimaryScreen.WorkingArea;
			if (!GetTaskBarConfiguration(ref taskbar, ref edge, ref work))
			{
				edge = ABE_BOTTOM;
				work = Screen.PrimaryScreen.WorkingArea;
			}

			switch (edge)
			{
				case ABE_LEFT:
					targetPosition = new Point(work.Left, work.Bottom - this.Height);
					targetOut = new Point(work.Left - this.Width, targetPosition.Y);
					break;
				case ABE_TOP:
					targetPosition = new Point(work.Right - this.Width, work.Top);
					targetOut = new Point(targetPosition.X, work.Top - this.Height);
					break;
				case ABE_RIGHT:
					targetPosition = new Point(work.Right - this.Width, work.Bottom - this.Height);
					targetOut = new Point(work.Right, targetPosition.Y);
					break;
				default:
					targetPosition = new Point(work.Right - this.Width, work.Bottom - this.Height);
					targetOut = new Point(targetPosition.X, work.Bottom);
					break;
			}

			if (fadeAnimation && manualLocationEnabled)
			{
				targetPosition = manualLocation;
				targetOut = manualLocation;
			}

			this.Location = fadeAnimation ? targetPosition : targetOut;
		}

		/// <summary>
		/// Puts a visible popup back in its corner (after the user dragged it away).
		/// </summary>
		protected void Redock()
		{
			SetPopupLocation();
			this.Location = targetPosition;
		}
	}
}
