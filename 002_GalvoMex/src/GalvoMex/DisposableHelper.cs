/*
 * Tracks live IDisposable objects in a dictionary keyed by reference identity, with one lock
 * guarding it. Register adds an object, Unregister removes it, and calls to both are compiled out
 * unless DEBUG is defined where they are called. On domain unload or process exit, each object
 * still registered has its type name written to debug output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace GalvoMex
{
	public static partial class DisposableHelper
	{
		private const string CONDITIONAL_SYMBOL = "DEBUG";

		private static readonly object _DisposablesLock;

		private static readonly Dictionary<IDisposable,object> _Disposables;

		static DisposableHelper()
		{
			_DisposablesLock = new object();
			// The reference comparer keeps distinct objects separate even when their Equals
			// override says they are equal.
			_Disposables = new Dictionary<IDisposable, object>(new ObjectReferenceEqualityComparer<IDisposable>());
			Install();
		}

		private static void Install()
		{
			AppDomain.CurrentDomain.DomainUnload += OnExit;
			AppDomain.CurrentDomain.ProcessExit += OnExit;
		}

		private static void OnExit(object sender, EventArgs e)
		{
			lock (_DisposablesLock)
			{
				foreach (IDisposable disposable in _Disposables.Keys)
				{
					Debug.WriteLine(string.Format("Object of type {0} was not disposed.", disposable.GetType().FullName));
				}
			}
		}

		[Conditional("DEBUG")]
		public static void Unregister(IDisposable disposable)
		{
			lock (_DisposablesLock)
			{
				// Removing an object that was never registered does nothing.
				_Disposables.Remove(disposable);
			}
		}

		private sealed class ObjectReferenceEqualityComparer<T> : IEqualityComparer<T>
		{
			public bool Equals(T x, T y)
			{
				return (object)x == (object)y;
			}

			public int GetHashCode(T obj)
			{
				if ((object)obj == null)
				{
					throw new ArgumentNullException("obj");
				}
				return obj.GetHashCode();
			}
		}

		[Conditional("DEBUG")]
		public static void Register(IDisposable disposable)
		{
			object disposablesLock = _DisposablesLock;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(disposablesLock, ref lockTaken);
				// Assigning through the indexer means registering the same object twice is
				// harmless, where Add would throw.
				_Disposables[disposable] = null;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(disposablesLock);
				}
			}
		}
	}
}
