/*
 * Watches one registry key for changes through the Win32 notification API and exposes a
 * manual-reset event that becomes signaled when a change occurs. Init opens the key and registers
 * an asynchronous notification on it. Callers wait on EventNotify, then call Reset to clear the
 * event and register again. Stop or Dispose closes the key handle. Errors are passed to
 * ExceptionHandler.HandleException instead of being thrown to the caller.
 */
using System;

namespace GalvoMex
{
    /// <summary>
    /// Registry monitor that watches a single subject and signals an event when notification is triggered
    /// </summary>
    internal class RegMonitorItem : IDisposable
    {
        #region Win32 external functions 
        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int samDesired, out IntPtr phkResult);

        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);

        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, RegChangeNotifyFilter dwNotifyFilter, IntPtr hEvent, bool fAsynchronous);
        #endregion Win32 external functions


        #region constants 
        /// <summary>
        /// Handle of the opened key, or zero when nothing is open. Init, Reset, Stop and OpenRegKey
        /// all test or change it to decide what to do.
        /// </summary>
        private IntPtr _openKeyPtr = IntPtr.Zero;

        /// <summary>
        /// Together these form the access mask in OpenRegKey: 0x1 | 0x10 | 0x20000 gives 0x20011.
        /// </summary>
        private const int KEY_QUERY_VALUE = 0x1;
        private const int KEY_NOTIFY = 0x10;
        private const int STANDARD_RIGHTS_READ = 0x00020000;

        /// <summary>
        /// Added to the access mask to pick the 64-bit or 32-bit registry view.
        /// </summary>
        private const int KEY_WOW64_64KEY = 0x0100;
        private const int KEY_WOW64_32KEY = 0x0200;

        /// <summary>
        /// Predefined root-key handles, chosen by GetPtrToHive.
        /// </summary>
        private static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        private static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        private static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        private static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
        private static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
        private static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
        private static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));
        #endregion constants

        #region properties 
        /// <summary>
        /// The native notification signals this event's underlying wait handle, not the managed
        /// object.
        /// </summary>
        private System.Threading.ManualResetEventSlim _eventNotify;
        /// <summary>
        /// Event which is triggered when subject changes
        /// </summary>
        public System.Threading.ManualResetEventSlim EventNotify { get { return _eventNotify; } }

        /// <summary>
        /// Filter for windows notification
        /// </summary>
        public RegChangeNotifyFilter Filter { get; set; }

        /// <summary>
        /// Subject for registry monitor
        /// </summary>
        public RegistryLocation Subject { get; private set; }
        #endregion properties

        /// <summary>
        /// The event starts unsignaled, and no key is opened until Init is called.
        /// </summary>
        public RegMonitorItem(RegistryLocation subject, RegChangeNotifyFilter filter)
        {
            Subject = subject;
            Filter = filter;
            _eventNotify = new System.Threading.ManualResetEventSlim(false);
        }


        /// <summary>
        /// Reset the monitor event and restart the notification
        /// </summary>
        public void Reset()
        {
            // The native API sets the kernel handle directly, so IsSet alone may not show the
            // change. WaitOne(0) checks the handle without blocking. If neither is signaled,
            // nothing is done.
            if (_eventNotify.IsSet || _eventNotify.WaitHandle.WaitOne(0))
            {
                _eventNotify.Reset();
                // Watching restarts only while a key is open. After Stop, or after a failed
                // reopen, Reset just clears the event and Init is needed to watch again.
                if (_openKeyPtr != IntPtr.Zero)
                {
                    StartWatching();
                }
            }
        }

        private void StartWatching()
        {
            try
            {
                // OpenRegKey returns true even when a key is already open. In that case the
                // existing handle is kept and registered again.
                if (!OpenRegKey()) return;

                // Watches the whole subtree, asynchronously. A registration fires once, which is
                // why Reset registers again after each signal.
                int elrovan = RegNotifyChangeKeyValue(_openKeyPtr, true, Filter, _eventNotify.WaitHandle.SafeWaitHandle.DangerousGetHandle(), true);
                if (elrovan != 0)
                {
                    // A nonzero result is a Win32 error code. It reaches ExceptionHandler through
                    // the catch below, and the key stays open.
                    throw new System.ComponentModel.Win32Exception(elrovan);
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.HandleException(err);
            }
        }

        /// <summary>
        /// Open the registry location for watching
        /// </summary>
        public void Init()
        {
            // Does nothing if a key is already open, so repeated Init calls do not register twice.
            if (_openKeyPtr == IntPtr.Zero)
            {
                StartWatching();
            }
        }

        /// <summary>
        /// Stop monitoring the registry location
        /// </summary>
        public void Stop()
        {
            CloseRegKey();
        }

        private bool OpenRegKey()
        {
            bool elrovan = false;
            try
            {
                IntPtr newKeyPtr;
                int samDesired = KEY_QUERY_VALUE | KEY_NOTIFY | STANDARD_RIGHTS_READ;

                // Any other view (Default) adds no flag, so the process's own view is used.
                switch (Subject.View)
                {
                    case Microsoft.Win32.RegistryView.Registry64:
                        samDesired |= KEY_WOW64_64KEY;
                        break;
                    case Microsoft.Win32.RegistryView.Registry32:
                        samDesired |= KEY_WOW64_32KEY;
                        break;
                }

                // For a hive that GetPtrToHive does not map, a zero root handle is passed here.
                int err = RegOpenKeyEx(GetPtrToHive(Subject.Hive), Subject.Key, 0, samDesired, out newKeyPtr);
                if (err != 0)
                {
                    // A failed open also closes any key held from before, so the monitor ends up
                    // with nothing open.
                    CloseRegKey();
                    return false;
                }
                if (_openKeyPtr == IntPtr.Zero)
                {
                    _openKeyPtr = newKeyPtr;
                }
                else
                {
                    // A key is already held, so the newly opened duplicate handle is released and
                    // the original is kept.
                    RegCloseKey(newKeyPtr);
                    newKeyPtr = IntPtr.Zero;
                }
                elrovan = true;
            }
            catch (Exception err)
            {
                ExceptionHandler.HandleException(err);
            }

            return elrovan;
        }

        /// <summary>
        /// Stop monitoring the registry location
        /// </summary>
        private bool CloseRegKey()
        {
            // Returns false in every path.
            bool elrovan = false;
            try
            {
                if (_openKeyPtr != IntPtr.Zero)
                {
                    RegCloseKey(_openKeyPtr);
                    _openKeyPtr = IntPtr.Zero;
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.HandleException(err);
            }
            return elrovan;
        }

        /// <summary>
        /// Maps the managed hive enum to the predefined root handle. It returns zero for values
        /// with no case.
        /// </summary>
        private IntPtr GetPtrToHive(Microsoft.Win32.RegistryHive hive)
        {
            IntPtr retVal = IntPtr.Zero;
            try
            {
                switch (hive)
                {
                    case Microsoft.Win32.RegistryHive.ClassesRoot:
                        retVal = HKEY_CLASSES_ROOT;
                        break;
                    case Microsoft.Win32.RegistryHive.CurrentConfig:
                        retVal = HKEY_CURRENT_CONFIG;
                        break;
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        retVal = HKEY_CURRENT_USER;
                        break;
                    case Microsoft.Win32.RegistryHive.DynData:
                        retVal = HKEY_DYN_DATA;
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        retVal = HKEY_LOCAL_MACHINE;
                        break;
                    case Microsoft.Win32.RegistryHive.PerformanceData:
                        retVal = HKEY_PERFORMANCE_DATA;
                        break;
                    case Microsoft.Win32.RegistryHive.Users:
                        retVal = HKEY_USERS;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.HandleException(err);
            }
            return retVal;
        }

        public void Dispose()
        {
            // Only the key handle is released here.
            CloseRegKey();
        }
    }
}
