using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A dialog laid out the common way: a header picture at the top right (captionPanel), a close
	/// button in the corner (closeButton, the form's cancel button) and a strip for the dialog's
	/// buttons at the bottom (buttonHolder). Subclasses place these in their designer code.
	/// </summary>
	public class GenericForm : GDialog
	{
		protected BitmapButton closeButton;
		protected BitmapPanel captionPanel;
		protected BitmapPanel buttonHolder;

		public GenericForm()
		{
			InitializeComponent();
			// its header (captionPanel, closeButton) stands for the caption: no room is kept above it,
			// and closeButton for the caption's close box
			captionRoom = 0;
			ncm.ShowClose = false;
		}

		private void InitializeComponent()
		{
			this.closeButton = new BitmapButton();
			this.captionPanel = new BitmapPanel();
			this.buttonHolder = new BitmapPanel();
			this.SuspendLayout();
			//
			// closeButton
			//
			this.closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.closeButton.BackColor = Color.Transparent;
			this.closeButton.DialogResult = DialogResult.Cancel;
			this.closeButton.PictureID = "DialogBtnClose.png";
			this.closeButton.Size = new Size(18, 18);
			this.closeButton.TabStop = false;
			this.closeButton.TooltipText = "Close";
			this.closeButton.UserClicked += new EventHandler(OnCloseClicked);
			//
			// captionPanel
			//
			this.captionPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.captionPanel.BackColor = Color.Transparent;
			this.captionPanel.Location = new Point(8, 8);
			//
			// buttonHolder
			//
			this.buttonHolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonHolder.BackColor = Color.Transparent;
			this.buttonHolder.ImageMode = BitmapPanel.ImageModes.Stretched;
			//
			// GenericForm
			//
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.captionPanel);
			this.Controls.Add(this.buttonHolder);
			this.ResumeLayout(false);
		}

		private void OnCloseClicked(object sender, EventArgs e)
		{
			if (!Modal)
				Close();
		}
	}
}
