/*
 * Turns server messages of the form key=value&key=value into message objects and handles email
 * verification and invite links. Create parses the text into a hashtable. A "c" key of "gurl"
 * yields a GURLServerMsg, otherwise a "t" key yields an EmailServerMsg, and anything else throws
 * FormatException. For an EmailServerMsg, call Validate before Process. Validate asks the server
 * about the token and fills in the address and flags. Process then shows the invite, or offers to
 * add the address, depending on whether the address belongs to the signed-in user.
 */
using System;
using System.Xml;
using Grouper.Network;
using System.Windows.Forms;
using Grouper.Sharing;
using Grouper.CustomControls;
using System.Web;
using Grouper.Network.UsersService;

namespace BriraRex.Core
{
    public abstract class ServerMsg
    {
        protected System.Guid _id;
        protected string _strMsg;
        protected System.Collections.Hashtable _mapValues = new System.Collections.Hashtable();

        /// <summary>
        /// The user passed in is the one whose settings decide how the message is handled.
        /// </summary>
        public abstract bool Process(Grouper.Network.User user);
        public abstract bool Match(object match);

        public abstract bool Validate();

        public abstract bool CanDelete
        {
            get;
        }

        public abstract System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc);

        /// <summary>
        /// Splits pairs on '&amp;' and each pair only at its first '=', so "c=gurl&amp;x=a=b" gives
        /// c→gurl and x→a=b. Items without '=' are skipped, a repeated key keeps its last value,
        /// and no URL decoding is done.
        /// </summary>
        static private void ParseMessage(string strMessage, System.Collections.Hashtable mapValues)
        {
            string[] strings = strMessage.Split(new char[] { '&' });
            foreach (string strItem in strings)
            {
                string[] strPair = strItem.Split(new char[] { '=' }, 2);
                if (strPair.Length == 2)
                {
                    mapValues[strPair[0]] = strPair[1];
                }
            }
        }

        public static ServerMsg Create(XmlElement elt)
        {
            // Every XML element is read as a GURL message, whatever it contains.
            return GURLServerMsg.FromXml(elt);
        }

        public static ServerMsg Create(System.Guid guid, string strMsg)
        {
            // An empty id is replaced with a fresh GUID, so every message gets a unique ID.
            if (guid == System.Guid.Empty)
                guid = System.Guid.NewGuid();

            System.Collections.Hashtable mapValues = new System.Collections.Hashtable();
            ParseMessage(strMsg, mapValues);

            if (mapValues.ContainsKey("c"))
            {
                string strType = mapValues["c"] as string;
                // A "c" value other than "gurl" falls through to the throw below, even when a "t"
                // key is also present.
                switch (strType)
                {
                    case "gurl":
                        return new GURLServerMsg(guid, strMsg, mapValues);
                }
            }
            else if (mapValues.ContainsKey("t"))
            {
                return new EmailServerMsg(guid, strMsg, mapValues);
            }
            throw new FormatException("Invalid message");
        }

        protected ServerMsg(System.Guid id, string strMsg, System.Collections.Hashtable mapValues)
        {
            _id = id;
            _strMsg = strMsg;
            _mapValues = mapValues;
        }

        public string RawValue
        {
            get { return _strMsg; }
        }

        public System.Guid ID
        {
            get { return _id; }
        }

