using System.Windows.Forms;

using BriraRex.Core;

namespace Grouper.CustomControls
{
    /// <summary>
    /// Custom control to display a web invite request from another person that this user can accept or decline.
    /// </summary>
	public class WebInviteRequestControl : InviteRequestControl {
		private BitmapPanel bitmapPanel1;

		/// <summary>
		/// Creates a new web invite request control with default details.
		/// </summary>
		public WebInviteRequestControl() : base() {
			// The chained constructor relies on this running first, since it sets text on the
			// designer-created controls.
			InitializeComponent();
		}

		/// <summary>
		/// Creates an invite request control for the specified web invite request.
		/// </summary>
		/// <param name="im">The invites manager being used to process the invite requests.</param>
		/// <param name="info">The metadata for the web invite request to display.</param>
		public WebInviteRequestControl(InvitesManager im, WebInviteRequestInfo info) : this() {
			_invitesManager = im;
			_requestInfo = info;

			_txtDetails.Text = string.Format("{0} is requesting to join your listed group, {1}.", info.InviteeEmail, info.GroupName);
			// Non-creators get "Abstain" instead of "Decline"; only the button text changes here.
			// GetGroup is called with info.idGroup and its result passed straight to IsCreatorOf.
			if(!App.AppInstance.CurrentUser.IsCreatorOf(App.AppInstance.ConnManager.GetGroup(info.idGroup)))
				declineButton.Text = "Abstain";

			// Web requests show the fixed request bitmap, so the inherited group image picker is
			// hidden.
			groupImageSelector.Visible = false;
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.bitmapPanel1 = new BitmapPanel();
			this.SuspendLayout();
			// 
			// _txtDetails
			// 
			this._txtDetails.Name = "_txtDetails";
			// 
			// declineButton
			// 
			this.declineButton.Name = "declineButton";
			// 
			// acceptButton
			// 
			this.acceptButton.Name = "acceptButton";
			// 
			// groupImageSelector
			// 
			this.groupImageSelector.Name = "groupImageSelector";
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Stretched;
			this.bitmapPanel1.Location = new System.Drawing.Point(0, 0);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "DialogBtnWebInviteRequest.png";
			this.bitmapPanel1.Size = new System.Drawing.Size(50, 50);
			this.bitmapPanel1.TabIndex = 14;
			// 
			// WebInviteRequestControl
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.bitmapPanel1);
			this.Name = "WebInviteRequestControl";
			this.ResumeLayout(false);

		}
	}
}
