/*
 * A Windows Forms chat window for either a one-to-one or a group instant-messaging conversation.
 * Which constructor runs fixes the mode: exactly one of _userTo and _group is set, and
 * SendChatText and SendStatusMesssage route by testing _userTo for null. Remote traffic enters
 * through IncomingMessage, which tracks the partner's availability and typing state and appends to
 * the read-only output box. Local text is sent on Enter or the Send button, and typing notices
 * come from input_TextChanged. Profile-change subscriptions made in the constructors are removed
 * in Dispose, and the splitter limits are recomputed on every visible resize.
 */
using System;
using System.Collections;
using System.Diagnostics;

using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Grouper;
using Grouper.Network;
using Grouper.Sharing;

using BriraRex.Core;

using Grouper.CustomControls;

namespace BriraRex.Forms {
  public class IMForm : GDialog {
    const int kMIN_FH = 8;
    const int kMAX_FH = 16;

    private System.ComponentModel.IContainer components;

    private Grouper.CustomControls.ChatOutputBox output;
    private Grouper.CustomControls.ChatBox input;

    private Font headerFont;

    private DateTime _timeLastSend = DateTime.MinValue;
    /// <summary>
    /// Remembers whether the last incoming status showed the partner as available, so that
    /// IncomingMessage prints a single "is now available" notice when the partner returns.
    /// </summary>
    private bool _fUserToOnline = true;
    private BriraRex.Core.IMManager _imManager;
    private Grouper.Network.User _userTo;
    private Grouper.Network.Group _group;

    private Grouper.CustomControls.BitmapButton sendButton;
    private Grouper.CustomControls.BitmapButton btnUp;

    /// <summary>
    /// Input length seen at the previous TextChanged. Only moves between zero and non-zero send
    /// typing notices, not every keystroke.
    /// </summary>
    protected int previousInputLength = 0;

    private Grouper.CustomControls.HSplitter hSplitter;
    private Grouper.CustomControls.GroupImageSelector groupProfileImage;
    private Grouper.CustomControls.UserImageSelector myImageSelector;
    private Grouper.CustomControls.UserImageSelector otherProfileImage;
    private Grouper.CustomControls.BitmapPanel profilePanel;
    private Grouper.CustomControls.GrouperBox outputPanel;
    private Grouper.CustomControls.GrouperBox inputPanel;
    private Grouper.CustomControls.TextRegion mailLink;
    private Grouper.CustomControls.TextRegion textStatus;
    private Font nameFont;
    private Grouper.CustomControls.BitmapPanel bitmapPanel1;
    private Image chatIcon;

    public User User {get {return _userTo;}}
    public Group Group { get { return _group;  } }

    /// <summary>
    /// Set while minimized so that the next non-minimized resize reloads the output text.
    /// </summary>
    private bool wasMinimized = false;

