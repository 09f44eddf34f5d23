/*
 * Shows a group invitation and records whether the user joined or declined it. The parameterless
 * constructor builds the layout and the Join/Decline buttons. The InviteInfo constructor chains to
 * it, so those controls exist before it fills in sender, message and group details. When a close
 * is not cancelled, OnClosing turns DialogResult into the Accepted or Declined flag that callers
 * read afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grouper.CustomControls;
using BriraRex.Core;

namespace BriraRex.Forms {
	/// <summary>Summary description for InviteDetailsDialog.</summary> 
	public class InviteDetailsDialog : GButtonDialog	{
		#region Data Members

		private GrouperBox groupInfoBox;
		private GroupImageSelector groupImageSelector;
		private GrouperBox senderBox;
		private GrouperBox grouperBox1;
		private UserImageSelector userImageSelector;
		private GrouperBox gb1;
		private TextRegion groupName;
		private BitmapPanel userProfilePanel;
		private BitmapPanel bitmapPanel1;
		private TextRegion senderInfo;
		private TextRegion allMembersLead;
		private TextRegion senderMessage;
		private TextRegion groupDescription;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set only in OnClosing, so both flags stay false until the dialog has closed.
		/// </summary>
		private bool _fAccepted = false;
		private bool _fDeclined = false;

		#endregion

		/// <summary>For dialog design purposes</summary>
		public InviteDetailsDialog() : base() {
			App.FixFPU();

			InitializeComponent();
			// OnClosing maps the Yes result to Accepted.
			EnableButton( Buttons.Middle, "&Join", DialogResult.Yes );
			// OnClosing maps the No result to Declined; the InviteInfo constructor may relabel
			// this same button.
			EnableButton( Buttons.Right, "&Decline", DialogResult.No );
		}	// end InviteDetailsDialog

		/// <summary>Sets up the data according to the given InviteInfo</summary>
		public InviteDetailsDialog( InviteInfo info ) : this() {
			groupImageSelector.ConfigureFor( info );
			userImageSelector.ConfigureFor( info );

			// The line is built from the sender's nickname and the group name.
			string sInfo = String.Format( "{0} has invited you to join the Group '{1}'. " +
				"Click 'Join' to accept the invitation.", info.SenderNickname, info.GroupName );
			senderInfo.Text = sInfo;
			// A null or empty message hides the message region instead of leaving a blank box.
			if ( (info.Message != null) && (info.Message.Length > 0) )	{
				senderMessage.Text = info.Message;
			}	// end if
			else {
				senderMessage.Visible = false;
			}	// end else

			groupName.Text = info.GroupName;
			// When false, the region keeps the empty text set in InitializeComponent.
			if ( info.AllMembersLead )	{
				allMembersLead.Text = "All group members can invite new members to this group";
			}	// end if

			groupDescription.Text = info.GroupDescription;
			if ( info.DetailsDisplayed )	{
				// Only the label changes: Ignore still returns No, so closing with it sets
				// Declined just as Decline would.
				EnableButton( Buttons.Right, "I&gnore", DialogResult.No );
			}	// end if
		}	// end InviteDetailsDialog
		
		/// <summary>C# cleanup</summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}	// end Dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary> 
		private void InitializeComponent() {
			this.groupInfoBox = new Grouper.CustomControls.GrouperBox();
			this.allMembersLead = new Grouper.CustomControls.TextRegion();
			this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
			this.groupImageSelector = new Grouper.CustomControls.GroupImageSelector();
			this.groupName = new Grouper.CustomControls.TextRegion();
			this.gb1 = new Grouper.CustomControls.GrouperBox();
			this.groupDescription = new Grouper.CustomControls.TextRegion();
			this.senderBox = new Grouper.CustomControls.GrouperBox();
			this.senderInfo = new Grouper.CustomControls.TextRegion();
			this.userProfilePanel = new Grouper.CustomControls.BitmapPanel();
			this.userImageSelector = new Grouper.CustomControls.UserImageSelector();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.senderMessage = new Grouper.CustomControls.TextRegion();
			this.groupInfoBox.SuspendLayout();
			this.bitmapPanel1.SuspendLayout();
			this.gb1.SuspendLayout();
			this.senderBox.SuspendLayout();
			this.userProfilePanel.SuspendLayout();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupInfoBox
			// 
			this.groupInfoBox.BackColor = System.Drawing.Color.Transparent;
			this.groupInfoBox.Controls.Add( this.allMembersLead );
			this.groupInfoBox.Controls.Add( this.bitmapPanel1 );
			this.groupInfoBox.Controls.Add( this.groupName );
			this.groupInfoBox.Controls.Add( this.gb1 );
			this.groupInfoBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupInfoBox.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ( (System.Byte)( 0 ) ) );
			this.groupInfoBox.ForeColor = System.Drawing.Color.FromArgb( 28, 49, 92 );
			this.groupInfoBox.Location = new System.Drawing.Point( 12, 185 );
			this.groupInfoBox.Name = "groupInfoBox";
			this.groupInfoBox.Size = new System.Drawing.Size( 448, 166 );
			this.groupInfoBox.TabIndex = 3;
			this.groupInfoBox.TabStop = false;
			this.groupInfoBox.Text = "Group Information";
			// 
			// allMembersLead
			// 
			this.allMembersLead.BackColor = System.Drawing.Color.Transparent;
			this.allMembersLead.Enabled = false;
			this.allMembersLead.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			this.allMembersLead.ForeColor = System.Drawing.SystemColors.ControlText;
			this.allMembersLead.HAlign = System.Drawing.StringAlignment.Near;
			this.allMembersLead.HoverFont = null;
			this.allMembersLead.ImageBorder = 2;
			this.allMembersLead.ImageSize = new System.Drawing.Size( 0, 0 );
			this.allMembersLead.Location = new System.Drawing.Point( 92, 136 );
			this.allMembersLead.Name = "allMembersLead";
			this.allMembersLead.RollOver = false;
			this.allMembersLead.Size = new System.Drawing.Size( 347, 20 );
			this.allMembersLead.StringTrimming = System.Drawing.StringTrimming.EllipsisWord;
			this.allMembersLead.TabIndex = 23;
			this.allMembersLead.Text = "";
			this.allMembersLead.TextColorDisabled = System.Drawing.Color.FromArgb( 28, 49, 92 );
			this.allMembersLead.TextColorHover = System.Drawing.Color.Red;
			this.allMembersLead.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.Controls.Add( this.groupImageSelector );
			this.bitmapPanel1.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel1.Location = new System.Drawing.Point( 14, 28 );
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "UserProfileWindow.png";
			this.bitmapPanel1.RedrawOnFocusChange = false;
			this.bitmapPanel1.Size = new System.Drawing.Size( 62, 62 );
			this.bitmapPanel1.TabIndex = 22;
			this.bitmapPanel1.TabStop = false;
			this.bitmapPanel1.Text = "";
			// 
			// groupImageSelector
			// 
			this.groupImageSelector.AllowBrowse = false;
			this.groupImageSelector.AllowSelection = false;
			this.groupImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.groupImageSelector.ImageSize = new System.Drawing.Size( 100, 100 );
			this.groupImageSelector.Location = new System.Drawing.Point( 6, 6 );
			this.groupImageSelector.MenuItemSize = new System.Drawing.Size( 0, 0 );
			this.groupImageSelector.Name = "groupImageSelector";
			this.groupImageSelector.SelectedIndex = -1;
			this.groupImageSelector.Size = new System.Drawing.Size( 50, 50 );
			this.groupImageSelector.TabIndex = 0;
			this.groupImageSelector.Text = "";
			// 
			// groupName
			// 
			this.groupName.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.groupName.BackColor = System.Drawing.Color.Transparent;
			this.groupName.Enabled = false;
			this.groupName.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel );
			this.groupName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.groupName.HAlign = System.Drawing.StringAlignment.Near;
			this.groupName.HoverFont = null;
			this.groupName.ImageBorder = 2;
			this.groupName.ImageSize = new System.Drawing.Size( 0, 0 );
			this.groupName.Location = new System.Drawing.Point( 89, 27 );
			this.groupName.Name = "groupName";
			this.groupName.RollOver = false;
			this.groupName.Size = new System.Drawing.Size( 337, 17 );
			this.groupName.StringTrimming = System.Drawing.StringTrimming.EllipsisWord;
			this.groupName.TabIndex = 21;
			this.groupName.TabStop = false;
			this.groupName.Text = "Group Name";
			this.groupName.TextColorDisabled = System.Drawing.Color.FromArgb( 28, 49, 92 );
			this.groupName.TextColorHover = System.Drawing.Color.Red;
			this.groupName.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// gb1
			// 
			this.gb1.BackColor = System.Drawing.Color.Transparent;
			this.gb1.Controls.Add( this.groupDescription );
			this.gb1.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ( (System.Byte)( 0 ) ) );
			this.gb1.InsideColor = System.Drawing.Color.FromArgb( 247, 247, 247 );
			this.gb1.Location = new System.Drawing.Point( 90, 50 );
			this.gb1.Name = "gb1";
			this.gb1.Size = new System.Drawing.Size( 350, 86 );
			this.gb1.TabIndex = 4;
			this.gb1.Text = "";
			// 
			// groupDescription
			// 
			this.groupDescription.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.groupDescription.BackColor = System.Drawing.Color.Transparent;
			this.groupDescription.Enabled = false;
			this.groupDescription.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			this.groupDescription.ForeColor = System.Drawing.SystemColors.ControlText;
			this.groupDescription.HAlign = System.Drawing.StringAlignment.Near;
			this.groupDescription.HoverFont = null;
			this.groupDescription.ImageBorder = 2;
			this.groupDescription.ImageSize = new System.Drawing.Size( 0, 0 );
			this.groupDescription.Location = new System.Drawing.Point( 2, 5 );
			this.groupDescription.Name = "groupDescription";
			this.groupDescription.RollOver = false;
			this.groupDescription.Size = new System.Drawing.Size( 345, 78 );
			this.groupDescription.StringTrimming = System.Drawing.StringTrimming.EllipsisWord;
			this.groupDescription.TabIndex = 21;
			this.groupDescription.Text = "";
			this.groupDescription.TextColorDisabled = System.Drawing.Color.FromArgb( 28, 49, 92 );
			this.groupDescription.TextColorHover = System.Drawing.Color.Red;
			this.groupDescription.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// senderBox
			// 
			this.senderBox.BackColor = System.Drawing.Color.Transparent;
			this.senderBox.Controls.Add( this.senderInfo );
			this.senderBox.Controls.Add( this.userProfilePanel );
			this.senderBox.Controls.Add( this.grouperBox1 );
			this.senderBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.senderBox.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ( (System.Byte)( 0 ) ) );
			this.senderBox.ForeColor = System.Drawing.Color.FromArgb( 28, 49, 92 );
			this.senderBox.Location = new System.Drawing.Point( 12, 12 );
			this.senderBox.Name = "senderBox";
			this.senderBox.Size = new System.Drawing.Size( 448, 173 );
			this.senderBox.TabIndex = 2;
			this.senderBox.TabStop = false;
			this.senderBox.Text = "Sender Information";
			// 
			// senderInfo
			// 
			this.senderInfo.BackColor = System.Drawing.Color.Transparent;
			this.senderInfo.Enabled = false;
			this.senderInfo.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			this.senderInfo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.senderInfo.HAlign = System.Drawing.StringAlignment.Near;
			this.senderInfo.HoverFont = null;
			this.senderInfo.ImageBorder = 2;
			this.senderInfo.ImageSize = new System.Drawing.Size( 0, 0 );
			this.senderInfo.Location = new System.Drawing.Point( 16, 112 );
			this.senderInfo.Name = "senderInfo";
			this.senderInfo.RollOver = false;
			this.senderInfo.Size = new System.Drawing.Size( 424, 46 );
			this.senderInfo.StringTrimming = System.Drawing.StringTrimming.EllipsisWord;
			this.senderInfo.TabIndex = 19;
			this.senderInfo.Text = "";
			this.senderInfo.TextColorDisabled = System.Drawing.Color.FromArgb( 28, 49, 92 );
			this.senderInfo.TextColorHover = System.Drawing.Color.Red;
			this.senderInfo.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// userProfilePanel
			// 
			this.userProfilePanel.BackColor = System.Drawing.Color.Transparent;
			this.userProfilePanel.Controls.Add( this.userImageSelector );
			this.userProfilePanel.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			this.userProfilePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.userProfilePanel.Location = new System.Drawing.Point( 14, 26 );
			this.userProfilePanel.Name = "userProfilePanel";
			this.userProfilePanel.PictureID = "UserProfileWindow.png";
			this.userProfilePanel.RedrawOnFocusChange = false;
			this.userProfilePanel.Size = new System.Drawing.Size( 62, 62 );
			this.userProfilePanel.TabIndex = 18;
			this.userProfilePanel.TabStop = false;
			this.userProfilePanel.Text = "";
			// 
			// userImageSelector
			// 
			this.userImageSelector.AllowBrowse = false;
			this.userImageSelector.AllowSelection = false;
			this.userImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.userImageSelector.ImageSize = new System.Drawing.Size( 100, 100 );
			this.userImageSelector.Location = new System.Drawing.Point( 6, 6 );
			this.userImageSelector.MenuItemSize = new System.Drawing.Size( 0, 0 );
			this.userImageSelector.Name = "userImageSelector";
			this.userImageSelector.SelectedIndex = -1;
			this.userImageSelector.Size = new System.Drawing.Size( 50, 50 );
			this.userImageSelector.TabIndex = 0;
			this.userImageSelector.Text = "";
			// 
			// grouperBox1
			// 
			this.grouperBox1.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add( this.senderMessage );
			this.grouperBox1.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ( (System.Byte)( 0 ) ) );
			this.grouperBox1.InsideColor = System.Drawing.Color.FromArgb( 247, 247, 247 );
			this.grouperBox1.Location = new System.Drawing.Point( 90, 21 );
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size( 350, 86 );
			this.grouperBox1.TabIndex = 1;
			this.grouperBox1.Text = "";
			// 
			// senderMessage
			// 
			this.senderMessage.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.senderMessage.BackColor = System.Drawing.Color.Transparent;
			this.senderMessage.Enabled = false;
			this.senderMessage.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
			this.senderMessage.ForeColor = System.Drawing.SystemColors.ControlText;
			this.senderMessage.HAlign = System.Drawing.StringAlignment.Near;
			this.senderMessage.HoverFont = null;
			this.senderMessage.ImageBorder = 2;
			this.senderMessage.ImageSize = new System.Drawing.Size( 0, 0 );
			this.senderMessage.Location = new System.Drawing.Point( 2, 10 );
			this.senderMessage.Name = "senderMessage";
			this.senderMessage.RollOver = false;
			this.senderMessage.Size = new System.Drawing.Size( 345, 73 );
			this.senderMessage.StringTrimming = System.Drawing.StringTrimming.EllipsisWord;
			this.senderMessage.TabIndex = 20;
			this.senderMessage.Text = "";
			this.senderMessage.TextColorDisabled = System.Drawing.Color.FromArgb( 28, 49, 92 );
			this.senderMessage.TextColorHover = System.Drawing.Color.Red;
			this.senderMessage.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// InviteDetailsDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.ClientSize = new System.Drawing.Size( 472, 406 );
			this.Controls.Add( this.groupInfoBox );
			this.Controls.Add( this.senderBox );
			this.Name = "InviteDetailsDialog";
			this.Resizable = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Invite Details";
			this.Controls.SetChildIndex( this.senderBox, 0 );
			this.Controls.SetChildIndex( this.groupInfoBox, 0 );
			this.groupInfoBox.ResumeLayout( false );
			this.bitmapPanel1.ResumeLayout( false );
			this.gb1.ResumeLayout( false );
			this.senderBox.ResumeLayout( false );
			this.userProfilePanel.ResumeLayout( false );
			this.grouperBox1.ResumeLayout( false );
			this.ResumeLayout( false );

		}
		#endregion

		public bool Accepted	{
			get	{
				return _fAccepted;
			}	// end get
		}	// end Accepted

		public bool Declined	{
			get	{
				return _fDeclined;
			}	// end get
		}	// end Declined

		// Determine if the user selected to join or decline the invitation
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
			// The base runs first so its handlers can cancel the close; a cancelled close records
			// nothing.
			base.OnClosing (e);
			if ( e.Cancel ) {
				return;
			}	// end if
			// Any result other than Yes or No leaves both flags false.
			if ( DialogResult == DialogResult.Yes ) {
				_fAccepted = true;
			}	// end if
			else if ( DialogResult == DialogResult.No ) {
				_fDeclined = true;
			}	// end else
		}	// end OnClosing
	}	// end InviteDetailsDialog
}	// end BriraRex.Forms
