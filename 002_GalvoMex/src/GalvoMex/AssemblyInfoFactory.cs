/*
 * Wraps an assembly found by reflection (entry, executing, calling or given) in an IAssemblyInfo.
 * Only the entry-assembly wrapper is cached, in a static field filled on first success; until then
 * each call retries the lookup and falls back to a new executing-assembly wrapper.
 */
using System.Reflection;

namespace GalvoMex
{
    public static class AssemblyInfoFactory
    {
        #region Methods
        public static IAssemblyInfo ForEntryAssembly()
        {
            Assembly entryAssembly = default(Assembly); bool isActualEntryAssembly = default(bool);
            if (_ForEntryAssembly == null)
            {
                bool actualEntryAssemblyIsNull = true;
                // The break means the body runs once per call, so a missing entry assembly is
                // looked up again on the next call.
                while(actualEntryAssemblyIsNull)
                {
                    entryAssembly = Assembly.GetEntryAssembly();
                    isActualEntryAssembly = entryAssembly != null;

                    if (isActualEntryAssembly)
                    {
                        _ForEntryAssembly = new AssemblyInfo(entryAssembly);
                    }
                    else
                    {
                        actualEntryAssemblyIsNull = false;
                    }
                    break;
                }
            }

            // With no entry assembly cached, a fresh wrapper is built on every call.
            IAssemblyInfo result = (_ForEntryAssembly == null ? ForExecutingAssembly() : _ForEntryAssembly);
            return result;
        }

        public static IAssemblyInfo ForExecutingAssembly()
        {
            // Called here, GetExecutingAssembly yields the assembly that contains this factory.
            IAssemblyInfo result = new AssemblyInfo(Assembly.GetExecutingAssembly());
            return result;
        }

        public static IAssemblyInfo ForCallingAssembly()
        {
            IAssemblyInfo result = new AssemblyInfo(Assembly.GetCallingAssembly());
            return result;
        }

        public static IAssemblyInfo ForAssembly(Assembly assembly)
        {
            IAssemblyInfo result = new AssemblyInfo(assembly);
            return result;
        }
        #endregion

        #region Fields
        /// <summary>
        /// Stays null until an entry assembly is found.
        /// </summary>
        private static AssemblyInfo _ForEntryAssembly;
        #endregion
    }
}
