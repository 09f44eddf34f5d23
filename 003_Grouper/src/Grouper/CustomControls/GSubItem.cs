/*
 * Holds one sub-item's text, tag object and two lazily created image-index collections, and
 * reports each change to the collection that owns it. The Text and Tag setters skip unchanged
 * values and then call UpdateOwner with sort set to true, while Changed calls it with false. Tag
 * also notifies the owner before the new value is stored. With no owner set, changes are only
 * stored.
 */
using System;
using System.Drawing;

namespace Grouper.CustomControls
{
    public class GSubItem : GImageIndexCollection.IImageIndexCollectionChanged
    {
        protected GSubItemCollection owner;
        public GSubItemCollection Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        /// <summary>
        /// Stays -1 until something assigns it; nothing in this class sets it.
        /// </summary>
        protected int index = -1;
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        // -------
        // Text
        // -------

        protected string text;
        public string Text
        {
            get
            {
                // A null field, left by the default constructor or by GSubItem(null), reads as
                // empty, so the getter never returns null.
                if (text == null) { text = string.Empty; }
                return text;
            }
            set
            {
                // Equal strings give 0, so setting "a" over "a" returns without notifying the
                // owner; a null field against "" does not compare equal.
                if (String.Compare(text, value) == 0)
                    return;

                if (value == null)
                    text = string.Empty;
                else
                    text = value;

                UpdateOwner(true);
            }
        }

        public GSubItem()
        {
        }

        public GSubItem(string t)
            : this()
        {
            // Writes the field directly, so no owner is notified.
            text = t;
        }

        // -------
        // Tag
        // -------

        protected object tag;
        public object Tag
        {
            get { return tag; }
            set
            {
                // This is a reference comparison, so two separately boxed equal values still count
                // as a change.
                if (tag == value) { return; }

                if (owner != null)
                {
                    // Runs before the field changes, so the owner sees the old Tag alongside the
                    // incoming value.
                    owner.SubItemTagChanging(this, value);
                }

                tag = value;
                UpdateOwner(true);
            }
        }

        public GSubItem(string t, object o)
            : this(t)
        {
            this.tag = o;
        }

        // =====================
        // Image indexes
        // =====================

        protected GImageIndexCollection detailsModeImageIndexes = null;
        public GImageIndexCollection DetailsModeImageIndexes
        {
            get
            {
                if (detailsModeImageIndexes == null)
                {
                    detailsModeImageIndexes = new GImageIndexCollection();
                    detailsModeImageIndexes.Owner = this;
                }
                return detailsModeImageIndexes;
            }
        }

        /// <summary>
        /// True once the getter has created the collection, even if it is still empty.
        /// </summary>
        public bool HasDetailsModeImages
        {
            get { return detailsModeImageIndexes != null; }
        }

        protected GImageIndexCollection thumbnailsModeImageIndexes = null;
        public GImageIndexCollection ThumbnailsModeImageIndexes
        {
            get
            {
                if (thumbnailsModeImageIndexes == null)
                {
                    thumbnailsModeImageIndexes = new GImageIndexCollection();
                    thumbnailsModeImageIndexes.Owner = this;
                }
                return thumbnailsModeImageIndexes;
            }
        }

        public bool HasThumbnailsModeImages
        {
            get { return thumbnailsModeImageIndexes != null; }
        }


        // =============
        // Methods
        // =============

        public void UpdateOwner(bool sort) {
            if (owner != null) {
                owner.SubItemChanged(this, sort);
            }
        }
        /// <summary>
        /// Notifies the owner without asking for a re-sort.
        /// </summary>
        public void Changed() {
            UpdateOwner(false);
        }
    }
}
