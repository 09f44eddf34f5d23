using System;
using System.IO;
using System.Windows.Forms;

namespace BriraRex.Forms
{
	/// <summary>
	/// Folder picker: the system folder dialog, with the choice of allowing new folders and of
	/// accepting a path that does not exist (yet).
	/// </summary>
	public class GFolderBrowser : IDisposable
	{
		private FolderBrowserDialog dialog = new FolderBrowserDialog();
		private bool mustExist = true;

		public bool AllowNew
		{
			get { return dialog.ShowNewFolderButton; }
			set { dialog.ShowNewFolderButton = value; }
		}

		public bool MustExist
		{
			get { return mustExist; }
			set { mustExist = value; }
		}

		public string SelectedPath
		{
			get { return dialog.SelectedPath; }
			set { dialog.SelectedPath = value; }
		}

		/// <summary>The folder the dialog opens on.</summary>
		public string Start
		{
			get { return dialog.SelectedPath; }
			set { dialog.SelectedPath = value; }
		}

		/// <summary>The dialog's title; the folder dialog shows it above the hint.</summary>
		public string Text
		{
			get { return text; }
			set { text = value; dialog.Description = hint != null ? text + "\n" + hint : text; }
		}

		/// <summary>The line under the title telling what to pick.</summary>
		public string Hint
		{
			get { return hint; }
			set { hint = value; dialog.Description = text != null ? text + "\n" + hint : hint; }
		}
		private string text;
		private string hint;

		public DialogResult ShowDialog(IWin32Window owner)
		{
			DialogResult result = dialog.ShowDialog(owner);
			if (result == DialogResult.OK && mustExist && !Directory.Exists(dialog.SelectedPath))
				return DialogResult.Cancel;
			return result;
		}

		public void Dispose()
		{
			dialog.Dispose();
		}
	}
}
