/*
 * State for one tab hosted by GTabControl: the page Control it shows, header icons loaded by
 * resource name, optional per-tab background bitmaps, and the Bounds and Selected values that the
 * tab control itself writes. GTabControl raises the lifecycle events through the Fire methods: add
 * in AddTab, before-show and after-show around making the page visible in SelectTab, hide when the
 * page is replaced or closed, and close in CloseTab. Control must be assigned before the item is
 * passed to AddTab, which uses it at once.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
    /// <summary>
    /// GTabItem is a specific TabPage implementation that have icons.
    /// </summary>
    public class GTabItem
    {
        public delegate void BeforeShowPageDelegate(GTabItem tab);
        public delegate void AfterShowPageDelegate(GTabItem tab);
        public delegate void HidePageDelegate(GTabItem tab);
        public delegate void AddPageDelegate(GTabItem tab);
        public delegate void ClosePageDelegate(GTabItem tab);

        protected string tooltipText;
        protected string text;
        protected Image upImage;
        protected Image downImage;
        protected Control control;
        protected bool selected;
        /// <summary>
        /// Empty until GTabControl.UpdateTabs sets the header position.
        /// </summary>
        protected Rectangle bounds = Rectangle.Empty;
        /// <summary>
        /// Off by default, which keeps the close button hidden while this tab is selected.
        /// </summary>
        protected bool closeable = false;
        protected Control page;

        /// <summary>
        /// Left null unless TabBackgroundImages loads them; GTabControl then draws with its shared
        /// default bitmaps.
        /// </summary>
        protected Image tabUp;
        protected Image tabDown;
        protected Image tabUpOver;
        protected Image tabDownOver;

        /// <summary>
        /// Being private leaves the three-argument constructor as the only way to build an item
        /// outside this class, so both icons are always requested.
        /// </summary>
        private GTabItem() { }

        /// <summary>
        /// upImage is drawn when the tab is selected or hovered, downImage otherwise.
        /// </summary>
        public GTabItem(string t, string upImageID, string downImageID)
        {
            Text = t;
            upImage = Resources.Manager.GetBitmap(upImageID);
            downImage = Resources.Manager.GetBitmap(downImageID);
        }

        // public interface
        public string TooltipText { get { return tooltipText; } set { tooltipText = value; } }
        public string Text { get { return text; } set { text = value; } }
        public Image UpImage { get { return upImage; } }
        public Image DownImage { get { return downImage; } }
        public Control Control { get { return control; } set { control = value; } }
        public bool Selected { get { return selected; } set { selected = value; } }
        public Rectangle Bounds { get { return bounds; } set { bounds = value; } }
        public Control Page { get { return page; } set { page = value; } }
        public bool Closeable { get { return closeable; } set { closeable = value; } }

        public Image TabUp { get { return tabUp; } }
        public Image TabDown { get { return tabDown; } }
        public Image TabUpOver { get { return tabUpOver; } }
        public Image TabDownOver { get { return tabDownOver; } }


        /// <summary>
        /// All or nothing: if any of the four loads throws, all four are reset to null and the tab
        /// falls back to the shared images, which matters because GTabControl checks only TabUp.
        /// </summary>
        public void TabBackgroundImages(string _tabUp, string _tabDown, string _tabUpOver, string _tabDownOver)
        {
            try 
            {
                tabUp = Resources.Manager.GetBitmap(_tabUp);
                tabDown = Resources.Manager.GetBitmap(_tabDown);
                tabUpOver = Resources.Manager.GetBitmap(_tabUpOver);
                tabDownOver = Resources.Manager.GetBitmap(_tabDownOver);
            }
            catch
            {
                tabUp = null;
                tabDown = null;
                tabUpOver = null;
                tabDownOver = null;
            }
        }

        #region Events
        //Events
        [System.ComponentModel.Category("Grouper")]
        [System.ComponentModel.Description("When the page is about to be shown.")]
        [System.ComponentModel.DefaultValue(null)]
        public event BeforeShowPageDelegate OnBeforeShowPage;


        /// <summary>
        /// Fire When About to Show Page
        /// </summary>
        public void FireBeforeShowPage()
        {
            // The event is raised only when it has handlers, and each handler receives this item.
            if (OnBeforeShowPage != null)
                OnBeforeShowPage(this);
        }

        [System.ComponentModel.Category("Grouper")]
        [System.ComponentModel.Description("After page is shown.")]
        [System.ComponentModel.DefaultValue(null)]
        public event AfterShowPageDelegate OnAfterShowPage;

        public void FireAfterShowPage()
        {
            if (OnAfterShowPage != null)
                OnAfterShowPage(this);
        }

        [System.ComponentModel.Category("Grouper")]
        [System.ComponentModel.Description("When the page is hidden")]
        [System.ComponentModel.DefaultValue(null)]
        public event HidePageDelegate OnHidePage;

        /// <summary>
        /// Raised both when another tab replaces this one and when this tab is closed.
        /// </summary>
        public void FireHidePage()
        {
            if (OnHidePage != null)
                OnHidePage(this);
        }

        [System.ComponentModel.Category("Grouper")]
        [System.ComponentModel.Description("When the page is added to tab control but not visible")]
        [System.ComponentModel.DefaultValue(null)]
        public event AddPageDelegate OnAddPage;
        public void FireAddPage()
        {
            if (OnAddPage != null)
                OnAddPage(this);
        }

        [System.ComponentModel.Category("Grouper")]
        [System.ComponentModel.Description("When the page is closed, by user or by parent window closing")]
        [System.ComponentModel.DefaultValue(null)]
        public event ClosePageDelegate OnClosePage;
        /// <summary>
        /// Raised by CloseTab after OnHidePage and before the item is removed from the control.
        /// </summary>
        public void FireClosePage()
        {
            if (OnClosePage != null)
                OnClosePage(this);
        }
        #endregion

    }

}
