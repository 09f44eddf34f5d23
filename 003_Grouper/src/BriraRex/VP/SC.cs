/*
 * Lets a user step through the .jpg files of a folder, showing a thumbnail of the current one and,
 * beneath it, a black-and-white mask of the pixels whose Cr and Cb fall inside the four threshold
 * ranges. CreateLUT fills the colour tables once. After that, GetFiles, UpdateImage and CreateMask
 * run in that order whenever the folder or index changes, each reading the field the previous one
 * set, while a threshold change reruns only CreateMask.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using BriraRex.Picture;
using Grouper.CustomControls;

namespace BriraRex.VP
{
	public class SC : GDialog
	{
		private TextBox sourcePath;
		private Button browseButton;
		private BitmapPanel sourceImage;
		private Button previousImage;
		private Button nextImage;
		private BitmapPanel maskImage;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown crMin;
		private System.Windows.Forms.NumericUpDown crMax;
		private System.Windows.Forms.NumericUpDown cbMax;
		private System.Windows.Forms.NumericUpDown cbMin;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Indexed by a 16-bit RGB565 colour, each entry holds that colour's truncated Cr (or Cb),
		/// so CreateMask does a table lookup per pixel instead of a conversion.
		/// </summary>
		protected int[] Cr;
		protected int[] Cb;
		protected int index = 0;
		protected Bitmap image;
		protected Bitmap mask;
		protected string[] files;

		public SC()
		{
			// Controls must exist before GetFiles reads sourcePath and CreateMask reads the
			// threshold boxes, and CreateLUT must precede CreateMask, which indexes the tables.
			InitializeComponent();

			CreateLUT();
		
			GetFiles();		
			UpdateImage();
			CreateMask();
		}

		protected void CreateLUT()
		{
			Cr = new int[65536];
			Cb = new int[65536];

			for(int i = 0; i < 65536; ++i)
			{
				// Splits the index as RGB565 (5 red, 6 green, 5 blue bits) and shifts each part
				// back to 8 bits, so index 0xFFFF becomes (248, 252, 248).
				int r = i >> 11;
				int g = (i >> 5) & 63;
				int b = i & 31;

				r <<= 3;
				g <<= 2;
				b <<= 3;

				float y = 0;
				float cr = 0;
				float cb = 0;

				ImageUtility.RGB2YCbCr((int)r, (int)g, (int)b, ref y, ref cb, ref cr);

				Cr[i] = (int)cr;
				Cb[i] = (int)cb;
			}
		}

		protected unsafe void CreateMask()
		{
			if(mask != null)
			{
				maskImage.ClearPicture(true);
				mask = null;
			}

			if(image == null)
			{
				return;
			}

			mask = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);

			using(Graphics g = Graphics.FromImage(mask))
			{
				g.Clear(Color.Black);
			}

			BitmapData maskData = mask.LockBits(new Rectangle(0, 0, mask.Width, mask.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			BitmapData imageData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

			int crMinT = (int)crMin.Value;
			int crMaxT = (int)crMax.Value;
			int cbMinT = (int)cbMin.Value;
			int cbMaxT = (int)cbMax.Value;

			byte* maskPtr = (byte*)maskData.Scan0;
			byte* imagePtr = (byte*)imageData.Scan0;

			// Rows are addressed through Stride, not Width*3, because locked rows may be padded,
			// and each pixel's bytes come in blue, green, red order.
			for(int y = 0; y < image.Height; ++y)
			{
				for(int x = 0; x < image.Width; ++x)
				{
					int b = imagePtr[y * imageData.Stride + x * 3 + 0];
					int g = imagePtr[y * imageData.Stride + x * 3 + 1];
					int r = imagePtr[y * imageData.Stride + x * 3 + 2];

					// Drops the low bits to build the same RGB565 key as the tables, e.g. (200,
					// 100, 50) gives (25<<11)|(25<<5)|6 = 52006.
					int i =	((r >> 3) << 11) |
						((g >> 2) << 5) |
						((b >> 3) << 0);
			
					int cr = Cr[i];
					int cb = Cb[i];

					// Bounds are exclusive, so with the default Cr range of 140 to 165 only 141 to
					// 164 passes, and equal min and max match nothing.
					if(cr > crMinT && cr < crMaxT &&
						cb > cbMinT && cb < cbMaxT)
					{
						maskPtr[y * maskData.Stride + x * 3 + 0] = 255;
						maskPtr[y * maskData.Stride + x * 3 + 1] = 255;
						maskPtr[y * maskData.Stride + x * 3 + 2] = 255;
					}
				}
			}

			mask.UnlockBits(maskData);
			image.UnlockBits(imageData);

			maskImage.SetPicture(mask);
			maskImage.Update();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.sourcePath = new System.Windows.Forms.TextBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.sourceImage = new Grouper.CustomControls.BitmapPanel();
			this.previousImage = new System.Windows.Forms.Button();
			this.nextImage = new System.Windows.Forms.Button();
			this.maskImage = new Grouper.CustomControls.BitmapPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.crMin = new System.Windows.Forms.NumericUpDown();
			this.crMax = new System.Windows.Forms.NumericUpDown();
			this.cbMax = new System.Windows.Forms.NumericUpDown();
			this.cbMin = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.crMin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.crMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMin)).BeginInit();
			this.SuspendLayout();
			// 
			// sourcePath
			// 
			this.sourcePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.sourcePath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.sourcePath.Location = new System.Drawing.Point(8, 8);
			this.sourcePath.Name = "sourcePath";
			this.sourcePath.Size = new System.Drawing.Size(344, 20);
			this.sourcePath.TabIndex = 0;
			this.sourcePath.Text = "E:\\exif's with embedded thumbnails";
			// 
			// browseButton
			// 
			this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.browseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.browseButton.Location = new System.Drawing.Point(360, 8);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(64, 20);
			this.browseButton.TabIndex = 1;
			this.browseButton.Text = "Browse";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// sourceImage
			// 
			this.sourceImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.sourceImage.DisposeImage = true;
			this.sourceImage.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Scaled;
			this.sourceImage.Location = new System.Drawing.Point(8, 40);
			this.sourceImage.Name = "sourceImage";
			this.sourceImage.RedrawOnFocusChange = false;
			this.sourceImage.Size = new System.Drawing.Size(258, 258);
			this.sourceImage.TabIndex = 2;
			this.sourceImage.Text = "bitmapPanel1";
			// 
			// previousImage
			// 
			this.previousImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.previousImage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.previousImage.Location = new System.Drawing.Point(272, 40);
			this.previousImage.Name = "previousImage";
			this.previousImage.Size = new System.Drawing.Size(40, 24);
			this.previousImage.TabIndex = 3;
			this.previousImage.Text = "<<";
			this.previousImage.Click += new System.EventHandler(this.previousImage_Click);
			// 
			// nextImage
			// 
			this.nextImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.nextImage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.nextImage.Location = new System.Drawing.Point(320, 40);
			this.nextImage.Name = "nextImage";
			this.nextImage.Size = new System.Drawing.Size(40, 24);
			this.nextImage.TabIndex = 4;
			this.nextImage.Text = ">>";
			this.nextImage.Click += new System.EventHandler(this.nextImage_Click);
			// 
			// maskImage
			// 
			this.maskImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.maskImage.DisposeImage = true;
			this.maskImage.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.maskImage.Location = new System.Drawing.Point(8, 312);
			this.maskImage.Name = "maskImage";
			this.maskImage.RedrawOnFocusChange = false;
			this.maskImage.Size = new System.Drawing.Size(258, 258);
			this.maskImage.TabIndex = 5;
			this.maskImage.Text = "maskImage";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(280, 320);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Cr min / max";
			// 
			// crMin
			// 
			this.crMin.Location = new System.Drawing.Point(280, 336);
			this.crMin.Maximum = new System.Decimal(new int[] {
																  256,
																  0,
																  0,
																  0});
			this.crMin.Minimum = new System.Decimal(new int[] {
																  16,
																  0,
																  0,
																  0});
			this.crMin.Name = "crMin";
			this.crMin.Size = new System.Drawing.Size(64, 20);
			this.crMin.TabIndex = 7;
			this.crMin.Value = new System.Decimal(new int[] {
																140,
																0,
																0,
																0});
			this.crMin.ValueChanged += new System.EventHandler(this.tchange);
			// 
			// crMax
			// 
			this.crMax.Location = new System.Drawing.Point(352, 336);
			this.crMax.Maximum = new System.Decimal(new int[] {
																  256,
																  0,
																  0,
																  0});
			this.crMax.Minimum = new System.Decimal(new int[] {
																  16,
																  0,
																  0,
																  0});
			this.crMax.Name = "crMax";
			this.crMax.Size = new System.Drawing.Size(64, 20);
			this.crMax.TabIndex = 8;
			this.crMax.Value = new System.Decimal(new int[] {
																165,
																0,
																0,
																0});
			this.crMax.ValueChanged += new System.EventHandler(this.tchange);
			// 
			// cbMax
			// 
			this.cbMax.Location = new System.Drawing.Point(352, 392);
			this.cbMax.Maximum = new System.Decimal(new int[] {
																  256,
																  0,
																  0,
																  0});
			this.cbMax.Minimum = new System.Decimal(new int[] {
																  16,
																  0,
																  0,
																  0});
			this.cbMax.Name = "cbMax";
			this.cbMax.Size = new System.Drawing.Size(64, 20);
			this.cbMax.TabIndex = 10;
			this.cbMax.Value = new System.Decimal(new int[] {
																135,
																0,
																0,
																0});
			this.cbMax.ValueChanged += new System.EventHandler(this.tchange);
			// 
			// cbMin
			// 
			this.cbMin.Location = new System.Drawing.Point(280, 392);
			this.cbMin.Maximum = new System.Decimal(new int[] {
																  256,
																  0,
																  0,
																  0});
			this.cbMin.Minimum = new System.Decimal(new int[] {
																  16,
																  0,
																  0,
																  0});
			this.cbMin.Name = "cbMin";
			this.cbMin.Size = new System.Drawing.Size(64, 20);
			this.cbMin.TabIndex = 9;
			this.cbMin.Value = new System.Decimal(new int[] {
																140,
																0,
																0,
																0});
			this.cbMin.ValueChanged += new System.EventHandler(this.tchange);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(280, 376);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 11;
			this.label2.Text = "Cb min / max";
			// 
			// SC
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(436, 584);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cbMax);
			this.Controls.Add(this.cbMin);
			this.Controls.Add(this.crMax);
			this.Controls.Add(this.crMin);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.maskImage);
			this.Controls.Add(this.nextImage);
			this.Controls.Add(this.previousImage);
			this.Controls.Add(this.sourceImage);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.sourcePath);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "SC";
			this.Text = "SC";
			((System.ComponentModel.ISupportInitialize)(this.crMin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.crMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMin)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void browseButton_Click(object sender, System.EventArgs e)
		{
			using(GFolderBrowser gfb = new GFolderBrowser())
			{
				gfb.AllowNew = false;
				gfb.MustExist = true;

				if( Directory.Exists(sourcePath.Text) )
					gfb.Start = sourcePath.Text;

				if(gfb.ShowDialog(this) ==  DialogResult.OK)
				{	
					sourcePath.Text = gfb.SelectedPath;
					GetFiles();	
					UpdateImage();
					CreateMask();
				}		 
			}
		}

		protected void UpdateImage()
		{
			sourceImage.ClearPicture(false);
			image = null;

			if(files == null || index < 0 || index >= files.Length)
			{
				return;
			}

			// Only the thumbnail is kept in image, so the mask is built at thumbnail size; the
			// decoded file is disposed here.
			using(Image bitmap = ImageUtility.CreateImage(files[index], PixelFormat.Format24bppRgb))
			{
				image = ImageUtility.CreateThumbnail(bitmap, 256, 256) as Bitmap;
				sourceImage.SetPicture(image);
			}
		}

		protected void GetFiles()
		{
			// A missing folder leaves files null, which UpdateImage and the arrow handlers treat
			// as nothing to show.
			files = Directory.Exists(sourcePath.Text) ? Directory.GetFiles(sourcePath.Text, "*.jpg") : null;
		}

		private void previousImage_Click(object sender, System.EventArgs e)
		{
			if(files == null)
			{
				return;
			}

			// Clamps to the first and last file; on an empty folder this yields 0, which
			// UpdateImage then rejects as out of range.
			index = Math.Max(0, Math.Min(files.Length - 1, index - 1));

			UpdateImage();
			CreateMask();
		}

		private void nextImage_Click(object sender, System.EventArgs e)
		{
			if(files == null)
			{
				return;
			}

			index = Math.Max(0, Math.Min(files.Length - 1, index + 1));

			UpdateImage();
			CreateMask();
		}

		private void tchange(object sender, System.EventArgs e)
		{
			CreateMask();
		}
	}
}
