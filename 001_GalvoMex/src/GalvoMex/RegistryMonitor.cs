/*
 * Watches a set of registry keys on one background thread and raises RegistryChanged when a
 * registered key's notify handle fires. Every registration overload builds a RegistryLocation and
 * passes it to AddMonitorItem. Removal takes the item out of the shared concurrent dictionary by
 * unique ID, disposes it and sets the re-init event. Start creates the thread under a lock. That
 * thread rebuilds its wait table whenever re-init is set, waits on terminate, re-init and each
 * item's handle, and on an item signal resets the item and raises the event. When terminate is
 * set, the loop ends and stops the items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;

namespace GalvoMex
{
    public partial class RegistryMonitor : IDisposable
    {
        /// <summary>
        /// Guards the check-then-create step in Start, so two concurrent calls cannot both see no
        /// thread and start two.
        /// </summary>
        private readonly object _threadLock;
#pragma warning disable IDE1006 // Naming Styles
        private bool _disposed;
#pragma warning disable IDE1006 // Naming Styles
        private Thread _thread;
        /// <summary>
        /// When set, the monitor thread rebuilds its wait-handle table from _monitorList on its
        /// next pass; its wait handle also wakes a blocked WaitAny.
        /// </summary>
        private readonly ManualResetEventSlim _eventReInit;
#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Reset by Start before the thread runs; the monitor loop runs only while this is unset.
        /// </summary>
        private readonly ManualResetEventSlim _eventTerminate;
#pragma warning disable IDE1006 // Naming Styles

#pragma warning disable IDE1006 // Naming Styles
        private RegChangeNotifyFilter _defaultFilter;
#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Keyed by each location's unique ID and read by the monitor thread while callers add or
        /// remove, hence the concurrent dictionary.
        /// </summary>
        private ConcurrentDictionary<string, RegMonitorItem> _monitorList;

        public event EventHandler<RegistryChangedEventArgs> RegistryChanged;

        protected void OnRegChanged(RegistryLocation changedItem)
        {
            EventOperations.InvokeOnCallerThread(this.RegistryChanged, this, new RegistryChangedEventArgs() { ChangedItem = changedItem });
        }

        /// <summary>
        /// True whenever a thread object has been assigned, not whether that thread is still
        /// running.
        /// </summary>
        public bool IsMonitoring
        {
            get
            {
                bool returnValue = false;
                returnValue = this._thread != null;
                return returnValue;
            }
        }

        private RegChangeNotifyFilter DefaultChangeNotifyFilter
        {
            get
            {
                RegChangeNotifyFilter returnValue = default(RegChangeNotifyFilter);
                returnValue = this._defaultFilter;
                return returnValue;
            }
            set { this._defaultFilter = value; }
        }
        #region AddMonitorItem and overloads

        /// <summary>
        /// Overloads without a filter use _defaultFilter, and those without a view use
        /// RegistryView.Default; all end in RegisterKeyToMonitor(RegistryLocation, filter).
        /// </summary>
        public void RegisterKeyToMonitor(string fullRegistryKey)
        {
            this.RegisterKeyToMonitor(fullRegistryKey, this._defaultFilter);
        }

        public void RegisterKeyToMonitor(string fullRegistryKey, RegistryView view)
        {
            this.RegisterKeyToMonitor(fullRegistryKey, view, this._defaultFilter);
        }

        public void RegisterKeyToMonitor(string fullRegistryKey, RegChangeNotifyFilter filter)
        {
            this.RegisterKeyToMonitor(fullRegistryKey, RegistryView.Default, filter);
        }

        public void RegisterKeyToMonitor(string fullRegistryKey, RegistryView view, RegChangeNotifyFilter filter)
        {
            RegistryLocation location = new RegistryLocation(fullRegistryKey, view);
            this.RegisterKeyToMonitor(location, filter);
        }

        public void RegisterKeyToMonitor(RegistryHive hive, string registryKey)
        {
            this.RegisterKeyToMonitor(hive, registryKey, this._defaultFilter);
        }

        public void RegisterKeyToMonitor(RegistryHive hive, RegistryView view, string registryKey)
        {
            this.RegisterKeyToMonitor(hive, view, registryKey, this._defaultFilter);
        }

        public void RegisterKeyToMonitor(RegistryHive hive, string registryKey, RegChangeNotifyFilter filter)
        {
            this.RegisterKeyToMonitor(hive, RegistryView.Default, registryKey, filter);
        }

        public void RegisterKeyToMonitor(RegistryHive hive, RegistryView view, string registryKey, RegChangeNotifyFilter filter)
        {
            RegistryLocation location = new RegistryLocation(hive, view, registryKey);
            this.RegisterKeyToMonitor(location, filter);
        }

        public void RegisterKeyToMonitor(RegistryLocation item, RegChangeNotifyFilter filter)
        {
            this.AddMonitorItem(item, filter);
        }

        public bool UnregisterKeyFromMonitor(RegistryHive hive, string registryKey)
        {
            return this.RemoveMonitorItem(hive, registryKey);
        }


        /// <summary>
        /// Removal works only if this single-argument location yields the same UniqueID that was
        /// used as the dictionary key at registration.
        /// </summary>
        public bool UnregisterKeyFromMonitor(string fullRegistryKey)
        {
            return this.RemoveMonitorItem(new RegistryLocation(fullRegistryKey).UniqueID);
        }
        #endregion

        #region RemoveMonitorItem and overloads
        private bool RemoveMonitorItem(RegistryHive hive, string registryKey)
        {
            // using the RegistryView.Default causes this to find the default .NET architecture Views (when the Item running is .NET Anycpu)
            return this.RemoveMonitorItem(hive, RegistryView.Default, registryKey);
        }

        private bool RemoveMonitorItem(RegistryHive hive, RegistryView view, string registryKey)
        {
            // The ID built here from hive, view and key must match the dictionary key used when
            // the item was added.
            string uniqueID = RegistryOperations.ConstructUniqueID(hive, view, registryKey);

            return this.RemoveMonitorItem(uniqueID);
        }

        private bool RemoveMonitorItem(string uniqueID)
        {
            RegMonitorItem itemToStop = null;

            // Returns false for an unknown ID, and then nothing is disposed or signalled.
            bool returnValue = this._monitorList.TryRemove(uniqueID, out itemToStop);
            if (returnValue)
            {
                itemToStop.Dispose();

                // Wakes the monitor thread so it rebuilds its table without the disposed item's
                // handle.
                _eventReInit.Set();
            }
            return returnValue;
        }
        #endregion

        #region Start/Stop and Monitor Thread
        public void Start()
        {
            if (this._disposed == true)
            {
                throw new ObjectDisposedException(null, nameof(this._disposed));
            }
            else
            {

                try
                {
                    lock (this._threadLock)
                    {
                        bool isMonitoring = this.IsMonitoring;

                        // A call made while a thread already exists does nothing.
                        if (isMonitoring == false)
                        {
                            this._thread = new Thread(this.MonitorThreaded);

                            this._thread.Name = "RegMonitor";
                            // A background thread does not keep the process alive on exit.
                            this._thread.IsBackground = true;
                            // Cleared before the thread starts, because a terminate event left set
                            // would end the new loop on its first check.
                            this._eventTerminate.Reset();
                            this._thread.Start();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are passed to ExceptionHandler instead of propagating to the
                    // caller.
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        private void MonitorThreaded()
        {
            try
            {
                // Maps each wait handle back to its item; the terminate and re-init handles map to
                // null so they can be told apart from items.
                Dictionary<WaitHandle, RegMonitorItem> waitHandles = new Dictionary<WaitHandle, RegMonitorItem>();
                WaitHandle[] waitHandleArray;
                while (this._eventTerminate.IsSet == false)
                {
                    if (this._eventReInit.IsSet)
                    {
                        this._eventReInit.Reset();

                        waitHandles.Clear();
                        // Terminate goes in first, at index 0, and WaitAny returns the lowest
                        // signalled index, so terminate wins when several handles fire at once.
                        waitHandles.Add(this._eventTerminate.WaitHandle, null);
                        waitHandles.Add(this._eventReInit.WaitHandle, null);

                        bool hasItems = (this._monitorList.Count > 0);
                        if (hasItems)
                        {
                            foreach (RegMonitorItem item in this._monitorList.Values)
                            {
                                waitHandles.Add(item.EventNotify.WaitHandle, item);
                                // Each item is initialised only after its handle has been added to
                                // the table.
                                item.Init();
                            }
                        }
                    }

                    // Rebuilt on every pass so the array matches the table's current keys.
                    waitHandleArray = waitHandles.Keys.ToArray();

                    int index = WaitHandle.WaitAny(waitHandleArray);

                    // The index refers to the array just built, so it maps straight back to the
                    // table entry.
                    RegMonitorItem changedItem = waitHandles[waitHandleArray[index]];

                    // Null means terminate or re-init fired. The loop then re-checks terminate, or
                    // rebuilds the table if re-init is set.
                    if (changedItem != null)
                    {
                        // The item is reset before subscribers are notified with its location.
                        changedItem.Reset();
                        this.OnRegChanged(changedItem.Subject);
                    }
                }

                // Reached only after terminate is set; each item still in the list is stopped.
                foreach (RegMonitorItem item in this._monitorList.Values)
                {
                    item.Stop();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
            }
        }
#pragma warning restore IDE1006 // Naming Styles
        #endregion

        #region IDisposable
        public void Dispose()
        {
            // Stops monitoring before setting the flag; afterwards Start throws
            // ObjectDisposedException.
            this.Stop();

            this._disposed = true;
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
