/*
 * Lets a user pick any file and shows what ImageLoader.MakeThumbnail returns for it. The result
 * sits centred and unscaled in a 200 x 200 picture box, and the label gives its pixel size, or "no
 * picture" when the result is null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Hidden test window for the thumbnail maker (About box, Ctrl+Alt click): pick a picture
	/// file and see the thumbnail ImageLoader makes of it.
	/// </summary>
	public class GThumbnailTest : Grouper.CustomControls.GDialog
	{
		private PictureBox thumbBox;
		private Button openButton;
		private Label infoLabel;

		public GThumbnailTest()
		{
			this.thumbBox = new PictureBox();
			this.openButton = new Button();
			this.infoLabel = new Label();
			this.thumbBox.Location = new Point(10, 10);
			this.thumbBox.Size = new Size(200, 200);
			this.thumbBox.SizeMode = PictureBoxSizeMode.CenterImage;
			this.openButton.Location = new Point(10, 220);
			this.openButton.Text = "&Open...";
			this.openButton.Click += new EventHandler(this.openButton_Click);
			this.infoLabel.Location = new Point(100, 224);
			this.infoLabel.Size = new Size(120, 20);
			this.ClientSize = new Size(220, 250);
			this.Text = "Thumbnail Test";
			this.Controls.AddRange(new Control[] { this.thumbBox, this.openButton, this.infoLabel });
		}

		private void openButton_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				// The previous image is disposed only after the box holds the new one, so the box
				// never shows a disposed image. A cancelled dialog returns earlier and keeps the
				// old image.
				Image old = this.thumbBox.Image;
				this.thumbBox.Image = ImageLoader.MakeThumbnail(dlg.FileName);
				if (old != null)
					old.Dispose();
				this.infoLabel.Text = this.thumbBox.Image == null ? "no picture" : this.thumbBox.Image.Width + " x " + this.thumbBox.Image.Height;
			}
		}
	}
}
