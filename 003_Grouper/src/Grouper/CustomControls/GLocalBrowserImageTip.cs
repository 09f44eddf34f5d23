/*
 * Shows a preview of one local file's image, scaled to the control and rotated as requested. The
 * item constructor creates its own LocalFileImageProvider, capped at 400, and registers the file
 * with it. If the provider returns an id straight away, the image is fetched and shown at once.
 * Otherwise the picture is set later from the provider's OnImageReady event. Dispose unhooks and
 * disposes the provider, which stops later callbacks from updating the panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	public class GLocalBrowserImageTip : Grouper.CustomControls.UIBaseControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Grouper.CustomControls.BitmapPanel tpanel;

		protected System.Drawing.Image		image;
		protected GShellItem				item;
		protected LocalFileImageProvider	lfip;
		protected System.Drawing.RotateFlipType rotation;

		public GLocalBrowserImageTip()
		{
			BriraRex.Core.App.FixFPU();
			
			// Need a transparent back color
			SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
			
			InitializeComponent();
		}

		/// <summary>
		/// Chains to the default constructor first, so tpanel exists before SetPicture is called
		/// below.
		/// </summary>
		public GLocalBrowserImageTip(GShellItem si, System.Drawing.RotateFlipType r):
			this()
		{
			item= si;
			rotation= r;

            lfip= new LocalFileImageProvider();
            lfip.OnImageReady += new Grouper.CustomControls.LocalFileImageProvider.ImageReadyDelegate(this.lfip_OnImageReady);
            lfip.MaxImageSize= 400;
            
			// Add returns -1 when it gives no entry; in that case nothing is drawn here and the
			// panel stays empty unless the ready event fires.
			int id= lfip.Add(si.Path, this);
			if(id != -1)
			{
				image= lfip.GetImage(id, r);
				tpanel.SetPicture(image);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(lfip != null)
				{
					// Removing a freshly built delegate works because delegates compare equal by
					// target and method.
					lfip.OnImageReady -= new Grouper.CustomControls.LocalFileImageProvider.ImageReadyDelegate(this.lfip_OnImageReady);
					lfip.Dispose();
					lfip= null;
				}
				if (components != null) 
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
			this.tpanel = new Grouper.CustomControls.BitmapPanel();
			this.SuspendLayout();
			// 
			// tpanel
			// 
			this.tpanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tpanel.BackColor = System.Drawing.Color.Transparent;
            this.tpanel.ImageMode = BitmapPanel.ImageModes.Scaled;
			this.tpanel.Location = new System.Drawing.Point(0, 0);
			this.tpanel.Name = "tpanel";
			this.tpanel.RedrawOnFocusChange = false;
			this.tpanel.RollOver = false;
			this.tpanel.Size = new System.Drawing.Size(180, 180);
			this.tpanel.TabIndex = 4;
			this.tpanel.TabStop = false;
			this.tpanel.Text = "";
			// 
			// GLocalBrowserImageTip
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(182)));
			this.Controls.Add(this.tpanel);
			this.Font = new System.Drawing.Font("Arial", 13f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "GLocalBrowserImageTip";
			this.Size = new System.Drawing.Size(180, 180);
			this.Text = "My Media";
			this.TooltipText = "";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// When raised off the UI thread, the handler re-posts itself through BeginInvoke with the
		/// same arguments, so the second run updates the panel on the control's thread. The
		/// Disposing and null checks drop callbacks that arrive after disposal.
		/// </summary>
		private void lfip_OnImageReady(int index, object item)
		{
			if(InvokeRequired)
			{
                LocalFileImageProvider.ImageReadyDelegate d= new LocalFileImageProvider.ImageReadyDelegate(this.lfip_OnImageReady);
				this.BeginInvoke(d, new object[] { index, item});
				return;
			}

			if(!Disposing && lfip != null)
			{
				image= lfip.GetImage(index, rotation);
				tpanel.SetPicture(image);
			}
		}
	}
}
