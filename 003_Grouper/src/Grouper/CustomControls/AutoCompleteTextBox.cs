using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A text box that completes what is typed from the file system or the URL history, as the
	/// shell's auto-complete flags say.
	/// </summary>
	public class AutoCompleteTextBox : TextBox
	{
		private static ToolTip sharedToolTip;

		protected SHAutoCompleteFlags autoCompleteFlags = SHAutoCompleteFlags.SHACF_DEFAULT;
		protected string tooltipText = "";

		[Category("Grouper"), DefaultValue(SHAutoCompleteFlags.SHACF_DEFAULT)]
		public SHAutoCompleteFlags AutoCompleteFlags
		{
			get { return autoCompleteFlags; }
			set
			{
				autoCompleteFlags = value;
				ApplyFlags();
			}
		}

		[Category("Grouper"), DefaultValue("")]
		public string TooltipText
		{
			get { return tooltipText; }
			set
			{
				tooltipText = value == null ? "" : value;
				if (sharedToolTip == null)
					sharedToolTip = new ToolTip();
				sharedToolTip.SetToolTip(this, tooltipText);
			}
		}

		/// <summary>
		/// Maps the shell flags onto the text box's completion: folders only, files and folders,
		/// or URLs; suggest and append unless forced off.
		/// </summary>
		protected void ApplyFlags()
		{
			SHAutoCompleteFlags f = autoCompleteFlags;
			if ((f & SHAutoCompleteFlags.SHACF_FILESYS_DIRS) != 0)
				AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;
			else if ((f & (SHAutoCompleteFlags.SHACF_FILESYSTEM | SHAutoCompleteFlags.SHACF_FILESYS_ONLY)) != 0)
				AutoCompleteSource = AutoCompleteSource.FileSystem;
			else if ((f & SHAutoCompleteFlags.SHACF_URLALL) != 0)
				AutoCompleteSource = AutoCompleteSource.AllUrl;
			else
				AutoCompleteSource = AutoCompleteSource.AllSystemSources;

			bool suggest = (f & SHAutoCompleteFlags.SHACF_AUTOSUGGEST_FORCE_OFF) == 0;
			bool append = (f & SHAutoCompleteFlags.SHACF_AUTOAPPEND_FORCE_ON) != 0;
			if (suggest && append)
				AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			else if (suggest)
				AutoCompleteMode = AutoCompleteMode.Suggest;
			else if (append)
				AutoCompleteMode = AutoCompleteMode.Append;
			else
				AutoCompleteMode = AutoCompleteMode.None;
		}
	}
}
