/*
 * Builds a graph of Node wrappers around IDependency items, resolving each declared dependency
 * through IdentifiesDependency, then orders the nodes and unwraps their subjects. Sort runs these
 * stages in a fixed order: create nodes, sort them, extract subjects. Visit walks the graph
 * depth-first, marking nodes Visited and tagging each with the root of its walk. Unresolved
 * dependencies and detected cycles either throw InvalidOperationException or are traced as
 * warnings, depending on throwOnError.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvoMex.Collections
{
    public static partial class TopologicalSorter
	{
        static TopologicalSorter()
		{
            Tracer.AddCategoryAssociation(typeof(TopologicalSorter), "Collection sorting");
		}
        public static List<IDependency<T>> Sort<T>(IEnumerable<IDependency<T>> subjects, bool reverse = false, bool throwOnError = false)
		{
			List<Node<IDependency<T>>> nodes = CreateNodes(subjects, throwOnError);

            List<Node<IDependency<T>>> sortedNodes = SortNodes(nodes, reverse, throwOnError);

			List<IDependency<T>> sortedSubjects = ExtractSubjects(sortedNodes);

			return sortedSubjects;
		}

        private static List<Node<IDependency<T>>> CreateNodes<T>(IEnumerable<IDependency<T>> subjects, bool throwOnError)
		{
			// Every subject gets its node before any dependency is resolved, so a subject can
			// depend on one listed after it.
			List<Node<IDependency<T>>> nodes = ( from s in subjects select new Node<IDependency<T>>(s) ).ToList();

			foreach (Node<IDependency<T>> n in nodes) {
                foreach ( T dep in n.Subject.Dependencies ) {

                    // Each dependency is a linear scan over all nodes; if several subjects
                    // identify dep, only the first match is linked.
                    Node<IDependency<T>> dependency = nodes.FirstOrDefault( ds => ds.Subject.IdentifiesDependency(dep) );

                    bool validDependency = dependency != null;

                    string warning = String.Empty;

                    bool shouldThrow = throwOnError;

					if (validDependency == true) n.Dependencies.Add(dependency);
					else {
                        warning = String.Format(ey.acf(4830), dep, n);

                        if (shouldThrow == true) throw new InvalidOperationException(warning + ey.acf(65343));
                        else Tracer.TraceWarning(warning + ey.acf(4808));
					}
				}
			}

			return nodes;
		}

		public static List<T> ExtractSubjects<T>(List<Node<T>> nodes)
		{
			List<T> subjects = ( from n in nodes select n.Subject ).ToList();

			return subjects;
		}

		private static bool Visit<T>(Node<T> n, List<Node<T>> list, Node<T> root, bool throwOnError)
		{
			bool hasCircularDependency = n.Visited;

			if (hasCircularDependency == false) {
                n.Visited = true;
                // Root records which walk claimed this node, so a later revisit can tell a cycle
                // from a node reached earlier from another root.
                n.Root = root;

                foreach ( Node<T> d in n.Dependencies ) {
                    bool visitSuccess = Visit( d, list, root, throwOnError );
                    // A failed visit is reported only when the current node is not itself the
                    // root.
                    bool dependsOnRoot = visitSuccess == false && n != root;

                    string warning = String.Empty;

                    bool shouldThrow = throwOnError;

            		if (dependsOnRoot == true) {
                        warning = String.Format(ey.acf(4753), n.Subject, d.Subject);

                        if (shouldThrow == true) throw new InvalidOperationException(warning);
                        else Tracer.TraceWarning(warning);
                    }
                }

				// Post-order append: a node enters list only after all its dependencies were
				// visited, so outside cycles each dependency precedes its dependent.
				list.Add(n);

				return true;
			}

			// Reached an already visited node: true when it was visited under a different root or is
			// already finished, false when it is still open on the current walk, which signals a cycle.
			return n.Root != root || list.Contains(n);
		}
    }
}
