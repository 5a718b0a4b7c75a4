/*
 * Keeps a tree of nodes that each wrap a subject. Setting a node's Parent, or calling Add or
 * Remove on a Children list, updates both sides of the link. The setter and the list methods call
 * each other, and the Contains checks stop that re-entry from adding a node twice.
 */
using System;
using System.Collections.Generic;

namespace GalvoMex.Collections {
    public class ComplexTreeNode<TSubject> where TSubject : class {
        private ComplexTreeNode<TSubject> _parent;

        public TSubject Subject { get; private set; }

        public ComplexTreeNode<TSubject> Parent {
            get { return _parent; }
            set {
                // Returning early when nothing changes also keeps the constructor's null
                // assignment from reaching Children before that list exists.
                if (value == _parent) return;
                if (_parent != null)
                    _parent.Children.Remove(this);

                if (value != null && !value.Children.Contains(this))
                    value.Children.Add(this);

                _parent = value;
            }
        }
        public ComplexTreeNode<TSubject> Root {
            get {
                ComplexTreeNode<TSubject> g = this;
                while (g.Parent != null) {
                    g = g.Parent;
                }
                return g;
            }
        }

        public virtual ComplexTreeNodeList<TSubject> Children { get; private set; }

        /// <summary>
        /// Walks depth-first in pre-order, so each child comes before its own descendants, yielded
        /// lazily through nested iterators.
        /// </summary>
        public IEnumerable<ComplexTreeNode<TSubject>> AllChildren {
            get {
                foreach (var child in Children) {
                    yield return child;
                    foreach (var node in child.AllChildren) {
                        yield return node;
                    }
                }
            }
        } 
        public ComplexTreeNode(TSubject subject) {
            Subject = subject;
            Parent = null;
            Children = new ComplexTreeNodeList<TSubject>(this);
        }
    }
}
