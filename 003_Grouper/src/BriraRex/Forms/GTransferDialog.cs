/*
 * Dialog that moves the user's account from another computer to this one, sending the email and
 * password hash given to the constructor. OnClosing acts only when the dialog is closing with OK,
 * which the Transfer button sets. It then calls the users service asynchronously and shows a busy
 * dialog until the call finishes. On success the dialog closes as OK. If the account is signed in
 * elsewhere, the user can retry. Any exception or other result shows an error and closes as
 * Cancel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Grouper.Network.UsersService;
using BriraRex.Core;
using Grouper.CustomControls;

namespace BriraRex.Forms
{
	public class GTransferDialog : GButtonDialog
	{
        private GrouperBox grouperBox1;
        private Label msg;
        private LinkLabel _newAccountLabel;
        private string Email;
        private string PasswordHash;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public GTransferDialog( String _email, String _passwordHash) : base()
		{
			App.FixFPU();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            Email = _email;
            PasswordHash = _passwordHash;
            
            // OnClosing treats the OK action, captioned Transfer here, as the transfer request.
            this.EnableOK("&Transfer");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
            this.msg = new System.Windows.Forms.Label();
            this._newAccountLabel = new System.Windows.Forms.LinkLabel();
            this.grouperBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grouperBox1
            // 
            this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox1.Controls.Add(this.msg);
            this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grouperBox1.ForeColor = System.Drawing.Color.Black;
            this.grouperBox1.Location = new System.Drawing.Point(10, 10);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.Size = new System.Drawing.Size(496, 181);
            this.grouperBox1.TabIndex = 2;
            this.grouperBox1.Text = "Transfer Grouper Account";
            // 
            // msg
            // 
            this.msg.BackColor = System.Drawing.Color.Transparent;
            this.msg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.msg.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.msg.Location = new System.Drawing.Point(10, 22);
            this.msg.Name = "msg";
            this.msg.Size = new System.Drawing.Size(476, 149);
            this.msg.TabIndex = 0;
            this.msg.Text = "You previously used your Grouper account on another computer.\n" +
                "\n" +
                "The files you shared and downloaded on that computer will not be available on th" +
                "is machine.\n" +
                "\n" +
                "You can only login to your Grouper account from one computer at a time.\n" +
                "\n" +
                "Click on \'Transfer\' to transfer your Grouper account to this computer.";
            // 
            // _newAccountLabel
            // 
            this._newAccountLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._newAccountLabel.AutoSize = true;
            this._newAccountLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this._newAccountLabel.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(58)))), ((int)(((byte)(217)))));
            this._newAccountLabel.Location = new System.Drawing.Point(16, 204);
            this._newAccountLabel.Name = "_newAccountLabel";
            this._newAccountLabel.Size = new System.Drawing.Size(127, 16);
            this._newAccountLabel.TabIndex = 3;
            this._newAccountLabel.TabStop = true;
            this._newAccountLabel.Text = "Create a New Account...";
            this._newAccountLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.NewAccountClick);
            // 
            // GTransferDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(516, 237);
            this.Controls.Add(this._newAccountLabel);
            this.Controls.Add(this.grouperBox1);
            this.Name = "GTransferDialog";
            this.Resizable = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Transfer Account";
            this.Controls.SetChildIndex(this.grouperBox1, 0);
            this.Controls.SetChildIndex(this._newAccountLabel, 0);
            this.grouperBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

        private void NewAccountClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Setting DialogResult closes the modal form; because Abort is not OK, OnClosing skips
            // the transfer and the caller receives Abort.
            this.DialogResult = DialogResult.Abort;
        }
		#endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Another closing handler may already have cancelled the close; no transfer is
            // attempted then.
            if (e.Cancel)
                return;

            if (this.DialogResult != DialogResult.OK)
                return;

            HostID curHostId;

            bool failed = false;
            // The loop repeats only when the user picks Retry after an already-signed-in result;
            // an exception or any other code sets failed and ends it.
            do
            {
                Cursor origCursor = this.Cursor;
                AccountOpResCode res;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    using (UsersService usersService = App.AppInstance.ConnManager.ConnectionManager.GetUsersService())
                    {
                        IAsyncResult aRes = usersService.BeginTransferHost(
                            Email, PasswordHash, 
                            App.AppInstance.HostSettings.Host.ID,
                            App.AppInstance.HostSettings.Key,
                            null, null);

                        using (GBusyDialog busyDlg = new GBusyDialog())
                        {
                            // The busy dialog is tied to the call's wait handle, so it stays up
                            // until the asynchronous request completes.
                            busyDlg.ShowDialog("Transferring...", "Please wait while Grouper transfers your account information to this machine...", aRes.AsyncWaitHandle, this);
                        }

                        res = usersService.EndTransferHost(aRes, out curHostId);

                        // This runs whenever EndTransferHost returns without throwing, whatever
                        // result code it gave.
                        App.AppInstance.ConnManager.ConnectionManager.CompleteTransferHost();
                    }
                }
                catch (Exception)
                {
                    failed = true;
                    // Leaves the do-while directly, skipping the switch, and falls through to the
                    // error message.
                    break;
                }
                finally
                {
                    this.Cursor = origCursor;
                }

                switch (res)
                {
                    case AccountOpResCode.Success:
                        // Returning keeps DialogResult as OK, so the form closes reporting a
                        // successful transfer.
                        return;

                    case AccountOpResCode.AlreadyLoggedInDifferentHost:
                        if (EWM.MessageBox("Grouper detected that you are currently signed in from another computer.\r\n\r\n" +
                            "You can not use your account from more than one computer at the same time with this version of Grouper.\r\n\r\n" +
                            "Please exit Grouper on the other computer and click 'Retry'.\r\n" ,
                            "Signed in from another PC",
                            MessageBoxButtons.RetryCancel, MessageBoxIcon.Information 
                            ) != DialogResult.Retry)
                        {
                            // Any answer other than Retry closes the dialog as Cancel, without the
                            // failure message.
                            this.DialogResult = DialogResult.Cancel;
                            return;
                        }
                        // Inside a do-while, continue jumps to the condition; failed is still
                        // false, so the transfer is sent again.
                        continue;
                    default:
                        failed = true;
                        // This break exits only the switch; the loop condition then stops the loop
                        // because failed is true.
                        break;

                }


            } while (!failed);

            EWM.MessageBox("Grouper failed to transfer your user account to this computer." +
                                "\r\n\r\nPlease click 'Cancel' to sign in to Grouper using a different account or create a new user account." ,
                                "Problem Transferring your User Account",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);

            // The close itself is not cancelled, so the form still closes, now reporting Cancel.
            this.DialogResult = DialogResult.Cancel;
        }

    }
}
