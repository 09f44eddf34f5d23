/*
 * Asks the user to confirm deleting a group, collects a reason, and performs the delete when the
 * dialog closes. The constructor keeps the user and group and builds the warning text around the
 * group. OnClosing calls the server only if neither a closing handler nor a Cancel result stopped
 * the close, passing the user, the stored password hash, the group and the Reason text. It then
 * shows a status message, sends an error report, or shuts down, depending on the result.
 */
using System;
using System.ComponentModel;
using BriraRex.Controls.UI2;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;

namespace BriraRex.Wizards
{
	public class DeleteGroupControl : Grouper.CustomControls.GButtonDialog
	{
      private System.Windows.Forms.Label label8;
      private Grouper.CustomControls.BitmapPanel bitmapPanel1;
      private Grouper.CustomControls.GrouperBox grouperBox2;
		private System.Windows.Forms.TextBox _tboxReason;
      private System.Windows.Forms.Label label1;
		private BriraRex.Controls.UI2.TextValidator textValidator1;
		private System.ComponentModel.IContainer components;
      private Grouper.CustomControls.GrouperBox grouperBox1;

      private User _user;
      private Group _group;

	   public DeleteGroupControl(User user, Group group) 
		{
         _user = user;
         _group = group;

         App.FixFPU();
         
			// Required for Win Form Designer support
			InitializeComponent();

         label8.Text =
              "Are you sure you want to permanently delete the group, " + group + "?\r\n" +
              "\r\n" +
              "If you delete the group, all files and members will be permanently removed " +
              "from it. As an alternative, consider removing a member from your group.\r\n" +
              "\r\n" +
              "Click on 'Delete' to delete now.";

			Resizable = false;
         EnableOK("&Delete");
		}
      
      protected override void OnClosing(CancelEventArgs e)
      {
         // The base runs first so that a handler setting e.Cancel prevents the delete.
         base.OnClosing(e);

         if (e.Cancel)
            return;

         if (DialogResult == System.Windows.Forms.DialogResult.Cancel)
            return;

         // do delete
         GroupOpResCode result = App.AppInstance.ConnManager.DeleteGroup(_user, App.AppInstance.HostSettings.PasswordHash, 
            _group, Reason);
         
         // Any result other than OK, Cancelled included, sends an error report, and Cancelled also
         // triggers the shutdown below.
         if (result == GroupOpResCode.OK) 
         {
            App.StatusText("You have deleted the Group, " + _group.Name + ".", PopupFlags.Success);
         }else 
         {
            App.SendErrorReport( "Server Problem: Failed to DeleteGroup for User " + App.AppInstance.CurrentUser.ID + 
               " and group " + _group.ID, result, false);
         }

         if (result == GroupOpResCode.Cancelled)
            App.AppInstance.Commands.ShutDownCommand(false);
      }

