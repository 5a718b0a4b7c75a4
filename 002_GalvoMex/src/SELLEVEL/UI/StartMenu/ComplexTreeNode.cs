/*
 * Generic tree that keeps each node's parent link and its parent's child list in step. Setting
 * Parent takes the node out of the old parent's Children and puts it into the new one, while the
 * list's Add, Remove and Clear set the node's Parent. T is the concrete node type, so the casts to
 * T assume each node and list owner really is a T. Root and Depth both climb Parent links until
 * they reach a node without one.
 */
using System.Collections.Generic;


namespace SELLEVEL.UI.StartMenu
{
    public abstract class ComplexTreeNode<T> where T : ComplexTreeNode<T>
    {
        private T _Parent;
        public T Parent
        {
            get { return _Parent; }
            set
            {
                // Returning early when the parent is unchanged stops the node from being removed
                // from and re-added to the same list.
                if (value == _Parent) return;

                // Because this is typed as ComplexTreeNode<T> and not T, these calls bind to
                // List's own Remove and Add rather than the hiding versions below, so the setter
                // is not re-entered.
                if (_Parent != default(T)) _Parent.Children.Remove(this); // remove the node from the parent's child list
                if (value != null && !value.Children.Contains(this)) value.Children.Add(this); // also add it to its new parent's list

                _Parent = value;
            }
        }
        public T Root {
            get
            {
                ComplexTreeNode<T> n = this;
                while (n.Parent != default(T)) n = n.Parent;
                return (T)n;
            }
        }
        private ComplexTreeNodeList<T> _Children;
        public virtual ComplexTreeNodeList<T> Children { get { return _Children; } private set { _Children = value; } }
        public TreeTraversalDirection DisposeTraversal { get { return _DisposeTraversal; } set { _DisposeTraversal = value; } }
        private TreeTraversalDirection _DisposeTraversal = TreeTraversalDirection.BottomUp;

        public ComplexTreeNode()
        {
            Parent = default(T);
            Children = new ComplexTreeNodeList<T>(this);
        }
        public ComplexTreeNode(T Parent)
        {
            this.Parent = Parent;
            Children = new ComplexTreeNodeList<T>(this);
        }
        public ComplexTreeNode(ComplexTreeNodeList<T> Children)
        {
            Parent = default(T);
            this.Children = Children;
            Children.Parent = (T)this;
        }
        public ComplexTreeNode(T Parent, ComplexTreeNodeList<T> Children)
        {
            this.Parent = Parent;
            this.Children = Children;
            Children.Parent = (T)this;
        }
        public int Depth
        {
            get
            {
                int d = 0;
                ComplexTreeNode<T> n = this;
                // A root gives 0, its children give 1 and their children give 2.
                while (n.Parent != default(T))
                {
                    d++;
                    n = n.Parent;
                }
                return d;
            }
        }
        public override string ToString()
        {
            string s = "Depth: " + Depth.ToString() + ", Children: " + Children.Count.ToString();
            if (this == Root) s += ", IsRoot";
            return s;
        }
    }
    public class ComplexTreeNodeList<T> : List<ComplexTreeNode<T>> where T : ComplexTreeNode<T>
    {
        public T Parent;

        public ComplexTreeNodeList(ComplexTreeNode<T> Parent)
        {
            this.Parent = (T)Parent;
        }
        public new T Add(T Node)
        {
            // The Parent setter finds the node already listed and does not add it twice, but it
            // does detach the node from any previous parent.
            base.Add(Node);
            Node.Parent = Parent;
            return Node;
        }
        public new void Remove(T Node)
        {
            // Clearing Parent already drops the node from its current parent's list, and the base
            // call then covers a null node.
            if (Node != default(T)) Node.Parent = default(T);
            base.Remove(Node);
        }
        public new void Clear()
        {
            while (Count > 0) Remove(this[0]);
        }
        /// <summary>
        /// Entries that are not T come back as null.
        /// </summary>
        public new T this[int index] { get { return base[index] as T; } }

        public override string ToString()
        {
            return "Children: " + Count.ToString();
        }
    }
}
