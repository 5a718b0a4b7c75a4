/*
 * Event data carrying one subject plus an AddUnderRoot flag that handlers may set after
 * construction.
 */
using System;

namespace GalvoMex.Collections
{
	public class ParentLessSubjectFoundEventArgs<TSubject>: EventArgs
		where TSubject: class
	{
		public TSubject Subject { get; private set; }

		public bool AddUnderRoot { get; set; }

		internal ParentLessSubjectFoundEventArgs( TSubject subject )
		{
            Subject = subject;
		}
	}
}
