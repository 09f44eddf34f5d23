/*
 * A modal dialog for choosing a catalog file path, either typed into the box or picked through
 * Browse. Callers can preset or read the path through AlbumPath. Every change to the text checks
 * the disk again, so OK's enabled state follows the file existing at that moment.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BriraRex.APSA
{
	/// <summary>
	/// Asks for the album catalog (.psa) to import: a path box, a Browse button and OK/Cancel.
	/// OK is enabled only while the path names an existing file.
	/// </summary>
	public class GAlbumPath : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label promptLabel;
		private System.Windows.Forms.TextBox pathBox;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.ComponentModel.Container components = null;

		public GAlbumPath()
		{
			InitializeComponent();
			// Needed because an empty box raises no TextChanged; File.Exists gives false for an
			// empty string, so OK starts disabled.
			UpdateButtons();
		}

		public string AlbumPath
		{
			get { return pathBox.Text; }
			set { pathBox.Text = value; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.promptLabel = new System.Windows.Forms.Label();
			this.pathBox = new System.Windows.Forms.TextBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// promptLabel
			// 
			this.promptLabel.Location = new System.Drawing.Point(12, 12);
			this.promptLabel.Name = "promptLabel";
			this.promptLabel.Size = new System.Drawing.Size(360, 16);
			this.promptLabel.TabIndex = 0;
			this.promptLabel.Text = "Choose the photo album catalog (.psa) to import:";
			// 
			// pathBox
			// 
			this.pathBox.Location = new System.Drawing.Point(12, 32);
			this.pathBox.Name = "pathBox";
			this.pathBox.Size = new System.Drawing.Size(280, 20);
			this.pathBox.TabIndex = 1;
			this.pathBox.TextChanged += new System.EventHandler(this.pathBox_TextChanged);
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(298, 31);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(75, 23);
			this.browseButton.TabIndex = 2;
			this.browseButton.Text = "Browse...";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(217, 68);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(298, 68);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			// 
			// GAlbumPath
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(386, 102);
			this.Controls.Add(this.promptLabel);
			this.Controls.Add(this.pathBox);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GAlbumPath";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import Photo Album";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void UpdateButtons()
		{
			okButton.Enabled = File.Exists(pathBox.Text);
		}

		private void pathBox_TextChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void browseButton_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = "Photo Album catalogs (*.psa)|*.psa|All files (*.*)|*.*";
				dlg.CheckFileExists = true;
				if (File.Exists(pathBox.Text))
					dlg.FileName = pathBox.Text;
				// A picked file fills the box, and its TextChanged re-checks the path and enables
				// OK; cancelling leaves the typed path unchanged.
				if (dlg.ShowDialog(this) == DialogResult.OK)
					pathBox.Text = dlg.FileName;
			}
		}
	}
}
