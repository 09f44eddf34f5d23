using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Page of the picture importer where the user says where the pictures go: a folder (by
	/// default a new one named after today under My Pictures) and a base name for the copies.
	/// </summary>
	public class Locator : UIBaseControl
	{
		private Label folderLabel;
		private TextBox folderBox;
		private Button browseButton;
		private Label nameLabel;
		private TextBox nameBox;

		public Locator()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Fills in the defaults the first time: My Pictures\yyyy-MM-dd and no base name (the
		/// copies keep their names).
		/// </summary>
		public void Init()
		{
			if (folderBox.Text.Length == 0)
				folderBox.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), DateTime.Today.ToString("yyyy-MM-dd"));
		}

		/// <summary>
		/// Checks the entries before moving on: a folder that exists or can be made, and a base
		/// name without characters a file name cannot hold.
		/// </summary>
		public bool Next()
		{
			string folder = TargetPath();
			if (folder.Length == 0 || folder.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
			{
				EWM.MessageBox("Please give the folder the pictures go to.", "Destination Folder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			if (BaseName().IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				EWM.MessageBox("The name cannot hold any of these characters: \\ / : * ? \" < > |", "Picture Names", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			try
			{
				Directory.CreateDirectory(folder);
			}
			catch (Exception ex)
			{
				EWM.MessageBox("The folder cannot be made: " + ex.Message, "Destination Folder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		public string TargetPath()
		{
			return folderBox.Text.Trim();
		}

		public string BaseName()
		{
			return nameBox.Text.Trim();
		}

		private void OnBrowse(object sender, EventArgs e)
		{
			using (FolderBrowserDialog d = new FolderBrowserDialog())
			{
				d.SelectedPath = TargetPath();
				if (d.ShowDialog(FindForm()) == DialogResult.OK)
					folderBox.Text = d.SelectedPath;
			}
		}

		private void InitializeComponent()
		{
			this.folderLabel = new Label();
			this.folderBox = new TextBox();
			this.browseButton = new Button();
			this.nameLabel = new Label();
			this.nameBox = new TextBox();
			this.SuspendLayout();
			this.folderLabel.Text = "Copy the pictures to this folder:";
			this.folderLabel.BackColor = Color.Transparent;
			this.folderLabel.Location = new Point(16, 16);
			this.folderLabel.Size = new Size(400, 18);
			this.folderBox.Location = new Point(16, 36);
			this.folderBox.Size = new Size(380, 22);
			this.folderBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.browseButton.Text = "Browse...";
			this.browseButton.Location = new Point(404, 35);
			this.browseButton.Size = new Size(80, 24);
			this.browseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.browseButton.Click += new EventHandler(OnBrowse);
			this.nameLabel.Text = "Name the copies (leave empty to keep their names):";
			this.nameLabel.BackColor = Color.Transparent;
			this.nameLabel.Location = new Point(16, 76);
			this.nameLabel.Size = new Size(400, 18);
			this.nameBox.Location = new Point(16, 96);
			this.nameBox.Size = new Size(220, 22);
			this.Controls.Add(this.folderLabel);
			this.Controls.Add(this.folderBox);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.nameBox);
			this.Name = "Locator";
			this.Size = new Size(500, 140);
			this.ResumeLayout(false);
		}
	}
}
