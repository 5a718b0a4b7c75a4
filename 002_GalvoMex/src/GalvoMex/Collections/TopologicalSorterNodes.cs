using System.Collections.Generic;

namespace GalvoMex.Collections
{
    public static partial class TopologicalSorter
    {
        public static List<Node<T>> SortNodes<T>(List<Node<T>> nodes, bool reverse = false, bool throwOnError = false)
        {
            List<Node<T>> sortedNodes = new List<Node<T>>();

            foreach (Node<T> n in nodes)
            {
                Visit(n, sortedNodes, n, throwOnError);
            }

            if (reverse)
            {
                sortedNodes.Reverse();
            }

            return sortedNodes;
        }
    }
}
