/*
 * Yes/No dialog asking whether to import contacts, built on GenericForm's caption, close button
 * and button holder. The Yes and No buttons carry DialogResult OK and Cancel, and Enter and Escape
 * map to them, so ShowDialog reports the choice; the caller reads NotAgain afterwards for the
 * checkbox state. Construction registers the form with ModalTracker, which counts it as modal
 * until it closes, is disposed or loses its handle.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.CustomControls;
using BriraRex.Core;

namespace BriraRex.Forms
{
	/// <summary>
	/// Summary description for ImportQuestion.
	/// </summary>
	public class ImportQuestion : GenericForm
	{

		private BitmapButton okButton;
		private BitmapButton cancelButton;
		private System.Windows.Forms.CheckBox noShow;
		private Grouper.CustomControls.TextRegion textRegion1;
		private System.Windows.Forms.Panel iconPanel;

		

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ImportQuestion()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Registered at construction rather than when shown, so the tracker counts the form
			// from the moment it exists.
			ModalTracker.Singleton.AddForm( this );
		}

		public bool NotAgain
		{
			get { return noShow.Checked; }
		}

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

		#region Web Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.okButton = new Grouper.CustomControls.BitmapButton();
			this.cancelButton = new Grouper.CustomControls.BitmapButton();
			this.noShow = new System.Windows.Forms.CheckBox();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.iconPanel = new System.Windows.Forms.Panel();
			this.buttonHolder.SuspendLayout();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(443, 4);
			this.closeButton.Name = "closeButton";
			// 
			// buttonHolder
			// 
			this.buttonHolder.Controls.Add(this.okButton);
			this.buttonHolder.Controls.Add(this.cancelButton);
			this.buttonHolder.Location = new System.Drawing.Point(175, 199);
			this.buttonHolder.Name = "buttonHolder";
			// 
			// captionPanel
			// 
			this.captionPanel.Name = "captionPanel";
			this.captionPanel.PictureID = "HdrIC.png";
			this.captionPanel.Size = new System.Drawing.Size(257, 32);
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(88, 4);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 25);
			this.okButton.TabIndex = 253;
			this.okButton.Text = "&Yes";
			this.okButton.TooltipText = "";
			this.okButton.Text = "&Yes";
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(171, 4);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 25);
			this.cancelButton.TabIndex = 254;
			this.cancelButton.Text = "&No";
			this.cancelButton.TooltipText = "";
			this.cancelButton.Text = "&No";
			// 
			// noShow
			// 
			this.noShow.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.noShow.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.noShow.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.noShow.Location = new System.Drawing.Point(120, 144);
			this.noShow.Name = "noShow";
			this.noShow.Size = new System.Drawing.Size(208, 24);
			this.noShow.TabIndex = 259;
			this.noShow.Text = "&Do not show this dialog again.";
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.IsTextBitmapped = false;
			this.textRegion1.Location = new System.Drawing.Point(112, 96);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(288, 32);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 260;
			this.textRegion1.TextColorHover = System.Drawing.Color.Black;
			this.textRegion1.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), 0, 0, 0);
			this.textRegion1.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), 0, 0, 0);
			this.textRegion1.Text = "Would you like to import your contacts now?";
			// 
			// iconPanel
			// 
			this.iconPanel.BackColor = System.Drawing.Color.Transparent;
			this.iconPanel.Location = new System.Drawing.Point(56, 88);
			this.iconPanel.Name = "iconPanel";
			this.iconPanel.Size = new System.Drawing.Size(48, 48);
			this.iconPanel.TabIndex = 261;
			this.iconPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaintIcon);
			// 
			// ImportQuestion
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(464, 240);
			this.Controls.Add(this.iconPanel);
			this.Controls.Add(this.textRegion1);
			this.Controls.Add(this.noShow);
			this.CancelButton = this.cancelButton;
			this.AcceptButton = this.okButton;
			this.Name = "ImportQuestion";
			this.CancelButton = this.cancelButton;
			this.AcceptButton = this.okButton;
			this.Controls.SetChildIndex(this.noShow, 0);
			this.Controls.SetChildIndex(this.textRegion1, 0);
			this.Controls.SetChildIndex(this.closeButton, 0);
			this.Controls.SetChildIndex(this.captionPanel, 0);
			this.Controls.SetChildIndex(this.buttonHolder, 0);
			this.Controls.SetChildIndex(this.iconPanel, 0);
			this.buttonHolder.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnPaintIcon(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Icon i = SystemIcons.Question;

			// Centres the icon by offsetting half the panel size minus half the icon size; with
			// the 48-pixel panel, a 32-pixel icon lands at (8, 8).
			if (i != null)
				e.Graphics.DrawIcon(i, iconPanel.Width/2 - i.Width/2, iconPanel.Height/2 - i.Height/2);
		}
		
	}
}
