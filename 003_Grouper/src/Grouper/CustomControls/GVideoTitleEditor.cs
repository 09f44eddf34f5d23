/*
 * Edits a title clip's text, font, text colour and background colour, showing the result as a
 * bitmap preview. Each edit handler writes the new value into the clip and calls UpdatePreview,
 * which has the clip re-render the panel's current picture. A preview exists only when the
 * two-argument constructor gets a non-zero image size. On closing, the preview bitmap is saved
 * through the clip as BMP.
 */
using System;

namespace Grouper.CustomControls
{
    /// <summary>
    /// Summary description for VideoTitleEditor.
    /// </summary>
	public class GVideoTitleEditor : GDialog
	{
		private Grouper.CustomControls.BitmapButton	chooseFontButton;
		private Grouper.CustomControls.BitmapButton	chooseBackColorButton;
		private Grouper.CustomControls.GrouperBox	grouperBox1;
		private Grouper.CustomControls.GrouperBox	grouperBox2;
		private System.Windows.Forms.FontDialog fontDialog1;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private Grouper.CustomControls.BitmapPanel	bitmapPanel1;
		private Grouper.CustomControls.GTextBox titleText;
		private Grouper.CustomControls.BitmapButton bitmapButton1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set only by the two-argument constructor; every handler dereferences it, so the
		/// parameterless constructor alone leaves the editor unusable.
		/// </summary>
		private Grouper.GroovieLib.GroovieMediaTitleClip _clip;
		/// <summary>
		/// A zero width or height turns off preview rendering.
		/// </summary>
		private System.Drawing.Size	_imageSize;


		public GVideoTitleEditor()
		{
			// Fix the FPU for known MS Bugs (Call for every new thread)
			BriraRex.Core.App.FixFPU();		

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Resizable = false;
		}

