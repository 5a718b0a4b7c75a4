using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace GalvoMex
{
    /// <summary>Represents a registry monitor entry to one registry location, including associated state information.</summary>
    internal class RegMonitorItem : IDisposable
    {
        #region Private constants

        // need some C/C++ constants not available in the .NET Framework Class Library
        private const int KEY_QUERY_VALUE = 0x0001;
        private const int KEY_NOTIFY = 0x0010;
        private const int STANDARD_RIGHTS_READ = 0x00020000;
        private const int KEY_WOW64_64KEY = 0x0100;
        private const int KEY_WOW64_32KEY = 0x0200;

        // also some registry key constants as IntPtr
        private static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        private static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        private static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        private static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
        private static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
        private static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
        private static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));
        #endregion

        #region Dll imports

        /// <summary>Opens a specified (sub)key to a specified registry key with given SAM rights.</summary>
        /// <param name="hKey">An IntPtr for a hive constant like HKEY_LOCAL_MACHINE or similar.</param>
        /// <param name="subKey">The subkey to open (or string.Empty).</param>
        /// <param name="options">The open options given by the user for a virtualised registry.</param>
        /// <param name="samDesired">The desired default SAM key rights for opening the key.</param>
        /// <param name="phkResult">An out parameter receiving the handle of the opened key.</param>
        /// <returns>0 if successful, an error code otherwise.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int samDesired, out IntPtr phkResult);

        /// <summary>Closes an open key that was created/opened with RegCreateEx or RegOpenKeyEx(API).</summary>
        /// <param name="hKey">An IntPtr parameter containing a handle as returned from RegOpenKeyEx.</param>
        /// <returns>0 if OK or an error code otherwise.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);

        /// <summary>Notifies a waiting object of a registry change and returns an error code if the registry operations failed.</summary>
        /// <param name="hKey">An IntPtr with a valid registry key to monitor.</param>
        /// <param name="bWatchSubtree">Wether to monitor just the given key or also all subkeys and free values recursively.</param>
        /// <param name="dwNotifyFilter">An integer (or emnum for C#) containing the usual C/C++ notify filter constants to set the consitions for "pinging".</param>
        /// <param name="hEvent">An event to "ping" in the users thread.</param>
        /// <param name="fAsynchronous">Wether the method shall work in an asynchronous manner.</param>
        /// <returns>0 if successful, an error code otherwise.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, RegChangeNotifyFilter dwNotifyFilter, IntPtr hEvent, bool fAsynchronous);
        #endregion

        #region Public properties

        /// <summary>Returns the current manual reset event to wait for registry monitoring change notifications.</summary>
        public ManualResetEventSlim EventNotify => _eventNotify;

        /// <summary>Gets an integer vaue containing C/C++ flags for registry change monitor notifications.</summary>
        public RegChangeNotifyFilter Filter { get; set; }

        /// <summary>Returns the (sub)subject we're using to monitor a registry area.</summary>
        public RegistryLocation Subject { get; private set; }

        /// <summary>Clears a signalled change notification and re-arms monitoring on the still open key.</summary>
        public void Reset()
        {
            // Only a signalled event re-arms watching. A call with no pending notification leaves
            // the current registration alone, so the same key is never registered twice.
            var isNotified = _eventNotify.IsSet || _eventNotify.WaitHandle.WaitOne(0);
            if (isNotified)
            {
                _eventNotify.Reset();
                if (_openKeyPtr != IntPtr.Zero)
                {
                    // The key stays open between notifications, so re-arming reuses the existing
                    // handle. OpenRegKey then closes the duplicate handle it gets back.
                    StartWatching();
                }
            }
        }
        #endregion

        #region Private fields

        private IntPtr _openKeyPtr = IntPtr.Zero; // we need to fill this from RegOpenKeyEx

        // event to "ping" the caller
        private readonly ManualResetEventSlim _eventNotify = new ManualResetEventSlim(false);

        #endregion

        #region Additional methods

        /// <summary>Initializes this object to contain a registry watcher ready to use.</summary>
        public RegMonitorItem(RegistryLocation subject, RegChangeNotifyFilter filter)
        {
            // Subject is required because its Hive, Key and View are read on every open.
            if (subject == null) throw new ArgumentNullException(nameof(subject));
            Subject = subject;
            // Filter can be changed after construction. The new value takes effect only at the
            // next StartWatching, which happens on Init or on Reset after a notification.
            Filter = filter;
        }

        /// <summary>Starts watching the registry.</summary>
        private void StartWatching()
        {
            try
            {
                if (!OpenRegKey())
                    return;

                // Asynchronous call with an event handle: Windows signals this event on the first
                // matching change, then the registration lapses. Each further change needs a new
                // call, which is what Reset provides. The second argument is true, so the whole
                // subtree below the key is watched.
                var result = RegNotifyChangeKeyValue(_openKeyPtr, true, Filter, _eventNotify.WaitHandle.SafeWaitHandle.DangerousGetHandle(), true);
                // A nonzero return is a Win32 error code. It is wrapped as an exception and passed
                // only to the central handler, so the caller sees no exception and the event
                // simply never fires.
                if (result != 0)
                    throw new Win32Exception(result);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }
        }

        /// <summary>Initializes registry monitoring.</summary>
        public void Init()
        {
            // check to see that we don't have a stray key already
            if (_openKeyPtr == IntPtr.Zero)
            {
                StartWatching();
            }
        }

        /// <summary>Stops watching the registry.</summary>
        public void Stop()
        {
            // Closing the key handle is what ends the pending notification. The event itself is
            // not reset here, so an already signalled state stays visible after Stop.
            CloseRegKey();
        }

        /// <summary>Opens the monitored registry key for further processing.</summary>
        /// <returns>Returns true if successful; false otherwise.</returns>
        private bool OpenRegKey()
        {
            var success = false;
            IntPtr hKey;
            try
            {
                // The rights are added together, which gives the same result as OR here because
                // each constant is a distinct bit: 0x0001 + 0x0010 + 0x00020000 = 0x00020011.
                var fRights = KEY_QUERY_VALUE + KEY_NOTIFY + STANDARD_RIGHTS_READ;

                switch (Subject.View)
                {
                    // Default adds no WOW64 flag, so the process's own bitness decides which
                    // registry view is opened.
                    case RegistryView.Default:
                        break;

                    case RegistryView.Registry32:
                        // Registry32 and Registry64 each add exactly one WOW64 flag, so the two
                        // flags never appear together.
                        fRights |= KEY_WOW64_32KEY;
                        break;

                    case RegistryView.Registry64:
                        fRights |= KEY_WOW64_64KEY;
                        break;
                }

                var result = RegOpenKeyEx(GetPtrToHive(Subject.Hive), Subject.Key, 0, fRights, out hKey);
                if (result == 0)
                {
                    // initialize the returned values
                    if (_openKeyPtr == IntPtr.Zero)
                    {
                        // The handle is stored only after a successful open, so _openKeyPtr is
                        // either zero or a valid open handle.
                        _openKeyPtr = hKey; // fill this only now
                    }
                    else
                    {
                        // A handle is already held, so the fresh one is closed and the stored one
                        // is kept. The caller still gets true, and the notification is registered
                        // on the stored handle.
                        RegCloseKey(hKey); // there is some pending action with an open key
                        hKey = IntPtr.Zero;
                    }

                    success = true;
                }
                else
                {
                    // When the open fails, any previously held handle is dropped as well. Reset
                    // then sees a zero handle and stops re-arming until Init is called again.
                    CloseRegKey();
                    success = false;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return success;
        }

        /// <summary>Tries to close a still open registry key.</summary>
        /// <returns>Always false.</returns>
        private bool CloseRegKey()
        {
            // This always returns false, whether or not a key was actually closed.
            var success = false;

            try
            {
                if (_openKeyPtr != IntPtr.Zero)
                {
                    RegCloseKey(_openKeyPtr);
                    _openKeyPtr = IntPtr.Zero;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return success;
        }

        /// <summary>Converts a registry hive constant to an IntPtr ready to be used for Iteropservices methods.</summary>
        /// <param name="hive">The hive to convert.</param>
        /// <returns>IntPtr containing a handle to hive (or IntPtr.Zero).</returns>
        private IntPtr GetPtrToHive(RegistryHive hive)
        {
            // A hive that is not listed here falls through as IntPtr.Zero. RegOpenKeyEx then
            // fails, and OpenRegKey returns false.
            var result = IntPtr.Zero;
            try
            {
                switch (hive)
                {
                    case RegistryHive.ClassesRoot:
                        result = HKEY_CLASSES_ROOT;
                        break;

                    case RegistryHive.CurrentConfig:
                        result = HKEY_CURRENT_CONFIG;
                        break;

                    case RegistryHive.CurrentUser:
                        result = HKEY_CURRENT_USER;
                        break;

                    case RegistryHive.DynData:
                        result = HKEY_DYN_DATA;
                        break;

                    case RegistryHive.LocalMachine:
                        result = HKEY_LOCAL_MACHINE;
                        break;

                    case RegistryHive.PerformanceData:
                        result = HKEY_PERFORMANCE_DATA;
                        break;

                    case RegistryHive.Users:
                        result = HKEY_USERS;
                        break;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return result;
        }
        #endregion

        #region IDisposable Members

        /// <summary>Closes the registry key.</summary>
        public void Dispose()
        {
            // Dispose only closes the key. The ManualResetEventSlim in _eventNotify is left as it
            // is.
            CloseRegKey();
        }
        #endregion
    }
}
