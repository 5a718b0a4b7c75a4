/*
 * Orders dependency subjects so that each one follows what it depends on. CreateNodes wraps every
 * subject in a node and links it to the nodes its dependencies identify. Visit walks those links
 * depth-first and appends each node to a shared list after its dependencies, using the node's
 * Visited and Root markers to detect cycles. ExtractSubjects maps the ordered nodes back to
 * subjects. Missing dependencies and cycles are traced as warnings, and they throw only when
 * throwOnError is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvoMex.Collections {
    public static class TopologicalSorter {
        static TopologicalSorter() {
            Tracer.AddCategoryAssociation(typeof(TopologicalSorter), "Dependency handling");
        }
        private static List<Node<IDependency<T>>> CreateNodes<T>(IEnumerable<IDependency<T>> subjects, bool throwOnError) {
            List<Node<IDependency<T>>> nodes = subjects.Select(s => new Node<IDependency<T>>(s)).ToList();
            foreach (Node<IDependency<T>> n in nodes) {
                foreach (T dep in n.Subject.Dependencies) {
                    // The first matching node wins, so a dependency identified by several subjects
                    // links only to the earliest one.
                    Node<IDependency<T>> foundNode = nodes.FirstOrDefault(ds => ds.Subject.IdentifiesDependency(dep));
                    bool isNotFound = foundNode == null;
                    if (isNotFound) {
                        string warning = String.Format("Dependency {0} was listed, but could not be found in subjects list while creating nodes for {1}.", dep, n);
                        Tracer.TraceWarning(warning + " The dependency is ignored.");
                        if (throwOnError) {throw new InvalidOperationException(warning + " Please fix your dependency data.");}
                        // Without throwOnError the unresolved dependency is skipped and the node
                        // keeps its other links.
                        continue;
                    }
                    n.Dependencies.Add(foundNode);
                }
            }
            return nodes;
        }

        public static List<T> ExtractSubjects<T>(List<Node<T>> nodes) {
            List<T> subjectsList = nodes.Select(n => n.Subject).ToList();
            return subjectsList;
        }

        static bool Visit<T>(Node<T> n, List<Node<T>> list, Node<T> root, bool throwOnError) {
            bool visited = n.Visited;
            bool result;
            {
                // A node seen again returns false only if it is reached under the same root and is
                // not yet listed, which means its own visit is still in progress. Example: root A
                // needs B and B needs A; B's visit reaches A, which is marked but unlisted, gets
                // false and warns.
                if (visited) {
                    // prevent infinite recursion, if nodes build a closed dependency circle (mutually dependant nodes).
                    result = n.Root != root || list.Contains(n);
                } else {
                    n.Visited = true;
                    // begin visiting from a new root node each time. 
                    n.Root = root;
                    foreach (Node<T> dependency in n.Dependencies) {
                        bool subTreeHasCycle = !Visit(dependency, list, root, throwOnError) && n != root;
                        if (subTreeHasCycle) {
                            const string warningText = "It seems your dependencies produce a cyclic closed directed graph and the depth-first search starting from a random root node loops over the deep dependency tree. A topological sort is not possible here and the algorithm will abort. Nodes '{0}' and '{1}' probably are important links in the data set. Please fix your dependencies.";
                            string warning = String.Format(warningText, n.Subject, dependency.Subject);
                            Tracer.TraceWarning(warning);
                            if (throwOnError) {throw new InvalidOperationException(warning);}
                        }
                    }
                    // Appending after the loop puts dependencies first, so in the example the list
                    // becomes B, then A.
                    list.Add(n);
                    result = true;
                }
            }
            return result;
        }
    }
}
