using System.Windows.Forms;
using System.Drawing;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A view shown behind a tab, with its caption images.
	/// </summary>
	public class GTabbedView
	{
		protected string text = null;
		protected Image textImage = null;
		protected Image selectedTextImage = null;
		protected Control view = null;
		protected Rectangle tabRect;
		protected GTabbedBrowser.TabState state;
		protected bool isInitialized = false;

		#region Properties
		/// <summary>
		/// Get or set the text shown in the tabs
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;

				if( textImage != null )
					textImage.Dispose();
				if( selectedTextImage != null )
					selectedTextImage.Dispose();
			
				// Two images are made for each caption, one for the normal state and one for the
				// selected state, both with an outline width of 3.
				textImage = UIUtility.Singleton.MakeCaptionImage(UIPalette.Singleton.kTAB_FONT, text, 
					UIPalette.Singleton.kTAB_TEXT_FILL, UIPalette.Singleton.kTAB_TEXT_OUTLINE, 3.0f );
				selectedTextImage = UIUtility.Singleton.MakeCaptionImage(UIPalette.Singleton.kTAB_FONT, text, 
					UIPalette.Singleton.kTAB_TEXT_FILL_SELECTED, UIPalette.Singleton.kTAB_TEXT_OUTLINE_SELECTED, 3.0f );
			}
		}

		/// <summary>
		/// Return a bitmap of the text shown in the tabs
		/// </summary>
		public Image TextImage
		{
			get
			{
				return textImage;
			}
		}

		/// <summary>
		/// Return a bitmap of the (selected) text shown shown in the tabs
		/// </summary>
		public Image SelectedTextImage
		{
			get
			{
				return selectedTextImage;
			}
		}

		/// <summary>
		/// Get the content held behind the tab.
		/// </summary>
		public Control View
		{
			get
			{
				return view;
			}
			set
			{
				view = value;
			}
		}

		/// <summary>
		/// Return true if initialization was complete (otherwise, return false)
		/// </summary>
		public bool IsInitialized
		{
            get { return isInitialized; }
        }

		public Rectangle TabRect
		{
			get
			{
				return tabRect;
			}
			set
			{
				tabRect = value;
			}
		}

		public GTabbedBrowser.TabState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}
		#endregion Properties

		public GTabbedView()
		{
		}

		/// <summary>
		/// This goes through the Text setter so that both caption images are built at construction.
		/// </summary>
		public GTabbedView(string s, Control v) : this()
		{
			Text = s;
			View = v;
		}

		/// <summary>
		/// Subclasses that override this should call the base method, or IsInitialized will stay
		/// false.
		/// </summary>
		public virtual void Initialize()
		{
			isInitialized = true;
		}

		/// <summary>
		/// Do what needs doing before the panel is shown.
		/// </summary>
		public virtual void BeforeShow()
		{
		}

		/// <summary>
		/// Do what needs doing before the panel is hidden.
		/// </summary>
		public virtual void BeforeHide()
		{
		}

		/// <summary>
		/// Do what needs doing before the panel shuts down.
		/// </summary>
		public virtual void TearDown()
		{
		}

	} // end of public class GTabbedView
} // end of namespace Grouper.CustomControls
