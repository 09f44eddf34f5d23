/*
 * Shows the system icon for a path, centred on the panel, and shows the qtLink label when the path
 * is a media file whose player is missing. Setting FileName looks up an icon index in a
 * SysImageListProvider shared by every panel on the same thread, then repaints. OnPaint fills the
 * background itself and draws that icon in the middle. The provider is created by the first panel
 * built on a thread, so FileName must not be set before that. Clicking qtLink shows a notice and
 * then opens the download page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using Grouper.Sharing.Utils;
using Client = BriraRex;


namespace Grouper.CustomControls {

	public class GFileIconPanel : UIBaseControl {
		#region member variables
		/// <summary>
		/// -1 means no icon; OnPaint skips the icon while it holds this value.
		/// </summary>
		protected    int iconIndex = -1;
		protected    string fileName;
		private      TextRegion qtLink;
		/// <summary>
		/// Each thread gets its own provider; it stays null on a thread until a panel is
		/// constructed there, and FileName and OnPaint both use it.
		/// </summary>
		[ThreadStatic]
		protected static SysImageListProvider silp = null;
		private      Container components = null;
		#endregion

		#region PROPERTIES

		public string FileName {
			get {
				// Callers never get null back; an unset or cleared name reads as an empty string.
				if (fileName != null)
					return fileName;
				return string.Empty;
			}
			set {
				fileName = value;
				// Clearing the name drops the icon but leaves qtLink's visibility as it was.
				if (fileName == null) {
					iconIndex = -1;
				}
				else {
					if (File.Exists (fileName)) {
						iconIndex = silp.IconIndex (fileName);
					}
					else if (Directory.Exists (fileName)) {
						iconIndex = silp.IconIndex (fileName, true);		
					}
					else {	// When sharing, could be a bogus file...
						// A path that exists neither as a file nor as a folder still gets an icon
						// by its extension alone, e.g. "report.txt" is looked up as ".txt".
						iconIndex = silp.IconIndex (Path.GetExtension (fileName));
					}

					// Does the QuickTime shit
					if (ThumbnailCreator.IsQuickTimeFile (fileName) && !UIUtility.Singleton.QTAvailable) {
						qtLink.Visible = true;
					}
					else {
						qtLink.Visible = false;
					}
				}
				// Repaints even when only the qtLink visibility changed, so a stale icon is never
				// left on screen.
				Invalidate ();
			}
		}
		#endregion

		#region constructor & dispose
		public GFileIconPanel() {
			// We don't want to erase the background since we are going to paint it
			SetStyle (ControlStyles.DoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			// The panel never takes keyboard focus.
			SetStyle (ControlStyles.Selectable, false);
			SetStyle (ControlStyles.SupportsTransparentBackColor, true);
			// A resize repaints the whole panel, so the icon is re-centred.
			SetStyle (ControlStyles.ResizeRedraw, true);

			InitializeComponent();

			// Only the first panel on a thread sets the icon size; later panels reuse that
			// provider as it is.
			if (silp == null) {
				silp = new SysImageListProvider ();

				if (UIUtility.Singleton.IsXP()) {
					silp.ImageListSize = SysImageListSize.extraLargeIcons;
					silp.IconSize = new Size (48, 48);
				}
				else {
					silp.ImageListSize = SysImageListSize.largeIcons;
					silp.IconSize = new Size (32, 32);
				}
			}

			// Set after InitializeComponent, which assigns an empty tooltip.
			qtLink.TooltipText = "Apple QuickTime is required to view this file correctly.\nTo download and install the lastest version visit\n\n " +
				"www.apple.com/quicktime/download\n\n " + "or just click the link.";

		}

		protected override void Dispose( bool disposing ) {
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
		#endregion

		/// <summary>
		/// Left empty so the background is not erased before OnPaint, which fills it itself; this
		/// avoids flicker.
		/// </summary>
		protected override void OnPaintBackground (PaintEventArgs pevent) {
		}


		protected override void OnPaint( PaintEventArgs e ) {
			// A transparent back colour falls back to the base background painting, so the parent
			// shows through.
			if (BackColor != Color.Transparent) {
				// Using our own back color, so remember to erase it
				using (SolidBrush brush = new SolidBrush (BackColor))
					e.Graphics.FillRectangle (brush, e.ClipRectangle);
			}
			else {
				// Calling base class to erase background
				base.OnPaintBackground (e);
			}

			// Draw the icon
			if (iconIndex != -1) {
				// Centres the icon using half its width for both axes, e.g. a 48-pixel icon in a
				// 200x150 panel is drawn at (76, 51).
				int offset = silp.IconSize.Width / 2;
				silp.DrawIcon (e.Graphics, iconIndex, ClientRectangle.Width/2 - offset, ClientRectangle.Height/2 - offset);
			}
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.qtLink = new TextRegion ();
			this.SuspendLayout ();
			// 
			// qtLink
			// 
			this.qtLink.BackColor = Color.Transparent;
			this.qtLink.Dock = DockStyle.Top;
			this.qtLink.Font = new Font ("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
			this.qtLink.HoverFont = null;
			this.qtLink.ImageBorder = 2;
			this.qtLink.ImageSize = new Size (0, 0);
			this.qtLink.Location = new Point (0, 0);
			this.qtLink.Name = "qtLink";
			this.qtLink.Size = new Size (150, 19);
			this.qtLink.StringTrimming = StringTrimming.EllipsisWord;
			this.qtLink.TabIndex = 0;
			this.qtLink.Text = "Apple QuickTime required";
			this.qtLink.TextColorDisabled = Color.LightGray;
			this.qtLink.TooltipText = "";
			this.qtLink.VAlign = StringAlignment.Near;
			this.qtLink.Visible = false;
			this.qtLink.Click += new EventHandler (this.OnQTLinkClicked);
			// 
			// GFileIconPanel
			// 
			this.BackColor = Color.FromArgb (247, 247, 247);
			this.Controls.Add (this.qtLink);
			this.Font = new Font ("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
			this.Name = "GFileIconPanel";
			this.ResumeLayout (false);
		}
		#endregion

		/// <summary>
		/// The smart tip is made floating before the modal message box opens; the browser opens
		/// only after the box is dismissed.
		/// </summary>
		private void OnQTLinkClicked(object sender, EventArgs e) {
			Client.Forms.GSmartTip.ConvertToFloat (this);

			string text = "You are about to visit www.apple.com/quicktime/download"
				+ "\n\nIf you choose to install Apple QuickTime you must restart grouper"
				+ "\nfor your changes to take effect.";

			EWM.MessageBox (text, "Grouper", MessageBoxButtons.OK,
				MessageBoxIcon.Information);

			Client.Core.App.AppInstance.Commands.BrowseUrl1Command ("www.apple.com/quicktime/download", false);
		}
	}
}
