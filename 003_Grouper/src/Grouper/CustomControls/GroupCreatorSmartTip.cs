/*
 * Lets the user type email addresses and invite them to a group, and opens a "More Options"
 * context menu built from a supplied element collection. The parameterless constructor builds the
 * child controls and hooks the address box's focus event; the two-argument constructor then stores
 * the group and the collection. Activating the address box runs the attached email validator and,
 * if it passes, calls SendInvite. SendInvite shows a waiting popup, asks the connection manager to
 * send the invite, always cancels the popup, and then reports the result with different messages
 * for group leaders and other members.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Grouper.Sharing;
using Grouper.Network;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper;
using UsersService = Grouper.Network.UsersService;

namespace Grouper.CustomControls
{
    public class GroupCreatorSmartTip : UIBaseControl
	{
        public TextRegion moreLink;
        private TextRegion textRegion2;
		private GText addressBox;
        private ValidatorEmail validatorEmail;
        /// <summary>
        /// Source of the menu items for More Options; only the two-argument constructor sets it, so
        /// it stays null otherwise.
        /// </summary>
        private GUIElementCollection gic;
        /// <summary>
        /// Used by SendInvite for the group ID and the leadership check; only the two-argument
        /// constructor sets it.
        /// </summary>
        private Group group;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        //-------------------------------------------------------------------------
        public GroupCreatorSmartTip()
        {
            App.FixFPU();

            this.SetStyle ( ControlStyles.SupportsTransparentBackColor, true ) ;

            //This turns on double buffering
            this.SetStyle ( ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true ) ;

            InitializeComponent();
            // Hooked after InitializeComponent, because addressBox does not exist before that
            // call.
            this.addressBox.OnTextFocused += new EventHandler(TextBoxFocused);
        }

        //-------------------------------------------------------------------------
        public GroupCreatorSmartTip( Group g, GUIElementCollection _gic ) : this()
        {
            // The chained this() call has already run, so the child controls exist before these
            // fields are set.
            this.group = g;
            this.gic = _gic;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
            this.moreLink = new Grouper.CustomControls.TextRegion();
            this.textRegion2 = new Grouper.CustomControls.TextRegion();
			this.addressBox = new GText();
            this.validatorEmail = new ValidatorEmail();
            this.SuspendLayout();
            // 
            // moreLink
            // 
            this.moreLink.BackColor = System.Drawing.Color.Transparent;
            this.moreLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.moreLink.HAlign = System.Drawing.StringAlignment.Near;
            this.moreLink.HoverFont = null;
            this.moreLink.ImageBorder = 2;
            this.moreLink.ImageSize = new System.Drawing.Size(0, 0);
            this.moreLink.Location = new System.Drawing.Point(2, 47);
            this.moreLink.Name = "moreLink";
            this.moreLink.Size = new System.Drawing.Size(138, 17);
            this.moreLink.StringTrimming = System.Drawing.StringTrimming.None;
            this.moreLink.TabIndex = 2;
            this.moreLink.Text = "More Options ...";
            this.moreLink.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.moreLink.TextColorHover = System.Drawing.Color.DodgerBlue;
            this.moreLink.VAlign = System.Drawing.StringAlignment.Near;
            this.moreLink.Click += new System.EventHandler(this.OnMoreOptionsClicked);
            // 
            // textRegion2
            // 
            this.textRegion2.BackColor = System.Drawing.Color.Transparent;
            this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion2.ForwardFocus = true;
            this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion2.HoverFont = null;
            this.textRegion2.ImageBorder = 2;
            this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion2.Location = new System.Drawing.Point(0, 0);
            this.textRegion2.Name = "textRegion2";
            this.textRegion2.RollOver = false;
            this.textRegion2.Size = new System.Drawing.Size(183, 17);
            this.textRegion2.StringTrimming = System.Drawing.StringTrimming.None;
            this.textRegion2.TabIndex = 0;
            this.textRegion2.Text = "&Invite a friend to this group";
            this.textRegion2.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.textRegion2.TextColorHover = System.Drawing.Color.Red;
            this.textRegion2.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // addressBox
            // 
			this.addressBox.AcceptReturn = true;
            this.addressBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.addressBox.BackColor = System.Drawing.Color.White;
			this.addressBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
			this.addressBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.addressBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.addressBox.EmptyText = "< Enter email addresses here >";
            this.addressBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.addressBox.Location = new System.Drawing.Point(0, 17);
            this.addressBox.Name = "addressBox";
            this.addressBox.Size = new System.Drawing.Size(195, 22);
            this.addressBox.TabIndex = 1;
            this.addressBox.Tag = this.validatorEmail;
			this.addressBox.Text = "";
			this.addressBox.OnTextActivated += new EventHandler(OnAddressActivated);
			// 
            // validatorEmail
            // 
            this.validatorEmail.AcceptBlank = true;
            this.validatorEmail.Enabled = true;
            this.validatorEmail.Validatee = this.addressBox;
			// 
			// GroupCreatorSmartTip
			// 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(182)))));
            this.Controls.Add(this.textRegion2);
            this.Controls.Add(this.addressBox);
            this.Controls.Add(this.moreLink);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Name = "GroupCreatorSmartTip";
            this.Size = new System.Drawing.Size(195, 72);
            this.Text = "Your Group Options";
            this.ResumeLayout(false);
		}
		#endregion

        //-------------------------------------------------------------------------
        private void OnMoreOptionsClicked(object sender, EventArgs e)
        {
            // Without a collection, clicking the link does nothing.
            if( this.gic == null )
                return;

            ContextMenu cm = new ContextMenu();
            foreach( GUIElement ge in this.gic )
            {
                // One menu item is added per element, in the collection's order.
                cm.MenuItems.Add( ge.GetMenuItem() );
            }

            // The point is in this control's client coordinates, so the menu opens just under the
            // link.
            cm.Show( this, new Point( this.moreLink.Left, this.moreLink.Bottom ) );
            return;
        }

        //-------------------------------------------------------------------------
        private void TextBoxFocused(object sender, EventArgs e)
        {
            // Called each time the address box gains focus, passing this control as the argument.
            GSmartTip.ConvertToFloat( this );
        }

		//-------------------------------------------------------------------------
		private void OnAddressActivated(object sender, EventArgs e)
		{
            // check email addresses
            if (Validator.AllValid(this.addressBox, true) == null)
                this.SendInvite(this.addressBox.Text);
		}
        //---------------------------------------------------------------------
        protected void SendInvite(string a)
        {
            // The box text goes through whole as a single entry and is not split into several
            // addresses.
            string[] peop = new string[] { a };
            UsersService.GroupOpResCode res = default(UsersService.GroupOpResCode);
            PopupRequest invitePopup = null;

            string message = "You have been invited by Casey's cool Smart Tip";
            string subject = "Casey is Cool";

            // There is no catch, so if Invite throws, the popup is still cancelled and the
            // exception propagates, and none of the result messages are shown.
            try
            {
                //--
                //-- Sending Invite Popup
                //--
                invitePopup = new PopupRequest("Sending your invite.\n\nPlease Wait.", true);
                invitePopup.Priority = 1073741823;
                PopupFormManager.Singleton.QueuePopup(invitePopup, PopupFlags.None);

                //--
                //-- Sending Invite
                //--
                res = App.AppInstance.ConnManager.Invite(App.AppInstance.CurrentUser, App.AppInstance.CurrUserPwordHash, this.group.ID, peop, message, subject);
            }
            finally
            {
                // Runs on both success and exception, so the waiting popup never outlives the
                // request.
                PopupFormManager.Singleton.CancelPopup(invitePopup);
            }

            // Leaders get the direct outcome; a null user or a non-leader is told instead that a
            // request went to the group's creator.
            if (App.AppInstance.CurrentUser != null && App.AppInstance.CurrentUser.IsLeaderOf(this.group))
            {
                switch (res)
                {
                    case UsersService.GroupOpResCode.OPSUCCESS:
                        // The box is cleared only on success, so after a failure the same
                        // addresses can be sent again.
                        this.addressBox.Text = null;
                        string strText = "Your invitation was successfully sent. Invitees will receive the invitation via email and within Grouper.";
                        App.StatusText(strText, PopupFlags.Silent);

                        break;

                    case UsersService.GroupOpResCode.GFULL:
                        EWM.MessageBox("Your group is full. Please consider removing inactive members and try inviting again.", "Can Not Invite", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;

                    default:
                        EWM.MessageBox("Your invitation was not sent. Please re-invite your people.", "Invitation Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                }
            }
            else
            {
                switch (res)
                {
                    case UsersService.GroupOpResCode.OPSUCCESS:
                    // For non-leaders a full group counts as a successfully forwarded request.
                    case UsersService.GroupOpResCode.GFULL:
                        App.StatusText("Your invitation request was successfully sent to the group's creator.", PopupFlags.Silent);
                        break;
                    default:
                        EWM.MessageBox("Your invitation request was not sent due to an error. Please try again later.", "Invite Request Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                }

            }
        }
    }//end of class
}
