using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Resources;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Billboard showing the latest news.
	/// </summary>
	public class WhatsNewBillboard : BillBoardPanel
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Grouper.CustomControls.WhatsNewControl whatsNewControl1;

		public WhatsNewBillboard()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		/// <summary>
		/// Gives callers the inner control so they can fill in the news; this panel itself only
		/// supplies the frame and caption.
		/// </summary>
		public WhatsNewControl WhatsNewControl
		{
			get
			{
				return whatsNewControl1;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Release managed resources
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.whatsNewControl1 = new Grouper.CustomControls.WhatsNewControl();
			this.SuspendLayout();
			// 
			// whatsNewControl1
			// 
			this.whatsNewControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.whatsNewControl1.BackColor = System.Drawing.Color.Transparent;
			this.whatsNewControl1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.whatsNewControl1.Location = new System.Drawing.Point(5, 27);
			this.whatsNewControl1.Name = "whatsNewControl1";
			this.whatsNewControl1.Size = new System.Drawing.Size(349, 146);
			this.whatsNewControl1.TabIndex = 0;
			// 
			// WhatsNewBillboard
			// 
			this.Controls.Add(this.whatsNewControl1);
			this.FrameID = "TextBox.png";
			this.Name = "WhatsNewBillboard";
			this.PictureID = "LframeTextWN.png";
			this.Size = new System.Drawing.Size(359, 177);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
