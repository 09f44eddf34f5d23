/*
 * Builds and caches thumbnails of local image and video files, keyed by the hash of the
 * lower-cased path. Add and Update queue an ImageRequest and wake a single background loader
 * thread. That thread picks one pending request, builds its thumbnail, stores it in table and the
 * shared LocalImageCache, and raises OnImageReady. The drawing, sizing and GetImage methods read
 * only from table and keep rotated copies in rotatedTable. Dispose stops the thread, waiting up to
 * three seconds, and clears every cache.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Grouper;
using AxWMPLib;
using WMPLib;
using BriraRex.Core;
using BriraRex.Picture;
using Grouper.Sharing.Utils;
namespace Grouper.CustomControls
{
	/// <summary>
	/// Image provider that loads thumbnails of local picture and video files.
	/// </summary>
	public class LocalFileImageProvider : GIImageProvider, IDisposable
	{
		#region ImageRequest

		/// <summary>
		/// One pending load. maxImageSize is captured when the request is made, so changing
		/// MaxImageSize later does not affect requests already queued.
		/// </summary>
		public class ImageRequest
		{
			public string		 filename;
			public object		 item;
			public int			 maxImageSize;
		}
		#endregion

		#region Imageloading thread
		protected const int kSIZE = 128;

		protected Thread			loaderThread;
		protected RenderQualityTypes	rQ = RenderQualityTypes.Lowest;
		/// <summary>
		/// Maps the hash of the lower-cased path to its thumbnail Image; accessed under
		/// lock(table).
		/// </summary>
		protected Hashtable			table = new Hashtable();
		/// <summary>
		/// Holds rotated copies under string keys built from the index and the rotation name.
		/// </summary>
		protected Hashtable			rotatedTable = new Hashtable();
		/// <summary>
		/// Pending loads, with the newest inserted at position 0; accessed under lock(requests).
		/// </summary>
		protected ArrayList			requests = new ArrayList();
		protected int				maxImageSize = kSIZE;
		protected bool				stretch = false;
		#endregion

		public enum RenderQualityTypes
		{
			Lowest		= 0,
			Highest		= 1
		}

		/// <summary>
		/// Read only by the first DrawImage overload.
		/// </summary>
		public RenderQualityTypes RenderQuality { get { return rQ; } set { rQ = value; } }

		public int MaxImageSize { get { return maxImageSize; } set { maxImageSize = value; } }
		public bool Stretch { get { return stretch; } set { stretch = value; } }

		public delegate void		ImageReadyDelegate(int index, object item);
		/// <summary>
		/// Raised from the loader thread, so handlers that touch controls must marshal back to the
		/// UI thread themselves.
		/// </summary>
		public event ImageReadyDelegate	OnImageReady { [MethodImplAttribute(MethodImplOptions.Synchronized)] add { dc += value; } [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { dc -= value; } }
		private ImageReadyDelegate		dc;

		#region Link icon
		protected Bitmap	link;
		#endregion

		/// <summary>
		/// _evtRun wakes the loader when work is queued or the thread is being stopped. stopEvent
		/// is set when LoadProc exits.
		/// </summary>
		private System.Threading.AutoResetEvent _evtRun = new System.Threading.AutoResetEvent(false);
	    protected	System.Threading.AutoResetEvent	stopEvent = new System.Threading.AutoResetEvent(false);
    
		public bool Gallery()
		{
			return true;
		}


		public LocalFileImageProvider()
		{
			// Overlay drawn at the bottom-left when bit 1 of the flags passed to DrawImage is set.
			link		= Resources.Manager.GetBitmap("LinkOverlayLarge.png");
		}

		#region IDisposable Members

		/// <summary>
		/// ClearAll disposes only the rotated copies; images in table are dropped, not disposed,
		/// because the same objects can be held by LocalImageCache.
		/// </summary>
		public void Dispose()
		{
			if(link != null)
			{
				link.Dispose();
				link = null;
			}					
			GC.SuppressFinalize(this);

			StopThread();
			ClearAll();
		}
		#endregion

		// PUBLIC METHODS

        /// <summary>
        /// This Add method wont generate a new thumbnail image if we already have archieved it at some point
        /// </summary>
		public int Add(string filename, object item)
		{
            // Returns the index when the thumbnail is already cached. Otherwise it returns -1, and
            // the index arrives later through OnImageReady.
            return AddInternal(filename, item, false);
		}
        /// <summary>
        /// Update method always generate a new thumbnail image
        /// </summary>
        public void Update(string filename, object item)
        {
            AddInternal(filename, item, true);
        }

        /// <summary>
        /// Null or empty names give -1. Keys ignore case, so "C:\Pics\A.JPG" and "c:\pics\a.jpg"
        /// share one entry.
        /// </summary>
        protected int AddInternal(string _filename, object item, bool refresh)
		{
            if (_filename == null || _filename.Length == 0)
            {
                return -1;
            }

			string				filename							= _filename.ToLower();
			int					index								= filename.GetHashCode();
			Image image = null;

            if (!refresh)
            {
                lock (table)
                {
                    image = table[index] as Image;
                }

                if (image != null)
                    return index;
            }
            else
            {
                // For a refresh, it drops the first pending request for the same file (matched
                // case-insensitively), the cached image, its rotated copies and the shared cache
                // entry, so the steps below queue a fresh load. Locks are taken in the order
                // table, then requests.
                lock (table)
                {
                    lock (requests)
                    {
                        foreach (ImageRequest rr in requests)
                        {
                            if (String.Compare(rr.filename, filename, true) == 0)
                            {
                                requests.Remove(rr);
                                break;
                            }
                        }
                    }
                    if (table.ContainsKey(index))
                    {
                        Image orig_image = table[index] as Image;
                        table.Remove(index);
                    }
                    RemoveRotated(index);
                    App.AppInstance.LocalImageCache.Remove(filename);
                }
            }

			ImageRequest		request;

			// Only names that ThumbnailCreator accepts as video or image files are queued;
			// anything else gives -1.
			if (!(ThumbnailCreator.IsVideoFile(filename) || ThumbnailCreator.IsImageFile(filename)))
				return -1;

			lock(table)
			{
				// If an entry has appeared since the check above, the call ends without queueing
				// another load.
				if (table.ContainsKey(index))
					return -1;

				// Sizes up to 160 can be served at once from the shared LocalImageCache, which
				// LoadProc fills only with thumbnails of at most 160x160.
				if(maxImageSize <= 160)
				{// for continuous flow slides we have a problem scanning large pictures from the network.
					// scan a large local copy instead and save ourselves lots of problems.
					Image image2					    =App.AppInstance.LocalImageCache.Get(filename);
					if(image2 != null)
					{
						table[index]				    = image2;
						return index;
					}
				}
			}

			request								        = new ImageRequest();
			// Keeps the caller's original casing. The refresh branch therefore compares names
			// case-insensitively, and LoadProc lower-cases the name again to rebuild the key.
			request.filename					        = _filename;
			request.item						        = item;
			request.maxImageSize				        = maxImageSize;

			lock(requests)
				requests.Insert(0, request);
			StartThread();
            _evtRun.Set();

			return -1;
		}
	    
		//-----------------------------------------------------------------------------
		// Loader thread
		//-----------------------------------------------------------------------------
		private void StartThread()
		{
			lock(this)
			{
				if (loaderThread != null) 
				{
					return;
				}

				loaderThread					    =new Thread(new ThreadStart(LoadProc));
				loaderThread.Priority			    = ThreadPriority.BelowNormal;
				loaderThread.Name				    ="Local File Image Provider";
				loaderThread.IsBackground		    = true;
				loaderThread.Start();
			}
		}

		/// <summary>
		/// Clearing loaderThread and then setting _evtRun lets the loop in LoadProc wake, see null
		/// and exit, which sets stopEvent. If the 3000 ms wait times out, a loader thread still
		/// referenced at that point is aborted. All exceptions are swallowed.
		/// </summary>
		private void StopThread()
		{
			try
			{
				lock(this)
				{
					if (loaderThread == null) 
						return;

					loaderThread = null;
					_evtRun.Set();
				}

				// wait for thread to shut donw
				bool	b	= stopEvent.WaitOne(3000, false);
				if(!b)
				{
					lock(this)
					{
						if(loaderThread != null)
						{
							loaderThread.Abort();
							loaderThread = null;
						}
					}
				}
			}
			catch
			{
			}
		}

		protected void LoadProc()
		{
			// The loop blocks only when the queue is empty. A wake-up with nothing queued leaves
			// request null, and the loop checks loaderThread again.
			while (loaderThread != null) 
			{
				int		requestCount				= 0;
				lock(requests)
					requestCount				    = requests.Count;
				if(requestCount == 0)
					_evtRun.WaitOne();

				// try to retrieve order request
				ImageRequest	request			    = null;

				lock(requests)
				{
					if(requests.Count > 0)
					{// always load the first visible image in the list
						int			highPriorityIndex=int.MaxValue;
						int			highPriorityAt	= 0;

						bool		visibleFound	= false;
						// Scans the list in order and keeps the lowest GItem Index seen; a hidden
						// item can be chosen only while no visible one has been. For example, with
						// visible 7, hidden 3 and visible 5 in that order, 7 is taken, 3 is
						// skipped and 5 replaces 7. An item that is not a GItem takes priority 0
						// and replaces the choice whenever one is met.
						for(int i = 0; i < requests.Count; i++)
						{
							ImageRequest	tmp		= (ImageRequest)requests[i];
							GItem			itm	    = tmp.item as GItem;
							if (itm == null)
							{
								highPriorityIndex	= 0;
								request				= tmp;
								highPriorityAt		= i;
							}
							else
							{
								if(itm.Index < highPriorityIndex)
								{
									if(itm.Visible)
									{
										highPriorityIndex		= itm.Index;
										request					= tmp;
										highPriorityAt			= i;
										visibleFound			= true;
									}
									else if(!visibleFound)
									{
										highPriorityIndex		= itm.Index;
										request					= tmp;
										highPriorityAt			= i;
									}
								}
							}
						}

						if(request != null)
						{// remove it from list
							requests.RemoveAt(highPriorityAt);
						}
					}
				}

				// load and process it.
				try 
				{
					if (request != null) 
					{
						Image img = null;

                        // The embedded EXIF thumbnail is tried first; ThumbnailCreator is used
                        // when there is none or it fails.
                        if (UIUtility.Singleton.IsExifFile(request.filename)) //it will process the file is exif
                        {
                            img = ImageFast.GetExifThumbnail(request.filename, request.maxImageSize, request.maxImageSize);
                        }

                        if (img == null)
                        {
                            img = ThumbnailCreator.GetThumbnail(request.filename, request.maxImageSize, request.maxImageSize);
                        }

						if (img != null)
						{
							// Same hash as AddInternal, of the lower-cased path; the file is opened
							// by the path given.
							int index			    =request.filename.ToLower().GetHashCode();

							lock (table)
							{
								table.Remove(index);
								table[index]	    = img;

								// Only thumbnails within 160x160 go to the shared cache, matching
								// the check in AddInternal.
								if(img.Width <= 160 && img.Height <= 160)
								{
									App.AppInstance.LocalImageCache.Add(request.filename.ToLower(), img);
								}
							}

							// Called on this thread with the key and the caller's item, after the
							// image is already in table.
							if (dc != null)
								dc(index, request.item);
						}
					}
				}
				catch (Exception) 
				{
				}
			}
			// stopEvent releases a StopThread call waiting for this thread to exit.
			loaderThread						= null;
			try
			{
				stopEvent.Set();
			}
			catch{}
		}

		/// <summary>
		/// Render the image to the Graphics object, vertically centered alone the horizontal alignment of the rectangle.
		/// </summary>
		/// <remarks>requires <see cref="StringAlignment"/> .Near, .Center or .Far</remarks>
		public int DrawImage(Rectangle r, int index, Graphics g, StringAlignment h, bool gray, System.Drawing.RotateFlipType rotate, uint flags)
		{
			Image			img				    = null;

			lock(table)
				img								= table[index] as Image;

			if (img == null)
				return 0;

			if(rotate != System.Drawing.RotateFlipType.RotateNoneFlipNone)
			{
				// Rotated copies are cached per index and rotation, e.g. index 42 with
				// Rotate90FlipNone gives key "42Rotate90FlipNone". Entries are removed by
				// ClearAll and when the file is refreshed.
				string			key				= index.ToString() + rotate.ToString();
				if(rotatedTable.Contains(key))
				{
					img							= rotatedTable[key] as Image;
				}
				else
				{
					img							= img.Clone() as Image;
					img.RotateFlip(rotate);
					rotatedTable[key]			= img;
				}
			}

			// Highest blends with SourceOver and uses high-quality smoothing, bicubic
			// interpolation and pixel offset. Lowest copies pixels with SourceCopy, no smoothing
			// and bilinear interpolation.
			g.CompositingMode = (rQ == RenderQualityTypes.Highest) ? 
				System.Drawing.Drawing2D.CompositingMode.SourceOver : 
				System.Drawing.Drawing2D.CompositingMode.SourceCopy;

			g.SmoothingMode = (rQ == RenderQualityTypes.Highest) ? 
				System.Drawing.Drawing2D.SmoothingMode.HighQuality : 
				System.Drawing.Drawing2D.SmoothingMode.None;
			g.InterpolationMode = (rQ == RenderQualityTypes.Highest) ?
				System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic :
				System.Drawing.Drawing2D.InterpolationMode.Bilinear;

			g.PixelOffsetMode = (rQ == RenderQualityTypes.Highest) ?
				System.Drawing.Drawing2D.PixelOffsetMode.HighQuality :
				System.Drawing.Drawing2D.PixelOffsetMode.None;

			if(stretch)
			{
				g.DrawImage(img, r, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
				return r.Width;
			}
			else
			{
				// Images smaller than 100 in both dimensions are not enlarged: 80x60 keeps its
				// size, while 120x90 may be scaled up.
				bool upscale = (img.Width < 100 && img.Height < 100) ? false : true;

				Point		size			    = ImageUtility.GetThumbSizeAR(img.Width, img.Height, r.Width, r.Height, upscale);

				Rectangle	ir				    = System.Drawing.Rectangle.Empty;
				// Centres vertically. For example, with r = (10,20,200,100), a fitted size of
				// 150x100 and Center alignment, the image is drawn at (35,20).
				switch(h)
				{
					case StringAlignment.Near:		ir	= new Rectangle(r.X,	r.Y + r.Height/2 - size.Y/2, size.X, size.Y);		break;
					case StringAlignment.Center:	ir	= new Rectangle(r.X + r.Width/2 - size.X/2, r.Y + r.Height/2 - size.Y/2, size.X, size.Y);		break;
					case StringAlignment.Far:		ir	= new Rectangle(r.Right - size.X,	r.Y + r.Height/2 - size.Y/2, size.X, size.Y);	break;
				}
				ImageUtility.DrawImageWithCorrectAspectRatio(g, img, ir, System.Drawing.Color.Transparent, upscale, gray);

				// Draw link icon?
				if((flags & 1) != 0)
				{
					// Resets the modes so the overlay blends over the thumbnail whatever
					// RenderQuality set.
					g.SmoothingMode		= System.Drawing.Drawing2D.SmoothingMode.None;
					g.CompositingMode	= System.Drawing.Drawing2D.CompositingMode.SourceOver;
					g.DrawImage(link,
						new Rectangle(r.X, r.Bottom - link.Height, link.Width, link.Height),
						new Rectangle(Point.Empty, link.Size),
						GraphicsUnit.Pixel);
				}
				return size.X;
			}
		}

		/// <summary>
		/// The caller chooses upscale. This overload always draws in high quality and ignores
		/// RenderQuality, Stretch and the link flag.
		/// </summary>
		public int DrawImage(Rectangle r, int index, Graphics g, StringAlignment h, bool upscale, bool gray, System.Drawing.RotateFlipType rotate, uint flags)
		{
			Image			img				    = null;

			lock(table)
				img								= table[index] as Image;

			if (img == null)
				return 0;

			if(rotate != System.Drawing.RotateFlipType.RotateNoneFlipNone)
			{
				string			key				= index.ToString() + rotate.ToString();
				if(rotatedTable.Contains(key))
				{
					img							= rotatedTable[key] as Image;
				}
				else
				{
					img							= img.Clone() as Image;
					img.RotateFlip(rotate);
					rotatedTable[key]			= img;
				}
			}

			Point		size			    = ImageUtility.GetThumbSizeAR(img.Width, img.Height, r.Width, r.Height, upscale);
			Rectangle	ir				    = System.Drawing.Rectangle.Empty;
			switch(h)
			{
				case StringAlignment.Near:		ir	= new Rectangle(r.X,	r.Y + r.Height/2 - size.Y/2, size.X, size.Y);		break;
				case StringAlignment.Center:	ir	= new Rectangle(r.X + r.Width/2 - size.X/2, r.Y + r.Height/2 - size.Y/2, size.X, size.Y);		break;
				case StringAlignment.Far:		ir	= new Rectangle(r.Right - size.X,	r.Y + r.Height/2 - size.Y/2, size.X, size.Y);	break;
			}

			g.CompositingMode	= System.Drawing.Drawing2D.CompositingMode.SourceOver;
			g.SmoothingMode		= System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			g.InterpolationMode	= System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			ImageUtility.DrawImageWithCorrectAspectRatio(g, img, ir, System.Drawing.Color.Transparent, upscale, gray);
			return size.X;
		}

		/// <summary>
		/// Returns Size.Empty when the thumbnail is not loaded. Asking for a rotation also creates
		/// and caches the rotated copy.
		/// </summary>
		public Size ImageSize(int index, Rectangle r, System.Drawing.RotateFlipType rotate)
		{
			Image			img					 = null;

			lock(table)
				img								 = table[index] as Image;

			if (img == null)
				return Size.Empty;

			if(rotate != System.Drawing.RotateFlipType.RotateNoneFlipNone)
			{
				string			key				= index.ToString() + rotate.ToString();
				if(rotatedTable.Contains(key))
				{
					img							= rotatedTable[key] as Image;
				}
				else
				{
					img							= img.Clone() as Image;
					img.RotateFlip(rotate);
					rotatedTable[key]			= img;
				}
			}

			if(r == Rectangle.Empty)
				return img.Size;

			Point		size					= ImageUtility.GetThumbSizeAR(img.Width, img.Height, r.Width, r.Height, false);
			return new Size(size.X, size.Y);
		}

		/// <summary>
		/// Returns the cached object itself, or a cached rotated copy, and null when the thumbnail
		/// is not loaded.
		/// </summary>
		public Image GetImage(int index, System.Drawing.RotateFlipType rotate)
		{
			Image			img			= null;

			lock (table)
				img							= table[index] as Image;

			if(img != null && rotate != System.Drawing.RotateFlipType.RotateNoneFlipNone)
			{
				string			key				= index.ToString() + rotate.ToString();
				if(rotatedTable.Contains(key))
				{
					img							= rotatedTable[key] as Image;
				}
				else
				{
					img							= img.Clone() as Image;
					img.RotateFlip(rotate);
					rotatedTable[key]			= img;
				}
			}

			return img;
		}

		/// <summary>
		/// A rotated key joins the index with a RotateFlipType name, so every enum value is tried.
		/// The removed images are not disposed here.
		/// </summary>
		private void RemoveRotated(int index)
		{
			lock (rotatedTable)
			{
				foreach (System.Drawing.RotateFlipType rt in Enum.GetValues(typeof(System.Drawing.RotateFlipType)))
					rotatedTable.Remove(index.ToString() + rt.ToString());
			}
		}

		/// <summary>
		/// Pending requests are dropped too, so the loader finds nothing further to do until the
		/// next Add or Update.
		/// </summary>
		public void ClearAll()
		{
			lock (requests)
				requests.Clear();

			lock (table)
				table.Clear();
			lock (rotatedTable)
			{
				foreach(Image i in rotatedTable.Values)
				{
					if(i != null)
						i.Dispose();
				}
				rotatedTable.Clear();
			}
		}
	}
}
