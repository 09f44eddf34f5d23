/*
 * Shows one message with a picture, a bold title and a details line, and runs an app command when
 * any part is clicked. Init fills in a built-in invite message. GetServerMessage replaces it with
 * one fetched for the current user and downloads its image, and ClearContents empties it. A click
 * invokes the stored command name with its optional single parameter.
 */
using System;
using BriraRex.Core;
using Grouper.Network;
using System.IO;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using UsersService = Grouper.Network.UsersService;

namespace Grouper.CustomControls
{
	public class WhatsNewControl : ActivityPanel
	{
		delegate void UpdateContentsDelegate(UsersService.GrouperMessageInfo info);

		BriraRex.Core.App			_app;
		string							_strCmd;
		string							_strParam1;
		BitmapPanel						_bitmapPanel;
		TextRegion						_txtTitle;
		TextRegion						_txtDetails;
		object							_lock = new object();

		private System.ComponentModel.IContainer components = null;

		public WhatsNewControl()
		{
			InitializeComponent();

			_txtTitle.TextColor			= UIPalette.Singleton.ItemText;
			_txtTitle.TextColorDisabled	= UIPalette.Singleton.ItemText;
			_txtDetails.TextColor			= UIPalette.Singleton.ItemText;
			_txtDetails.TextColorDisabled	= UIPalette.Singleton.ItemText;
		}

