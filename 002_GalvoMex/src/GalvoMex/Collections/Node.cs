using System.Collections.Generic;


namespace GalvoMex.Collections
{
    /// <summary>
    /// Represents a node within a dependency graph.
    /// </summary>
    /// <typeparam name="T">The data carried by the node.</typeparam>
    public class Node<T>
    {

        /// <summary>
        /// Dependencies starts as an empty list, never null, so callers may add to it at once.
        /// </summary>
        public Node(T subject)
        {
            Dependencies = new List<Node<T>>();
            Subject = subject;
        }

        /// <summary>
        /// Gets the item of the node.
        /// </summary>
        public T Subject { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not this node has been visited.
        /// </summary>
        public bool Visited { get; set; }

        /// <summary>
        /// Gets a list of <see cref="Node{T}"/> instances from which this node descends.
        /// </summary>
        public List<Node<T>> Dependencies { get; private set; }

        /// <summary>
        /// Gets or sets the node in the graph from which more nodes descend.
        /// </summary>
        public Node<T> Root { get; set; }
    }
}
