/*
 * Builds a tree of nodes that each wrap a subject; setting a node's Parent moves it from the old
 * parent's child list to the new one's. Each node owns a ComplexTreeNodeList that records its
 * owner, and removing a node through that list clears the node's Parent. Root walks up the parent
 * links, and AllChildren yields all descendants depth-first.
 */
using System.Collections;
using System.Collections.Generic;

namespace GalvoMex.Collections
{
    public class ComplexTreeNode<TSubject> where TSubject : class
    {
        private ComplexTreeNode<TSubject> _parent;

        /// <summary>
        /// Reference fo the subject
        /// </summary>
        public TSubject Subject { get; private set; }

        public ComplexTreeNode<TSubject> Parent
        {
            get { return _parent; }
            set
            {
                // Assigning the current parent again returns early, so the node is not removed and
                // re-added.
                if (value == _parent)
                    return;

                // This calls the list's own Remove, which sets this node's Parent to null; that
                // nested call finds the node already gone and only clears _parent before this
                // setter continues.
                if (_parent != null)
                    _parent.Children.Remove(this);

                // The Contains check keeps a node from being listed twice under the same parent.
                if (value != null)
                    if (!value.Children.Contains(this))
                        value.Children.Add(this);

                _parent = value;
            }
        }

        public ComplexTreeNode<TSubject> Root
        {
            get
            {
                var node = this;

                while (node.Parent != null)
                    node = node.Parent;

                return node;
            }
        }

        public virtual ComplexTreeNodeList<TSubject> Children { get; private set; }

        public IEnumerable<ComplexTreeNode<TSubject>> AllChildren
        {
            get
            {
                foreach (var node in Children)
                {
                    // Pre-order: each node comes before its descendants, so A with child B, whose
                    // child is C, yields B then C.
                    yield return node;

                    foreach (var child in node.AllChildren)
                        yield return child;
                }
            }
        }

        public ComplexTreeNode(TSubject subject)
        {
            // _parent is still null here, so this assignment takes the early return and changes
            // nothing.
            Parent = null;

            Subject = subject;
            Children = new ComplexTreeNodeList<TSubject>(this);
        }
    }

    public class ComplexTreeNodeList<T> : List<ComplexTreeNode<T>> where T : class
    {
        public ComplexTreeNode<T> Parent { get; internal set; }

        internal ComplexTreeNodeList(ComplexTreeNode<T> parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Removes the node and detaches it from its parent
        /// </summary>
        /// <param name="node">Node to remove</param>
        public void Remove(ComplexTreeNode<T> node)
        {
            // Null and nodes not in this list are ignored, so repeating a removal does nothing.
            if (node != null && Contains(node))
            {
                base.Remove(node);
                node.Parent = null;
            }
        }

        public override string ToString()
        {
            return string.Format(dl.vr(42639), Count);
        }
    }
}
