using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace GalvoMex
{
    public partial class RegistryMonitor : IDisposable
    {
        #region Thread lock
        readonly object _threadLock;
        #endregion

        #region Thread variables and flags

        Thread _thread;
        bool _disposed;

        readonly ManualResetEventSlim _eventReInit;
        readonly ManualResetEventSlim _eventTerminate;

        #endregion

        #region Private members

        RegChangeNotifyFilter _defaultFilter;

        /// <summary>
        /// Keyed by the unique ID string, shared between callers and the monitor thread, hence the
        /// concurrent dictionary.
        /// </summary>
        ConcurrentDictionary<string, RegMonitorItem> _monitorList;

        #endregion

        public RegistryMonitor(RegistryView view, string fullRegistryKey)
        {
            _threadLock = new object();
            _eventReInit = new ManualResetEventSlim(false);
            _eventTerminate = new ManualResetEventSlim(false);
            _monitorList = new ConcurrentDictionary<string, RegMonitorItem>();
            _defaultFilter = RegChangeNotifyFilter.Key | RegChangeNotifyFilter.Value;

            RegisterKeyToMonitor(fullRegistryKey, view);
        }

        #region Events

        public event EventHandler<RegistryChangedEventArgs> RegistryChanged;

        protected void OnRegChanged(RegistryLocation changedItem)
        {
            // Raised from the monitor thread; where handlers run depends on EventOperations.
            EventOperations.InvokeOnCallerThread(RegistryChanged, this, new RegistryChangedEventArgs { ChangedItem = changedItem });
        }

        #endregion
        
        #region Public Members

        /// <summary>
        /// True from the moment a thread is created; it does not show whether the loop is still
        /// running.
        /// </summary>
        public bool IsMonitoring => _thread != null;

        private RegChangeNotifyFilter DefaultChangeNotifyFilter { get => _defaultFilter; set => _defaultFilter = value; }

        #endregion
        
        #region RegisterKeyToMonitor

        /// <summary>
        /// Registers a key to monitor using the current value of <see cref="DefaultChangeNotifyFilter"/>
        /// </summary>
        /// <param name="fullRegistryKey">A complete key, such as: "HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services"</param>
        public void RegisterKeyToMonitor(string fullRegistryKey)
        {
            // Uses the filter value at the time of the call; changing the default later does not
            // alter keys already registered.
            RegisterKeyToMonitor(fullRegistryKey, _defaultFilter);
        }

        /// <summary>
        /// Registers a key to monitor using the current value of <see cref="DefaultChangeNotifyFilter"/> and <see cref="RegistryView"/>
        /// </summary>
        /// <param name="fullRegistryKey">A complete key, such as: "HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services"</param>
        public void RegisterKeyToMonitor(string fullRegistryKey, RegistryView view)
        {
            RegisterKeyToMonitor(fullRegistryKey, view, _defaultFilter);
        }

        /// <summary>
        /// Registers a key to monitor using the current value of <see cref="RegistryView"/>
        /// </summary>
        /// <param name="fullRegistryKey">A complete key, such as: "HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services"</param>
        /// <param name="filter">A flag or a combination of flags that specifies changes to watch for.</param>
        public void RegisterKeyToMonitor(string fullRegistryKey, RegChangeNotifyFilter filter)
        {
            RegisterKeyToMonitor(fullRegistryKey, RegistryView.Default, filter);
        }

        /// <summary>
        /// Registers a key to monitor using a specific <see cref="RegistryView"/>
        /// </summary>
        /// <param name="fullRegistryKey">A complete key, such as: "HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services"</param>
        /// <param name="view">A <see cref="RegistryView"/> to specify the location. See <see cref="RegistryView"/> for more information</param>
        /// <param name="filter">A flag or a combination of flags that specifies changes to watch for.</param>
        public void RegisterKeyToMonitor(string fullRegistryKey, RegistryView view, RegChangeNotifyFilter filter)
        {
            var loc = new RegistryLocation(fullRegistryKey, view);
            RegisterKeyToMonitor(loc, filter);
        }

        /// <summary>
        /// Registers a key to monitor using the current value of <see cref="DefaultChangeNotifyFilter"/>
        /// </summary>
        /// <param name="hive">One of the <see cref="RegistryHive"/> values, such as HKEY_LOCAL_MACHINE.</param>
        /// <param name="registryKey">A subkey.</param>
        public void RegisterKeyToMonitor(RegistryHive hive, string registryKey)
        {
            RegisterKeyToMonitor(hive, registryKey, _defaultFilter);
        }

        /// <summary>
        /// Registers a key to monitor using the current values of <see cref="DefaultChangeNotifyFilter"/> and <see cref="RegistryView"/>
        /// </summary>
        /// <param name="hive">One of the <see cref="RegistryHive"/> values, such as HKEY_LOCAL_MACHINE.</param>
        /// <param name="view">A <see cref="RegistryView"/> if on a x64 machine to specify the location. See <see cref="RegistryView"/> for more information</param>
        /// <param name="registryKey">A subkey.</param>
        public void RegisterKeyToMonitor(RegistryHive hive, RegistryView view, string registryKey)
        {
            RegisterKeyToMonitor(hive, view, registryKey, _defaultFilter);
        }

        /// <summary>
        /// Registers a key to monitor using the a filter <see cref="RegistryView"/>
        /// </summary>
        /// <param name="hive">One of the <see cref="RegistryHive"/> values, such as HKEY_LOCAL_MACHINE.</param>
        /// <param name="registryKey">A subkey</param>
        /// <param name="filter">A flag or a combination of flags that specifies changes to watch for.</param>
        public void RegisterKeyToMonitor(RegistryHive hive, string registryKey, RegChangeNotifyFilter filter)
        {
            RegisterKeyToMonitor(hive, RegistryView.Default, registryKey, filter);
        }

        /// <summary>
        /// Registers a key to monitor using the current a specific <see cref="RegistryView"/>
        /// </summary>   
        /// <param name="hive">One of the <see cref="RegistryHive"/> values, such as HKEY_LOCAL_MACHINE.</param>
        /// <param name="view">A <see cref="RegistryView"/> if on a x64 machine to specify the location. See <see cref="RegistryView"/> for more information</param>
        /// <param name="registryKey">A subkey.</param>
        /// <param name="filter">A flag or a combination of flags that specifies changes to watch for.</param>
        public void RegisterKeyToMonitor(RegistryHive hive, RegistryView view, string registryKey, RegChangeNotifyFilter filter)
        {
            var loc = new RegistryLocation(hive, view, registryKey);
            RegisterKeyToMonitor(loc, filter);
        }

        public void RegisterKeyToMonitor(RegistryLocation item, RegChangeNotifyFilter filter)
        {
            AddMonitorItem(item, filter);
        }

        #endregion

        #region UnregisterKeyFromMonitor

        /// <summary>
        /// Removes a registry key from monitoring.
        /// </summary>
        /// <param name="hive">One of the <see cref="RegistryHive"/> values, such as HKEY_LOCAL_MACHINE.</param>
        /// <param name="registryKey">A subkey.</param>
        public bool UnregisterKeyFromMonitor(RegistryHive hive, string registryKey)
        {
            return RemoveMonitorItem(hive, registryKey);
        }

        /// <summary>
        /// Removes a registry key from monitoring.
        /// </summary>
        /// <param name="fullRegistryKey">A complete key, such as: "HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services"</param>
        public bool UnregisterKeyFromMonitor(string fullRegistryKey)
        {
            return RemoveMonitorItem(new RegistryLocation(fullRegistryKey).UniqueID);
        }

        #endregion

        #region Public Methods

        public void Start()
        {
            // Passing null as the object name and the type name as the message.
            if (_disposed)
                throw new ObjectDisposedException(null, nameof(RegistryMonitor));

            try
            {
                // The lock keeps two concurrent Start calls from each creating a thread, since
                // IsMonitoring only checks that _thread is set.
                lock (_threadLock)
                {
                    // Start a thread with callback
                    if (!IsMonitoring)
                    {
                        // A background thread does not keep the process alive when the service
                        // exits.
                        _thread = new Thread(MonitorThreaded)
                        {
                            IsBackground = true
                        };

                        _thread.Name = nameof(RegistryMonitor);
                        // Cleared before the thread starts so a terminate signal left from an
                        // earlier run does not end the new loop at once.
                        _eventTerminate.Reset();
                        _thread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while starting are reported to the central handler rather than thrown
                // to the caller.
                ExceptionHandler.HandleException(ex);
            }
        }

        public void Dispose()
        {
            Stop();

            _disposed = true;
            GC.SuppressFinalize(this);
        }

        public void Stop()
        {
            lock (_threadLock)
            {
                if (IsMonitoring)
                {
                    _eventTerminate.Set();
                    _thread.Join();
                    _thread = null;
                }
            }
        }

        #endregion

        #region Private Members

        #region MonitorItemManagement

        private void AddMonitorItem(RegistryLocation item, RegChangeNotifyFilter filter)
        {
            var monitorItem = new RegMonitorItem(item, filter);
            if (_monitorList.TryAdd(item.UniqueID, monitorItem))
                _eventReInit.Set();
            else
                monitorItem.Dispose();
        }

        private bool RemoveMonitorItem(RegistryHive hive, string registryKey)
        {
            return RemoveMonitorItem(hive, RegistryView.Default, registryKey);
        }

        private bool RemoveMonitorItem(RegistryHive hive, RegistryView view, string registryKey)
        {
            // The removal key must be built the same way as the key the item was stored under, or
            // TryRemove finds nothing and false is returned.
            var uniqueID = RegistryOperations.ConstructUniqueID(hive, view, registryKey);
            return RemoveMonitorItem(uniqueID);
        }

        private bool RemoveMonitorItem(string uniqueID)
        {
            bool success;
            // TryRemove makes a concurrent duplicate removal return false once, so the item is
            // disposed and the thread woken only by the caller that removed it.
            if (success = _monitorList.TryRemove(uniqueID, out var item))
            {
                item.Dispose();
                // Wakes the background thread so it drops the disposed item's handle from its wait
                // set.
                _eventReInit.Set();
            }
            return success;
        }

        #endregion
        
        #region BackgroundThread

        void MonitorThreaded()
        {
            try
            {
                Dictionary<WaitHandle, RegMonitorItem> handles = new Dictionary<WaitHandle, RegMonitorItem>();

                // Loop runs until Start's terminate event is set; the first pass only rebuilds the
                // handle map if the reinit event is already set, otherwise the map stays empty and
                // WaitAny gets an empty array.
                while (!_eventTerminate.IsSet)
                {
                    if (_eventReInit.IsSet)
                    {
                        // Reset happens before the map is rebuilt, so an item added or removed
                        // while rebuilding sets the event again and forces another rebuild on the
                        // next pass instead of being lost.
                        ManualResetEventSlim eventReInit = _eventReInit;

                        // Automatically reset the reinit event each time when it is set
                        eventReInit.Reset();

                        // Construct the events-handle mapping:
                        handles.Clear();
                        // The terminate and reinit handles always go first with a null item, so a
                        // null lookup result means a control signal rather than a registry change.
                        handles.Add(_eventTerminate.WaitHandle, null);
                        handles.Add(_eventReInit.WaitHandle, null);

                        if (_monitorList.Count > 0)
                        {
                            foreach (RegMonitorItem regInfo in _monitorList.Values)
                            {
                                // Dictionary.Add throws on a duplicate key; each item must own a
                                // distinct notify handle or the whole loop ends in the catch
                                // below.
                                handles.Add(regInfo.EventNotify.WaitHandle, regInfo);
                                // Init runs after the handle is mapped, so a change arriving right
                                // after Init is still caught by the next WaitAny.
                                regInfo.Init();
                            }
                        }
                    }

                    // Construct the handles
                    WaitHandle[] waitHandles = handles.Keys.ToArray();

                    // Wait
                    int n = WaitHandle.WaitAny(waitHandles);

                    // Look up the item whose event was signalled
                    var signaledInfo = handles[waitHandles[n]];
                    // Only registry items reach here; a terminate signal falls through to the loop
                    // test and a reinit signal is handled at the top of the next pass.
                    if (signaledInfo != null)
                    {
                        // A registry value has been changed
                        signaledInfo.Reset();
                        // The item is reset before the event is raised so a change made by a
                        // handler is not merged into the notification already being reported.
                        OnRegChanged(signaledInfo.Subject);
                    }
                }

                // Items still registered are stopped, not disposed, when the loop ends; they stay
                // in the list and are re-initialised if Start is called again.
                foreach (RegMonitorItem item in _monitorList.Values)
                    item.Stop();
            }
            catch (Exception ex) when (!(ex is ThreadAbortException))
            {
                // Any failure in the loop ends the thread; _thread is not cleared here, so
                // IsMonitoring still reports true afterwards. A thread abort is how the runtime
                // ends this background thread when the program exits; it is no fault.
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #endregion
    }
}
