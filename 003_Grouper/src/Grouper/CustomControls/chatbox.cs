/*
 * Provides a rich-text chat box that works either as a read-only receiver, which appends formatted
 * header-and-body messages and scrolls to the end, or as an editable sender, which raises SendNow
 * when Enter is pressed on non-empty text. The constructor builds a context menu whose items call
 * the control's own editing operations, and the menu's popup handler enables each item from the
 * current selection, text and clipboard. The Usage setting drives ReadOnly and decides whether
 * SetFontAndColor has any effect. GetMessage hands the typed content out as RTF and empties the
 * box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
    /// <summary>
    /// Summary description for ChatBox.
    /// </summary>
    public class ChatBox : GRichText
    {
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.ContextMenu chatMenu;
        private MenuItem cutItem;
        private MenuItem copyItem;
        private MenuItem pasteItem;
        private MenuItem deleteItem;
        private MenuItem selectAllItem;
        private MenuItem changeFontItem;

        /// <summary>
        /// Header font for AppendTextMessage and the two-argument AppendRtfMessage, sized in pixels
        /// rather than points.
        /// </summary>
        Font headerFont = new Font("Arial",12,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));

        public enum ChatType : int { Sender=0, Receiver=1 };

        public delegate void OnSendNow();
        /// <summary>
        /// Backing delegate for SendNow; it is raised only from EnterPressedHAndler.
        /// </summary>
        private OnSendNow fm;
        [Description("user pressed enter. Only invoked by senders. You should send the current text when this event is invoked."),
         Category("Grouper"),
         DefaultValue(null)]
         
        public event OnSendNow SendNow
        {
            add { fm+=value;}
            remove {fm-=value;}
        }

        public delegate void OnChangeFont();
        /// <summary>
        /// Backing delegate for ChangeFont; it is raised only from the Change Font menu item.
        /// </summary>
        private OnChangeFont fo;
        [Description("user wants to change font"),
         Category("Grouper"),
         DefaultValue(null)]
        public event OnChangeFont ChangeFont
        {
            add { fo+=value; }
            remove { fo-=value; }
        }


        /// <summary>
        /// Defaults to Receiver, so a new box starts read-only until Usage is set to Sender.
        /// </summary>
        protected ChatType usage = ChatType.Receiver;
        [Category("Grouper"),
        Description("Determines if the box is used to send or receive text")]
        public ChatType Usage 
        {
            get { return usage; }
            set { 
                usage = value;
                // Keeps ReadOnly in step with the role: only a sender box accepts typing.
                ReadOnly = (usage==ChatType.Receiver);
            }
        }

        public ChatBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Compensate the bug in GRichText, avoid auto-selecting word on double click.
            AutoWordSelection = false;

            // Applies the read-only state of the default role, because the Usage setter has not
            // run yet.
            ReadOnly = (usage==ChatType.Receiver);
            
            this.EnterPressed+=new OnEnterPressed(EnterPressedHAndler);

            cutItem = new MenuItem("Cu&t");
            cutItem.Click += new System.EventHandler(MenuCut);
            chatMenu.MenuItems.Add(cutItem);

            copyItem = new MenuItem("&Copy");
            copyItem.Click += new System.EventHandler(MenuCopy);
            chatMenu.MenuItems.Add(copyItem);

            pasteItem = new MenuItem("&Paste");
            pasteItem.Click += new System.EventHandler(MenuPaste);
            chatMenu.MenuItems.Add(pasteItem);

            deleteItem = new MenuItem("&Delete");
            deleteItem.Click += new System.EventHandler(MenuDelete);
            chatMenu.MenuItems.Add(deleteItem);

            // Seperator.
            chatMenu.MenuItems.Add(new MenuItem("-"));

            selectAllItem = new MenuItem("Select &All");
            selectAllItem.Click += new System.EventHandler(MenuSelectAll);
            chatMenu.MenuItems.Add(selectAllItem);

            changeFontItem = new MenuItem("Change &Font");
            changeFontItem.Click += new System.EventHandler(MenuChangeFont);
            chatMenu.MenuItems.Add(changeFontItem);

            this.ContextMenu = this.chatMenu;
        }

        /// <summary>
        /// Runs each time the menu opens, so the enabled states reflect the box and clipboard at
        /// that moment.
        /// </summary>
        private void chatMenu_Popup(object sender, System.EventArgs e)
        {
            bool enabled = true;
            
            cutItem.Enabled = copyItem.Enabled = deleteItem.Enabled =
                (this.SelectedText != null && this.SelectedText.Length > 0);
            selectAllItem.Enabled =
                (this.Text != null && this.Text.Length > 0);
            IDataObject cb = null;
            // Reading the clipboard can throw, for example while another process holds it; a
            // failure is treated as having nothing to paste.
            try
            {
                cb = Clipboard.GetDataObject();
            }
            catch
            {
                cb = null;
            }
            // Since enabled is true, Paste is enabled only when the clipboard offers data in text
            // format.
            pasteItem.Enabled = (cb != null && cb.GetDataPresent(DataFormats.Text) == enabled);
        }

        private void MenuCut(object sender, System.EventArgs e)
        {
            this.Cut();
        }
        private void MenuCopy(object sender, System.EventArgs e)
        {
            this.Copy();
        }
        private void MenuPaste(object sender, System.EventArgs e)
        {
            this.Paste();
        }
        private void MenuDelete(object sender, System.EventArgs e)
        {
            // Replacing the selection with an empty string removes it without putting anything on
            // the clipboard.
            this.SelectedText="";
        }
        private void MenuSelectAll(object sender, System.EventArgs e)
        {
            this.SelectAll();
        }
        private void MenuChangeFont(object sender, System.EventArgs e)
        {
            // Without subscribers the menu item does nothing.
            if(fo != null)
                fo();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }


		/// <summary>
		/// An Enter press on an empty box is ignored, and a receiver box never raises SendNow.
		/// </summary>
		protected void EnterPressedHAndler()
        {
            if(Text.Length==0)
                return;

            if(this.usage==ChatType.Sender)
            {
                if(fm!=null)
                    fm();
            }
        }

        /// <summary>
        /// The header gets a trailing space, and a newline is added only when the body lacks one:
        /// "hi" becomes "hi\n", while "hi\n" is not doubled, so the next message always starts on a
        /// new line.
        /// </summary>
        public void AppendTextMessage(string strHeader,string strText)
        {
            AppendTextAsRtf(strHeader + " ",headerFont,RtfColor.Gray,RtfColor.LightBlue);
            AppendTextAsRtf( strText,RtfColor.LightBlue);
            if(!strText.EndsWith("\n"))
                AppendText("\n");
            ShowLast();
        }
        /// <summary>
        /// Unlike AppendTextMessage, a newline is always added after the RTF body.
        /// </summary>
        public void AppendRtfMessage( string header, string body )
        {
            AppendTextAsRtf(header + " ",headerFont,RtfColor.Gray,RtfColor.LightBlue);
            AppendRtf(body);
            AppendText("\n");
            ShowLast();
        }
        /// <summary>
        /// Same as the other overload, but the caller picks the header font and its first color.
        /// </summary>
        public void AppendRtfMessage( string header, string body,Font font,RtfColor color )
        {
            AppendTextAsRtf(header+" ",font,color,RtfColor.LightBlue);
            AppendRtf(body);
            AppendText("\n");
            ShowLast();
        }
        public void ShowLast()
        {
            // The guard avoids selecting at position -1 in an empty box.
            if(this.TextLength>0)
            {
                // Keeps the caret shown even when the box lacks focus, and places an empty
                // selection before the last character so ScrollToCaret brings the newest line into
                // view.
                HideSelection = false;
                Select(this.TextLength-1,0);
                ScrollToCaret();
            }

        }

        /// <summary>
        /// The order matters: SelectAll must come first so that SelectedRtf covers the whole
        /// content, and Clear must follow the read, or an empty message would be returned.
        /// </summary>
        public string GetMessage()
        {
            SelectAll();
            string message = base.SelectedRtf;
            this.Clear();
            return message;
        }

        public void SetFontAndColor(System.Drawing.Font f, System.Drawing.Color c)
        {
            // Receiver boxes ignore the call and keep their current font and color.
            if (this.usage == ChatType.Sender)
            {
                this.Font = f;
                this.ForeColor = c;
            }
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.chatMenu = new System.Windows.Forms.ContextMenu();
            this.chatMenu.Popup += new System.EventHandler(this.chatMenu_Popup);
        }
		#endregion
    }
}
