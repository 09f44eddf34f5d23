using System;

using Grouper.CustomControls;

namespace BriraRex.Core
{
	/// <summary>
	/// The command object the screens use (App.AppInstance.Commands), and the screens' say in
	/// whether the program may close.
	/// </summary>
	public partial class App
	{
		/// <summary>
		/// A screen that must not be closed yet (unsaved work) returns itself; null lets the
		/// program close.
		/// </summary>
		public delegate GDialog CanCloseDelegate(object sender);

		public event CanCloseDelegate OnCanClose;

		private Commands _commands = null;

		public Commands Commands
		{
			get
			{
				if (_commands == null)
					_commands = new Commands(this);
				return _commands;
			}
		}

		/// <summary>
		/// Asks each screen registered on OnCanClose; the first that is not ready to close is
		/// returned, or null when all are.
		/// </summary>
		public GDialog CanClose()
		{
			if (OnCanClose == null)
				return null;
			foreach (CanCloseDelegate d in OnCanClose.GetInvocationList())
			{
				GDialog dlg = d(this);
				if (dlg != null)
					return dlg;
			}
			return null;
		}

	}
}
