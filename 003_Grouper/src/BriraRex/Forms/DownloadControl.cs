/*
 * Provides an options page for the base downloads folder and the number of concurrent autostart
 * downloads. Init loads the current host path into the text box and the user's setting into the
 * slider, and remembers the slider's starting value. Each slider move is written straight to the
 * user's setting. A path change is applied only when UpdateHostSettings runs. Once the path
 * differs from the saved one, that method creates the folder if needed, sets its permissions
 * through a native call, and optionally moves the existing downloads. It then offers a desktop
 * shortcut and refreshes the download list.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using System.Runtime.InteropServices;

using Grouper.Sharing;
using BriraRex.Forms;
using Grouper.CustomControls;
using BriraRex.Core;

#endregion

namespace BriraRex.Forms
{
	public class DownloadControl : BriraRex.Forms.BaseControl
	{
    #region Designer Created Variables
		private System.Windows.Forms.Label label1;
    private Grouper.CustomControls.BitmapButton browseButton;
    private Grouper.CustomControls.ValidatorPath validatorPath;
    private System.Windows.Forms.Label label3;
    private Grouper.CustomControls.GrouperBox grouperBox2;
    private Grouper.CustomControls.TextRegion userLocation;
    private System.Windows.Forms.Panel userLocationPanel;
    private Grouper.CustomControls.AutoCompleteTextBox pathText;
		private Grouper.CustomControls.TextRegion textRegion1;
    private System.Windows.Forms.Label downloadLabel;
    private System.Windows.Forms.TrackBar downloadTracker;
    private System.Windows.Forms.Label label5;
    #endregion

		private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Slider value captured in Init. OnSliderChanged overwrites the live setting on every move, so
    /// this is the only record OptionsChanged has of the starting value.
    /// </summary>
    private int initialConcurrentDownloads;
    
    /// <summary>
    /// Native export. A false result makes UpdateHostSettings refuse the folder and leave the
    /// stored path as it was.
    /// </summary>
    [DllImport("Native", EntryPoint="SetFolderPermissions")]
    private static extern bool SetFolderPermissions([MarshalAs(UnmanagedType.LPWStr)]string strFolder);
    
    public DownloadControl()
    {
      BriraRex.Core.App.FixFPU();

			InitializeComponent();
      userLocation.TooltipText =
        "Shows the actual location of downloads for your account.\n" +
        "This the base folder for Grouper downloads with your user name appended.\n" +
        "Other accounts on this machine will use different subfolders for their downloads.";
      pathText.TooltipText =
        "Show the base downloads folder for all Grouper accounts on this machine.\n" +
        "Your downloads will be stored in a sub folder with a name based on your account nickname.";
		}

    public override void Init(OptionsDialog od)
    {
      base.Init(od);

      // Assigning Text raises OnBaseTextChanged, so the per-user location label fills in at once.
      pathText.Text       = od.HostSettings.DownloadsPath;

      // Assigning Value raises OnSliderChanged when it differs, which writes the same number back
      // to the setting and updates the label. A stored value outside the slider's 2 to 99 range
      // makes TrackBar throw.
      initialConcurrentDownloads = downloadTracker.Value = App.AppInstance.CurrentUserSetting.ConcurrentAutostartDownloads;
    }

    public bool OptionsChanged()
    {
      HostSettings hs = _optionsDialog.HostSettings;
      // The path comparison ignores case, so "D:\Grouper" and "d:\grouper" count as unchanged. A
      // trailing backslash on only one side does count as a change.
      return pathText.Text.ToLower() != hs.DownloadsPath.ToLower() ||
             App.AppInstance.CurrentUserSetting.ConcurrentAutostartDownloads != initialConcurrentDownloads;
    }

    public void UpdateHostSettings()
    {
      // DownloadsPath or CurDownloadsPath may not exist.  Grouper will create them.

      if (pathText.Text.ToLower() == App.AppInstance.HostSettings.DownloadsPath.ToLower()) return;

      PopupRequest waitForMove = null;

      try
      {
        HostSettings          hs                  = App.AppInstance.HostSettings;
        string                oldHostDownloadPath = hs.DownloadsPath;
        UserSettings          us                  = App.AppInstance.CurrentUserSetting;
        string                oldUserDownloadPath = us.DownloadsPath;

        try
        {
          string        strNewHostDownloadPath = pathText.Text;

          if (!Directory.Exists(strNewHostDownloadPath))
          {
            try
            {
              // Creation errors are swallowed. The permission check below is what decides whether
              // the folder is usable.
              Directory.CreateDirectory(strNewHostDownloadPath); // new downloads dir
            }
            catch {}
          }

          // just go ahead and set the permissions -- we won't save if something fails.
          if (!SetFolderPermissions(strNewHostDownloadPath))
          {
            Grouper.CustomControls.EWM.MessageBox(
              "You do not have the privileges required to use the folder you specified.\n\n" +
              "Please choose another location.",
              "Settings Error",
              MessageBoxButtons.OK,
              MessageBoxIcon.Warning);
            // Returning from inside the try still runs both finally blocks, so the list is
            // refreshed and the cursor reset while DownloadsPath keeps its old value.
            return;
          }

    			if (EWM.MessageBox(
    				"Would you like Grouper to copy your previously downloaded files to the new location? \n\n" +
             "If you say no your existing downloads may not be available within Grouper.\n\n",
    				"Copy Downloads",
    				MessageBoxButtons.YesNo,
    				MessageBoxIcon.Question) == DialogResult.Yes)
    			{
            bool bDelete = EWM.MessageBox(
    				"Would you like to delete the old copies of your downloaded files after they are moved?\n\n",
    				"Delete Old Downloads",
    				MessageBoxButtons.YesNo,
    				MessageBoxIcon.Question) == DialogResult.Yes;

            Cursor      = Cursors.WaitCursor;

            waitForMove = new PopupRequest("Updating Downloads.\n\nPlease Wait.", true);
            waitForMove.Priority = int.MaxValue / 2;

            PopupFormManager.Singleton.QueuePopup(waitForMove, PopupFlags.None);

            // A nonzero result means at least one download was not moved. The user is warned, but
            // the flow still goes on to the shortcut step.
            int iErr = hs.MoveAllDownloads(strNewHostDownloadPath, bDelete);
            if (iErr != 0)
            {
              Grouper.CustomControls.EWM.MessageBox(
                "One or more of your downloads could not be moved. You may have to download these files again.",
                "File Move Error",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            }
    			}
          else
          {
            // Choosing not to copy only repoints the path. Files already downloaded stay in the
            // old folder.
            hs.DownloadsPath = strNewHostDownloadPath;
          }

          UpdateDesktopShortcut(strNewHostDownloadPath);
        }
        finally
        {
          // Runs whether the move succeeded, threw, or the permission check returned early.
          App.AppInstance.CurrentUserSetting.Downloads.RefreshDownloads();
        }
      }
      finally
      {
        // The wait popup exists only on the copy branch, so the other paths reach here with null.
        if (waitForMove != null)
        {
          PopupFormManager.Singleton.CancelPopup(waitForMove);
        }
  
        this.Cursor = Cursors.Default;
      }
    }

    /// <summary>
    /// If the shortcut file already exists, it is rewritten with no prompt. If it does not exist,
    /// the user is asked first and a No leaves the desktop untouched.
    /// </summary>
    private void UpdateDesktopShortcut(string strHostDownloadsPath)
    {
      // See if a desktop shortcut already exists.
      // If one does prompt the user to see if they want to update it.
      // If one doesn't prompt the user whether or not they want to create one.

      string strPath = null;
      try
      {
        // common desktop directory
        strPath = UIUtility.Singleton.GetSpecialFolderPath(25);
        if (strPath == null)
        {
          // Falls back to the current user's desktop when the first lookup returns null. Any
          // exception leaves strPath null, which ends the method below.
          strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        }
      }
      catch {}

      if (strPath == null) return;

      strPath = Path.Combine(strPath, "Grouper Downloaded Files.lnk");
      if (!File.Exists(strPath))
      {
        if (EWM.MessageBox(
          "Would you like to create a desktop shortcut to the new downloads folder location?",
          "Create Desktop Shortcut",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question) != DialogResult.Yes) return;
      }

      try
      {
        IWshRuntimeLibrary.WshShell         wshShell     = new IWshRuntimeLibrary.WshShell();
        IWshRuntimeLibrary.IWshShortcut     shortcut     = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(strPath);
        string                              strIconFile  = Path.Combine(System.Windows.Forms.Application.StartupPath, "GDownload.ico");

        // The icon is set only when GDownload.ico sits beside the executable; otherwise the
        // shortcut keeps the default icon.
        if (File.Exists(strIconFile)) shortcut.IconLocation = strIconFile;
        shortcut.TargetPath = strHostDownloadsPath;
        shortcut.Description = "Grouper Downloaded Files";
        shortcut.Save();
      }
      catch(Exception)
      {
        // The error is shown only when a shortcut file exists at this point. A failed attempt that
        // never wrote the file passes silently.
        if (File.Exists(strPath))
        {
          Grouper.CustomControls.EWM.MessageBox(
            "Failed to update the desktop shortcut to your new downloads location.",
            "Desktop Shortcut Error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
        }
      }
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

    #region Designer Generated
		/// <summary>
		/// The slider is limited to 2 through 99 and starts at 50 until Init assigns the stored
		/// value.
		/// </summary>
		private void InitializeComponent()
		{
      this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
      this.label5 = new System.Windows.Forms.Label();
      this.downloadLabel = new System.Windows.Forms.Label();
      this.downloadTracker = new System.Windows.Forms.TrackBar();
      this.textRegion1 = new Grouper.CustomControls.TextRegion();
      this.pathText = new Grouper.CustomControls.AutoCompleteTextBox();
      this.userLocationPanel = new System.Windows.Forms.Panel();
      this.userLocation = new Grouper.CustomControls.TextRegion();
      this.label3 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.browseButton = new Grouper.CustomControls.BitmapButton();
      this.validatorPath = new Grouper.CustomControls.ValidatorPath();
      this.grouperBox2.SuspendLayout();
      this.userLocationPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.downloadTracker)).BeginInit();
      this.SuspendLayout();
      this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
      this.grouperBox2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
      this.grouperBox2.Controls.Add(this.label5);
      this.grouperBox2.Controls.Add(this.downloadLabel);
      this.grouperBox2.Controls.Add(this.downloadTracker);
      this.grouperBox2.Controls.Add(this.textRegion1);
      this.grouperBox2.Controls.Add(this.pathText);
      this.grouperBox2.Controls.Add(this.userLocationPanel);
      this.grouperBox2.Controls.Add(this.label3);
      this.grouperBox2.Controls.Add(this.label1);
      this.grouperBox2.Controls.Add(this.browseButton);
      this.grouperBox2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.grouperBox2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
      this.grouperBox2.Location = new System.Drawing.Point(0, 0);
      this.grouperBox2.Name = "grouperBox2";
      this.grouperBox2.Size = new System.Drawing.Size(319, 437);
      this.grouperBox2.TabIndex = 1;
      this.grouperBox2.Text = "Grouper Downloads";
      this.label5.AutoSize = true;
      this.label5.BackColor = System.Drawing.Color.Transparent;
      this.label5.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.label5.Location = new System.Drawing.Point(10, 287);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(141, 18);
      this.label5.TabIndex = 289;
      this.label5.Text = "Concurrent Downloads";
      this.downloadLabel.BackColor = System.Drawing.Color.Transparent;
      this.downloadLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.downloadLabel.Location = new System.Drawing.Point(255, 309);
      this.downloadLabel.Name = "downloadLabel";
      this.downloadLabel.Size = new System.Drawing.Size(36, 21);
      this.downloadLabel.TabIndex = 19;
      this.downloadLabel.Text = "5";
      this.downloadTracker.AutoSize = false;
      this.downloadTracker.BackColor = System.Drawing.Color.White;
      this.downloadTracker.Location = new System.Drawing.Point(22, 307);
      this.downloadTracker.Maximum = 99;
      this.downloadTracker.Minimum = 2;
      this.downloadTracker.Name = "downloadTracker";
      this.downloadTracker.Size = new System.Drawing.Size(228, 24);
      this.downloadTracker.TabIndex = 18;
      this.downloadTracker.TickStyle = System.Windows.Forms.TickStyle.None;
      this.downloadTracker.Value = 50;
      this.downloadTracker.ValueChanged += new System.EventHandler(this.OnSliderChanged);
      this.textRegion1.BackColor = System.Drawing.Color.Transparent;
      this.textRegion1.Dock = System.Windows.Forms.DockStyle.Top;
      this.textRegion1.Enabled = false;
      this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
      this.textRegion1.HoverFont = null;
      this.textRegion1.ImageBorder = 2;
      this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
      this.textRegion1.Location = new System.Drawing.Point(12, 22);
      this.textRegion1.Name = "textRegion1";
      this.textRegion1.Size = new System.Drawing.Size(295, 33);
      this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
      this.textRegion1.TabIndex = 17;
      this.textRegion1.Text = "Review or modify the location of your Grouper downloaded files.";
      this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
      this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
      this.pathText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.pathText.AutoCompleteFlags = Grouper.CustomControls.SHAutoCompleteFlags.SHACF_FILESYS_DIRS;
      this.pathText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pathText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.pathText.Location = new System.Drawing.Point(10, 105);
      this.pathText.Name = "pathText";
      this.pathText.Size = new System.Drawing.Size(298, 22);
      this.pathText.TabIndex = 8;
      this.pathText.Text = "";
      this.pathText.TextChanged += new System.EventHandler(this.OnBaseTextChanged);
      this.userLocationPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.userLocationPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.userLocationPanel.Controls.Add(this.userLocation);
      this.userLocationPanel.Location = new System.Drawing.Point(10, 211);
      this.userLocationPanel.Name = "userLocationPanel";
      this.userLocationPanel.Size = new System.Drawing.Size(298, 22);
      this.userLocationPanel.TabIndex = 7;
      this.userLocation.BackColor = System.Drawing.Color.Transparent;
      this.userLocation.Dock = System.Windows.Forms.DockStyle.Fill;
      this.userLocation.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.userLocation.HAlign = System.Drawing.StringAlignment.Near;
      this.userLocation.HoverFont = null;
      this.userLocation.ImageBorder = 2;
      this.userLocation.ImageSize = new System.Drawing.Size(0, 0);
      this.userLocation.Location = new System.Drawing.Point(0, 0);
      this.userLocation.Name = "userLocation";
      this.userLocation.RollOver = false;
      this.userLocation.Size = new System.Drawing.Size(296, 20);
      this.userLocation.StringTrimming = System.Drawing.StringTrimming.EllipsisPath;
      this.userLocation.TabIndex = 6;
      this.userLocation.Text = "";
      this.userLocation.TextColorDisabled = System.Drawing.Color.LightGray;
      this.label3.AutoSize = true;
      this.label3.BackColor = System.Drawing.Color.Transparent;
      this.label3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.label3.Location = new System.Drawing.Point(10, 192);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(161, 18);
      this.label3.TabIndex = 4;
      this.label3.Text = "Your &Downloads Location:";
      this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.label1.AutoSize = true;
      this.label1.BackColor = System.Drawing.Color.Transparent;
      this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.label1.Location = new System.Drawing.Point(10, 86);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(187, 18);
      this.label1.TabIndex = 1;
      this.label1.Text = "Base &Folder for all Downloads:";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.browseButton.BackColor = System.Drawing.Color.Transparent;
      this.browseButton.CapInset = 2;
      this.browseButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.browseButton.ForceDown = false;
      this.browseButton.Location = new System.Drawing.Point(224, 132);
      this.browseButton.Name = "browseButton";
      this.browseButton.Size = new System.Drawing.Size(85, 26);
      this.browseButton.TabIndex = 3;
      this.browseButton.Text = "&Change...";
      this.browseButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
      this.browseButton.TooltipText = "Use the folder browser to select a new downloads path.";
      this.browseButton.UserClicked += new System.EventHandler(this.OnBrowseForFolder);
      this.validatorPath.AcceptBlank = false;
      this.validatorPath.Enabled = true;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.Controls.Add(this.grouperBox2);
      this.Name = "DownloadControl";
      this.Size = new System.Drawing.Size(319, 437);
      this.grouperBox2.ResumeLayout(false);
      this.userLocationPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.downloadTracker)).EndInit();
      this.ResumeLayout(false);
		}
    #endregion

    #region Event Handlers
    private void OnBrowseForFolder(object sender, System.EventArgs e)
    {
      HostSettings hs = _optionsDialog.HostSettings;

      using (GFolderBrowser g = new GFolderBrowser())
      {
        g.Start     = hs.DownloadsPath;
        g.MustExist = true;
        g.AllowNew  = true;

        g.Text        = "Grouper Downloads";
        g.Hint        = "Select a folder for Grouper downloads";

        if (g.ShowDialog(this) == DialogResult.OK)
        {
          // Setting Text raises OnBaseTextChanged, which refreshes the per-user location shown
          // below the box.
          pathText.Text = g.SelectedPath;
        }
      }
    }

    private void OnBaseTextChanged(object sender, System.EventArgs e)
    {
      string strPath = pathText.Text;
      // Adds a separator only when one is missing, so "D:\Grouper" and "D:\Grouper\" both become
      // "D:\Grouper\" followed by the current account value.
      if (!strPath.EndsWith("\\")) strPath += "\\";
      strPath += App.AppInstance.CurrentEmail;

      userLocation.Text = strPath;
    }

    private void OnSliderChanged(object sender, System.EventArgs e)
    {
      // Replaces the designer's placeholder "5" with the real slider value on each change.
      downloadLabel.Text = downloadTracker.Value.ToString();
      // The new value is applied immediately rather than on save. OptionsChanged detects the
      // difference by comparing against initialConcurrentDownloads.
      App.AppInstance.CurrentUserSetting.ConcurrentAutostartDownloads = downloadTracker.Value;
    }
    #endregion
  }
}