    /// <summary>
    /// Builds the controls and falls back to the form's own Font if the Arial fonts cannot be
    /// created. It then limits the splitter to at least 120 pixels from the top and 140 from the
    /// bottom.
    /// </summary>
    public IMForm() {
      App.FixFPU();
      InitializeComponent();

      try {
        nameFont = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0)));
        headerFont = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      } catch {
        nameFont = Font;
        headerFont = Font;
      }

      NCM.ShowMinMax = true;
      CenterScreen();
      hSplitter.Ymin = 120;
      // With the designed client height of 427, this gives a Ymax of 287.
      hSplitter.Ymax = ClientRectangle.Height - 140;
    }

    /// <summary>
    /// One-to-one mode: _group stays null, so sends and status messages go to userTo. The Mini Mail
    /// link appears only when the app's commands allow mini-mailing this user.
    /// </summary>
    public IMForm(App _app, User userTo) : this() {
      _imManager = _app.IMManager;
      _userTo = userTo;

      if (_userTo != null && App.AppInstance.Commands.CanMiniMailUser(_userTo)) {
        mailLink.Visible = true;
      } else {
        mailLink.Visible = false;
      }

      Icon = Resources.Manager.GetIcon("GIM.ico");
      if (NCM != null) {
        NCM.IconImage = Resources.Manager.GetBitmap("IMtitleicon.png");
      }

      this.output.Init (_app, userTo, null);

      this.input.DragDrop += new DragEventHandler(this.input_DragDrop);
      this.input.DragOver += new DragEventHandler(this.input_DragOver);
      otherProfileImage.ConfigureFor(userTo);
      groupProfileImage.Visible = false;
      otherProfileImage.Visible = true;
      myImageSelector.ConfigureFor(App.AppInstance.CurrentUser);

      // Removed again in Dispose, so the form does not keep receiving profile events once it is
      // gone.
      _app.UserProfileChanged += new App.UserProfileChangedHandler(_app_UserProfileChanged);
	    this.Text = "Chatting with " + userTo.Nickname;
    }

    /// <summary>
    /// Group mode: _userTo stays null, so SendChatText and SendStatusMesssage route to the group.
    /// The group picture replaces the partner's picture, and group profile changes are also
    /// followed.
    /// </summary>
    public IMForm(App _app, Group group) : this() {
      _imManager = _app.IMManager;
      _group = group;

      this.mailLink.Visible = false;
      
      Icon = Resources.Manager.GetIcon("GIM.ico");
      if (NCM != null) {
        NCM.IconImage = Resources.Manager.GetBitmap("IMtitleicon.png");
      }

      this.output.Init (_app, null, group);

      this.input.DragDrop += new DragEventHandler(this.input_DragDrop);
      this.input.DragOver += new DragEventHandler(this.input_DragOver);
      this.groupProfileImage.ConfigureFor(group);
      groupProfileImage.Visible = true;
      otherProfileImage.Visible = false;
      this.myImageSelector.ConfigureFor(App.AppInstance.CurrentUser);

      _app.UserProfileChanged += new App.UserProfileChangedHandler(_app_UserProfileChanged);
      _app.GroupProfileChanged += new App.GroupProfileChangedHandler(_app_GroupProfileChanged);
      this.Text = "Chatting with " + _group.Name;
    }

    /// <summary>
    /// Refreshes the picture and title only when the changed user compares equal with == to the
    /// chat partner; changes to anyone else are ignored.
    /// </summary>
    void _app_UserProfileChanged(object sender, User user, System.Xml.XmlDocument docChanges) {
      if (user == _userTo) {
        otherProfileImage.ConfigureFor(user);
        otherProfileImage.Invalidate(true);
	      this.Text = "Chatting with " + _userTo.Nickname;
      }
    }

    /// <summary>
    /// Returns without flashing only if the window is not minimized and already has focus or is the
    /// active form. A minimized window therefore always flashes.
    /// </summary>
    public void ActivateFront() {
      if (WindowState != System.Windows.Forms.FormWindowState.Minimized) {
        if (ContainsFocus || System.Windows.Forms.Form.ActiveForm == this) {
          return;
        }
      }
      Flash();
    }

    /// <summary>
    /// Asks Windows to flash this window's taskbar entry 20 times. The size field must hold the
    /// marshalled struct size for FlashWindowEx to accept the struct.
    /// </summary>
    public void Flash() {
      Win32NameSpace.W32.FLASHINFO f = new Win32NameSpace.W32.FLASHINFO();
      f.size = Marshal.SizeOf(f);
      f.hwnd = Handle;
      f.dwFlags = 2;
      f.count = 20;
      f.dwTimeout = 0;
      Win32NameSpace.W32.FlashWindowEx(ref f);
    }

    /// <summary>
    /// Activation stops any flashing, but not while the window is still minimized.
    /// </summary>
    private void OnFormActivated(object sender, EventArgs e) {
      if (WindowState != FormWindowState.Minimized) {
        CancelFlash();
      }
    }

    protected void CancelFlash() {
      Win32NameSpace.W32.FLASHINFO f = new Win32NameSpace.W32.FLASHINFO();
      f.size = Marshal.SizeOf(f);
      f.hwnd = Handle;
      f.dwFlags = Win32NameSpace.W32.FLASHW_STOP;
      f.count = 0;
      f.dwTimeout = 0;
      Win32NameSpace.W32.FlashWindowEx(ref f);
    }

    /// <summary>
    /// Returns true unless the status carried Typing or StopTyping. For example, Available|Typing
    /// with null text sets the status line and returns false. Ignoring returns true and shows
    /// nothing. A status without Available prints the long status text and marks the partner
    /// offline.
    /// </summary>
    public bool IncomingMessage(User userFrom, string strRtfText, UserIMStatus status) {
      bool fokay = true;

      if ((status & UserIMStatus.ignoring) != 0) {
        return fokay;
      }

      if ((status & UserIMStatus.Available) == 0) {
        AppendGrouperTextMessage(userFrom.Nickname + " " + UserSettings.FormatUserIMStatusLong(status));
        _fUserToOnline = false;
        return fokay;
      }

      if (!_fUserToOnline) {
        AppendGrouperTextMessage(userFrom.Nickname + " is now available.");
        _fUserToOnline = true;
      }

      if ((status & UserIMStatus.Typing) != 0) {
        textStatus.Text = userFrom.Nickname + " is now typing a message...";
        fokay = false;
      }
      if ((status & UserIMStatus.StopTyping) != 0) {
        textStatus.Text = string.Empty;
        fokay = false;
      }

      // A message with text gets an optional short-time stamp and an orange sender header. It also
      // clears the typing line and scrolls to the newest entry.
      if (strRtfText != null) {
        string timeStamp = string.Empty;
        if (App.AppInstance.CurrentUserSetting.TimeStampChat)
        {
          timeStamp = string.Format("[{0}] ", DateTime.Now.ToShortTimeString());
        }
        AppendRtfMessage(timeStamp + userFrom.Nickname + ":", strRtfText, RtfColor.Orange);
        textStatus.Text = string.Empty;
        output.ShowLast();
      }

      return fokay;
    }

    public void AppendGrouperTextMessage(string strText) {
      AppendTextMessage("Grouper:", strText);
    }

    /// <summary>
    /// Opens a clicked link in its default handler only when IsWebOrMailLink accepts it. Any
    /// exception from parsing or launching is ignored.
    /// </summary>
    private void LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e) {
      try {
        Uri uri;
        if (!IsWebOrMailLink(e.LinkText, out uri)) {
          return;
        }
        System.Diagnostics.Process.Start(uri.AbsoluteUri);
      } catch (Exception) {
      }
    }

    /// <summary>
    /// Accepts only absolute URIs with http, https, ftp or mailto schemes, after trimming spaces. A
    /// relative text or an absolute file URI returns false with uri set to null.
    /// </summary>
    private static bool IsWebOrMailLink(string linkText, out Uri uri) {
      if (string.IsNullOrEmpty(linkText) || !Uri.TryCreate(linkText.Trim(), UriKind.Absolute, out uri)) {
        uri = null;
        return false;
      }
      return uri.Scheme == Uri.UriSchemeHttp
        || uri.Scheme == Uri.UriSchemeHttps
        || uri.Scheme == Uri.UriSchemeFtp
        || uri.Scheme == Uri.UriSchemeMailto;
    }

    /// <summary>
    /// Writes the header as RTF in gray, then the RTF body, then one newline. The next overload
    /// differs only in taking the header colour.
    /// </summary>
    private void AppendRtfMessage(string header, string body) {
      output.AppendTextAsRtf(string.Format("{0} ", header), headerFont, RtfColor.Gray, RtfColor.White);
      output.AppendRtf(body);
      output.AppendText("\n");
    }

    private void AppendRtfMessage(string header, string body, RtfColor headerColor) {
      output.AppendTextAsRtf(string.Format("{0} ", header), headerFont, headerColor, RtfColor.White);
      output.AppendRtf(body);
      output.AppendText("\n");
    }

    /// <summary>
    /// An empty header skips the header entirely. A newline is added only when the body lacks one,
    /// so messages never run together or leave blank lines.
    /// </summary>
    private void AppendTextMessage(string header, string body) {
      if (header != "") {
        output.AppendTextAsRtf(string.Format("{0} ", header), headerFont, RtfColor.Gray, RtfColor.White);
      }
      output.AppendText(body);
      if (!body.EndsWith("\n")) {
        output.AppendText("\n");
      }
    }

    public void AppendTextMessage(string body) {
      AppendTextMessage("", body);
    }

    private void AppendWarningMessage(string header, string body) {
      output.AppendTextAsRtf(string.Format("{0} ", header), headerFont, RtfColor.Red, RtfColor.White);
      output.AppendText(body);
      if (!body.EndsWith("\n")) {
        output.AppendText("\n");
      }
    }

    public void AppendFileList(System.Collections.ArrayList items) {
      output.DiscussListViewItems(items);
    }

    /// <summary>
    /// Marks the local user Available if they were not, and echoes the message in navy before
    /// sending. The input is cleared before the network call.
    /// </summary>
    private void SendChatText() {
      if ((App.AppInstance.CurrentUserSetting.IMStatus & UserIMStatus.Available) == 0) {
        App.AppInstance.CurrentUserSetting.IMStatus = UserIMStatus.Available;
      }

      string strRtfText = input.GetMessage();

      output.AppendRtfMessage(_imManager.App.CurrentUser.Nickname + ":", strRtfText, nameFont, RtfColor.Navy);

      input.Clear();

      if (_userTo == null) {
        _imManager.SendChatRtfText (_group, strRtfText);
      } else {
        // Only one-to-one sends report failure; the result of a group send is not checked.
        if (!_imManager.SendChatRtfText (_userTo, strRtfText)) {
          AppendWarningMessage("Grouper:", "Your message could not be sent because member is offline, away or does not want to be disturbed.");
        }
      }
      _timeLastSend = DateTime.Now;
    }

    private void OnSendClicked(object sender, System.EventArgs e) {
      SendChatText();
    }

    /// <summary>
    /// Send is enabled only while there is text. Typing "h" sends Typing (0 to 1), typing "hi"
    /// sends nothing (1 to 2), and deleting both characters sends StopTyping (2 to 0).
    /// </summary>
    private void input_TextChanged(object sender, EventArgs e) {
      sendButton.Enabled = (input.Text.Length > 0);
      if (previousInputLength == 0 && input.Text.Length > 0) {
        SendStatusMesssage(UserIMStatus.Available | UserIMStatus.Typing, false);
      }
      if (previousInputLength > 0 && input.Text.Length == 0) {
        SendStatusMesssage(UserIMStatus.Available | UserIMStatus.StopTyping, false); 
      }
      previousInputLength = input.Text.Length;
    }
	
    /// <summary>
    /// Routes by the same _userTo null test as SendChatText. With fLocalEcho, a confirmation naming
    /// the status in lower case is printed locally.
    /// </summary>
    public void SendStatusMesssage(UserIMStatus status, bool fLocalEcho) {
      if (_userTo == null) {
        _imManager.SendStatusMessage(_group, status);
      } else {
        _imManager.SendStatusMessage(_userTo, status);
      }
      _timeLastSend = DateTime.Now;

      if (fLocalEcho) {
        AppendTextMessage ("Grouper:", "You have set your instant messaging status to " + UserSettings.FormatUserIMStatus (status).ToLower() + ".");
      }
    }

    /// <summary>
    /// Shift+Enter inserts a line break; the test needs Shift alone, so Ctrl+Shift+Enter falls
    /// through to sending. Plain Enter sends only non-empty text.
    /// </summary>
    private void input_EnterPressed() {
      if (ModifierKeys == Keys.Shift) {
        input.AppendText("\n");
      } else {
        if (input.Text.Length > 0) {
          SendChatText();
        }
      }
    }

    /// <summary>
    /// Handlers are removed by building new delegates, which compare equal to the ones added
    /// because they share target and method. Removing the group handler in user mode is a no-op.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }

        if (_imManager != null && _imManager.App != null) {
          _imManager.App.UserProfileChanged -= new App.UserProfileChangedHandler(_app_UserProfileChanged);
          _imManager.App.GroupProfileChanged -= new App.GroupProfileChangedHandler(_app_GroupProfileChanged);
        }

        if (chatIcon != null) {
          chatIcon.Dispose();
          chatIcon = null;
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() 
    {
      this.output = new Grouper.CustomControls.ChatOutputBox();
      this.input = new Grouper.CustomControls.ChatBox();
      this.sendButton = new Grouper.CustomControls.BitmapButton();
      this.btnUp = new Grouper.CustomControls.BitmapButton();
      this.hSplitter = new Grouper.CustomControls.HSplitter();
      this.groupProfileImage = new Grouper.CustomControls.GroupImageSelector();
      this.myImageSelector = new Grouper.CustomControls.UserImageSelector();
      this.otherProfileImage = new Grouper.CustomControls.UserImageSelector();
      this.profilePanel = new Grouper.CustomControls.BitmapPanel();
      this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
      this.outputPanel = new Grouper.CustomControls.GrouperBox();
      this.inputPanel = new Grouper.CustomControls.GrouperBox();
      this.mailLink = new Grouper.CustomControls.TextRegion();
      this.textStatus = new Grouper.CustomControls.TextRegion();
      this.profilePanel.SuspendLayout();
      this.bitmapPanel1.SuspendLayout();
      this.outputPanel.SuspendLayout();
      this.inputPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // output
      // 
      this.output.AllowDrop = true;
      this.output.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom)
        | AnchorStyles.Left)
        | AnchorStyles.Right);
      this.output.BackColor = System.Drawing.Color.White;
      this.output.BorderStyle = BorderStyle.None;
      this.output.Font = new System.Drawing.Font("Arial", 12F, FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(178)));
      this.output.ForeColor = System.Drawing.Color.Black;
      this.output.HideSelection = false;
      this.output.HiglightColor = Grouper.CustomControls.RtfColor.White;
      this.output.Location = new System.Drawing.Point(5, 5);
      this.output.MaxLength = 8388608;
      this.output.Name = "output";
      this.output.ReadOnly = true;
      this.output.Size = new System.Drawing.Size(367, 190);
      this.output.TabIndex = 0;
      this.output.Text = "";
      this.output.TextColor = Grouper.CustomControls.RtfColor.Black;
      this.output.Usage = Grouper.CustomControls.ChatBox.ChatType.Receiver;
      this.output.OnWM_KEYDOWN += new GRichText.OnWM_KEYDOWNDelegate(this.OnWM_KEYDOWNinOutput);
      // 
      // input
      // 
      this.input.AllowDrop = true;
      this.input.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom)
        | AnchorStyles.Left)
        | AnchorStyles.Right);
      this.input.BackColor = SystemColors.Window;
      this.input.BorderStyle = BorderStyle.None;
      this.input.Font = new System.Drawing.Font("Arial", 12F, FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.input.ForeColor = System.Drawing.Color.Black;
      this.input.HideSelection = false;
      this.input.HiglightColor = Grouper.CustomControls.RtfColor.White;
      this.input.Location = new System.Drawing.Point(5, 4);
      this.input.MaxLength = 2048;
      this.input.Name = "input";
      this.input.Size = new System.Drawing.Size(366, 169);
      this.input.TabIndex = 2;
      this.input.Text = "";
      this.input.TextColor = Grouper.CustomControls.RtfColor.Black;
      this.input.Usage = Grouper.CustomControls.ChatBox.ChatType.Sender;
      this.input.ChangeFont += new ChatBox.OnChangeFont(this.OnChangeFontFromMenu);
      this.input.TextChanged += new EventHandler(this.input_TextChanged);
      this.input.EnterPressed += new Grouper.CustomControls.GRichText.OnEnterPressed(this.input_EnterPressed);
      // 
      // sendButton
      // 
      this.sendButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.sendButton.BackColor = System.Drawing.Color.Transparent;
      this.sendButton.CapInset = 2;
      this.sendButton.Enabled = false;
      this.sendButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.sendButton.ForceDown = false;
      this.sendButton.Location = new System.Drawing.Point(407, 381);
      this.sendButton.Name = "sendButton";
      this.sendButton.PictureID = "";
      this.sendButton.Size = new System.Drawing.Size(83, 23);
      this.sendButton.TabIndex = 4;
      this.sendButton.Text = "&Send";
      this.sendButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
      this.sendButton.TooltipText = "Click to send your message";
      this.sendButton.UserClicked += new System.EventHandler(this.OnSendClicked);
      // 
      // btnUp
      // 
      this.btnUp.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
      this.btnUp.BackColor = System.Drawing.Color.Transparent;
      this.btnUp.CapInset = 2;
      this.btnUp.ForceDown = false;
      this.btnUp.Location = new System.Drawing.Point(16, 408);
      this.btnUp.Name = "btnUp";
      this.btnUp.PictureID = "DbtnChatFont.png";
      this.btnUp.Size = new System.Drawing.Size(14, 14);
      this.btnUp.TabIndex = 2;
      this.btnUp.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
      this.btnUp.TooltipText = "Click to change your chat font";
      this.btnUp.UserClicked += new System.EventHandler(this.OnFontSelect);
      // 
      // hSplitter
      // 
      this.hSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.hSplitter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.hSplitter.Cursor = System.Windows.Forms.Cursors.HSplit;
      this.hSplitter.DragEvents = false;
      this.hSplitter.Location = new System.Drawing.Point(15, 222);
      this.hSplitter.Name = "hSplitter";
      this.hSplitter.Size = new System.Drawing.Size(376, 4);
      this.hSplitter.Skin = null;
      this.hSplitter.Split = 222;
      this.hSplitter.TabIndex = 3;
      this.hSplitter.TabStop = false;
      this.hSplitter.Text = "";
      this.hSplitter.Ymax = 2000;
      this.hSplitter.Ymin = 0;
      this.hSplitter.OnHSplitMove += new HSplitter.OnHSplitMoved(this.OnHSplitterMoved);
      // 
      // groupProfileImage
      // 
      this.groupProfileImage.AllowBrowse = false;
      this.groupProfileImage.AllowSelection = false;
      this.groupProfileImage.BackColor = System.Drawing.Color.White;
      this.groupProfileImage.ImageSize = new System.Drawing.Size(50, 50);
      this.groupProfileImage.Location = new System.Drawing.Point(6, 6);
      this.groupProfileImage.MenuItemSize = new System.Drawing.Size(0, 0);
      this.groupProfileImage.Name = "groupProfileImage";
      this.groupProfileImage.SelectedIndex = -1;
      this.groupProfileImage.Size = new System.Drawing.Size(50, 50);
      this.groupProfileImage.TabIndex = 262;
      this.groupProfileImage.Text = "";
      // 
      // myImageSelector
      // 
      this.myImageSelector.AllowBrowse = true;
      this.myImageSelector.AllowSelection = true;
      this.myImageSelector.BackColor = System.Drawing.Color.Transparent;
      this.myImageSelector.ImageSize = new System.Drawing.Size(50, 50);
      this.myImageSelector.Location = new System.Drawing.Point(6, 6);
      this.myImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
      this.myImageSelector.Name = "myImageSelector";
      this.myImageSelector.SelectedIndex = -1;
      this.myImageSelector.Size = new System.Drawing.Size(50, 50);
      this.myImageSelector.TabIndex = 0;
      this.myImageSelector.Text = "";
      this.myImageSelector.TooltipText = "Click to change your profile picture";
      this.myImageSelector.OnSelectionChanged += new ImageSelector.SelectionChanged(this.OnUserImageChanged);
      // 
      // otherProfileImage
      // 
      this.otherProfileImage.AllowBrowse = false;
      this.otherProfileImage.AllowSelection = false;
      this.otherProfileImage.BackColor = System.Drawing.Color.Transparent;
      this.otherProfileImage.ImageSize = new System.Drawing.Size(50, 50);
      this.otherProfileImage.Location = new System.Drawing.Point(6, 6);
      this.otherProfileImage.MenuItemSize = new System.Drawing.Size(0, 0);
      this.otherProfileImage.Name = "otherProfileImage";
      this.otherProfileImage.SelectedIndex = -1;
      this.otherProfileImage.Size = new System.Drawing.Size(50, 50);
      this.otherProfileImage.TabIndex = 261;
      this.otherProfileImage.Text = "";
      // 
      // profilePanel
      // 
      this.profilePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.profilePanel.BackColor = System.Drawing.Color.Transparent;
      this.profilePanel.Controls.Add(this.otherProfileImage);
      this.profilePanel.Controls.Add(this.groupProfileImage);
      this.profilePanel.DisposeImage = true;
      this.profilePanel.Enabled = false;
      this.profilePanel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.profilePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
      this.profilePanel.Location = new System.Drawing.Point(405, 21);
      this.profilePanel.Name = "profilePanel";
      this.profilePanel.PictureID = "UserProfileWindow.png";
      this.profilePanel.RedrawOnFocusChange = false;
      this.profilePanel.Size = new System.Drawing.Size(62, 62);
      this.profilePanel.TabIndex = 262;
      this.profilePanel.TabStop = false;
      this.profilePanel.Text = "";
      // 
      // bitmapPanel1
      // 
      this.bitmapPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
      this.bitmapPanel1.Controls.Add(this.myImageSelector);
      this.bitmapPanel1.DisposeImage = true;
      this.bitmapPanel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
      this.bitmapPanel1.Location = new System.Drawing.Point(405, 308);
      this.bitmapPanel1.Name = "bitmapPanel1";
      this.bitmapPanel1.PictureID = "UserProfileWindow.png";
      this.bitmapPanel1.RedrawOnFocusChange = false;
      this.bitmapPanel1.Size = new System.Drawing.Size(62, 62);
      this.bitmapPanel1.TabIndex = 3;
      this.bitmapPanel1.Text = "";
      // 
      // outputPanel
      // 
      this.outputPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.outputPanel.BackColor = System.Drawing.Color.Transparent;
      this.outputPanel.Controls.Add(this.output);
      this.outputPanel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.outputPanel.Location = new System.Drawing.Point(15, 21);
      this.outputPanel.Name = "outputPanel";
      this.outputPanel.Size = new System.Drawing.Size(376, 201);
      this.outputPanel.TabIndex = 0;
      this.outputPanel.Text = "";
      // 
      // inputPanel
      // 
      this.inputPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.inputPanel.BackColor = System.Drawing.Color.Transparent;
      this.inputPanel.Controls.Add(this.input);
      this.inputPanel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.inputPanel.Location = new System.Drawing.Point(15, 226);
      this.inputPanel.Name = "inputPanel";
      this.inputPanel.Size = new System.Drawing.Size(376, 179);
      this.inputPanel.TabIndex = 1;
      this.inputPanel.Text = "";
      // 
      // mailLink
      // 
      this.mailLink.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.mailLink.BackColor = System.Drawing.Color.Transparent;
      this.mailLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
      this.mailLink.HAlign = System.Drawing.StringAlignment.Near;
      this.mailLink.HoverFont = null;
      this.mailLink.ImageBorder = 2;
      this.mailLink.ImageSize = new System.Drawing.Size(0, 0);
      this.mailLink.Location = new System.Drawing.Point(270, 406);
      this.mailLink.Name = "mailLink";
      this.mailLink.Size = new System.Drawing.Size(123, 17);
      this.mailLink.StringTrimming = System.Drawing.StringTrimming.None;
      this.mailLink.TabIndex = 3;
      this.mailLink.Text = "&Mini Mail this person";
      this.mailLink.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
      this.mailLink.VAlign = System.Drawing.StringAlignment.Near;
      this.mailLink.Click += new System.EventHandler(this.OnMiniMailLink);
      // 
      // textStatus
      // 
      this.textStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
      this.textStatus.BackColor = System.Drawing.Color.Transparent;
      this.textStatus.Enabled = false;
      this.textStatus.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.textStatus.HAlign = System.Drawing.StringAlignment.Near;
      this.textStatus.HoverFont = null;
      this.textStatus.ImageBorder = 2;
      this.textStatus.ImageSize = new System.Drawing.Size(0, 0);
      this.textStatus.Location = new System.Drawing.Point(39, 407);
      this.textStatus.Name = "textStatus";
      this.textStatus.Size = new System.Drawing.Size(221, 15);
      this.textStatus.StringTrimming = System.Drawing.StringTrimming.Character;
      this.textStatus.TabIndex = 263;
      this.textStatus.Text = "";
      this.textStatus.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
      // 
      // IMForm
      // 
      this.AllowDrop = true;
      this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
      this.ClientSize = new System.Drawing.Size(500, 427);
      this.Controls.Add(this.textStatus);
      this.Controls.Add(this.inputPanel);
      this.Controls.Add(this.outputPanel);
      this.Controls.Add(this.bitmapPanel1);
      this.Controls.Add(this.profilePanel);
      this.Controls.Add(this.hSplitter);
      this.Controls.Add(this.sendButton);
      this.Controls.Add(this.btnUp);
      this.Controls.Add(this.mailLink);
      this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.Location = new System.Drawing.Point(0, 0);
      this.MinimumSize = new System.Drawing.Size(512, 459);
      this.Name = "IMForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "";
      this.Activated += new EventHandler(this.OnFormActivated);
      this.profilePanel.ResumeLayout(false);
      this.bitmapPanel1.ResumeLayout(false);
      this.outputPanel.ResumeLayout(false);
      this.inputPanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Gives the input box focus and applies the user's saved IM font and colour once the form
    /// loads.
    /// </summary>
    protected override void OnLoad(System.EventArgs e) {
      base.OnLoad(e);
  	  input.Select();
	    input.Focus();

      input.SetFontAndColor(App.AppInstance.CurrentUserSetting.IMFont, App.AppInstance.CurrentUserSetting.IMColor);
    }

    /// <summary>
    /// Dropped text is cut to the input's MaxLength and inserted at the character under the drop
    /// point; for example, 3000 characters become the first 2048. Non-text data, or any failure, is
    /// passed on to the output box's own drop handler.
    /// </summary>
    private void input_DragDrop(object sender, DragEventArgs e) {
      if (e.Data.GetDataPresent(DataFormats.Text)) {
        try {
          string s = e.Data.GetData(DataFormats.Text) as string;
          if (s.Length > input.MaxLength) {
            s = s.Substring(0, input.MaxLength);
          }
          input.SelectionLength = 0;
          int index = input.GetCharIndexFromPosition(input.PointToClient(new Point(e.X, e.Y)));
          Activate();
  	      input.Select();
	        input.Focus();
          input.Select(index, 0);
          input.SelectedText = s;
          return;
        } catch {
        }
      }

      output.ChatOutputBox_DragDrop(sender, e);
    }

    /// <summary>
    /// Text drags show a copy cursor here; any other data gets the output box's drag rules.
    /// </summary>
    private void input_DragOver(object sender, DragEventArgs e) {
      if (e.Data.GetDataPresent(DataFormats.Text)) {
        e.Effect = DragDropEffects.Copy;
      } else {
        output.ChatOutputBox_DragOver(sender, e);
      }
    }

    /// <summary>
    /// Limits the dialog to sizes 6 through 20 and offers colour. An accepted choice is applied to
    /// the input and persisted as the user's IM font and colour. Any exception shows the font
    /// warning.
    /// </summary>
    private void OnFontSelect(object sender, System.EventArgs e) {
      try {
        FontDialog fd = new FontDialog();
        fd.AllowVerticalFonts = false;
        fd.FontMustExist = true;
        fd.MaxSize = 20;
        fd.MinSize = 6;
        fd.ShowColor = true;
        fd.Font = input.Font;
        if (fd.ShowDialog(this) == DialogResult.OK) {
          input.SetFontAndColor(fd.Font, fd.Color);
          App.AppInstance.CurrentUserSetting.IMFont = fd.Font;
          App.AppInstance.CurrentUserSetting.IMColor = fd.Color;
          App.AppInstance.CurrentUserSetting.Persist();
        }
      } catch (Exception) {
        EWM.MessageBox ("Could not change font.\n\nIf you have just installed fonts you will need to restart Grouper before you can use them.", "Font Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

  /// <summary>
  /// Keys pressed in the read-only history are redirected to the input box after focusing it, so
  /// typing there still composes a message.
  /// </summary>
  private void OnWM_KEYDOWNinOutput (IntPtr w, IntPtr l) {
	input.Select();
	input.Focus();
  input.WM_KEYDOWNProxy (w, l);
  }

  private void OnChangeFontFromMenu() {
    OnFontSelect(this, System.EventArgs.Empty);
  }

//- FormMethods

    protected override void OnSizeChanged(EventArgs e) {
      // Ignored until the window handle exists, because the output and splitter work below needs a
      // created form.
      base.OnSizeChanged(e);
      if (!Created) {
        return;
      }

      if (WindowState != System.Windows.Forms.FormWindowState.Minimized) {
        CancelFlash();
      }

      if (WindowState == System.Windows.Forms.FormWindowState.Minimized) {
        wasMinimized = true;
      } else if (wasMinimized) {   
        // Text update required... no idea why!  Must be a .NET paint timing bug.  Ugly...
        string rtf = output.Rtf;
        output.Clear();
        output.Rtf = rtf;
        output.ShowLast();
        wasMinimized = false;
      }

      if (WindowState != System.Windows.Forms.FormWindowState.Minimized) {
        // Recomputed only when not minimized, so Ymax never comes from a minimized window's tiny
        // client height.
        hSplitter.Ymin = 120;
        hSplitter.Ymax = ClientRectangle.Height - 140;
	      hSplitter.ContainerResized();
      } 
    }

    /// <summary>
    /// The output keeps its top and ends at the splitter, while the input keeps its bottom and
    /// starts below it. For example, output top 21 and above.Bottom 250 give height 229. Input
    /// bottom 405 and below.Top 254 give height 151.
    /// </summary>
    private void OnHSplitterMoved (object sender, Rectangle above, Rectangle below) {
	    outputPanel.SetBounds(outputPanel.Left, outputPanel.Top, outputPanel.Width, above.Bottom - outputPanel.Top);
	    inputPanel.SetBounds(inputPanel.Left, below.Top, inputPanel.Width, inputPanel.Bottom - below.Top);
    }

    /// <summary>
    /// Opens the picture selection menu at the centre of the user's own picture.
    /// </summary>
    private void OnSelectImageArrowClicked(object sender, EventArgs e) {
      myImageSelector.RunSelection(myImageSelector.Width / 2, myImageSelector.Height / 2);
    }

    /// <summary>
    /// Saves the newly chosen picture for the current user with their password hash, but only when
    /// an app instance and a current user exist.
    /// </summary>
    private void OnUserImageChanged(Grouper.CustomControls.ImageSelector sender){
      if (null != App.AppInstance && App.AppInstance.CurrentUser != null) {
        myImageSelector.PersistImage(App.AppInstance.CurrentUser, App.AppInstance.CurrUserPwordHash);
      }
	  }

//- PublicMethods

    public string Conversation {
      // Reading returns the output box's message; setting replaces the whole history with the
      // given RTF.
      get {
        return output.GetMessage();
      }
      set {
        output.Rtf = value;
      }
    }

    /// <summary>
    /// Mirrors _app_UserProfileChanged for group mode, refreshing the picture and title only for
    /// this form's group.
    /// </summary>
    private void _app_GroupProfileChanged(object sender, Grouper.Network.Group group, System.Xml.XmlDocument docChanges) {
      if (group == this._group) {
        groupProfileImage.ConfigureFor(group);
        groupProfileImage.Invalidate(true);
		    this.Text = "Chatting with " + _group.Name;
      }
    }

    /// <summary>
    /// Does nothing in group mode, where the link is hidden and _userTo is null.
    /// </summary>
    private void OnMiniMailLink(object sender, EventArgs e) {
      if (_userTo != null) {
        App.AppInstance.Commands.MiniMailUser(_userTo);
      }
    }
  }
}
