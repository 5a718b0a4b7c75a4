using System;
using System.Collections.Generic;
using System.Threading;

namespace GalvoMex.Collections
{
    /// <summary>
    /// Entries are only handed to ItemDequeued while a reader thread started by StartMonitoring is
    /// running.
    /// </summary>
    public abstract class MonitoredPriorityQueue<TPriority, TQueueEntry> : PriorityQueue<TPriority, TQueueEntry>
    {
        #region -- Protected Variables ------------------------------------------------------------------

        private readonly ManualResetEventSlim _entryAdded = new ManualResetEventSlim(false);
        

        #endregion /Protected Variables

        #region -- Monitoring Variables -----------------------------------------------------------------

        private readonly ManualResetEventSlim _stop = new ManualResetEventSlim(false);

        /// <summary>
        /// Sync access object
        /// </summary>
        private readonly object _lockMe = new object();

        #endregion /Monitoring Variables

        #region -- Constructor --------------------------------------------------------------------------

        protected MonitoredPriorityQueue() { }

        protected MonitoredPriorityQueue(TPriority priority, IEnumerable<TQueueEntry> collection)
            : base(priority, collection)
        { }

        #endregion /Constructor

        #region -- Abstract Methods ---------------------------------------------------------------------

        /// <summary>Called for each item read from the queue</summary>
        protected abstract void ItemDequeued(TQueueEntry entry);

        #endregion /Abstract Methods

        #region -- Public Methods -----------------------------------------------------------------------

        /// <summary>Start monitoring the queue</summary>
        /// <param name="priority">Thread priority</param>
        public void StartMonitoring(ThreadPriority priority = ThreadPriority.Normal)
        {
            // Resetting here lets a queue stopped by StopMonitoring be started again. Each call
            // starts a new reader thread, so two calls without a stop run two readers on one
            // queue.
            _stop.Reset();

            // A background thread, so it does not keep the process alive at shutdown.
            var monitorThread = new Thread(QueueReaderThreaded) { Name = GetType().Name, IsBackground = true, Priority = priority };
            monitorThread.Start();
        }

        /// <summary>Stop monitoring the queue. This will leave any queue that hasn't been dispatched behind</summary>
        public void StopMonitoring()
        {
            _stop.Set();
        }

        /// <summary>Priority queue add</summary>
        public override sealed void Enqueue(TPriority priority, TQueueEntry entry)
        {
            lock (_lockMe)
            {
                base.Enqueue(priority, entry);
            }


            // Signalled outside the lock so the woken reader does not have to wait for the lock
            // before it can dequeue.
            _entryAdded.Set();


        }

        /// <summary>Priority queue add</summary>
        public override sealed void Enqueue(TPriority priority, List<TQueueEntry> entries)
        {
            lock (_lockMe)
            {
                base.Enqueue(priority, entries);
            }

            _entryAdded.Set();


        }

        /// <summary>Purge all items from the queue</summary>
        public void PurgeQueue()
        {
            lock (_lockMe)
            { 
                Clear();
            }
        }

        #endregion /Public Methods

        #region -- Private Methods ----------------------------------------------------------------------

        /// <summary>The next available item in the queue</summary>
        private TQueueEntry Dequeue()
        {
            TQueueEntry itemFound;
            bool itemAvailable = Count > 0;
            if (!itemAvailable)
            {
                itemFound = default(TQueueEntry);
            }
            else
            {
                // Count is checked again under the lock because a PurgeQueue or another reader can
                // empty the queue between the first check and base.Dequeue.
                lock (_lockMe)
                {
                    itemAvailable = Count > 0;
                    if (!itemAvailable) { return default(TQueueEntry); }

                    itemFound = base.Dequeue();
                }
            }
            return itemFound;
        }

        /// <summary>Main queue reader loop</summary>
        private void QueueReaderThreaded()
        {
            try
            {
                while (true)
                {
                    bool stop = _stop.IsSet;
                    if (stop) break;

                    // Index 0 is the stop event, so if both are set at once stop wins and the loop
                    // exits even with entries pending.
                    int handle = WaitHandle.WaitAny(new WaitHandle[] { _stop.WaitHandle, _entryAdded.WaitHandle });

                    bool entryAdded = handle == 1; // Flag to say that there is something in the queue or for the handler
                    if (!entryAdded) break;

                    // Now poll the queue and read the items out
                    try
                    {

                        // We have been signalled, we should still run until all messages are cleared
                        _entryAdded.Reset();

                        // Read items from the queue until there is nothing left
                        while (Count > 0)
                        {
                            if (_stop.IsSet)
                            {
                                break;
                            }

                            // May return the default value if the queue was purged after the while
                            // check, and that default is still passed to ItemDequeued.
                            TQueueEntry entry = Dequeue();
                            ItemDequeued(entry);
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        // Rethrown to the outer catch, which ends the thread quietly; every other
                        // exception is reported and the loop keeps running.
                        throw;
                    }
                    catch (Exception exception)
                    {
                        ExceptionHandler.HandleException(exception);
                        // Re-set after a handler error so the loop drains whatever is still queued
                        // instead of waiting for the next Enqueue.
                        _entryAdded.Set();
                    }
                }
            }
            catch (ObjectDisposedException) { } // Ignore, just exit the thread. We may have torn down the queue
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
        }

        #endregion /Private Methods
    }
}
