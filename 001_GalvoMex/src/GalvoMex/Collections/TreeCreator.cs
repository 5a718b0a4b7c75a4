/*
 * Assembles subjects into a tree from each subject's own key and parent key. The public overloads
 * key the subjects into a dictionary and pass it on. The private recursive CreateTree builds one
 * node per subject and creates the parent first. It caches nodes by key in a shared working list
 * and attaches each node under its parent. Subjects whose parent is missing or would close a cycle
 * raise ParentLessSubjectFound, and its handler decides whether they go under the root node.
 */
using System;
using System.Collections.Generic;

namespace GalvoMex.Collections {
	public partial class TreeCreator<TSubject, TSubjectKey> where TSubject : class {
		/// <summary>
		/// Runs once for each closed generic type and registers that type with its tracing
		/// category.
		/// </summary>
		static TreeCreator() {
			Tracer.AddCategoryAssociation(typeof(TreeCreator<TSubject, TSubjectKey>), "Collections support");
		}

		public event EventHandler<ParentLessSubjectFoundEventArgs<TSubject>> ParentLessSubjectFound;

		public ComplexTreeNode<TSubject> CreateTree(IEnumerable<TSubject> subjects, IRelationalKeyProvider<TSubject, TSubjectKey> keyProvider) {
			Dictionary<TSubjectKey, ComplexTreeNode<TSubject>> nodeList;
			ComplexTreeNode<TSubject> result = CreateTree(subjects, keyProvider, out nodeList);
			return result;
		}

		public ComplexTreeNode<TSubject> CreateTree(IEnumerable<TSubject> subjects, IRelationalKeyProvider<TSubject, TSubjectKey> keyProvider, out Dictionary<TSubjectKey, ComplexTreeNode<TSubject>> nodeList) {
			Dictionary<TSubjectKey, TSubject> subjectIdList = new Dictionary<TSubjectKey, TSubject>();
			foreach (TSubject subject in subjects) {
				// Assigning through the indexer means a later subject with an already seen key
				// replaces the earlier one.
				subjectIdList[keyProvider.GetKeyValueFor(subject)] = subject;
			}
			ComplexTreeNode<TSubject> result = CreateTree(subjectIdList, keyProvider, out nodeList);
			return result;
		}

		public ComplexTreeNode<TSubject> CreateTree(IDictionary<TSubjectKey, TSubject> subjects, IRelationalKeyProvider<TSubject, TSubjectKey> keyProvider) {
			Dictionary<TSubjectKey, ComplexTreeNode<TSubject>> nodeList;
			ComplexTreeNode<TSubject> result = CreateTree(subjects, keyProvider, out nodeList);
			return result;
		}

		private ComplexTreeNode<TSubject> CreateTree(Dictionary<TSubjectKey, ComplexTreeNode<TSubject>> workingList, TSubject baseObject, IRelationalKeyProvider<TSubject, TSubjectKey> keyProvider, IDictionary<TSubjectKey, TSubject> collection) {
			TSubjectKey key = keyProvider.GetKeyValueFor(baseObject);

			ComplexTreeNode<TSubject> result;
			ComplexTreeNode<TSubject> node;
			if (!workingList.TryGetValue(key, out node)) {
				node = new ComplexTreeNode<TSubject>(baseObject);
				{
					// The node is cached before its parent chain is followed, so a chain that
					// loops back to it finds it here and stops recursing.
					workingList.Add(key, node);
					TSubjectKey parentId = keyProvider.GetParentKeyValueFor(baseObject);
					bool hasParent = workingList.TryGetValue(parentId, out result);
					if (!hasParent) {
						TSubject parentInputData;
						bool hasParentRecord = collection.TryGetValue(parentId, out parentInputData);
						if (hasParentRecord) {
							// Recursion builds the parent and its own ancestors first, then
							// returns the parent node to attach to.
							result = CreateTree(workingList, parentInputData, keyProvider, collection);
						} else {
							Tracer.TraceWarning("Parent with ID {0} of node with key {1} could not be found in collection.", parentId, key);
						}
					}
					// found data that created cyclic dependency => ignore reported parent, follow up all way down until reaching root
					if (SettingNodeAsParentWouldCreateCycle(result, node)) {
						result = null;
					}

					if (result == null) {
						// AddUnderRoot starts false, so without a handler that sets it the node
						// stays detached.
						ParentLessSubjectFoundEventArgs<TSubject> ea = new ParentLessSubjectFoundEventArgs<TSubject>(node.Subject) { AddUnderRoot = false };
						EventHandler<ParentLessSubjectFoundEventArgs<TSubject>> handler = ParentLessSubjectFound;
						bool eventHandled = handler != null;
						if (eventHandled) {handler(this, ea);}
						if (ea.AddUnderRoot) {
							// The root key must already be in the working list, or the Dictionary
							// indexer throws KeyNotFoundException.
							result = workingList[keyProvider.GetRootKey()];
						}
					}

					if (result != null) {
						result.Children.Add(node);
					}
				}
			}

			// Callers get this subject's node whether it was just created or already cached; a
			// cached node is not linked again.
			result = node;

			return result;
		}
	}
}
