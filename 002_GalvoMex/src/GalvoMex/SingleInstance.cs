using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.Threading;
using System.Windows.Forms;

namespace GalvoMex
{
    /// <summary>
    /// This class allows other instances of this application to retrieve the first opened instance
    /// </summary>
    public static class SingleInstance
    {
        #region Fields
        // ReSharper disable InconsistentNaming
        // ReSharper disable MemberCanBePrivate.Local
        private static Mutex _singleInstanceMutex;
        /// <summary>
        /// Stays false until set, so any code reading it before that treats this process as not the
        /// first instance.
        /// </summary>
        private static bool _isFirstInstance;
        // ReSharper enable MemberCanBePrivate.Local
        // ReSharper enable InconsistentNaming
        #endregion
    }
}
