/*
 * Supplies thumbnails of shared files for a gallery view, keyed by the file's numeric ID. Add
 * serves a thumbnail the sharing manager already has; for image and video names it otherwise
 * queues a request and wakes a low-priority background thread. That thread picks the most urgent
 * request and asks the manager to produce the thumbnail. It stores the thumbnail, or parks the
 * request in pending until the manager's thumbnail-added event delivers one. Either way
 * OnImageReady is raised with the key and item so the view can repaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Threading;
using System.Runtime.CompilerServices;
using BriraRex.Picture;
using BriraRex;
using Grouper.Sharing;
using Grouper.Sharing.Utils;

using Grouper.Network;

using BriraRex.Core;

namespace Grouper.CustomControls
{
	public class SharedFileImageProvider : GIImageProvider, IDisposable
	{	
		/// <summary>
		/// One queued thumbnail job; its item may be null, and such a job is then served before any
		/// other.
		/// </summary>
		public class ImageRequest
		{
			public readonly ItemID fileID;
			public readonly GItem item;
			
			public ImageRequest ( ItemID fileID, GItem item )
			{
				this.fileID = fileID;
				this.item = item;
			}
		}
		
		public delegate void ImageReadyDelegate ( int index, GItem item );
		
		public enum RenderQualityTypes
		{
			Lowest = 0,
			Highest = 1
		}
		
		protected Thread loaderThread;
		/// <summary>
		/// Queue of ImageRequest with the newest first, guarded by a lock on the list itself.
		/// </summary>
		protected ArrayList requests = new ArrayList();
		/// <summary>
		/// Holds requests whose thumbnail was not ready when tried, keyed by ItemID, until
		/// SharingManager_ThumbnailAddedEvent completes them.
		/// </summary>
		protected Hashtable pending = new Hashtable();
		
		private ImageReadyDelegate dg;
		public event ImageReadyDelegate OnImageReady { // Multicast Event
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				dg += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				dg -= value;
			}
		}

		protected RenderQualityTypes rQ = RenderQualityTypes.Lowest;
		public RenderQualityTypes RenderQuality
		{
			get{ return rQ; }
			set{ rQ = value; }
		}
			
		protected Hashtable table = new Hashtable();
		
		/// <summary>
		/// Wakes LoadProc when a request is queued or the thread is told to stop.
		/// </summary>
		private System.Threading.AutoResetEvent _evtRun = new System.Threading.AutoResetEvent(false);
		
		/// <summary>
		/// Set by LoadProc as it exits, so StopThread can wait for it.
		/// </summary>
		protected AutoResetEvent stopEvent = new AutoResetEvent(false);
		
		public SharedFileImageProvider()
		{
			App.AppInstance.SharingManager.ThumbnailAddedEvent += new Grouper.Sharing.SharingManager.OnThumbnailAddedHandler ( SharingManager_ThumbnailAddedEvent );
		}
		
		/// <summary>
		/// Unsubscribes from the manager before stopping the thread and clearing the tables.
		/// </summary>
		public void Dispose ()
		{
			GC.SuppressFinalize(this);
			App.AppInstance.SharingManager.ThumbnailAddedEvent -= new Grouper.Sharing.SharingManager.OnThumbnailAddedHandler ( SharingManager_ThumbnailAddedEvent );
			StopThread();
			ClearAll();
		}
	
		public bool Gallery() { return true; }
		
		public int Add ( ItemID fileID, string name, GItem item )
		{
			// The ID is cast to int to form the key, and LoadProc and the thumbnail-added handler
			// store under the same value.
			int key = (int)fileID.ID;

			Image image = null;
			
			lock ( table ) {
				image = table[key] as Image;
				if ( image == null )
				{ 
					image = App.AppInstance.SharingManager.GetThumbnail(fileID, false);
					if ( image != null )
						table[key] = image;
				}
			}
			
			// A key is returned only when a picture is ready now; -1 tells the caller to wait for
			// OnImageReady.
			if ( image != null ) {
				return key;
			}
			
			if ( ThumbnailCreator.IsVideoFile(name) == true || ThumbnailCreator.IsImageFile(name) == true ){
			
				string ext = System.IO.Path.GetExtension(name).ToLower();
			
				// If another thread stored an image since the first check, nothing is queued, but
				// the caller still gets -1.
				lock ( table ) {
					if ( table.ContainsKey(key) == true ) {
						return -1;
					}
				}
				
				ImageRequest ir = new ImageRequest(fileID, item);
				
				lock ( requests ) {
					// Add does not look for a request already queued or pending for the same file,
					// so repeated calls queue it again. Inserting at the front puts the newest
					// request at index 0.
					requests.Insert(0, ir);
				}
				
				StartThread();
				_evtRun.Set(); 
			}
			
			return -1;
		}

		private void StartThread ()
		{
			// The unlocked check returns early on the usual path; the second check under the lock
			// keeps two callers from both starting a thread.
			if ( loaderThread != null )
				return;
			
			lock ( this ) {
				if ( loaderThread != null )
					return;
				loaderThread = new Thread (new ThreadStart ( LoadProc ));
				loaderThread.Priority = ThreadPriority.Lowest;
				loaderThread.Name = "Shared File Image Provider";
				loaderThread.IsBackground = true;
				loaderThread.Start();
			}
		}
		
		private void StopThread ()
		{
			try
			{
				lock ( this ) {
					if ( loaderThread == null )
						return;
					
					// Clearing the field is the stop signal: LoadProc loops while it is non-null,
					// and the event wakes it if it is waiting for work.
					loaderThread = null;
					_evtRun.Set();
				}
				
				// Waits up to three seconds for LoadProc to set stopEvent; any exception while
				// stopping is swallowed.
				bool b = stopEvent.WaitOne(3000, false);
				if ( b == false ) {
					lock ( this ) {
						if ( loaderThread != null ){
							loaderThread.Abort();
							loaderThread = null;
						}
					}
				}
			} catch {}
		}
		
		protected void LoadProc ()
		{
			while ( loaderThread != null )
			{
				int count = 0;
				lock ( requests ) {
					count = requests.Count;
				}

				// With an empty queue the thread sleeps until Add or StopThread sets the event. A
				// set that arrived while it was busy makes the next wait return at once.
				if ( count == 0 ) {
					_evtRun.WaitOne();
				}
				
				ImageRequest req = null;

				lock ( requests ) {
					if ( requests.Count > 0 ) {
						
						int minIndex = int.MaxValue;
						int top = 0;
						bool bVisible = false;
						
						// A request with no item wins outright. Otherwise a visible item with the
						// lowest Index wins, and invisible items count only until a visible one is
						// seen; ties keep the earlier list position. Example: [A hidden 5, B
						// visible 9, C visible 3, D hidden 1] picks A, then B, then C, and D is
						// skipped, so C is taken.
						for ( int i = 0; i < requests.Count; i++ )
						{
							ImageRequest ir = (ImageRequest)requests[i];
							if ( ir.item == null )    // No item to sort by, highest priority.
							{
								minIndex = 0;
								req = ir;
								top = i;
								bVisible = true;
							}
							else if ( ir.item.Index < minIndex || ( ir.item.Visible == true && bVisible == false ) )
							{
								if ( ir.item.Visible == true )
								{
									minIndex = ir.item.Index;
									req = ir;
									top = i;
									bVisible = true;
								}
								else if ( bVisible == false )
								{
									minIndex = ir.item.Index;
									req = ir;
									top = i;
								}
							}
						}
						
						if ( req != null )
							requests.RemoveAt(top);
					}
				}
				
				try {
					// Any exception from the manager is swallowed, so the loop goes on to the next
					// request.
					if ( req != null && App.AppInstance != null && App.AppInstance.SharingManager != null ) {
						
						Image image = null;
						
						// Items tagged with a SharedFile use the 128 by 128 overload; otherwise
						// the lookup goes by ID.
						if ( req.item != null && req.item.Tag is SharedFile )
							image = App.AppInstance.SharingManager.GetThumbnail(req.item.Tag as SharedFile, 128, 128, true);
						else
							image = App.AppInstance.SharingManager.GetThumbnail(req.fileID, true);

						if ( image != null ) {
							
							int key = (int)req.fileID.ID;
							
							lock ( table ) {
								table.Remove(key);
								table[key] = image;
							}

							// Handlers are called on the loader thread, not the thread that called
							// Add.
							if ( dg != null )
								dg.Invoke(key, req.item);
						}
						else
						{
							// Pending is keyed by ItemID rather than the int key, so the
							// thumbnail-added event can match it directly.
							lock ( pending ) {
								pending[req.fileID] = req;
							}
						}
					}
				} catch {}
			}
			
			loaderThread = null;
            try
			{
				stopEvent.Set();
			} catch {}
		}
		
		private void SharingManager_ThumbnailAddedEvent ( ItemID id, Image image)
		{
			ImageRequest req = null;
			// Only thumbnails for parked requests are taken. The request leaves pending so it
			// completes once, and OnImageReady is raised while the pending lock is still held.
			lock ( pending ) {
				req = pending[id] as ImageRequest;
				if ( req == null )
					return;

				pending.Remove(id);
				
				int key = (int)((ItemID)req.fileID).ID;

                lock ( table ) {
					table.Remove(key);
					table[key] = image;
				}

				if ( dg != null )
					dg.Invoke(key, req.item);
			}
		}
		
		public Image GetImage ( int index, RotateFlipType rotate)
		{
			Image image = null;
			
			lock ( table ) {
				image = table[index] as Image;
			}
			
			return image;
		}
		
		public int DrawImage ( Rectangle r, int index, System.Drawing.Graphics g, StringAlignment h, bool gray, System.Drawing.RotateFlipType rotate, uint flags )
		{
			Image image = null;

			lock ( table ) {
				image = table[index] as Image;
			}
			
			if ( image == null )
				return 0;

            // A side of 100 pixels or more marks a large thumbnail, which changes both the fitting
            // and the drawing calls. The image always fits r here, since this class has no
            // DisplaySize.
            bool bLargeThumb = image.Width >= 100 || image.Height >= 100 ? true : false;
			Point thumbSize = ImageUtility.GetThumbSizeAR(image.Width, image.Height, r.Width, r.Height, bLargeThumb);

			Rectangle imageRect = Rectangle.Empty;
			switch (h)
			{
				case StringAlignment.Near:
					imageRect = new Rectangle(r.X, r.Y + r.Height / 2 - thumbSize.Y / 2, thumbSize.X, thumbSize.Y);
					break;
				case StringAlignment.Center:
					imageRect = new Rectangle(r.X + r.Width / 2 - thumbSize.X / 2, r.Y + r.Height / 2 - thumbSize.Y / 2, thumbSize.X, thumbSize.Y);
					break;
				case StringAlignment.Far:
					imageRect = new Rectangle(r.Right - thumbSize.X, r.Y + r.Height / 2 - thumbSize.Y / 2, thumbSize.X, thumbSize.Y);
					break;
			}
			
			// Highest blends with high-quality bicubic sampling, while Lowest copies pixels using
			// bilinear sampling with no smoothing.
			g.CompositingMode = rQ == RenderQualityTypes.Highest ? CompositingMode.SourceOver : CompositingMode.SourceCopy;
			g.SmoothingMode = rQ == RenderQualityTypes.Highest ? SmoothingMode.HighQuality : SmoothingMode.None;
			g.InterpolationMode = rQ == RenderQualityTypes.Highest ? InterpolationMode.HighQualityBicubic : InterpolationMode.Bilinear;
			g.PixelOffsetMode = rQ == RenderQualityTypes.Highest ? PixelOffsetMode.HighQuality : PixelOffsetMode.None;

			ImageUtility.DrawImageWithCorrectAspectRatio(g, image, imageRect, Color.Transparent, bLargeThumb, gray);

			return thumbSize.X;
		}	

		public Size ImageSize ( int index, Rectangle r, RotateFlipType rotate )
		{
			Image image = null;

			lock ( table ) {
				image = table[index] as Image;
			}
			
			if ( image == null )
				return Size.Empty;

            bool bLargeThumb = image.Width >= 100 ||image.Height >= 100 ? true : false;
			Point thumbSize = ImageUtility.GetThumbSizeAR(image.Width, image.Height, r.Width, r.Height, bLargeThumb);
			return new Size(thumbSize.X, thumbSize.Y);
		}
		
		/// <summary>
		/// Empties the queue and the cache; requests already in pending stay and can still be
		/// completed by the thumbnail-added event.
		/// </summary>
		public void ClearAll()
		{
			lock ( requests ) {
				requests.Clear();
			}

			lock ( table ) {
				table.Clear();
			}
		}
	}
}
