/*
 * Keeps an ordered list of TextRegion items and raises CollectionUpdated after changes. Add,
 * Insert and AddRange raise it directly, while removals and Clear raise it from the CollectionBase
 * completion hooks. AddRange raises it once after all items are in, not once per item. The editor
 * class uses the designer's paint-support query to refresh a CollapsingPanel or reposition a
 * CollapsingPanelContainer before answering.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;


namespace Grouper.CustomControls
{
    public class TextRegionCollection : System.Collections.CollectionBase
    {
        public event CollectionUpdatedEventHandler CollectionUpdated;
        public TextRegionCollection()
        {
        }

        /// <summary>
        /// Read-only indexer; an index outside 0 to Count - 1 throws from the underlying list.
        /// </summary>
        public TextRegion this[int index]
        {
            get
            {
                return (TextRegion)this.List[index];
            }
        }

        /// <summary>
        /// A null array throws before anything is added; an empty array adds nothing but still
        /// raises one CollectionUpdated.
        /// </summary>
        public void AddRange(TextRegion[] items)
        {
            foreach (TextRegion t in items)
            {
                this.List.Add(t);
            }

            OnCollectionUpdated(new EventArgs());
        }

        /// <summary>
        /// List.Add also runs the insert hooks, which are not overridden here, so each Add raises a
        /// single event.
        /// </summary>
        public void Add(TextRegion item)
        {
            this.List.Add(item);

            OnCollectionUpdated(new EventArgs());
        }

        public void Insert(int index, TextRegion item)
        {
            this.List.Insert(index, item);

            OnCollectionUpdated(new EventArgs());
        }

        public void CopyTo(TextRegion[] array, int index)
        {
            this.List.CopyTo(array, index);
        }

        public int IndexOf(TextRegion item)
        {
            return this.List.IndexOf(item);
        }

        /// <summary>
        /// An item not in the list throws ArgumentException, and no event is raised.
        /// </summary>
        public void Remove(TextRegion value)
        {
            this.List.Remove(value);
        }

        public bool Contains(TextRegion value)
        {
            return this.List.Contains(value);
        }

        /// <summary>
        /// Fire a notification if listeners are active.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCollectionUpdated(EventArgs e)
        {
            if (this.CollectionUpdated != null)
                this.CollectionUpdated(this, e);

        }

        /// <summary>
        /// Also covers RemoveAt from CollectionBase, so each successful removal raises one event.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            OnCollectionUpdated(new EventArgs());
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            OnCollectionUpdated(new EventArgs());
        }
    }

    public class TextRegionCollectionEditor : CollectionEditor
    {
        public TextRegionCollectionEditor(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Whenever the designer asks whether values can be painted, the instance being edited is
        /// refreshed first: a CollapsingPanel is invalidated, a CollapsingPanelContainer
        /// repositions its controls, and anything else is left alone.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            if (context != null)
            {
                if (context.Instance is CollapsingPanel)
                    ((CollapsingPanel)context.Instance).Invalidate();
                else if (context.Instance is CollapsingPanelContainer)
                    ((CollapsingPanelContainer)context.Instance).RepositionControls();
            }
            return base.GetPaintValueSupported(context);
        }
    }
}
