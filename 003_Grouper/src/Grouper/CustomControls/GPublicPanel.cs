/*
 * Shows a fixed "Public Shares" header with a graphic on a panel whose background comes from the
 * palette. Its IScroll minimum size equals the designer's size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GPublicPanel.
	/// </summary>
	public class GPublicPanel : UIBaseControl, IScroll
	{
		private Grouper.CustomControls.BitmapPanel bitmapPanel1;
		private Grouper.CustomControls.TextRegion textRegion1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GPublicPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Set after InitializeComponent so the palette colour replaces the designer's grey.
			BackColor = UIPalette.Singleton.kLIGHT_STRIPE;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.SuspendLayout();
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.Enabled = false;
			this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel1.Location = new System.Drawing.Point(16, 16);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "DialogUpdatingGraphic.png";
			this.bitmapPanel1.RedrawOnFocusChange = false;
			this.bitmapPanel1.Size = new System.Drawing.Size(68, 61);
			this.bitmapPanel1.TabIndex = 0;
			this.bitmapPanel1.Text = "bitmapPanel1";
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(96, 16);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.Size = new System.Drawing.Size(184, 24);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 1;
			this.textRegion1.Text = "Public Shares";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.TextColorHover = System.Drawing.Color.White;
			// 
			// GPublicPanel
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.Controls.Add(this.textRegion1);
			this.Controls.Add(this.bitmapPanel1);
			this.Font = new System.Drawing.Font("Arial", 10.66F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Name = "GPublicPanel";
			this.Size = new System.Drawing.Size(288, 560);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns the same 288x560 that the designer gives the panel, so the minimum size matches
		/// the layout.
		/// </summary>
		public Size GetMinimizeSize(){
			return new Size(288, 560);
		}
	}
}
