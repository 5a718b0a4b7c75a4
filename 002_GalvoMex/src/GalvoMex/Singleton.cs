#region Using

using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

#endregion

namespace GalvoMex
{
    /// <summary>
    /// Makes any class singleton
    /// </summary>
    /// <typeparam name="T">Type of the class to make singleton</typeparam>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Utility features for singleton")]
    public abstract class Singleton<T>
        where T : class
    {
        #region Static Fields

        /// <summary>
        /// An instance of the <see cref="T:GalvoMex.Singleton`1" />.
        /// </summary>
        private static System.Lazy<T> _Lazy = new System.Lazy<T>(ObjectFactory);

        #endregion

        #region Static Properties

        /// <summary>
        /// Gets an instance.
        /// </summary>
        /// <value>
        /// Instance.
        /// </value>
        public static T Instance
        {
            get
            {
                // Lazy<T> with a factory and no mode uses ExecutionAndPublication, so concurrent
                // first callers all get one object and the factory runs once.
                return _Lazy.Value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the instance is already created.
        /// </summary>
        /// <value>
        /// <c>true</c> if the instance is already created; otherwise, <c>false</c>.
        /// </value>
        public static bool IsInstanceCreated
        {
            get
            {
                // Stays false if the factory threw; Lazy caches that exception, and every later
                // Instance read rethrows it until Reset replaces the Lazy.
                return _Lazy.IsValueCreated;
            }
        }
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Singleton{T}"/> class.
        /// </summary>
        protected Singleton()
        {
        }

        #endregion

        #region Static methods
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>Singleton instance</returns>
        public static T GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Resets the instance. Mostly to be used for tests.
        /// </summary>
        public static void Reset()
        {
            // When the factory failed, IsValueCreated is false, so no reset happens and the cached
            // exception stays in place.
            if (_Lazy.IsValueCreated == true)
            {
                // Reset the state when a new access request is made
                Singleton<T>._Lazy = new System.Lazy<T>(ObjectFactory);
            }
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Creates singleton instance of the parameterized type
        /// </summary>
        /// <returns>Instance of the parameterized type</returns>
        private static T ObjectFactory()
        {
            try
            {
                var type = typeof(T);
                // Only non-public instance constructors are searched, so a type whose sole
                // parameterless constructor is public fails here even though it could be built.
                var constructorInfo = type.GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

                var nothingPassed = constructorInfo != null;
                if (nothingPassed)
                {
                    // Invoke wraps any exception thrown by the constructor in
                    // TargetInvocationException.
                    var instance = (T)constructorInfo.Invoke(null);
                    return instance;
                }

                throw new InvalidOperationException(string.Format(
                                                    "Type {0} does not have a private parameterless constructor. Make the constructor private and try again.", 
                                                    type));
            }
            catch (Exception e)
            {
                // The handler is called first, then the same exception is rethrown with its stack
                // trace kept, so Lazy caches it.
                ExceptionHandler.HandleException(e);
                throw;
            }
        }

        #endregion
    }
}
