using System.Collections.Generic;

namespace GalvoMex.Collections
{
    /// <summary>
    /// Contains extension methods specific to sorting.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Sorts a <see cref="List{IDependency}"/> instance by its dependencies.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of the subject.</typeparam>
        /// <param name="subjects">A <see cref="List{IDependency}"/> to sort.</param>
        /// <param name="reverse">Indicates whether or not to reverse the sort order.</param>
        /// <param name="throwOnError">Indicates whether or not to throw an exception when a circular dependency is detected.</param>
        public static List<IDependency<T>> SortTopologically<T>(this List<IDependency<T>> subjects,
            bool reverse = false, bool throwOnError = false)
        {
            // Sorting is delegated to TopologicalSorter.Sort; this overload only gives it
            // extension-method syntax with the same defaults of no reversal and no throwing on
            // cycles.
            return TopologicalSorter.Sort<T>(subjects, reverse, throwOnError);
        }

        /// <summary>
        /// Sorts a <see cref="List{Node}"/> instance by its dependencies.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of the subject.</typeparam>
        /// <param name="nodes">A <see cref="List{Node}"/> to sort.</param>
        /// <param name="reverse">Indicates whether or not to reverse the sort order.</param>
        /// <param name="throwOnError">Indicates whether or not to throw an exception when a circular dependency is detected.</param>
        public static List<Node<T>> SortNodesTopologically<T>(this List<Node<T>> nodes,
            bool reverse = false, bool throwOnError = false)
        {
            // Hands the node list straight to TopologicalSorter.SortNodes with the given reverse
            // and throwOnError flags, so ordering and cycle handling come entirely from that
            // method.
            return TopologicalSorter.SortNodes<T>(nodes, reverse, throwOnError);
        }
    }
}
