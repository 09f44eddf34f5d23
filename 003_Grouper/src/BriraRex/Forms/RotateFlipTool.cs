/*
 * A photo tool that rotates the current picture by quarter turns or mirrors it, with one button
 * for each action. Activate stores the picture that the button handlers act on, and Deactivate
 * clears it.
 */
namespace BriraRex.Forms {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using BriraRex.Picture;

	public class RotateFlipTool: PhotoTool{
		RotateFlipControl rControl;

        public RotateFlipTool() {
			Name = "Rotate Flip";
			allowSelection = false;
        }

        public override void Activate(Picture p) {
			this.Picture = p;
        }

        public override void Deactivate() {
			Picture = null;
        }

        public override Control GetInterface() {
			// The control is built once and then reused, so the handlers are attached only the
			// first time and a button never fires twice per click.
			if(rControl == null) {
				rControl = new RotateFlipControl();
				rControl.rightButton.Click += new EventHandler(OnRight);
				rControl.leftButton.Click += new EventHandler(OnLeft);
				rControl.flipXButton.Click += new EventHandler(OnFlipX);
				rControl.flipYButton.Click += new EventHandler(OnFlipY);
			}
			return rControl;
        }

        public override void SelectionChanged(Rectangle r) {
			
        }

		private void OnFlipX(object sender, EventArgs e) {
			Picture.RotateFlip(RotateFlipType.RotateNoneFlipX);
		}

		private void OnFlipY(object sender, EventArgs e) {
			Picture.RotateFlip(RotateFlipType.RotateNoneFlipY);
		}

		private void OnRight(object sender, EventArgs e) {
			Picture.RotateFlip(RotateFlipType.Rotate90FlipNone);
		}

		private void OnLeft(object sender, EventArgs e) {
			// Rotate270 clockwise equals one quarter turn to the left.
			Picture.RotateFlip(RotateFlipType.Rotate270FlipNone);
		}
	}
}