      /// <summary>
      /// Read only at close time, so edits made up to closing are sent; the designer caps the box
      /// at 300 characters.
      /// </summary>
      public string Reason
      {
         get
         {
            return _tboxReason.Text;
         }
      }

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
         this.components = new System.ComponentModel.Container();
         this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
         this.label8 = new System.Windows.Forms.Label();
         this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
         this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
         this._tboxReason = new System.Windows.Forms.TextBox();
         this.label1 = new System.Windows.Forms.Label();
         this.textValidator1 = new BriraRex.Controls.UI2.TextValidator(this.components);
         this.grouperBox1.SuspendLayout();
         this.grouperBox2.SuspendLayout();
         this.SuspendLayout();
         // 
         // grouperBox1
         // 
         this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
         this.grouperBox1.Controls.Add(this.label8);
         this.grouperBox1.Controls.Add(this.bitmapPanel1);
         this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Top;
         this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
         this.grouperBox1.Location = new System.Drawing.Point(12, 12);
         this.grouperBox1.Name = "grouperBox1";
         this.grouperBox1.Size = new System.Drawing.Size(481, 160);
         this.grouperBox1.TabIndex = 0;
         this.grouperBox1.Text = "Warning";
         // 
         // label8
         // 
         this.label8.BackColor = System.Drawing.Color.Transparent;
         this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
         this.label8.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
         this.label8.Location = new System.Drawing.Point(119, 22);
         this.label8.Name = "label8";
         this.label8.Size = new System.Drawing.Size(350, 126);
         this.label8.TabIndex = 1;
         this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
         // 
         // bitmapPanel1
         // 
         this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
         this.bitmapPanel1.Dock = System.Windows.Forms.DockStyle.Left;
         this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
         this.bitmapPanel1.Location = new System.Drawing.Point(12, 22);
         this.bitmapPanel1.Name = "bitmapPanel1";
         this.bitmapPanel1.PictureID = "Avatar100Mem06.png";
         this.bitmapPanel1.RedrawOnFocusChange = false;
         this.bitmapPanel1.Size = new System.Drawing.Size(107, 126);
         this.bitmapPanel1.TabIndex = 0;
         this.bitmapPanel1.Text = "bitmapPanel1";
         // 
         // grouperBox2
         // 
         this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
         this.grouperBox2.Controls.Add(this._tboxReason);
         this.grouperBox2.Controls.Add(this.label1);
         this.grouperBox2.Dock = System.Windows.Forms.DockStyle.Fill;
         this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
         this.grouperBox2.ForeColor = System.Drawing.Color.Black;
         this.grouperBox2.Location = new System.Drawing.Point(12, 172);
         this.grouperBox2.Name = "grouperBox2";
         this.grouperBox2.Size = new System.Drawing.Size(481, 142);
         this.grouperBox2.TabIndex = 1;
         this.grouperBox2.Text = "Group Deletion Reason";
         // 
         // _tboxReason
         // 
         this._tboxReason.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this._tboxReason.Dock = System.Windows.Forms.DockStyle.Fill;
         this._tboxReason.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
         this._tboxReason.ForeColor = System.Drawing.Color.Black;
         this._tboxReason.HideSelection = false;
         this._tboxReason.Location = new System.Drawing.Point(12, 66);
         this._tboxReason.MaxLength = 300;
         this._tboxReason.Multiline = true;
         this._tboxReason.Name = "_tboxReason";
         this._tboxReason.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
         this._tboxReason.Size = new System.Drawing.Size(457, 64);
         this._tboxReason.TabIndex = 1;
         this._tboxReason.Text = "I have decided to delete this group. Peace.";
         // 
         // label1
         // 
         this.label1.BackColor = System.Drawing.Color.Transparent;
         this.label1.Dock = System.Windows.Forms.DockStyle.Top;
         this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
         this.label1.ForeColor = System.Drawing.Color.Black;
         this.label1.Location = new System.Drawing.Point(12, 22);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(457, 44);
         this.label1.TabIndex = 0;
         this.label1.Text = "&Enter reason for deleting this Group. A group deletion email message will be sen" +
            "t to every group member with this text.";
         // 
         // textValidator1
         // 
         this.textValidator1.Validatee = this._tboxReason;
         // 
         // DeleteGroupControl
         // 
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.ClientSize = new System.Drawing.Size(505, 362);
         this.Controls.Add(this.grouperBox2);
         this.Controls.Add(this.grouperBox1);
         this.MinimumSize = new System.Drawing.Size(517, 394);
         this.Name = "DeleteGroupControl";
         this.Text = "Delete Group";
         this.Controls.SetChildIndex(this.grouperBox1, 0);
         this.Controls.SetChildIndex(this.grouperBox2, 0);
         this.grouperBox1.ResumeLayout(false);
         this.grouperBox2.ResumeLayout(false);
         this.ResumeLayout(false);

		}
		#endregion

		private void _newAccountLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
      }
	}
}
