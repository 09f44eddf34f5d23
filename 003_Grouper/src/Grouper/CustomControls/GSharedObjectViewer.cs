/*
 * A viewer panel that previews the first entry of its Items list through an embedded
 * GShareBrowserPreview and draws that item's name centred in the strip below the preview. The
 * OnItemChanged handler keeps the preview, the More Options button's visibility and the title
 * strip in step with Items. The More Options menu is filled by the assigned Browser and does
 * nothing while Browser is null.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.Sharing;
using Grouper.Network;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	public class GSharedObjectViewer : GObjectViewer
	{
		private GShareBrowserPreview previewControl;
		private BitmapButton actionButton;
		private System.ComponentModel.Container components = null;
		private BitmapButton moreButton;

		/// <summary>
		/// Null when there is no current item or its Tag is not a SharedItem.
		/// </summary>
		public Grouper.Sharing.SharedItem Item
		{
			get
			{
				if (item == null)
					return null;
				return item.Tag as Grouper.Sharing.SharedItem;
			}
		}

		protected Grouper.CustomControls.GShareBrowser browser;
		public Grouper.CustomControls.GShareBrowser Browser
		{
			get { return browser; }
			set { browser = value; }
		}

		public GSharedObjectViewer()
		{
			InitializeComponent();

			previewControl.HideLinks();
			// The action button is hosted by the preview control.
			previewControl.AddActionControl(actionButton);

			OnItemChanged += new GObjectViewer.ItemChangedDelegate(GSharedObjectViewer_OnItemChanged);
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

		private void GSharedObjectViewer_OnItemChanged()
		{
			IBrowseItem newItem = null;
			// Only the first entry is previewed; with no entries the preview is cleared to null.
			if (this.Items != null && this.Items.Count > 0)
			{
				newItem = (this.Items[0] as GItem).Tag as IBrowseItem;
			}
			// SetItem is called only when the item actually changes.
			if (previewControl.Item != newItem)
			{
				// The membership is passed only if it is a PublicMembership; otherwise null is
				// passed.
				previewControl.SetItem(newItem, newItem == null ? null : newItem.MyMembership as Grouper.Sharing.PublicMembership);
			}
			moreButton.Visible = !(newItem == null);
			// Repaint the strip where the name is drawn.
			Invalidate(GetTitleRect());
		}

		/// <summary>
		/// Left empty because OnPaint fills its whole clip rectangle itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (SolidBrush b = new SolidBrush(UIPalette.Singleton.kLIGHT_STRIPE))
			{
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				// SourceCopy writes the fill straight over the existing pixels.
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				e.Graphics.FillRectangle(b, e.ClipRectangle);
			}
			if (previewControl != null && previewControl.Item != null)
			{
				// Switch back to blending so the smoothed text edges mix with the background.
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
				e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				e.Graphics.DrawString(previewControl.Item.Name, this.Font, UIPalette.Singleton.kTEXT_BRUSH, GetTitleRect(), SFormat());
			}
		}

		protected StringFormat sf = null;
		/// <summary>
		/// Built on first use and cached; it is cloned so the shared GenericTypographic instance
		/// stays unchanged.
		/// </summary>
		protected StringFormat SFormat()
		{
			if (sf == null)
			{
				sf = StringFormat.GenericTypographic.Clone() as StringFormat;
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisPath;
				sf.FormatFlags |= StringFormatFlags.FitBlackBox;
			}
			return sf;
		}

		protected Rectangle GetTitleRect()
		{
			// The strip under the preview, as wide as the preview; at designer sizes the preview
			// ends at 6+309=315 in a 342-high control, so the strip is 27 pixels high.
			Rectangle bottomR = new Rectangle(previewControl.Left, previewControl.Bottom, previewControl.Width, ClientRectangle.Height - previewControl.Bottom);
			return bottomR;
		}

		private void OnMoreClicked(object sender, EventArgs e)
		{
			if (browser != null)
			{
				ContextMenu m = new ContextMenu();
				// The browser fills the menu, which opens just below the More button.
				browser.list_OnAddContextMenuItems(m);
				m.Show(this, new Point(moreButton.Left, moreButton.Bottom));
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.previewControl = new Grouper.CustomControls.GShareBrowserPreview();
			this.actionButton = new Grouper.CustomControls.BitmapButton();
			this.moreButton = new Grouper.CustomControls.BitmapButton();
			this.SuspendLayout();
			// 
			// previewControl
			// 
			this.previewControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.previewControl.BackColor = System.Drawing.Color.Transparent;
			this.previewControl.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.previewControl.Location = new System.Drawing.Point(140, 6);
			this.previewControl.Name = "previewControl";
			this.previewControl.Size = new System.Drawing.Size(210, 309);
			this.previewControl.TabIndex = 0;
			this.previewControl.Text = "";
			// 
			// actionButton
			// 
			this.actionButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.actionButton.BackColor = System.Drawing.Color.Transparent;
			this.actionButton.Location = new System.Drawing.Point(8, 130);
			this.actionButton.Name = "actionButton";
			this.actionButton.Size = new System.Drawing.Size(124, 31);
			this.actionButton.TabIndex = 1;
			this.actionButton.Text = "Action Text";
			this.actionButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.actionButton.Visible = false;
			// 
			// moreButton
			// 
			this.moreButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.moreButton.BackColor = System.Drawing.Color.Transparent;
			this.moreButton.Location = new System.Drawing.Point(8, 174);
			this.moreButton.Name = "moreButton";
			this.moreButton.Size = new System.Drawing.Size(124, 31);
			this.moreButton.TabIndex = 2;
			this.moreButton.Text = "More Options";
			this.moreButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.moreButton.Visible = false;
			this.moreButton.Click += new System.EventHandler(this.OnMoreClicked);
			// 
			// GSharedObjectViewer
			// 
			this.Controls.Add(this.moreButton);
			this.Controls.Add(this.actionButton);
			this.Controls.Add(this.previewControl);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "GSharedObjectViewer";
			this.Size = new System.Drawing.Size(356, 342);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
