using System;
using System.Windows.Forms;

using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Message boxes that stay with the program's windows: each is owned by the topmost open
	/// dialog (or the active window), so it is never hidden behind them.
	/// </summary>
	public class EWM
	{
		private static IWin32Window Owner
		{
			get
			{
				Form owner = ModalTracker.Singleton.GetTop();
				if (owner == null)
					owner = Form.ActiveForm;
				if (owner != null && !owner.Visible)
					owner = null;
				return owner;
			}
		}

		public static DialogResult MessageBox(string strText, string strCaption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			App.FixFPU();
			IWin32Window owner = Owner;
			if (owner == null)
				return System.Windows.Forms.MessageBox.Show(strText, strCaption, buttons, icon);
			return System.Windows.Forms.MessageBox.Show(owner, strText, strCaption, buttons, icon);
		}

		public static DialogResult MessageBox(string strText)
		{
			return MessageBox(strText, "Grouper", MessageBoxButtons.OK, MessageBoxIcon.None);
		}

		public static DialogResult ShowWarning(string strText, string strCaption)
		{
			return MessageBox(strText, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
