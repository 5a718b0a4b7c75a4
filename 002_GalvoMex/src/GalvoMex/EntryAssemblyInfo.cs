using System;
using System.Reflection;

namespace GalvoMex
{
    [Obsolete("Use AssemblyInfoFactory to create instances instead.")]
    public static class EntryAssemblyInfo
    {
        #region Instance
        /// <summary>
        /// Singleton - That instance is a facade class that interfaces the entry assembly (the main executable)
        /// </summary>
        public static IAssemblyInfo Instance
        {
            get
            {
                IAssemblyInfo result = _Instance;
                return result;
            }
        }
        private static readonly IAssemblyInfo _Instance = new AssemblyInfo(Assembly.GetEntryAssembly());
        #endregion
    }
}
