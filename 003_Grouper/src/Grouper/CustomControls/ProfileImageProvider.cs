/*
 * Keeps profile pictures of groups and users in one table keyed by the hash of the ID, for drawing
 * in lists. AddGroup and AddUser take the picture the profile cache already holds. Otherwise they
 * store a null entry and ask the cache to load the picture. The ready callback then fills the
 * entry and raises the matching changed event so the owner can repaint. Cache update events
 * replace only entries already in the table, and a null or missing entry is drawn with a shared
 * shadow picture.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Runtime.CompilerServices;
using BriraRex.Picture;
using BriraRex;
using Grouper.Sharing;
using Grouper.Sharing.Utils;

using Grouper.Network;
using Grouper.Network.UsersService;

using BriraRex.ProfileCache;
using BriraRex.Core;
using Microsoft.Win32;
using GLib = global::Resources;


namespace Grouper.CustomControls
{
	public class ProfileImageProvider : GIImageProvider
	{
		public delegate void GroupImageChangedDelegate ( Group g );
		public delegate void UserImageChangedDelegate ( User u );
		
		protected Size displaySize;
		public Size DisplaySize
		{
			get{ return displaySize; }
			set{ displaySize = value; }
		}
		
		protected bool autoSize = false;
		public bool AutoSize{ get{ return autoSize; } set{ autoSize = value; } }
	
		/// <summary>
		/// Backs OnGroupImageChanged; the synchronized accessors lock the instance while adding or
		/// removing, while the handlers below read the field without that lock before invoking it.
		/// </summary>
		private GroupImageChangedDelegate dd;
		public event GroupImageChangedDelegate OnGroupImageChanged { // Multicast Event
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				dd += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				dd -= value;
			}
		}
			
		private UserImageChangedDelegate de;
		public event UserImageChangedDelegate OnUserImageChanged { // Multicast Event
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				de += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				de -= value;
			}
		}			
		
		/// <summary>
		/// Maps an ID hash to an Image; a null value means a load is pending or the cache had no
		/// picture. Every access goes through a lock on the table itself.
		/// </summary>
		protected Hashtable table = new Hashtable();
		
		/// <summary>
		/// Built on first use by GetShadowImage and then shared by every entry that has no picture.
		/// </summary>
		protected Image shadowImage = null;

		/// <summary>
		/// A picture the cache loads again (a profile changed) replaces the one shown.
		/// </summary>
		public ProfileImageProvider()
		{
			ProfileCache.Singleton.OnGroupImageUpdated += new ProfileCache.GroupImageUpdatedDelegate(OnGroupImageUpdated);
			ProfileCache.Singleton.OnUserImageUpdated += new ProfileCache.UserImageUpdatedDelegate(OnUserImageUpdated);
		}
		
		public int AddGroup ( Group g )
		{
			// This key is returned to the caller and is the index later passed to DrawImage,
			// GetImage and ImageSize.
			int key = g.ID.GetHashCode();
			
			lock ( table ) {
				if ( table.ContainsKey(key) == true ) {
					return key;
				}
			}
			
			Image image = ProfileCache.Singleton.GetLoadedProfileImage(g);
			if(image != null)
			{
				lock ( table ) {
					table.Add(key, image);
				}
			}
			else
			{
				// The null entry is stored before the request is made, so a second AddGroup for
				// the same group stops at the ContainsKey check instead of issuing another
				// request.
				lock ( table ) {
					table.Add(key,null);
				}
				
				ProfileRequest pr = new ProfileRequest();
				pr.group = g;
				pr.OnImageReady += new ProfileRequest.ProfileImageReadyDelegate ( OnGroupImageReady );
				ProfileCache.Singleton.GetProfileImage ( pr );
			}

			return key;
		}
		
		public int AddUser ( User u )
		{
			int key = u.ID.GetHashCode();
			
			lock ( table ) {
				if ( table.ContainsKey(key) == true ) {
					return key;
				}
			}
			Image image = ProfileCache.Singleton.GetLoadedProfileImage(u);
			if(image != null)
			{
				lock ( table ) {
					table.Add(key, image);
				}
			}
			else
			{
				// Same placeholder rule as AddGroup: the null entry keeps repeated AddUser calls
				// from requesting the picture again.
				lock ( table ) {
					table.Add(key,null);
				}
				
				ProfileRequest pr = new ProfileRequest();
				pr.user = u;
				pr.OnImageReady += new ProfileRequest.ProfileImageReadyDelegate ( OnUserImageReady );
				ProfileCache.Singleton.GetProfileImage ( pr );
			}

			return key;
		}
		
		public int DrawImage ( Rectangle r, int index, Graphics g, StringAlignment h, bool gray, RotateFlipType rotate, uint flags )
		{
			Image image = GetImage ( index, rotate);
			if(image == null)
				return 0;

			// With AutoSize the picture fits the row rectangle; otherwise it fits DisplaySize,
			// scaled by GetThumbSizeAR.
			Size displaySize = autoSize == true ? r.Size : this.displaySize;
			Point thumbSize = ImageUtility.GetThumbSizeAR(image.Width, image.Height, displaySize.Width, displaySize.Height, false);

			Rectangle imageRect = Rectangle.Empty;
			// The alignment picks only the horizontal place, and the picture is always centred
			// vertically. Example: r at (10,20) sized 100x60 with a 40x30 thumb and Center gives x
			// = 10 + 50 - 20 = 40 and y = 20 + 30 - 15 = 35.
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

			// DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the
			// border inside the thumb area; a 40x30 thumb is drawn into 39x29.
			imageRect = new Rectangle(imageRect.X, imageRect.Y, imageRect.Width - 1, imageRect.Height - 1);
			
			g.CompositingMode = CompositingMode.SourceOver;
			g.SmoothingMode = SmoothingMode.HighQuality;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			// When gray is set, -0.6f is passed as the last argument; otherwise 0 is passed.
			ImageUtility.DrawImageWithCorrectAspectRatio(g, image, imageRect, Color.Transparent, false, gray == true ? -0.6f : 0);

			g.CompositingMode = CompositingMode.SourceCopy;
			g.SmoothingMode = SmoothingMode.None;
			// The returned width is the shrunk one, one less than the thumb width.
			int w = imageRect.Width;

			g.DrawRectangle(Pens.Gainsboro, imageRect);
			// libgdiplus draws a later image or text in SourceCopy over the whole clip, not only under
			// itself as GDI+ does, so the callers' painting gets its blending back.
			g.CompositingMode = CompositingMode.SourceOver;

			return w;
		}	

		public Size ImageSize ( int index, Rectangle r, RotateFlipType rotate )
		{
			Image image = GetImage ( index, rotate);
			if(image == null)
				return Size.Empty;
			
			Size displaySize = autoSize == true ? r.Size : this.displaySize;
			Point thumbSize = ImageUtility.GetThumbSizeAR(image.Width, image.Height, displaySize.Width, displaySize.Height, false);
			return new Size(thumbSize.X, thumbSize.Y);
		}
		
		/// <summary>
		/// The rotate argument is ignored. The stored picture is returned, or the shadow picture
		/// when the entry is null or the key is unknown.
		/// </summary>
		public Image GetImage ( int key, RotateFlipType rotate)
		{
			Image image = null;
			
			lock ( table ) {
				image = table[key] as Image;
			}	
			
			if ( image != null ) {
				return image;
			}
			
			return GetShadowImage();
		}
		
		protected Image GetShadowImage ()
		{
			// The resource bitmap is loaded and copied once; later calls reuse the copy.
			if ( shadowImage == null ) {
				Image t = Resources.Manager.GetBitmap("UserIntrinsic_Shadow.png");
				shadowImage = ImageUtility.CreateImage(t, new Rectangle(0,0,t.Width, t.Height));
			}
			
			return shadowImage;
		}
		
		/// <summary>
		/// Nothing is cleared, so entries stay for the provider's life.
		/// </summary>
		public void ClearAll() { }
		
		public bool Gallery() { return false; }

		/// <summary>
		/// Only keys already added are refreshed, so updates for profiles this provider never
		/// showed are ignored. A null result from the cache brings back the shadow picture, and
		/// handlers run after the table lock is released.
		/// </summary>
		private void OnGroupImageUpdated ( Group g )
		{
			int key = g.ID.GetHashCode();
			
			lock ( table ) {
				if ( table.ContainsKey(key) == false )
					return;
				table[key] = ProfileCache.Singleton.GetLoadedProfileImage(g);
			}	
			
			if ( dd != null )
				dd.Invoke(g);
		}
		
		private void OnUserImageUpdated ( User u)
		{
			int key = u.ID.GetHashCode();
			
			lock ( table ) {
				if ( table.ContainsKey(key) == false )
					return;
				table[key] = ProfileCache.Singleton.GetLoadedProfileImage(u);
			}	
			
			if ( de != null )
				de.Invoke(u);
		}	
		
		/// <summary>
		/// Completes a request made by AddUser. The entry is overwritten whatever it holds, and a
		/// null pr.image leaves the shadow picture in use.
		/// </summary>
		private void OnUserImageReady ( ProfileRequest pr )
		{
			int key = pr.user.ID.GetHashCode();
			
			lock(table)
			{
				table[key] = pr.image;
			}
			
			if(de != null)
			{
				de(pr.user);
			}
		}

		/// <summary>
		/// Group counterpart of OnUserImageReady, raising OnGroupImageChanged instead.
		/// </summary>
		private void OnGroupImageReady ( ProfileRequest pr )
		{
			int key = pr.group.ID.GetHashCode();

            lock (table)
            {
                table[key] = pr.image;
            }

			if(dd != null)
			{
				dd(pr.group);
			}
		}
	}
}