        /// <summary>
        /// A 22-character string is padded with "==" to 24 and decoded as base64 into the 16 GUID
        /// bytes. Any other length is parsed as a standard GUID string. A format error gives
        /// Guid.Empty, and str must not be null.
        /// </summary>
        protected System.Guid FromString(string str)
        {
            try
            {
                if (str.Length == 22) str += "==";
                if (str.Length == 24)
                    return new System.Guid(Convert.FromBase64String(str));
                else
                    return new System.Guid(str);
            }
            catch (System.FormatException)
            {
                return System.Guid.Empty;
            }
        }
    }

    /// <summary>
    /// EmailServerMessage class represent email verification url in 
    /// as received 
    /// </summary>
    public class EmailServerMsg : ServerMsg
    {
        public const string InvalidAddress = "";
        private bool _fHasAccount;
        private bool _fInvite;
        private System.Guid _code;
        private bool _fLinkClicked = false;
        private bool _validated = false;

        public EmailServerMsg(System.Guid id, string strMsg, System.Collections.Hashtable mapValues)
            : base(id, strMsg, mapValues)
        {
            // The message counts as a clicked link when the map holds a non-null "link" value.
            // This decides whether the error dialogs are shown.
            _fLinkClicked = !(mapValues["link"] == null);
        }

        /// <summary>
        /// Sends the single token to the server. Only a successful reply with at least one address
        /// overwrites the address, the invite and account flags and the validated state. If the map
        /// already held a usable address, this returns true even when the server check failed,
        /// leaving the message unvalidated.
        /// </summary>
        public override bool Validate()
        {
            System.Guid[] codes = new System.Guid[1];
            System.Guid token = GetToken();
            if (token != System.Guid.Empty)
            {
                codes[0] = token;
                EmailsInfo info;
                GetEmailResCode err = App.AppInstance.ConnManager.GetEmailsInfo(codes, out info);

                if (err == GetEmailResCode.Success && info.rgEmails != null && info.rgEmails.Length > 0)
                {
                    EmailAddress = info.rgEmails[0];
                    _fInvite = info.rgInvites[0];
                    _fHasAccount = info.rgHasAccount[0];
                    _validated = true;
                }
            }
            if (EmailAddress == InvalidAddress)
            {
                if (_fLinkClicked)
                    EWM.MessageBox("The link you have clicked on is invalid.\r\n\r\n e-mail verification and invite links can only be used once.",
                        "Invalid Link", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        public override bool Process(User user)
        {
            // An unvalidated message is treated as handled and does nothing.
            if (!_validated)
                return true;

            if (EmailAddress == InvalidAddress)
            {
                return HandleInvalidEmailMessage();
            }
            else
            {
                UserSettings us = App.AppInstance.SharingManager.GetUserSettings(user.ID);
                if (!us.BelongsToUser(EmailAddress) && !BelongsToJalvetraUser(EmailAddress))
                {
                    // The result of handling another user's address is discarded, and the message
                    // is reported as handled.
                    ProcOtherEmailMessage(us);
                    return true;
                }
                else
                {
                    return ProcOwnedEmailMessage(us);
                }
            }
        }

        /// <summary>
        /// A JalvetraUser owns the address only when its ID text equals the address exactly.
        /// </summary>
        bool BelongsToJalvetraUser(string email)
        {
            if (App.AppInstance.CurrentCoBrandedUser is JalvetraUser)
                return ((JalvetraUser)App.AppInstance.CurrentCoBrandedUser).ID.ToString() == email;
            else
                return false;
        }
        public override bool Match(object match)
        {
            // Uses a case-sensitive, exact string comparison, and never matches when the address
            // is invalid.
            if (match is string && EmailAddress != InvalidAddress && EmailAddress.Equals((string)match))
                return true;
            else
                return false;
        }

        public override bool CanDelete
        {
            // Invite messages cannot be deleted, but verification messages can.
            get { return !_fInvite; }
        }

        /// <summary>
        /// A parsed token is cached in _code. An empty result is not cached, so a missing or bad
        /// "t" value is parsed again on every call.
        /// </summary>
        public System.Guid GetToken()
        {
            if (_code != System.Guid.Empty)
                return _code;

            if (!_mapValues.ContainsKey("t"))
                return System.Guid.Empty;

            _code = FromString((string)_mapValues["t"]);
            return _code;
        }

        public bool AddEmailAddress(UserSettings us, bool fShowAddedMessage)
        {
            if (!_validated)
                return false;

            string strEmailAddress;
            // Sends the token with the stored password hash. The address the server confirms may
            // differ from the one held in this message.
            AddEmailAddressResCode err = App.AppInstance.ConnManager.AddEmailAddress(us.User, App.AppInstance.HostSettings.PasswordHash, GetToken(), false, out strEmailAddress);

            switch (err)
            {
                case AddEmailAddressResCode.Success:
                    if (fShowAddedMessage)
                        EWM.MessageBox("Email address " + strEmailAddress + "  was successfully added to your Grouper user account.", "Email Address Added", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        App.StatusText("Email address " + strEmailAddress + "  was successfully added to your Grouper user account.", Grouper.Sharing.PopupFlags.SuppressIfFocus);
                    // On success the address is recorded locally, and the message now counts as
                    // having an account, so ProcOtherEmailMessage would refuse it.
                    us.AddOtherEmailAddress(strEmailAddress);
                    _fHasAccount = true;
                    return true;
                case AddEmailAddressResCode.AlreadyAssigned:
                    EWM.MessageBox("The email address, " + EmailAddress + " is already associated with another Grouper user account and can not be added to your account.", "Adding Email Address", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                case AddEmailAddressResCode.InvalidCode:
                default:
                    return false;
            }
        }

        public bool Invite
        {
            get { return _fInvite; }
            set { _fInvite = value; }
        }

        public string EmailAddress
        {
            get
            {
                // A missing, null or empty value, or the literal text "NULL", all give
                // InvalidAddress.
                if (!_mapValues.ContainsKey("email"))
                    return InvalidAddress;
                string strEmail = (string)_mapValues["email"];
                if (strEmail == null || strEmail.Length == 0 || strEmail == "NULL")
                    return EmailServerMsg.InvalidAddress;
                else
                    return strEmail;
            }
            // Writes into the parsed map only, so RawValue still holds the original message text.
            set { _mapValues["email"] = value; }
        }

        bool ProcOwnedEmailMessage(UserSettings us)
        {
            if (Invite)
            {
                // Looks up the invite by this message's token. If it is unknown locally, the
                // server invites are refreshed and the lookup is retried once.
                InviteInfo lvigc = App.AppInstance.InviteManager.GetInvite(GetToken());
                if (lvigc != null)
                {
                    return App.AppInstance.InviteManager.ShowInviteDetails(lvigc);
                }
                else
                {
                    App.AppInstance.InviteManager.CheckServerInvites(true);
                    InviteInfo info = App.AppInstance.InviteManager.GetInvite(GetToken());
                    if (info == null)
                    {
                        if (_fLinkClicked)
                            EWM.MessageBox("Failed to get information for invite you have clicked on.\r\n\r\nYou may already be a member of this group or the invite is invalid.",
                                 "Invalid Invite", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // Failing to find or show the invite still reports the message as handled.
                        // A dialog appears only when a link was clicked.
                        return true;
                    }
                    if (App.AppInstance.InviteManager.ShowInviteDetails(info))
                        return true;

                    if (_fLinkClicked)
                        EWM.MessageBox("Failed to get information for invite you have clicked on.",
                            "Invalid Invite", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return true;
                }
            }
            else
            {
                // nothing for verify email
                return true;
            }
        }

        bool HandleInvalidEmailMessage()
        {
            if (Invite)
            {
                // Always returns true, so an invalid message counts as handled after the user is
                // told.
                EWM.MessageBox("The invitation you clicked on is invalid.",
                    "Invalid Invitation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                EWM.MessageBox("That email address was already verified. To add an additional email address to your account select 'Options' in the Tools menu and use the Account page.",
                    "Email Already Verified", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return true;
        }

        bool ProcOtherEmailMessage(UserSettings us)
        {
            // An address that already has an account is refused and reported as unhandled.
            if (_fHasAccount)
            {
                if (Invite)
                {
                    EWM.MessageBox("The invitation link you have clicked was sent to an email address that is associated with a different Grouper user account.\r\n\r\n" +
                        "To join this group, please sign in to Grouper using a user account for email address " + EmailAddress + ".", "Can not Join Group", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
                else
                {
                    EWM.MessageBox("The email address you are verifying belongs to a different grouper user account and cannot be added to your user account.",
                        "Problem Verifying Email Address", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
            }
            // For a JalvetraUser no prompt is shown, and the message is reported as handled.
            if (App.AppInstance.CurrentCoBrandedUser is JalvetraUser)
                return true;
            
            // Answering No leaves the message unhandled. Answering Yes adds the address and shows
            // a confirmation dialog.
            if (DialogResult.Yes != EWM.MessageBox("Would you like to add this email address (" + EmailAddress + ") to your Grouper user account?",
                                            "Add Email Address", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                return false;
            }
            return AddEmailAddress(us, true);
        }

        public override System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc)
        {
            // safty measure to prevent crash when clicking on verify email
            return null;
        }
    }
}
