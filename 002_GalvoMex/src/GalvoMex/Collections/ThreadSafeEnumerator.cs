using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace GalvoMex.Collections {
    /// <summary>
    /// Thread safe enumeration class.
    /// </summary>
    public class ThreadSafeEnumerator<T> : IEnumerator<T>, IEnumerator {
        #region Fields

        private readonly IEnumerator<T> _inner;
        private readonly object _lock;

        #endregion

        /// <summary>
        /// Meant to be created by the collection's GetEnumerator with the same lock object its
        /// writers use, so walking and writing cannot overlap.
        /// </summary>
        public ThreadSafeEnumerator(IEnumerator<T> inner, object @lock) {
            _inner = inner;
            _lock = @lock;
            // The lock is taken here and held until Dispose, so the whole walk runs under it; a
            // foreach loop disposes the enumerator even when it exits early or throws.
            Monitor.Enter(_lock);
        }

        #region IEnumerator<T> Members

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns>
        /// true if the enumerator was successfully advanced to the next element; false if
        /// the enumerator has passed the end of the collection.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">
        /// The collection was modified after the enumerator was created.
        /// </exception>
        public bool MoveNext() {
            // No locking per call, because the lock is already held from construction onward.
            return _inner.MoveNext();
        }
        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element in the
        /// collection.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">
        /// The collection was modified after the enumerator was created.
        /// </exception>
        public void Reset() {
            _inner.Reset();
        }

        /// <summary>
        /// Gets the element in the collection at the current position of the enumerator.
        /// </summary>
        /// <returns>
        /// The element in the collection at the current position of the enumerator.
        /// </returns>
        public T Current {
            get { return _inner.Current; }
        }

        object IEnumerator.Current {
            get { return Current; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the lock on the collection.
        /// </summary>
        public void Dispose() {
            // Must run on the thread that ran the constructor, since a Monitor lock belongs to the
            // thread that entered it. Each enumerator must be disposed exactly once, because every
            // Exit has to match the single Enter.
            Monitor.Exit(_lock);
        }

        #endregion
    }
}