		public GVideoTitleEditor(System.Drawing.Size imageSize, Grouper.GroovieLib.GroovieMediaTitleClip clip) : this()
		{
			_imageSize = imageSize;
			// A blank bitmap of the clip's size (when non-zero) is created first so UpdatePreview has a picture to
			// redraw; Scaled then fits it into the 160x120 panel.
			if(imageSize.Width > 0 && imageSize.Height > 0)
				bitmapPanel1.SetPicture(new System.Drawing.Bitmap(imageSize.Width, imageSize.Height));	
			bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Scaled;
			_clip = clip;
			// Setting Text fires titleText_TextChanged, which writes back to _clip, so _clip must
			// be assigned before this line.
			this.titleText.Text = _clip.Title;
		
			UpdatePreview();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chooseFontButton = new Grouper.CustomControls.BitmapButton();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
			this.chooseBackColorButton = new Grouper.CustomControls.BitmapButton();
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this.titleText = new Grouper.CustomControls.GTextBox();
			this.fontDialog1 = new System.Windows.Forms.FontDialog();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.bitmapButton1 = new Grouper.CustomControls.BitmapButton();
			this.grouperBox1.SuspendLayout();
			this.grouperBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// chooseFontButton
			// 
			this.chooseFontButton.BackColor = System.Drawing.Color.Transparent;
			this.chooseFontButton.CapInset = 2;
			this.chooseFontButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.chooseFontButton.ForceDown = false;
			this.chooseFontButton.Location = new System.Drawing.Point(48, 165);
			this.chooseFontButton.Name = "chooseFontButton";
			this.chooseFontButton.Size = new System.Drawing.Size(96, 30);
			this.chooseFontButton.TabIndex = 1;
			this.chooseFontButton.Text = "&Font";
			this.chooseFontButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.chooseFontButton.Click += new System.EventHandler(this.OnFont1Clicked);
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.grouperBox1.Controls.Add(this.bitmapPanel1);
			this.grouperBox1.Controls.Add(this.chooseBackColorButton);
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(203)), ((System.Byte)(217)));
			this.grouperBox1.Location = new System.Drawing.Point(216, 8);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(193, 208);
			this.grouperBox1.TabIndex = 1;
			this.grouperBox1.Text = "Preview";
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel1.Location = new System.Drawing.Point(17, 34);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.RedrawOnFocusChange = false;
			this.bitmapPanel1.Size = new System.Drawing.Size(160, 120);
			this.bitmapPanel1.TabIndex = 0;
			this.bitmapPanel1.Text = "";
			// 
			// chooseBackColorButton
			// 
			this.chooseBackColorButton.BackColor = System.Drawing.Color.Transparent;
			this.chooseBackColorButton.CapInset = 2;
			this.chooseBackColorButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.chooseBackColorButton.ForceDown = false;
			this.chooseBackColorButton.Location = new System.Drawing.Point(49, 165);
			this.chooseBackColorButton.Name = "chooseBackColorButton";
			this.chooseBackColorButton.Size = new System.Drawing.Size(96, 30);
			this.chooseBackColorButton.TabIndex = 1;
			this.chooseBackColorButton.Text = "&Back Color";
			this.chooseBackColorButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.chooseBackColorButton.Click += new System.EventHandler(this.chooseBackColorButton_Click);
			// 
			// grouperBox2
			// 
			this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox2.Controls.Add(this.titleText);
			this.grouperBox2.Controls.Add(this.chooseFontButton);
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox2.Location = new System.Drawing.Point(9, 8);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(193, 208);
			this.grouperBox2.TabIndex = 0;
			this.grouperBox2.Text = "Edit the Title";
			// 
			// titleText
			// 
			this.titleText.AutoCompleteText = "";
			this.titleText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.titleText.DefaultTextColor = System.Drawing.Color.Empty;
			this.titleText.Location = new System.Drawing.Point(16, 34);
			this.titleText.Multiline = true;
			this.titleText.Name = "titleText";
			this.titleText.Size = new System.Drawing.Size(160, 120);
			this.titleText.TabIndex = 0;
			this.titleText.Text = "";
			this.titleText.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.titleText.TextColor = System.Drawing.Color.Empty;
			this.titleText.TextChanged += new System.EventHandler(this.titleText_TextChanged);
			// 
			// bitmapButton1
			// 
			this.bitmapButton1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapButton1.CapInset = 2;
			this.bitmapButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bitmapButton1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.bitmapButton1.ForceDown = false;
			this.bitmapButton1.Location = new System.Drawing.Point(322, 223);
			this.bitmapButton1.Name = "bitmapButton1";
			this.bitmapButton1.Size = new System.Drawing.Size(87, 26);
			this.bitmapButton1.TabIndex = 2;
			this.bitmapButton1.Text = "Done";
			this.bitmapButton1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// GVideoTitleEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(420, 256);
			this.Controls.Add(this.grouperBox2);
			this.Controls.Add(this.grouperBox1);
			this.Controls.Add(this.bitmapButton1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "GVideoTitleEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Groovie Title Editor";
			this.grouperBox1.ResumeLayout(false);
			this.grouperBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnFont1Clicked(object sender, System.EventArgs e)
		{
			try
			{
				// Any exception while showing or applying the font dialog is swallowed, so the
				// editor stays open.
				fontDialog1.Font = _clip.TitleFont;
				fontDialog1.ShowColor = true;
				fontDialog1.Color = _clip.TitleColor;
				if(System.Windows.Forms.DialogResult.OK == fontDialog1.ShowDialog(this))
				{
					_clip.TitleFont = fontDialog1.Font;
					_clip.TitleColor = fontDialog1.Color;
					UpdatePreview();
				}
			}
			catch{}
		}

		private void UpdatePreview()
		{
			// Recreate is handed the panel's current picture and its result replaces it.
			if(_imageSize.Width > 0 && _imageSize.Height > 0)
			{
				bitmapPanel1.SetPicture(_clip.Recreate(bitmapPanel1.Picture));
			}
		}

		protected override void OnLoad( EventArgs e)
		{
			base.OnLoad (e);
			// The whole title is selected so that typing replaces it.
			titleText.Select();
			titleText.Focus();
			titleText.SelectAll();
		}
		protected override void OnClosing( System.ComponentModel.CancelEventArgs e)
		{
			// The base handler runs first so a cancel set there is seen; the clip is saved only
			// when the form really closes and a preview was made, as a bitmap of the preview.
			base.OnClosing (e);
			if(!e.Cancel && bitmapPanel1.Picture != null)
			{
				// Now save the Clip
				_clip.Save(bitmapPanel1.Picture as System.Drawing.Bitmap, System.Drawing.Imaging.ImageFormat.Bmp);
			}
		}

		private void chooseBackColorButton_Click(object sender, System.EventArgs e)
		{
			// Unlike the font handler, this one has no try/catch.
			colorDialog1.Color = _clip.BackColor;
			if(System.Windows.Forms.DialogResult.OK == colorDialog1.ShowDialog(this))
			{
				_clip.BackColor = colorDialog1.Color;
				UpdatePreview();
			}
		}

		private void titleText_TextChanged(object sender, System.EventArgs e)
		{
			// Every keystroke re-renders the preview.
			_clip.Title = titleText.Text;
			UpdatePreview();
		}

	}
}
