/*
 * Dialog for defining a custom file type from a name and a list of extensions. GetFileClass
 * normalises the extensions into a comma-joined pattern string, takes the icon from the first
 * pattern, and attaches the generic advanced search options.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;

namespace BriraRex.Forms
{
	/// <summary>
	/// Asks for a custom file type for the searcher: a name and a comma-separated list of
	/// patterns such as "*.psd,*.ai".
	/// </summary>
	public class FileTypeForm : GButtonDialog
	{
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.TextBox nameText;
		private System.Windows.Forms.Label extensionsLabel;
		private System.Windows.Forms.TextBox extensionsText;

		public FileTypeForm()
		{
			InitializeComponent();
			EnableOK();
			EnableButton(Buttons.Right, "&Cancel", DialogResult.Cancel);
			ModalTracker.Singleton.AddForm(this);
		}

		/// <summary>
		/// The type the user typed; null when no pattern was given. A bare extension ("psd" or
		/// ".psd") becomes a pattern ("*.psd").
		/// </summary>
		public FileClass GetFileClass()
		{
			string patterns = string.Empty;
			// Commas, semicolons and spaces all separate entries, and empty pieces are skipped.
			// For example, "psd; .ai *.eps" becomes "*.psd,*.ai,*.eps".
			foreach (string s in extensionsText.Text.Split(',', ';', ' '))
			{
				string x = s.Trim();
				if (x.Length == 0) continue;
				if (!x.StartsWith("*"))
					x = x.StartsWith(".") ? "*" + x : "*." + x;
				if (patterns.Length > 0) patterns += ",";
				patterns += x;
			}
			if (patterns.Length == 0)
				return null;
			// The icon lookup uses the first pattern without its leading "*", so "*.psd" is looked
			// up as ".psd".
			Icon icon = BriraRex.Utils.FileImagesManager.ImagesManager.GetIconForType(patterns.Split(',')[0].Substring(1), false, false);
			return new FileClass(nameText.Text.Trim(), patterns, icon, AdvancedSearchOptions.GetGenericAdvancedOptions());
		}

		private void InitializeComponent()
		{
			this.nameLabel = new System.Windows.Forms.Label();
			this.nameText = new System.Windows.Forms.TextBox();
			this.extensionsLabel = new System.Windows.Forms.Label();
			this.extensionsText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// nameLabel
			// 
			this.nameLabel.BackColor = System.Drawing.Color.Transparent;
			this.nameLabel.Location = new System.Drawing.Point(24, 48);
			this.nameLabel.Size = new System.Drawing.Size(120, 20);
			this.nameLabel.Text = "Type name:";
			// 
			// nameText
			// 
			this.nameText.Location = new System.Drawing.Point(150, 46);
			this.nameText.Size = new System.Drawing.Size(260, 20);
			this.nameText.TabIndex = 1;
			// 
			// extensionsLabel
			// 
			this.extensionsLabel.BackColor = System.Drawing.Color.Transparent;
			this.extensionsLabel.Location = new System.Drawing.Point(24, 80);
			this.extensionsLabel.Size = new System.Drawing.Size(120, 20);
			this.extensionsLabel.Text = "Extensions:";
			// 
			// extensionsText
			// 
			this.extensionsText.Location = new System.Drawing.Point(150, 78);
			this.extensionsText.Size = new System.Drawing.Size(260, 20);
			this.extensionsText.TabIndex = 2;
			// 
			// FileTypeForm
			// 
			this.ClientSize = new System.Drawing.Size(440, 170);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.nameText);
			this.Controls.Add(this.extensionsLabel);
			this.Controls.Add(this.extensionsText);
			this.Name = "FileTypeForm";
			this.Text = "Custom File Type";
			this.ResumeLayout(false);
		}
	}
}
