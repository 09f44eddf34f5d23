/*
 * Visits nodes starting at a root, either down through every descendant in pre-order or up through
 * each ancestor to the top, calling the subscribed delegate on each node and stopping as soon as
 * it returns false. The constructors perform the whole walk: they subscribe the given delegate,
 * walk, then unsubscribe it, so a NodeWalker does its work once, at construction. With a null root
 * nothing runs and the delegate is never subscribed.
 */
using System.Runtime.CompilerServices;

namespace Grouper.CustomControls
{
    public class NodeWalker
    {
        public delegate bool TraverseNodeDelegate(GNode n, object data);

        private TraverseNodeDelegate traverseNode;

        public event TraverseNodeDelegate OnTraverseNode{
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{
                traverseNode += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{
                traverseNode -= value;
            }
        }

        public NodeWalker(GNode root, TraverseNodeDelegate tnd, bool down, object data)
        {
            if (root == null) return;

            traverseNode += tnd;

            if(down)
                WalkDown(root, data);
            else
                WalkUp(root, data);

            traverseNode -= tnd;
        }
        public NodeWalker(GNode root, TraverseNodeDelegate tnd, bool down)
        {
            if (root == null) return;

            traverseNode += tnd;

            if(down)
                WalkDown(root, null);
            else
                WalkUp(root, null);

            traverseNode -= tnd;
        }

        /// <summary>
        /// A node is checked before its children, and a false anywhere ends the whole walk because
        /// each level passes the false straight back up.
        /// </summary>
        public bool WalkDown(GNode n, object data)
        {
            //if the delegate returns false return false
            if (traverseNode != null && !traverseNode(n, data))
                return false;

            foreach (GNode gn in n.Children)
            {
                if (WalkDown(gn, data) == false)
                    return false;
            }

            return true;
        }
        public bool WalkUp(GNode n, object data)
        {
            //if the delegate returns false return false
            if (traverseNode != null && !traverseNode(n, data))
                return false;

            if (n.Parent != null)
            {
                if (WalkUp(n.Parent, data) == false)
                    return false;
            }

            return true;
        }
    }
}
