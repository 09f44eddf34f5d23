/*
 * Defines the editor's tools and their shared lifecycle. GetInterface lazily builds one panel per
 * tool and hooks its events once, Activate hands the tool the picture to edit, and Deactivate
 * drops it. SelectionChanged receives pixel selections for tools whose AllowSelection is true. The
 * slider tools adjust a clone of the picture's bitmap and assign it to the picture's Proxy,
 * leaving the bitmap itself untouched. The red-eye and crop tools act only when their apply button
 * is clicked, using the selection they last received.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using BriraRex.Picture;

namespace BriraRex.Forms
{
	/// <summary>
	/// Base of every tool listed in the editor; ToString returns Name for display, and each
	/// subclass constructor fixes allowSelection.
	/// </summary>
	public abstract class PhotoTool: IDisposable
	{
		protected string name;
		protected Image icon;
		protected bool allowSelection = false;
		protected Picture.Picture picture;

		public PhotoTool() {}
		
		/// <summary>
		/// Disposes the icon and clears the field, so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (icon != null)
			{
				icon.Dispose();
				icon = null;
			}
		}

		public string Name
		{
			get {return name;}
			set {name = value;}
		}

		public override string ToString()
		{
			return name;
		}
		
		public Image Icon
		{
			get {return icon;}
			set {icon = value;}
		}
		
		protected Picture.Picture Picture
		{
			get {return picture;}
			set {picture = value;}
		}
		
		public bool AllowSelection
		{
			get {return allowSelection;}
		}

		public abstract Control GetInterface();
		public abstract void Activate(Picture.Picture p);
		public abstract void Deactivate();

		public abstract void SelectionChanged(Rectangle r);
	}

	public class BrightnessContrastTool : PhotoTool
	{
		private BrightnessContrastControl bcControl;

		public BrightnessContrastTool()
		{
			this.Name = "Brightness and Contrast";
			this.allowSelection = false;
		}

		public override void Activate(Picture.Picture p)
		{
			// The picture is stored before the slider reset because a reset that changes the value
			// raises ValueChanged, and that handler reads the picture.
			this.Picture = p;
			(this.GetInterface() as BrightnessContrastControl).brightTrack.Value = 0;
		}
		
        public override void SelectionChanged(Rectangle r)
        {
        }

        public override void Deactivate()
        {
            this.Picture = null;
        }

        public override Control GetInterface()
        {
            if (bcControl == null)
            {
                bcControl = new BrightnessContrastControl();
                bcControl.brightTrack.ValueChanged += new EventHandler(brightTrack_ValueChanged);
            }

            return bcControl;
        }
		
        private void brightTrack_ValueChanged(object sender, EventArgs e)
        {
            // Slider value over 100: a value of 25 gives 0.25 for SetBrightness.
            float f = bcControl.brightTrack.Value / 100f;

            // Works on a clone so each slider move starts from the unchanged bitmap rather than
            // compounding earlier moves; the result is assigned to Proxy.
            Bitmap newBmp = picture.Bitmap.Clone() as Bitmap;

            ImageUtility.SetBrightness(newBmp, f);

            this.Picture.Proxy = newBmp;
        }
    }

	public class SaturationTool : PhotoTool
	{
		private SaturationControl sControl;

		public SaturationTool()
		{
			this.Name = "Saturation";
			this.allowSelection = false;
		}

		public override void Activate(Picture.Picture p)
		{
			// Stored before resetting the slider to 100, which maps to a saturation factor of 1.0.
			this.Picture = p;
			(this.GetInterface() as SaturationControl).saturationTrack.Value = 100;
		}

		public override void SelectionChanged(Rectangle r)
		{
		}

		public override void Deactivate()
		{
			this.Picture = null;
		}

		public override Control GetInterface()
		{
			if (sControl == null)
			{
				sControl = new SaturationControl();
				sControl.saturationTrack.ValueChanged += new EventHandler(saturationTrack_ValueChanged);
			}

			return sControl;
		}

		private void saturationTrack_ValueChanged(object sender, EventArgs e)
		{
			Bitmap newBmp = picture.Bitmap.Clone() as Bitmap;

			// A slider value of 50 gives 0.5, set on a fresh matrix and applied to the clone
			// through ImageAttributes.
			float saturation = sControl.saturationTrack.Value / 100.0f;

			XColorMatrix matrix = new XColorMatrix();

			matrix.SetSaturation(saturation, System.Drawing.Drawing2D.MatrixOrder.Prepend);

			using (ImageAttributes imageAttr = new ImageAttributes())
			{
				imageAttr.SetColorMatrix(matrix.ColorMatrix);
				ImageUtility.ApplyImageAttributes(newBmp, imageAttr);
			}

			this.Picture.Proxy = newBmp;
		}
	}

	public class RedEyeTool : PhotoTool
	{
		private RedEyeFixer redEyeFixer;
		private RedEyeControl rControl;
		private Rectangle selection;

		public RedEyeTool()
		{
			this.Name = "Red Eye Fixer";
			this.allowSelection = true;
		}

		public override void Activate(Picture.Picture p)
		{
			this.Picture = p;
			// A new fixer is created on each activation.
			redEyeFixer = new RedEyeFixer();
		}

		public override void Deactivate()
		{
			this.Picture = null;
		}

		public override Control GetInterface()
		{
			if (rControl == null)
			{
				rControl = new RedEyeControl();
				rControl.applyButton.Click += new EventHandler(OnApply);
			}

			return rControl;
		}

		/// <summary>
		/// Apply is enabled only for a selection with positive width and height; the rectangle is
		/// kept for OnApply.
		/// </summary>
		public override void SelectionChanged(Rectangle r)
		{
			(this.GetInterface() as RedEyeControl).applyButton.Enabled = r.Width > 0 && r.Height > 0;

			selection = r;
		}

		private void OnApply(object sender, EventArgs e)
		{
			if (selection.Width > 0 && selection.Height > 0)
			{
				// Clips the selection to the picture bounds. For a 640x480 picture with bounds at
				// the origin, a 100x100 selection at (600, 400) becomes (600, 400, 40, 80). An
				// empty intersection does nothing.
				Rectangle destRegion = Rectangle.Intersect(this.picture.Bounds, this.selection);
				if (destRegion.Width > 0 && destRegion.Height > 0)
				{
					using (Bitmap bmpSource = ImageUtility.CreateImage(this.picture.Bitmap, destRegion) as Bitmap)
					{
						using (Bitmap bmpDest = redEyeFixer.ProcessSubImage(bmpSource) as Bitmap)
						{

							// Paste the new image onto the source

							using (Graphics g = Graphics.FromImage(this.picture.Bitmap))
							{
								// SourceCopy replaces the target pixels, alpha included, with the
								// processed ones instead of blending over them.
								g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
								g.DrawImage(bmpDest, destRegion, new Rectangle(0, 0, destRegion.Width, destRegion.Height), GraphicsUnit.Pixel);
							}
						}
					}

					// This edit goes straight into the bitmap rather than through Proxy, so the
					// change event is raised here; the editor's handler then refreshes the view.
					this.picture.InvokePictureChanged();
				}
			}
		}
	}

	public class GammaTool : PhotoTool
	{
		private GammaControl gControl;

		public GammaTool()
		{
			this.Name = "Gamma Correction";
			this.allowSelection = false;
		}

		public override void Activate(Picture.Picture p)
		{
			// Stored before resetting the slider to 1000, which the handler turns into a gamma of
			// 1.0.
			this.Picture = p;
			(this.GetInterface() as GammaControl).gammaTrack.Value = 1000;
		}

		public override void Deactivate()
		{
			this.Picture = null;
		}

		public override void SelectionChanged(Rectangle r)
		{
		}

		public override Control GetInterface()
		{
			if (gControl == null)
			{
				gControl = new GammaControl();
				gControl.gammaTrack.ValueChanged += new EventHandler(gammaTrack_ValueChanged);
			}

			return gControl;
		}

		private void gammaTrack_ValueChanged(object sender, EventArgs e)
		{
			Bitmap newBmp = picture.Bitmap.Clone() as Bitmap;

			// Slider value over 1000: a value of 1500 gives 1.5.
			float f = gControl.gammaTrack.Value / 1000f;

			ImageUtility.SetGamma(newBmp, f);

			this.Picture.Proxy = newBmp;
		}
	}

	public class CropTool : PhotoTool
	{
		private Rectangle selection;
		private CropControl cControl;

		public CropTool()
		{
			this.Name = "Crop";
			this.allowSelection = true;
		}

		public override void Activate(Picture.Picture p)
		{
			this.Picture = p;
		}

		public override void Deactivate()
		{
			this.Picture = null;
		}

		public override Control GetInterface()
		{
			if (cControl == null)
			{
				cControl = new CropControl();
				cControl.applyButton.Click += new EventHandler(OnApply);
			}

			return cControl;
		}

		/// <summary>
		/// As in the red-eye tool, apply is enabled only for a non-empty selection, which is stored
		/// for OnApply.
		/// </summary>
		public override void SelectionChanged(Rectangle r)
		{
			(this.GetInterface() as CropControl).applyButton.Enabled = r.Width > 0 && r.Height > 0;

			selection = r;
		}

		private void OnApply(object sender, EventArgs e)
		{
			// Crops to the last selection received.
			this.Picture.Crop(selection);
		}
	}
}
