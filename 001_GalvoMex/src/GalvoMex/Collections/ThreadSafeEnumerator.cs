using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace GalvoMex.Collections
{
    /// <summary>
    /// Represents an enumerator that will encapsulate another enumerator to protect thread access using a threading locking object.
    /// </summary>
    /// <typeparam name="T">The type of values to be enumerated.</typeparam>
    public class ThreadSafeEnumerator<T> : IEnumerator<T>
    {
        #region Fields

        /// <summary>
        /// All enumeration calls are forwarded to this enumerator while the lock is held.
        /// </summary>
        private readonly IEnumerator<T> _inner;

        /// <summary>
        /// The lock is shared with whoever built this wrapper, so other code that locks on the same
        /// object is blocked while enumeration is in progress.
        /// </summary>
        private readonly object _lock;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThreadSafeEnumerator{T}"/> class, by wrapping another enumerator and assisted in thread safety using the provided synchronization lock.
        /// </summary>
        /// <param name="inner">The inner enumerator that this instance will wrap with thread safety.</param>
        /// <param name="lock">An object that will be used as a lock to coordinate access to the other, wrapped enumerator.</param>
        public ThreadSafeEnumerator(IEnumerator<T> inner, object @lock)
        {
            _inner = inner;
            _lock = @lock;
            // The lock is taken in the constructor and held until Dispose. Creating the wrapper on
            // one thread blocks other threads that lock on the same object. Monitor locks are
            // reentrant, so the owning thread can still enter them.
            Monitor.Enter(_lock);
        }

        #endregion

        #region Methods

        #region IEnumerator<T> Members


        /// <inheritdoc cref="System.Collections.Generic.IEnumerator`1.Current" />
        public T Current
        {
            get
            {
                return _inner.Current;
            }
        }

        #endregion
        #region IDisposable Members

        /// <inheritdoc cref="System.IDisposable.Dispose()" />
        public void Dispose()
        {
            // Dispose must run on the thread that created the enumerator, or Monitor.Exit throws
            // SynchronizationLockException. Calling Dispose twice also throws, because the second
            // Exit finds the lock no longer held.
            Monitor.Exit(_lock);
        }

        #endregion
        #region IEnumerator Members


        /// <inheritdoc cref="System.Collections.IEnumerator.Current" />
        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        /// <inheritdoc cref="System.Collections.IEnumerator.MoveNext()" />
        public bool MoveNext()
        {
            return _inner.MoveNext();
        }

        /// <inheritdoc cref="System.Collections.IEnumerator.Reset()" />
        public void Reset()
        {
            // The reset happens while the lock is still held. Reset support depends on the wrapped
            // enumerator.
            _inner.Reset();
        }

        #endregion

        #endregion
    }
}
