using System.Collections.Generic;

namespace GalvoMex.Collections
{
    /// <summary>
    /// Both methods only forward to TopologicalSorter; reverse and throwOnError default to false,
    /// so a plain call requests neither reversed order nor an exception.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Sortiert die Liste <paramref name="subjects"/> topologisch basierend auf den ihr zugrundeliegenden Abhängigkeiten.
        /// </summary>
        /// <returns>Die sortierte Liste.</returns>
        public static List<IDependency<T>> SortTopologically<T>(this List<IDependency<T>> subjects, bool reverse = false, bool throwOnError = false) =>
            TopologicalSorter.Sort(subjects, reverse, throwOnError);
        
        /// <summary>
        /// Sortiert die Liste <paramref name="nodes"/> topologisch basierend auf den ihr zugrundeliegenden Abhängigkeiten.
        /// Die Abhängigkeiten der Elemente eines Node sind bereits in den Nodes gespeichert.
        /// </summary>
        /// <returns>Die sortierte Liste.</returns>
        public static List<Node<T>> SortNodesTopologically<T>(this List<Node<T>> nodes, bool reverse = false, bool throwOnError = false) =>
            TopologicalSorter.SortNodes(nodes, reverse, throwOnError);
    }
}
