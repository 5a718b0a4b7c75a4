/*
 * Gives one lazily built T per closed generic type through ObjectFactory, using Lazy's default
 * thread-safe mode. Reset lets the next access build a fresh instance.
 */
using System;

namespace GalvoMex
{
    public abstract partial class Singleton<T>
        where T : class
    {
        private static Lazy<T> _Lazy = new Lazy<T>(ObjectFactory);

        public static T Instance
        {
            get
            {
                return _Lazy.Value;
            }
        }

        public static bool IsInstanceCreated
        {
            get
            {
                return _Lazy.IsValueCreated;
            }
        }

        protected Singleton()
        {
        }

        public static T GetInstance()
        {
            return Instance;
        }

        public static void Reset()
        {
            // The field is replaced only after a value exists. References already handed out keep
            // pointing at the old object.
            if (_Lazy.IsValueCreated)
            {
                _Lazy = new Lazy<T>(ObjectFactory);
            }
        }
    }
}
