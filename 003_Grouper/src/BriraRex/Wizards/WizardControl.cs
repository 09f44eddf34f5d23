/*
 * A base page for a wizard. It carries the application, user and group context set through chained
 * constructors. When it is given a WizardWindow, it subscribes to that window's button clicks and
 * routes them to the overridable Wizard_ButtonClickEvent. Its own ButtonClickEvent lets a page
 * raise a request to whoever listens, and CaptionID is forwarded to the window only if one is
 * attached. The title, default control and size settings are only stored here, and nothing in this
 * class reads them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Grouper;
using Grouper.Network;
using sApp = BriraRex.Core.App;
using Grouper.CustomControls;

namespace BriraRex.Wizards
{
    /// <summary>
       /// Base control for a page hosted in a WizardWindow.
       /// </summary>
       public class WizardControl : UIBaseControl
    {
        #region members

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components = null;
        #endregion
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components field is private, starts as null and is never assigned in this class,
            // so this branch only runs if something sets it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Window Event

        /// <summary>
        /// A single shared instance, built when the type is initialized through the parameterless
        /// constructor, with no app, user, group or window.
        /// </summary>
        static public WizardControl DummyControl = new WizardControl();

        /// <summary>
        /// Event when user click the control button
        /// </summary>
        public class ButtonClickEventArgs : EventArgs
        {
            protected ButtonTypes _btn;
            protected WizardControl _control;
            public ButtonTypes ButtonTypes
            {
                get 
                {
                    return _btn;
                }
            }

            public WizardControl Control
            {
                get
                {
                    return _control;
                }
                set
                {
                    _control =value;
                }
            }

            /// <summary>
            /// The button type is fixed at construction, while the Control property stays writable
            /// for handlers.
            /// </summary>
            public ButtonClickEventArgs(WizardControl control, ButtonTypes btn)
            {
                _control = control;
                _btn = btn;
            }
        }

        public delegate void ButtonClickEventHandler( object sender, ButtonClickEventArgs ags );
        
        public enum ButtonTypes
        {
            SWITCH_CREATE_ACCOUNT
        };

        /// <summary>
        /// Every other constructor chains down to this one, so FixFPU always runs before
        /// InitializeComponent on every construction path.
        /// </summary>
        public WizardControl()
            :base()
        {
            // FP fix
            BriraRex.Core.App.FixFPU();

            InitializeComponent();
        }

        public WizardControl(sApp app)
            :this()
        {
            _app = app;
        }

        public WizardControl(sApp app, User user)
            :this(app)
        {
            _user = user;
        }

        /// <summary>
        /// Runs through the chain 105 → 99 → 93 → 84, so each constructor sets only its own field
        /// after the earlier ones have run.
        /// </summary>
        public WizardControl(sApp app, User user, Grouper.Network.Group group)
            :this(app, user)
        {
            _group = group;
        }

        #endregion

        #region components

        protected WizardWindow _ww = null;
        private sApp _app = null;
        public sApp App { get { return _app; } set { _app = value; } }

        private User _user = null;
        public User User { get { return _user; } set { _user = value; } }

        private Group _group = null;
        public Group Group { get { return _group; } set { _group = value; } }

        protected string _strTitle = "";

        public string Title
        {
            get 
            {
                return this._strTitle;
            }

            set 
            {
                this._strTitle = value;
            }
        }

        protected string _strCaptionID = null;

        public string CaptionID
        {
            get
            {
                return _strCaptionID;
            }
            set
            {
                _strCaptionID = value;
                // With no window attached, the value is only stored, and the WizardWindow setter
                // does not copy it later.
                if (_ww != null)
                {
                    _ww.CaptionID = _strCaptionID;
                }
            }
        }

        public virtual WizardWindow WizardWindow
        {
            get
            {
                return _ww;
            }
            set
            {
                // Each assignment adds another subscription, so assigning twice makes each click
                // call the handler twice. Assigning null stores null and then throws
                // NullReferenceException on the subscription line.
                _ww = value;
                // the window should fire the event to us
                _ww.ButtonClickEvent += new WizardWindow.ButtonClickEventHandler(Wizard_ButtonClickEvent);
            }
        }

        public virtual void DetachFromWizard()
        {
            // Removes one matching subscription, since delegates with the same target and method
            // compare equal. Throws if no window was ever set.
            _ww.ButtonClickEvent -= new WizardWindow.ButtonClickEventHandler(Wizard_ButtonClickEvent);
        }

        /// <summary>
        /// Does nothing here; pages override it to react to the window's buttons.
        /// </summary>
        protected virtual void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
        {
        }

        public System.Windows.Forms.Control DefaultControl
        {
            get
            {
                return defaultControl;
            }
            set
            {
                defaultControl = value;
            }
        }
        #endregion
        #region Initialization Code

        private Control defaultControl = null;
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.BackColor = System.Drawing.Color.FromArgb(223, 223, 223);
            this.Name = "GenericControl1";
            this.Size = new System.Drawing.Size(451, 272);
        }

        #endregion

        public event ButtonClickEventHandler ButtonClickEvent;
        /// <summary>
        /// Listeners receive this control as the sender, and nothing happens when no handler is
        /// attached.
        /// </summary>
        protected void FireButtonClickEvent(ButtonClickEventArgs e)
        {
            if (ButtonClickEvent != null)
                ButtonClickEvent(this, e);
        }

        /// <summary>
        /// Resizable defaults to false and MaxSize to a 0×0 Size until they are set.
        /// </summary>
        private bool resizable;
        private Size maxSize;

        
        public bool Resizable
        {
            get
            {
                return resizable;
            }
            set
            {
                resizable = value;
            }
        }

        public Size MaxSize
        {
            get
            {
                return maxSize;
            }
            set
            {
                maxSize = value;
            }
        }

        /// <summary>
        /// Starts as Size.Empty (0×0), as does RequestedSize below.
        /// </summary>
        private Size preferredSize = Size.Empty;
        public Size PreferredSize
        {
            get
            {
                return preferredSize;
            }
            set
            {
                preferredSize = value;
            }
        }

        private Size requestedSize = Size.Empty;
        public Size RequestedSize
        {
            get
            {
                return requestedSize;
            }
            set
            {
                requestedSize = value;
            }
        }
    }
}