		/// <summary>
		/// Until this runs _app is null, so GetServerMessage and clicks do nothing.
		/// </summary>
		public void Init(App app)
		{
			_app = app;
			_txtTitle.Text		= "Invite More Groupies";
			_txtDetails.Text	= "Forget to invite a friend to your group? Add them by clicking here or the \"Invite\" button.";
			_strCmd				= "InviteCommand";
			_strParam1			= null;
			_bitmapPanel.SetPicture(Resources.Manager.GetBitmap("WelcomeIMG.png"));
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

		public void GetServerMessage()
		{
			// The lock serialises fetches, and the UI update, done through a synchronous Invoke
			// when off the form's thread, also happens inside it.
			lock(_lock)
			{
				if(_app == null)
					return;
				if(_app.CurrentUser == null)
					return;
				UsersService.GrouperMessageInfo	info;
				UsersService.OpResCode			res = _app.ConnManager.GetGrouperMessage(_app.CurrentUser.ID, out info);
				// Any result other than Success leaves the current message on screen.
				if(res != UsersService.OpResCode.Success)
					return;
				if(!_app.InvokeForm.InvokeRequired)
					UpdateContents(info);
				else
					_app.InvokeForm.Invoke(new UpdateContentsDelegate(UpdateContents), new object[]{info});
			}
		}

		void UpdateContents(UsersService.GrouperMessageInfo info)
		{
			_txtTitle.Text		= info.Title;
			_txtDetails.Text	= info.Text;
			_strCmd				= info.Command;
			_strParam1			= info.Param1;
			// The image download runs on the UI thread, and a failed download sets a null picture.
			_bitmapPanel.SetPicture(DownloadImage(info.ImageUrl));
		}

		public void ClearContents()
		{
			_txtTitle.Text		= "";
			_txtDetails.Text	= "";
			_strCmd				= null;
			_strParam1			= null;
			_bitmapPanel.SetPicture(null);
		}

		Image DownloadImage(string strImageUrl)
		{
			try
			{
				WebClient		imgClient = new WebClient();
				// The address is the public site URL plus "Msgs/" plus the image name from the
				// message; any exception yields null.
				string			sitePath2 = App.AppInstance.PublicSiteURL + "Msgs/" + strImageUrl;
				byte[]			byteData = imgClient.DownloadData(sitePath2);

				MemoryStream	ms = new MemoryStream(byteData);
				return Image.FromStream(ms);
			}
			catch(Exception)
			{}
			return null;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._txtDetails = new Grouper.CustomControls.TextRegion();
			this._bitmapPanel = new BitmapPanel();
			this._txtTitle = new Grouper.CustomControls.TextRegion();
			this.SuspendLayout();
			// 
			// _txtDetails
			// 
			this._txtDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._txtDetails.BackColor = System.Drawing.Color.Transparent;
			this._txtDetails.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._txtDetails.HAlign = System.Drawing.StringAlignment.Near;
			this._txtDetails.HoverFont = null;
			this._txtDetails.ImageBorder = 2;
			this._txtDetails.ImageSize = new System.Drawing.Size(0, 0);
			this._txtDetails.IsTextBitmapped = false;
			this._txtDetails.Location = new System.Drawing.Point(54, 16);
			this._txtDetails.Name = "_txtDetails";
			this._txtDetails.Size = new System.Drawing.Size(235, 64);
			this._txtDetails.StringTrimming = System.Drawing.StringTrimming.EllipsisWord;
			this._txtDetails.TabIndex = 1;
			this._txtDetails.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(21)), ((System.Byte)(74)));
			this._txtDetails.TextColorHover = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this._txtDetails.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this._txtDetails.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this._txtDetails.VAlign = System.Drawing.StringAlignment.Near;
			this._txtDetails.TextChanged += new System.EventHandler(this.OnMessageUserTextChanged);
			this._txtDetails.UserClicked += new System.EventHandler(this.Control_UserClicked);
			// 
			// _bitmapPanel
			// 
			this._bitmapPanel.BackColor = System.Drawing.Color.Transparent;
			this._bitmapPanel.Cursor = System.Windows.Forms.Cursors.Hand;
			this._bitmapPanel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._bitmapPanel.ImageMode = BitmapPanel.ImageModes.Centered;
			this._bitmapPanel.Location = new System.Drawing.Point(0, 8);
			this._bitmapPanel.Name = "_bitmapPanel";
			this._bitmapPanel.Size = new System.Drawing.Size(48, 48);
			this._bitmapPanel.TabIndex = 3;
			this._bitmapPanel.UserClicked += new System.EventHandler(this.Control_UserClicked);
			// 
			// _txtTitle
			// 
			this._txtTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._txtTitle.BackColor = System.Drawing.Color.Transparent;
			this._txtTitle.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._txtTitle.HAlign = System.Drawing.StringAlignment.Near;
			this._txtTitle.HoverFont = null;
			this._txtTitle.ImageBorder = 2;
			this._txtTitle.ImageSize = new System.Drawing.Size(0, 0);
			this._txtTitle.IsTextBitmapped = false;
			this._txtTitle.Location = new System.Drawing.Point(54, 0);
			this._txtTitle.Name = "_txtTitle";
			this._txtTitle.Size = new System.Drawing.Size(235, 16);
			this._txtTitle.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this._txtTitle.TabIndex = 2;
			this._txtTitle.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(21)), ((System.Byte)(74)));
			this._txtTitle.TextColorHover = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this._txtTitle.TextColorShadow = System.Drawing.Color.Black;
			this._txtTitle.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this._txtTitle.VAlign = System.Drawing.StringAlignment.Near;
			this._txtTitle.TextChanged += new System.EventHandler(this.OnTitleUserTextChanged);
			this._txtTitle.UserClicked += new System.EventHandler(this.Control_UserClicked);
			// 
			// WhatsNewControl
			// 
            this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this._txtDetails);
			this.Controls.Add(this._txtTitle);
			this.Controls.Add(this._bitmapPanel);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Name = "WhatsNewControl";
			this.Size = new System.Drawing.Size(296, 88);
			this.UserClicked += new System.EventHandler(this.Control_UserClicked);
			this.ResumeLayout(false);

		}
		#endregion

		void Control_UserClicked(object sender, EventArgs e)
		{
			// Ctrl+Shift+click refetches the server message instead of running the command.
			if(((Control.ModifierKeys & Keys.Control) != 0) && ((Control.ModifierKeys & Keys.Shift) != 0))
			{
				GetServerMessage();
				return;
			}
			if(_strCmd == null)
				return;
			if(_app == null)
				return;
			// The command gets no arguments, or exactly one string argument.
			if(_strParam1 == null)
				_app.Commands.Invoke(_strCmd, null);
			else
				_app.Commands.Invoke(_strCmd, new object[]{_strParam1});
		}

		void OnMessageUserTextChanged(object sender, EventArgs e)
		{
			// The tooltip mirrors the text so text cut off by trimming can still be read in full.
			_txtDetails.TooltipText = _txtDetails.Text;
		}

		void OnTitleUserTextChanged(object sender, EventArgs e)
		{
			_txtTitle.TooltipText = _txtTitle.Text;
		}
	}
}
