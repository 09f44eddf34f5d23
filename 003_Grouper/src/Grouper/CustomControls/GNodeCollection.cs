using System;
using System.Collections;

namespace Grouper.CustomControls
{
    /// <summary>
    /// Children of one node; the owning tree is reached through the parent node, so a collection
    /// with no parent has no tree and does no display updates.
    /// </summary>
    public class GNodeCollection : CollectionBase
    {
        protected GNode parent = null;
        public GNodeCollection()
        {
        }
        public GNodeCollection(GNode p)
        {
            parent = p;
        }

        public GNode Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }
        public GTree Tree
        {
            get
            {
                if (parent == null)
                    return null;
                else
                    return parent.Tree;
            }
        }

        public GNode this[int index]
        {
            get
            {
                return List[index] as GNode;
            }
        }
        /// <summary>
        /// Order matters here: SetTree runs before Parent is assigned and before the list grows,
        /// then the display list is rebuilt and repainted.
        /// </summary>
        public void Add(GNode val)
        {
            //add it to our parent's tree with the appropriate visible setting
            //before we're parented to make sure events get hooked up correctly
            if (Tree != null)
                this.Tree.SetTree(val);
            val.Parent = Parent;
            List.Add(val);

            if (null != this.Tree)
            {
                this.Tree.UpdateDisplayList();
                this.Tree.Invalidate();
            }
        }

        public void Sort(IComparer comparer)
        {
            this.InnerList.Sort(comparer);
            if (null != this.Tree)
            {
                this.Tree.UpdateDisplayList();
                this.Tree.Invalidate();
            }
        }

        /// <summary>
        /// Hides CollectionBase.Clear so nodes are detached from the tree first; an empty
        /// collection does nothing at all.
        /// </summary>
        public new void Clear()
        {
            if (List.Count > 0)
            {
                //do this before we clear to make sure our parent doesn't
                //think we're still part of the tree 
                if (null != this.Parent && null != this.Parent.Tree)
                {
                    // Each node is reset while still in the list, before List.Clear empties it.
                    foreach (GNode gn in List)
                        this.Parent.Tree.ResetTree(gn);
                }

                List.Clear();

                if (null != Tree)
                {
                    Tree.UpdateDisplayList();
                    // Selection is refreshed because a removed node may have been selected.
                    Tree.UpdateSelection();
                    Tree.Invalidate();
                }
            }
        }

        /// <summary>
        /// The node leaves the list before ResetTree runs, the reverse of Clear, and selection is
        /// refreshed afterwards.
        /// </summary>
        public void Remove(GNode value)
        {
            //List.Remove is implemented in CollectionBase
            List.Remove(value);

            //unparent the node 
            if (null != Parent && null != Parent.Tree)
                Parent.Tree.ResetTree(value);

            //now notify our parent control that's it's time to update it's display
            if (null != Tree)
            {
                Tree.UpdateDisplayList();
                Tree.UpdateSelection();
                Tree.Invalidate();
            }
        }

        /// <summary>
        /// Unlike Remove, this does not invalidate, so the control repaints only when something
        /// else asks it to.
        /// </summary>
        public void RemoveAt(int index)
        {
            // Captured before removal so the removed node can still be reset afterwards.
            GNode gn = List[index] as GNode;
            //RemoveAt is implemented in CollectionBase
            List.RemoveAt(index);

            //unparent the node if it is part of a tree(it may have been
            //insered elsewhere
            if (null != Parent && null != Parent.Tree)
                Parent.Tree.ResetTree(gn);

            //now notify our parent control that's it's time to update it's display
            if (null != Tree)
            {
                Tree.UpdateDisplayList();
                Tree.UpdateSelection();
            }
        }
        /// <summary>
        /// Unlike Add, SetTree and the Parent assignment run after the list insert, and neither
        /// selection nor repaint is updated.
        /// </summary>
        public void Insert(int index, GNode node)
        {
            //Insert is implemented in CollectionBase
            List.Insert(index, node);

            //make sure we're parented correctly
            if (Parent != null && Parent.Tree != null)
                Parent.Tree.SetTree(node);
            node.Parent = Parent;

            //notify our parent to update display
            if (null != Tree)
                Tree.UpdateDisplayList();
        }
        public bool Contains(GNode value)
        {
            // If value is not in List, Contains returns false.
            return List.Contains(value);
        }

        public int IndexOf(GNode value)
        {
            // If value is not in List, IndexOf returns -1.
            return List.IndexOf(value);
        }

        /// <summary>
        /// Returns the live backing list, so changes made through it skip every tree update above.
        /// </summary>
        public ArrayList GetInnerList()
        {
            return this.InnerList;
        }

    }
}
