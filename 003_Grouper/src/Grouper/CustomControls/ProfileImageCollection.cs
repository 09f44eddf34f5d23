/*
 * Keeps a typed list of ImageItem objects, the same element type as ImageItemCollection. Typed
 * calls forward to CollectionBase's inner list, and the overridden hooks reject anything that is
 * not an ImageItem with ArgumentException. A null reference fails the is test, so null entries are
 * refused as well, whether they come through the typed members or the untyped IList interface.
 */
using System;
using System.Collections;

namespace Grouper.CustomControls
{
    public class ProfileImageCollection : CollectionBase
    {
        public ImageItem this[int index]
        {
            get { return ((ImageItem)List[index]); }
            set { List[index] = value; }
        }

        public int Add(ImageItem value)
        {
            int i = List.Add(value);
            return i;
        }

        public int IndexOf(ImageItem value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, ImageItem value)
        {
            List.Insert(index, value);
        }

        public void Remove(ImageItem value)
        {
            List.Remove(value);
        }

        public bool Contains(ImageItem value)
        {
            return List.Contains(value);
        }

        protected override void OnInsert(int index, Object value)
        {
            if (!(value is ImageItem))
                throw new ArgumentException("value must be of type ImageItem", "value");
        }

        protected override void OnRemove(int index, Object value)
        {
            if (!(value is ImageItem))
                throw new ArgumentException("value must be of type ImageItem", "value");
        }

        protected override void OnSet(int index, Object oldValue, Object newValue)
        {
            if (!(newValue is ImageItem))
                throw new ArgumentException("newValue must be of type ImageItem", "newValue");
        }

        /// <summary>
        /// CollectionBase runs OnValidate ahead of the insert, remove and set hooks, so the checks
        /// in those hooks repeat this one.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            if (!(value is ImageItem))
                throw new ArgumentException("value must be of type ImageItem");
        }
    }
}
