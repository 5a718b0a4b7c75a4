/*
 * A child list bound to its owning node, whose Add and Remove hide the List versions so that each
 * child's Parent stays in step.
 */
using System.Collections.Generic;

namespace GalvoMex.Collections {
    public class ComplexTreeNodeList<T> : List<ComplexTreeNode<T>> where T : class {
        public ComplexTreeNode<T> Parent { get; internal set; }

        internal ComplexTreeNodeList(ComplexTreeNode<T> parent) {
            Parent = parent;
        }

        public new ComplexTreeNode<T> Add(ComplexTreeNode<T> node) {
            base.Add(node);
            // Setting Parent detaches the node from any old parent, and the setter then finds it
            // already here and does not add it again.
            node.Parent = Parent;
            return node;
        }
        public new void Remove(ComplexTreeNode<T> node) {
            if (node == null) return;
            if (!Contains(node)) return;

            base.Remove(node);
            node.Parent = null;
        }

        public override string ToString() {
            return string.Format("ComplexTreeNodeList, Count={0}", Count);
        }
    }
}
