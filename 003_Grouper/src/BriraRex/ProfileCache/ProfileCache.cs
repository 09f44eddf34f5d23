/*
 * Caches profile images for users and groups and loads missing ones in the background through the
 * shared ImageLoader. Each request is recorded in requestHash under its message handle and queued
 * to the loader, with this cache's own queue as the return address. A 500 ms timer drains that
 * queue, stores each image in imageHash keyed by the User or Group object, and fires the request's
 * OnImageReady. Profile change notifications from App clear the server image cache, reload images
 * that were asked for before, and then raise OnUserImageUpdated or OnGroupImageUpdated.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Timers;
using System.Collections;
using Grouper;
using Grouper.CustomControls;
using Grouper.CustomControls.Threading;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace BriraRex.ProfileCache
{
	public class ProfileCache : IThreadMessageQueue
	{
		protected static ProfileCache singleton;

		/// <summary>
		/// Created lazily on first use; creation subscribes to App profile events, so
		/// App.AppInstance must already exist.
		/// </summary>
		public static ProfileCache Singleton
		{
			get
			{
				if(singleton == null)
					singleton = new ProfileCache();	
			
				return singleton;			
			}
		}

		private System.Timers.Timer timer;

		ThreadMessageQueue tmq = new ThreadMessageQueue();

		/// <summary>
		/// Keyed by the Group or User object; a null value means a load was requested but no image
		/// has arrived yet.
		/// </summary>
		private Hashtable imageHash;
		/// <summary>
		/// Maps a loader message handle to the ProfileRequest that caused it, until the timer
		/// matches the reply.
		/// </summary>
		private Hashtable requestHash;

		public delegate void UserImageUpdatedDelegate(User u);
		public delegate void GroupImageUpdatedDelegate(Group g);

		public event UserImageUpdatedDelegate OnUserImageUpdated;
		public event GroupImageUpdatedDelegate OnGroupImageUpdated;

		private ProfileCache()
		{
			imageHash = Hashtable.Synchronized(new Hashtable());
			requestHash = Hashtable.Synchronized(new Hashtable());

			timer = new System.Timers.Timer();
			timer.Interval = 500;
			timer.Elapsed += new System.Timers.ElapsedEventHandler(OnImageTimer);

			App.AppInstance.UserProfileChanged += new App.UserProfileChangedHandler(UserProfileChanged);
			App.AppInstance.GroupProfileChanged += new App.GroupProfileChangedHandler(GroupProfileChanged);

		}

		/// <summary>
		/// Returns the cached image at once, or returns null and queues a load; every call that
		/// finds no image queues another request. The group is used when set, otherwise the user,
		/// and a request with neither returns null without queueing.
		/// </summary>
		public Image GetProfileImage(ProfileRequest pr)
		{

            Object obj = pr.group != null ? (Object)pr.group : (Object)pr.user;

            if (obj == null)
                return null;
			
			if(imageHash.Contains(obj))
			{
				Image image = imageHash[obj] as Image;
				if(image != null)
					return image;
			}
			else
				imageHash.Add(obj, null);

			ImageLoaderMessage m_image = new ImageLoaderMessage(1);
			requestHash.Add(m_image.MessageHandle, pr);

			m_image.ReturnQueue = tmq;
			m_image.MessageID = 1;
			m_image.ImageType = pr.group != null ? Grouper.CustomControls.ImageLoaderMessage.ImageTypes.GroupProfileImage : Grouper.CustomControls.ImageLoaderMessage.ImageTypes.UserProfileImage;
			m_image.Tag = pr.group != null ? (Object)pr.group : (Object)pr.user; 

			ImageLoader.GetImageLoader().GetThreadMessageQueue().Enqueue(m_image);

			// The first request starts the timer, and it polls from then on.
			if(!timer.Enabled)
				timer.Enabled = true;
			
			
			return null;
		}

		public Image GetLoadedProfileImage(Object groupOrUser)
		{
			if(groupOrUser == null)
				return null;
			
			if(imageHash.Contains(groupOrUser))
			{
				Object obj = imageHash[groupOrUser];
				if(obj == null)
					return null;
				else
					return obj as System.Drawing.Image;
			}
			
			return null;
		}
		private void GroupProfileChanged(object sender, Group group, XmlDocument docChanges)
		{
			// a picture uploaded anew keeps its address: it is fetched again, not taken from memory
			GroupServerImage.ClearCache(group.ID.Value);
			// Reloads only images that were asked for before, so a group never requested costs
			// nothing.
			if(imageHash.ContainsKey(group))
			{
				ImageLoaderMessage m_image = new ImageLoaderMessage(1);
				ProfileRequest m_pr = new ProfileRequest();
				m_pr.group = group;
				m_pr.OnImageReady += new ProfileRequest.ProfileImageReadyDelegate(pr_OnGroupImageReady);
				requestHash.Add(m_image.MessageHandle, m_pr);

				m_image.ReturnQueue = tmq;
				m_image.MessageID = 1;
				m_image.ImageType = Grouper.CustomControls.ImageLoaderMessage.ImageTypes.GroupProfileImage;
				m_image.Tag = group;

				ImageLoader.GetImageLoader().GetThreadMessageQueue().Enqueue(m_image);

				if(!timer.Enabled)
					timer.Enabled = true;
			}
		}
		private void UserProfileChanged(object sender, User user, XmlDocument docChanges)
		{
			UserServerImage.ClearCache(user.ID.Value);
			if(imageHash.ContainsKey(user))
			{
				ImageLoaderMessage m_image = new ImageLoaderMessage(1);
				ProfileRequest m_pr = new ProfileRequest();
				m_pr.user = user;
				m_pr.OnImageReady += new ProfileRequest.ProfileImageReadyDelegate(pr_OnUserImageReady);
				requestHash.Add(m_image.MessageHandle, m_pr);

				m_image.ReturnQueue = tmq;
				m_image.MessageID = 1;
				m_image.ImageType = Grouper.CustomControls.ImageLoaderMessage.ImageTypes.UserProfileImage;
				m_image.Tag = user;

				ImageLoader.GetImageLoader().GetThreadMessageQueue().Enqueue(m_image);

				if(!timer.Enabled)
					timer.Enabled = true;
			}
		}

		private void pr_OnUserImageReady(ProfileRequest pr)
		{
			if(OnUserImageUpdated != null)
				OnUserImageUpdated(pr.user);
		}
		private void pr_OnGroupImageReady(ProfileRequest pr)
		{
			if(OnGroupImageUpdated != null)
				OnGroupImageUpdated(pr.group);
		}

		public Grouper.CustomControls.Threading.ThreadMessageQueue GetThreadMessageQueue()
		{
			return tmq;
		}

		/// <summary>
		/// Runs on a thread pool thread, as System.Timers.Timer does without a synchronizing
		/// object, so the image update events are raised from that thread.
		/// </summary>
		private void OnImageTimer(object sender, ElapsedEventArgs e)
		{
			if(tmq == null) return;
			ImageLoaderMessage m_image;
			while((m_image = tmq.Dequeue(false) as ImageLoaderMessage) != null)
			{
				try
				{
					// Each request is taken out of requestHash once its reply arrives.
					ProfileRequest pr = requestHash[m_image.MessageHandle] as ProfileRequest;
					requestHash.Remove(m_image.MessageHandle);
					Object groupOrUser = pr.group != null ? (Object)pr.group : (Object)pr.user;
					imageHash[groupOrUser] = m_image.Image;
					pr.image = m_image.Image as Image;
				
					// FireImageReady throws when no handler is attached, so this catch keeps one
					// reply from stopping the drain.
					try
					{
						pr.FireImageReady();
					}
					catch(Exception){}
				}
				catch(Exception){}
			}
		}
	}

	/// <summary>
	/// Carries one image request: the group or user to load, the image once loaded, and the
	/// OnImageReady callback raised by the ProfileCache timer.
	/// </summary>
	public class ProfileRequest
	{
		public Group group;
		public User user;
		public Image image;
		public Guid id = Guid.NewGuid();

		public delegate void ProfileImageReadyDelegate(ProfileRequest pr);

		public event ProfileImageReadyDelegate OnImageReady;

		public void FireImageReady()
		{
			OnImageReady(this);
		}
	}
}
