using System.Collections.Generic;

namespace GalvoMex.Collections
{
    /// <summary>
    /// Klasse für den TopologicalSorter, der Nodes benötigt. d.h. Objekt, das sortiert werden soll und seine Abhängigkeiten.
    /// </summary>
    public class Node<T>
    {
        /// <summary>
        /// A node starts with an empty dependency list; dependencies are added to that list
        /// afterwards, since the property has no public setter.
        /// </summary>
        public Node(T subject)
        {
            Subject = subject;
            Dependencies = new List<Node<T>>();
        }
        public T Subject { get; private set; }
        
        /// <summary>
        /// Visited is not reset by this class, so a node reused for a second sort keeps the value
        /// left by the first.
        /// </summary>
        public bool Visited { get; set; }
        
        /// <summary>
        /// Die Abhängigkeiten dieser Node, d.h. alle Nodes, die vor dieser Node aufgelöst werden müssen.
        /// </summary>
        public List<Node<T>> Dependencies { get; private set; }
        public Node<T> Root { get; set; }
    }
}
