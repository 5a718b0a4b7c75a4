/*
 * Keeps a lock-guarded set of disposable objects, compared by reference, that callers add through
 * Register and remove through Unregister. Both calls carry the Conditional attribute, so they are
 * compiled away at call sites built without the DEBUG symbol. The static constructor hooks OnExit
 * to the current domain's unload and process-exit events before any member is first used.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace GalvoMex
{
    public static partial class DisposableHelper
    {
        private const string CONDITIONAL_SYMBOL = "DEBUG";

        private static readonly object _DisposablesLock = new object();

        /// <summary>
        /// The values are never read, so the dictionary works as a set; the comparer keeps distinct
        /// objects that are Equals to each other as separate entries.
        /// </summary>
        private static readonly Dictionary<System.IDisposable, object> _Disposables = new Dictionary<System.IDisposable, object>(new ObjectReferenceEqualityComparer<System.IDisposable>());

        static DisposableHelper()
        {
            Install();
        }

        private sealed class ObjectReferenceEqualityComparer<T> : IEqualityComparer<T>
        {
            public bool Equals(T x, T y)
            {
                return ((object)x) == ((object)y);
            }

            public int GetHashCode(T obj)
            {
                // Hashing uses the object's own GetHashCode, and a null key throws.
                return (((object)obj) != null) ? obj.GetHashCode() : throw new System.ArgumentNullException(nameof(obj));
            }
        }

        private static void Install()
        {
            var domain = System.AppDomain.CurrentDomain;
            domain.DomainUnload += OnExit;
            domain.ProcessExit += OnExit;
        }

        [Conditional(CONDITIONAL_SYMBOL)]
        public static void Register(System.IDisposable disposable)
        {
            lock (_DisposablesLock)
            {
                // Indexer assignment makes registering the same object twice harmless.
                _Disposables[disposable] = null;
            }
        }

        [Conditional(CONDITIONAL_SYMBOL)]
        public static void Unregister(System.IDisposable disposable)
        {
            lock (_DisposablesLock)
            {
                _Disposables.Remove(disposable);
            }
        }
    }
}
