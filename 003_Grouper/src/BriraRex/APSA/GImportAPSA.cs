/*
 * Dialog that lists album items in a checkable details view and closes with OK, Yes or Cancel from
 * its Share Privately, Share Publicly and Cancel buttons. The importer maps OK to private sharing
 * and Yes to public sharing. SetItems fills the list before the dialog is shown, and the checked
 * rows are read back through CheckedItems after it closes. The select and clear links change the
 * check state, and a running count reports it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls;

namespace BriraRex.APSA
{
	public class GImportAPSA : GDialog
	{
		private TextRegion msgText;
		private GLocalBrowser browser;
		private BitmapButton sharePrivateButton;
		private BitmapButton sharePublicButton;
		private TextRegion clearAllLink;
		private TextRegion selectAllLink;
		private TextRegion selectTotal;
		private BitmapButton cancelButton;

		public ArrayList CheckedPaths { get { return browser.CheckedPaths; } }
		public ArrayList CheckedItems { get { return browser.List.CheckedItems; } }

		private System.ComponentModel.Container components = null;

		public GImportAPSA()
		{
			App.FixFPU();

			InitializeComponent();

			browser.List.ViewMode = GList.ViewModes.Details;
			browser.List.CheckChanged += new GList.GList_CheckChangedDelegate(List_CheckChanged);
			browser.AddAdobeAlbumColumns();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.sharePrivateButton = new Grouper.CustomControls.BitmapButton();
			this.cancelButton = new Grouper.CustomControls.BitmapButton();
			this.msgText = new Grouper.CustomControls.TextRegion();
			this.browser = new Grouper.CustomControls.GLocalBrowser();
			this.sharePublicButton = new Grouper.CustomControls.BitmapButton();
			this.clearAllLink = new Grouper.CustomControls.TextRegion();
			this.selectAllLink = new Grouper.CustomControls.TextRegion();
			this.selectTotal = new Grouper.CustomControls.TextRegion();
			this.SuspendLayout();
			// 
			// sharePrivateButton
			// 
			this.sharePrivateButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.sharePrivateButton.BackColor = System.Drawing.Color.Transparent;
			this.sharePrivateButton.CapInset = 2;
			this.sharePrivateButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.sharePrivateButton.ForceDown = false;
			this.sharePrivateButton.Location = new System.Drawing.Point(192, 410);
			this.sharePrivateButton.Name = "sharePrivateButton";
			this.sharePrivateButton.Size = new System.Drawing.Size(118, 25);
			this.sharePrivateButton.TabIndex = 0;
			this.sharePrivateButton.Text = "Share Privately";
			this.sharePrivateButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.CapInset = 2;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ForceDown = false;
			this.cancelButton.Location = new System.Drawing.Point(448, 410);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(79, 25);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// msgText
			// 
			this.msgText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.msgText.BackColor = System.Drawing.Color.Transparent;
			this.msgText.Enabled = false;
			this.msgText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.msgText.HAlign = System.Drawing.StringAlignment.Near;
			this.msgText.HoverFont = null;
			this.msgText.ImageBorder = 2;
			this.msgText.ImageSize = new System.Drawing.Size(0, 0);
			this.msgText.Location = new System.Drawing.Point(13, 12);
			this.msgText.Name = "msgText";
			this.msgText.RollOver = false;
			this.msgText.Size = new System.Drawing.Size(512, 37);
			this.msgText.StringTrimming = System.Drawing.StringTrimming.Character;
			this.msgText.TabIndex = 2;
			this.msgText.Text = "Use the check boxes to select the items to share then use either the \'Share Private" +
				"ly\' or \'Share Publicly\' buttons to share those items.";
			this.msgText.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.msgText.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// browser
			// 
			this.browser.AllowActivation = false;
			this.browser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.browser.AutoSelect = false;
			this.browser.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.browser.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.browser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.browser.EnableShareCommands = false;
			this.browser.FlexibleSmartTips = true;
			this.browser.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.browser.IgnoreNetwork = true;
			this.browser.IgnoreRemovable = true;
			this.browser.Location = new System.Drawing.Point(13, 56);
			this.browser.Name = "browser";
			this.browser.ShowCheckBoxes = true;
			this.browser.ShowLocator = false;
			this.browser.ShowPreview = false;
			this.browser.Size = new System.Drawing.Size(512, 325);
			this.browser.TabIndex = 3;
			this.browser.Text = "gLocalBrowser1";
			// 
			// sharePublicButton
			// 
			this.sharePublicButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.sharePublicButton.BackColor = System.Drawing.Color.Transparent;
			this.sharePublicButton.CapInset = 2;
			this.sharePublicButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.sharePublicButton.ForceDown = false;
			this.sharePublicButton.Location = new System.Drawing.Point(320, 410);
			this.sharePublicButton.Name = "sharePublicButton";
			this.sharePublicButton.Size = new System.Drawing.Size(118, 25);
			this.sharePublicButton.TabIndex = 4;
			this.sharePublicButton.Text = "Share Publicly";
			this.sharePublicButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// clearAllLink
			// 
			this.clearAllLink.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.clearAllLink.BackColor = System.Drawing.Color.Transparent;
			this.clearAllLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.clearAllLink.HAlign = System.Drawing.StringAlignment.Near;
			this.clearAllLink.HoverFont = null;
			this.clearAllLink.ImageBorder = 2;
			this.clearAllLink.ImageSize = new System.Drawing.Size(0, 0);
			this.clearAllLink.Location = new System.Drawing.Point(473, 381);
			this.clearAllLink.Name = "clearAllLink";
			this.clearAllLink.Size = new System.Drawing.Size(55, 19);
			this.clearAllLink.StringTrimming = System.Drawing.StringTrimming.Character;
			this.clearAllLink.TabIndex = 40;
			this.clearAllLink.Text = "C&lear All";
			this.clearAllLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.clearAllLink.TooltipText = "Unselect all Items for Importing";
			this.clearAllLink.Click += new System.EventHandler(this.OnClearAll);
			// 
			// selectAllLink
			// 
			this.selectAllLink.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.selectAllLink.BackColor = System.Drawing.Color.Transparent;
			this.selectAllLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.selectAllLink.HAlign = System.Drawing.StringAlignment.Near;
			this.selectAllLink.HoverFont = null;
			this.selectAllLink.ImageBorder = 2;
			this.selectAllLink.ImageSize = new System.Drawing.Size(0, 0);
			this.selectAllLink.Location = new System.Drawing.Point(404, 381);
			this.selectAllLink.Name = "selectAllLink";
			this.selectAllLink.Size = new System.Drawing.Size(61, 19);
			this.selectAllLink.StringTrimming = System.Drawing.StringTrimming.Character;
			this.selectAllLink.TabIndex = 39;
			this.selectAllLink.Text = "Select &All";
			this.selectAllLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.selectAllLink.TooltipText = "Select all Files for Importing";
			this.selectAllLink.Click += new System.EventHandler(this.OnSelectAll);
			// 
			// selectTotal
			// 
			this.selectTotal.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.selectTotal.BackColor = System.Drawing.Color.Transparent;
			this.selectTotal.Enabled = false;
			this.selectTotal.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.selectTotal.HAlign = System.Drawing.StringAlignment.Near;
			this.selectTotal.HoverFont = null;
			this.selectTotal.ImageBorder = 2;
			this.selectTotal.ImageSize = new System.Drawing.Size(0, 0);
			this.selectTotal.Location = new System.Drawing.Point(15, 384);
			this.selectTotal.Name = "selectTotal";
			this.selectTotal.Size = new System.Drawing.Size(192, 14);
			this.selectTotal.StringTrimming = System.Drawing.StringTrimming.Character;
			this.selectTotal.TabIndex = 38;
			this.selectTotal.Text = "0 of 0 Selected";
			this.selectTotal.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.selectTotal.TextColorHover = System.Drawing.Color.White;
			// 
			// GImportAPSA
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(539, 445);
			this.Controls.Add(this.sharePublicButton);
			this.Controls.Add(this.browser);
			this.Controls.Add(this.msgText);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.sharePrivateButton);
			this.Controls.Add(this.clearAllLink);
			this.Controls.Add(this.selectAllLink);
			this.Controls.Add(this.selectTotal);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "GImportAPSA";
			this.Text = "Share Adobe Photoshop Album Catalogs";
			this.ResumeLayout(false);
		}
		#endregion

		private void List_CheckChanged()
		{
			// With 3 of 10 rows checked this shows "3 of 10 file(s) selected."; until the first
			// check change, the designer text "0 of 0 Selected" remains.
			selectTotal.Text = string.Format("{0} of {1} file(s) selected.", browser.List.CheckedItems.Count, browser.List.Items.Count);
		}

		public void SetItems(ArrayList a)
		{
			// Items are added inside the list's update context, which is disposed when the block
			// ends.
			using (IDisposable o = browser.List.GetUpdateContext())
			{
				foreach (AlbumItem ai in a)
				{
					browser.AddAdobeItem(ai.path, ai.title, ai.longTitle);
				}
				browser.List.SelectAll();
			}
		}

		#region -- event handlers --

		private void OnSelectAll(object sender, EventArgs e)
		{
			browser.List.CheckAll();
		}

		private void OnClearAll(object sender, EventArgs e)
		{
			browser.List.ClearChecks();
		}

		#endregion

	}
}
