/*
 * Passes a subject with no parent to event handlers, which set AddUnderRoot to ask for it to be
 * attached beneath the root.
 */
using System;

namespace GalvoMex.Collections {
	public class ParentLessSubjectFoundEventArgs<TSubject>:EventArgs  where TSubject : class {
		
		public TSubject Subject { get; private set; }
		
		public bool AddUnderRoot { get; set; }

		internal ParentLessSubjectFoundEventArgs(TSubject subject) {
			Subject = subject;
		}
	}
}
