using System;
using System.Drawing;
using System.Windows.Forms;
using Grouper.GroovieLib;

namespace Grouper.CustomControls
{
	/// <summary>
	/// One clip on the Groovie timeline: the clip, its file, its icon and thumbnail indexes in the
	/// timeline's image providers, and its selection. A change of the clip (or of a title edited
	/// here) raises OnItemChanged; leaving the timeline raises OnItemRemoved.
	/// </summary>
	public class GTimeLineItem : IDisposable
	{
		public delegate void OnItemChangedDelegate(GTimeLineItem item);

		public event OnItemChangedDelegate OnItemChanged;
		public event OnItemChangedDelegate OnItemRemoved;

		protected GroovieMediaClip clip;
		protected GTimeLine timeline;
		protected bool selected = false;
		protected bool dragSelected = false;
		protected int iconIndex = -1;
		protected int thumbnailIndex = -1;

		public GTimeLineItem(GroovieMediaClip clip)
		{
			this.clip = clip;
			if (clip != null)
				clip.OnMediaChanged += new GroovieMediaClip.OnMediaChangedDelegate(OnClipChanged);
		}

		public GroovieMediaClip Clip
		{
			get { return clip; }
		}

		/// <summary>
		/// The clip's media file.
		/// </summary>
		public string LocalFile
		{
			get { return clip == null ? null : clip.Filename; }
		}

		public GTimeLine Timeline
		{
			get { return timeline; }
			set { timeline = value; }
		}

		public bool Selected
		{
			get { return selected; }
			set { selected = value; }
		}

		/// <summary>
		/// Inside the rectangle being dragged out with the mouse (shown as selected).
		/// </summary>
		public bool DragSelected
		{
			get { return dragSelected; }
			set { dragSelected = value; }
		}

		public int IconIndex
		{
			get { return iconIndex; }
			set { iconIndex = value; }
		}

		public int ThumbnailIndex
		{
			get { return thumbnailIndex; }
			set { thumbnailIndex = value; }
		}

		private void OnClipChanged(GroovieMediaClip c)
		{
			FireChanged();
		}

		protected void FireChanged()
		{
			if (OnItemChanged != null)
				OnItemChanged(this);
		}

		public void FireRemoved()
		{
			if (OnItemRemoved != null)
				OnItemRemoved(this);
		}

		/// <summary>
		/// Opens the title editor for a title clip; an accepted edit changes the item.
		/// </summary>
		public void EditTitle()
		{
			GroovieMediaTitleClip title = clip as GroovieMediaTitleClip;
			if (title == null)
				return;
			Size size = clip.MediaSize.IsEmpty ? new Size(320, 240) : clip.MediaSize;
			using (GVideoTitleEditor editor = new GVideoTitleEditor(size, title))
			{
				if (UIUtility.Singleton.ShowDialogSmart(editor) == DialogResult.OK)
					FireChanged();
			}
		}

		/// <summary>
		/// The item's commands: edit a title, remove from the timeline.
		/// </summary>
		public void AddContextMenuItems(ContextMenu cm)
		{
			if (clip != null && clip.IsTitleClip)
				cm.MenuItems.Add(new GUIElement("Edit Title...", new GUIElement.ClickDelegate(OnEditTitle)).GetMenuItem());
			if (timeline != null)
				cm.MenuItems.Add(new GUIElement("Remove", new GUIElement.ClickDelegate(OnRemove)).GetMenuItem());
		}

		private void OnEditTitle(object sender, EventArgs e)
		{
			EditTitle();
		}

		private void OnRemove(object sender, EventArgs e)
		{
			if (timeline != null)
				timeline.Remove(this);
		}

		public void Dispose()
		{
			if (clip != null)
				clip.OnMediaChanged -= new GroovieMediaClip.OnMediaChangedDelegate(OnClipChanged);
		}
	}
}
