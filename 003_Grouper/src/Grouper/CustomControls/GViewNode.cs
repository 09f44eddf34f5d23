using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using BriraRex.Core;
using BriraRex.Browsing;
using Grouper.Sharing;
using Grouper.History;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Tree node that measures and caches its own rendered width. It is notified whenever its image
	/// collections change.
	/// </summary>
	public class GNode : GImageIndexCollection.IImageIndexCollectionChanged, IComparer
	{
		// Delegates for receiving events
		public delegate void BeforeExpandDelegate(GNode n);
		public delegate int CompareDelegate(GNode n1, GNode n2);

		public enum Styles	// a display style
		{
			Normal									// text only
		};

		// properties
		protected string				text;			// plain text
		protected FText					fText;			// rich text
		protected Image					textImage;
		protected GImageIndexCollection	imageIndexes;	// multiple images to the left, all resizes together if icons refresh size
		protected GImageIndexCollection	overlayIndexes;	// the overlay on top of the image at the left
		
		protected Font					font;			// draw font

		protected object				tag;			// client data - normally some controlling object

		// presentation
		protected GNodeAppearance appearance = GNodeAppearance.Default;	// the default node rendering scheme
        
		/// <summary>
		/// Specifies a node's appearance
		/// </summary>
		public GNodeAppearance Appearance 
		{
			get { return appearance; }
			set { appearance = value; }
		}
	
		/// <summary>
		/// The base node keeps no history state. Setting this property here is a no-op.
		/// </summary>
		public virtual GNodeHistoryState NodeHistoryState
		{
			get { return null; }
			set {/* handled by derived classes */}
		}
		// Node fields
		public string Text
		{
			get 
			{
				// When rich text is set, it takes priority over plain text both for display and
				// for sorting.
				if (fText != null)
				{
					return fText.Text;
				}
				return (text == null) ? string.Empty : text;
			}
			set 
			{
				text = value;
				// The caption image is built from the old text, so it is disposed here and rebuilt
				// lazily from the new text.
				if(textImage != null)
				{
					textImage.Dispose();
					textImage = null;
				}

				// reset width
				width = -1;

				// update the tree
				RefreshNode();
			}
		}
        public FText FText
        {
            get
            {
                return fText;
            }
            set
            {
                fText = value;
                // reset width
                width = -1;

                // update the tree
                RefreshNode();
            }
        }


		public Image TextImage 
		{
			get
			{
				// Built lazily and cached until Text changes. The tree font is the fallback when
				// no node font is set.
				if (textImage == null)
					textImage = UIUtility.Singleton.MakeCaptionImage((font == null ? UIPalette.Singleton.kTREE_FONT : font), text,
						UIPalette.Singleton.kTREE_CATEGORY, UIPalette.Singleton.kTREE_CATEGORY_OUTLINE, 4);

				return textImage;
			}
		}
			
		public GImageIndexCollection ImageIndexes 
		{
			get 
			{
				// Created on first access and wired to this node, so any icon change invalidates
				// the width.
				if (imageIndexes == null)
				{
					imageIndexes = new GImageIndexCollection();
					imageIndexes.Owner = this;
				}
				return imageIndexes;
			}
		}

		public GImageIndexCollection OverlayIndexes 
		{
			get 
			{
				if (overlayIndexes == null)
				{
					overlayIndexes = new GImageIndexCollection();
					overlayIndexes.Owner = this;
				}
				return overlayIndexes;
			}
		}

		public Font Font 
		{
			get {return font;}
			// Resets the cached width so the node is measured again with the new font.
			set {font = value; width = -1; RefreshNode();}
		}
		public object Tag 
		{
			get {return tag;}
			set {tag = value;}
		}

		// Tree structure fields
		protected GNode parent;			// our parent
		public GNode Parent
		{
			get {return parent;}
			set	{parent = value;}
		}
			
		protected GNodeCollection children;				// child nodes
		public GNodeCollection Children
		{
			get {return children;}
		}
			
		protected GTree tree;							// the tree this node is in
		public GTree Tree
		{
			get {return tree;}
			set {tree = value;}
		}
		
		protected bool expanded = false;				// display children (if any)
		// indicate whether to display the children
		public bool Expanded
		{
			get { return expanded; }
			set 
			{ 
				// Does nothing when the value is unchanged, so the handler fires once per real
				// expansion.
				if (expanded == value)
					return;
				// The handler runs before the flag is set and before the display list is rebuilt,
				// which lets it add children that then appear in this update.
				if (value && beforeExpandHandler != null)
					beforeExpandHandler(this); // send event to enable populating of children
				expanded = value;
				if(Tree != null)
					Tree.UpdateDisplayList(); 
			}
		}

		/// <summary>
		/// -1 means not yet measured; see Width.
		/// </summary>
		protected int width = -1;						// the width of the node when rendered
		protected int vi;								// visible index
		public int Vi
		{
			get {return vi;}
			set {vi = value;}
		}

		protected int level;							// levels below visible root
		public int Level
		{
			get {return level;}
		}
		public bool HasChildren
		{
			get
			{
				if ((Children != null) && (Children.Count > 0))
					return true;
				else
					return false;
			}
		}

		// Event handling
		private BeforeExpandDelegate beforeExpandHandler;
		public event BeforeExpandDelegate OnBeforeExpand
		{
			add { beforeExpandHandler += value; }
			remove { beforeExpandHandler -= value; }
		}
		private CompareDelegate mCompareDelegate;
		public event CompareDelegate OnCompareNodes
		{
			add { mCompareDelegate += value; }
			remove { mCompareDelegate -= value; }
		}

		// construction
		public GNode()
		{
			children = new GNodeCollection(this);
		}
		public GNode(GTree tr) : this()
		{
			tree = tr;
		}
		public GNode(string t) : this()
		{
			Text = t;
		}
		public GNode(string t, object o) : this(t)
		{
			Tag = o;
		}

		// sort all the nodes under this
		public void Sort()
		{
			Children.Sort(this);
		}

		// comparison implementation
		public int Compare(object x, object y)
		{
			GNode n1 = x as GNode;
            GNode n2 = y as GNode;
            
			int result = 0;

			// Ordering falls back from the delegate to the text and then to the hash code. Ties
			// are avoided so that sorting has a definite order.
			if (mCompareDelegate == null)
				result = String.Compare(n1.Text, n2.Text);		// no delegate? just use the text anyway 
			else
			{
				result = mCompareDelegate(n1, n2);
				
				if (result == 0)
					result = String.Compare(n1.Text, n2.Text);	// nothing to go on, just use the text 
			}

			if (result == 0)	// catchall for nodes that really are equal
				result = n1.GetHashCode() - n2.GetHashCode();

			return result;
		}

		public int Width
		{
			get 
			{
				// Measurement needs the tree to create a Graphics object. With no tree, the cached
				// value (possibly -1) is returned unchanged.
				if ((width == -1) && (tree != null))
				{
					using (Graphics g = tree.CreateGraphics())
					{
						Font fnt = (this.font == null) ? Tree.Font : this.font;
						width = CalculateWidth(g, fnt);
					}
				}
				return width;
			}
		}

        /// <summary>
        /// Width = text width + icon widths + 3 px per icon plus 3 more + 17. For example, 40 px of
        /// text and one 16 px icon give 40+16+6+17 = 79.
        /// </summary>
        protected int CalculateWidth(Graphics g, Font font)
        {
            if (tree == null)
                return 0;

            int w = 0;
            
            if (this.FText != null)
            {
                w = this.FText.Measure(g);
            }
            else if ((text != null) && (text.Length > 0) && (Appearance.Style == GNode.Styles.Normal))
            {
                w = (int)Math.Ceiling(g.MeasureString(Text, font).Width);
            }

            //include the icons
            int imageCount = 0;
            for (int i = 0; i < ImageIndexes.Count; ++i)
            {
                GImageIndex index = ImageIndexes[i];
                // Null slots are skipped and are not counted in the per-icon padding.
                if (index == null)
                    continue;

                imageCount++;
                GIImageProvider provider = Tree.ImageProviders[index.ImageProviderIndex];
                w += provider.ImageSize(index.ImageIndex,
                    new Rectangle(0, 0, 1024, Tree.ItemHeight - 2),
                    index.Rotation).Width;
            }

            w += (imageCount + 1) * 3;

            return w + 17;   // internal margin
        }

		/// <summary>
		/// Counts the steps up to the node whose parent is the tree root, so direct children of the
		/// root are at level 0. A node that is not attached counts every ancestor.
		/// </summary>
		public void SetLevel()
		{
			// Loop through up calculating our level
			level = 0;
			GNode n = this;
			do 
			{
				// quit out early if we are connected to the tree
				if ((n.Tree != null) && (n.Parent == n.Tree.Root))
					return;
				level++;
				n = n.Parent;
			} while (n != null);
		}

		// Refresh this node on the tree. This entails re-rendering
		// this node.
		public void RefreshNode()
		{
			if (tree != null)
			{
				tree.RefreshNode(this);
			}
		}

		internal virtual void AddedToTree() { /* do nothing unless subclassed */ }

		/// <summary>
		/// Callback from the image collections. It invalidates the cached width and redraws the
		/// node.
		/// </summary>
		public void Changed()
		{
			width = -1;
			RefreshNode();
		}

		public virtual void GetContextMenuItems(ContextMenu menu)
		{
		}

		public virtual Control GetSmartTipControl()
		{
			return null;
		}

		public virtual bool ValidDrop(DragEventArgs e)
		{
			return false;
		}
		public virtual void HandleDrop(DragEventArgs e)
		{
		}
	}

    /// <summary>
    /// Node that drives a view. Subclasses supply the view type, the search behaviour and the node
    /// actions.
    /// </summary>
    public abstract class GViewNode : GNode, IView
	{
		public abstract GView.ViewTypes ViewType
		{
			get;
		}

		public abstract bool AllowSearch
		{
			get;
		}

		public abstract string SearchText
		{
			get;
		}

        public virtual ArrayList GetToolBarItems()
        {
            return null;
        }

		public virtual void DoNodeAction(GView view)
		{

		}

		public virtual GHistoryItem HistoryItem 
		{
			get { return null; } 
		}

		public virtual void StartSearch(string searchText)
		{
			// do nothing here
		}

		public virtual string NodeIconName
		{
			get
			{
				return null;
			}
		}
	}

	public abstract class GBrowseSearchNode : GViewNode
	{
		public GBrowseSearchNode()
		{
		}
		
		/// <summary>
		/// Builds a query with no media type restriction, and titles the results after the search
		/// term.
		/// </summary>
		protected SearchResults Search(string searchTerm)
		{
			return Search(BaseQuery.BuildQuery(searchTerm, (MediaType)null), "Searching for " + searchTerm);
		}

		protected SearchResults Search(ISearchQuery q, string title)
		{
			// Each call registers a new result set with the search manager. The search animation
			// starts and stops with the search.
			SearchResults res = new SearchResults(q, title, null, null);

            // add results and start search
			App.AppInstance.SharingManager.SearchManager.AddSearchResults(res);
			// The handlers are attached after the results are registered, so a start event raised
			// during registration would not reach them.
			res.OnSearchStarted += new OnSearchStartedDelegate(App.AppInstance.PrimaryWindow.StartSearchBalls);
			res.OnSearchStopped += new OnSearchStoppedDelegate(App.AppInstance.PrimaryWindow.StopSearchBalls);
			

			return res;
		}

		protected SearchResults VideoImageSearch()
		{				
			// make search query
			MediaType imageType	= App.AppInstance.CurrentUserSetting.MediaTypes.GetType("Images");
			MediaType videoType	= App.AppInstance.CurrentUserSetting.MediaTypes.GetType("Videos");
			OrQuery videoImageQuery = new OrQuery();

            videoImageQuery.Add(imageType.Query);
			videoImageQuery.Add(videoType.Query);
				
				// make search results
            SearchResults videoImageResults = new SearchResults(videoImageQuery, "Videos + Images", null, null);

            // add results and start search
			App.AppInstance.SharingManager.SearchManager.AddSearchResults(videoImageResults);
			videoImageResults.OnSearchStarted += new OnSearchStartedDelegate(App.AppInstance.PrimaryWindow.StartSearchBalls);
			videoImageResults.OnSearchStopped += new OnSearchStoppedDelegate(App.AppInstance.PrimaryWindow.StopSearchBalls);

			return videoImageResults;
		}

		protected SearchResults MusicSearch()
		{
			// make search query
			MediaType musicType	= App.AppInstance.CurrentUserSetting.MediaTypes.GetType("Audio");
			ISearchQuery musicQuery = musicType.Query;
                					
				// make search results
			SearchResults musicResults = new SearchResults(musicQuery, "Music", null, null);

			// add results and start search
			App.AppInstance.SharingManager.SearchManager.AddSearchResults(musicResults);
			musicResults.OnSearchStarted += new OnSearchStartedDelegate(App.AppInstance.PrimaryWindow.StartSearchBalls);
			musicResults.OnSearchStopped += new OnSearchStoppedDelegate(App.AppInstance.PrimaryWindow.StopSearchBalls);

			return musicResults;
		}

		protected SearchResults PopularSearch()
		{
			// make search query
			IsPopularQuery popularQuery = new IsPopularQuery();
                					
			// make search results
			SearchResults popularResults = new SearchResults(popularQuery, "Most Downloaded Files", null, null);

			// add results and start search
			App.AppInstance.SharingManager.SearchManager.AddSearchResults(popularResults);
			popularResults.OnSearchStarted += new OnSearchStartedDelegate(App.AppInstance.PrimaryWindow.StartSearchBalls);
			popularResults.OnSearchStopped += new OnSearchStoppedDelegate(App.AppInstance.PrimaryWindow.StopSearchBalls);

			return popularResults;
		}

		protected SearchResults FavoriteSearch()
		{
			// make search query
			FavoriteQuery favQuery = new FavoriteQuery(4);
                					
			// make search results
			SearchResults favResults = new SearchResults(favQuery, "Favorite Files", null, null);

			// add results and start search
			App.AppInstance.SharingManager.SearchManager.AddSearchResults(favResults);
			favResults.OnSearchStarted += new OnSearchStartedDelegate(App.AppInstance.PrimaryWindow.StartSearchBalls);
			favResults.OnSearchStopped += new OnSearchStoppedDelegate(App.AppInstance.PrimaryWindow.StopSearchBalls);

			return favResults;
        }

        protected ListenSearchResults RandomMusic()
        {
            // Every music method opens the media player before the search is registered. The music
            // results do not hook the search animation.
            App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);

            RandomMusicQuery randomQuery = new RandomMusicQuery(50);

            ListenSearchResults randomMusicResults = new ListenSearchResults(randomQuery, null, null, true);
            App.AppInstance.SharingManager.SearchManager.AddSearchResults(randomMusicResults);

            return randomMusicResults;
		}
        protected ListenSearchResults FreshMusic()
        {
            App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);

			// get range of "fresh" in days, and the media types (built-in ones without settings)
			int 	range= 7;
			MediaTypes	types	= new MediaTypes();
			if ((App.AppInstance != null) && (App.AppInstance.CurrentUserSetting != null))
			{
				range	= App.AppInstance.CurrentUserSetting.FreshShareTime;
				types	= App.AppInstance.CurrentUserSetting.MediaTypes;
			}

            RecentlySharedQuery recentQuery = new RecentlySharedQuery(TimeSpan.FromDays(range));

            // get the audio media type
            MediaType musicType = types.GetType("Audio");
            ISearchQuery musicQuery = musicType.Query;

			// anded together
			AndQuery	query	= new AndQuery();
            query.Add(recentQuery);
			query.Add(musicQuery);


            ListenSearchResults freshMusicResults = new ListenSearchResults(query, null, null, false);
            App.AppInstance.SharingManager.SearchManager.AddSearchResults(freshMusicResults);

            return freshMusicResults;
        }
        protected ListenSearchResults PopularMusic()
        {
            App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);

            PopularMusicQuery popularQuery = new PopularMusicQuery(50);

            ListenSearchResults popularMusicResults = new ListenSearchResults(popularQuery, null, null, true);
            App.AppInstance.SharingManager.SearchManager.AddSearchResults(popularMusicResults);

            return popularMusicResults;
        }
        protected ListenSearchResults FavoriteMusic()
        {
            App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);

            RandomFavoriteMusicQuery randomQuery = new RandomFavoriteMusicQuery(50);

            ListenSearchResults results = new ListenSearchResults(randomQuery, null, null, true);
            App.AppInstance.SharingManager.SearchManager.AddSearchResults(results);

            return results;
        }

        virtual	protected void BrowseSearch(SearchResults results)
        {
        }
    }
}
