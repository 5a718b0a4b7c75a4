using System;
using System.Collections.Generic;
using System.Threading;
using GalvoMex.Logging;

namespace GalvoMex.Collections
{
    /// <summary>
    /// A thread-safe queue whose contents are monitored. 
    /// </summary>
    /// <typeparam name="TQueueEntry">
    /// The type to queue.
    /// </typeparam>
    /// <remarks>
    /// This class allows you to build thread-safe queues that monitor their own contents and
    /// pass entries off to derived classes for processing.
    /// </remarks>
    public abstract class MonitoredQueue<TQueueEntry> : IDisposable
    {
        #region Fields and Constructors
        private volatile bool _isDisposed;
        private bool _isActive;
        private readonly ManualResetEventSlim _entryAdded = new ManualResetEventSlim(false);
        private readonly ManualResetEventSlim _stop = new ManualResetEventSlim(false);
        private readonly object _lockMe = new object();
        private readonly Queue<TQueueEntry> _queue;
        private Thread _monitoringThread;

        /// <summary>
        /// Initializes a new instance of the MonitoredQueue
        /// </summary>
        protected MonitoredQueue()
        {
            _queue = new Queue<TQueueEntry>();
        }

        /// <summary>
        /// Initializes a new instance of the MonitoredQueue
        /// </summary>
        protected MonitoredQueue(Int32 capacity)
        {
            _queue = new Queue<TQueueEntry>(capacity);
        }

        /// <summary>
        /// Initializes a new instance of the MonitoredQueue
        /// </summary>
        protected MonitoredQueue(IEnumerable<TQueueEntry> collection)
        {
            _queue = new Queue<TQueueEntry>(collection);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Starts monitoring the queue.
        /// </summary>
        /// <param name="priority">
        /// The priority of the monitoring thread.
        /// </param>
        public void StartMonitoring(ThreadPriority priority = ThreadPriority.Normal)
        {
            if (_isDisposed)
                throw new ObjectDisposedException(this.GetType().Name);
            Thread monitoringThread;
            lock (_lockMe)
            {
                if (_isActive)
                    return;
                _isActive = true;
            }
            // The reset happens after _isActive is claimed under the lock, so only one caller gets
            // past the check and starts a thread.
            _stop.Reset();
            monitoringThread = new Thread(QueueReaderThreaded)
            {
                Name = this.GetType().Name,
                IsBackground = true,
                Priority = priority
            };
            _monitoringThread = monitoringThread;
            monitoringThread.Start();
        }

        /// <summary>
        /// Stops monitoring the queue.
        /// </summary>
        public void StopMonitoring()
        {
            // Setting the stop event before taking the lock lets a running worker leave its inner
            // loop early, and lets Flush call this while it already holds the lock, since the lock
            // is re-entrant on the same thread.
            _stop.Set();
            lock (_lockMe)
            {
                _isActive = false;
            }
        }

        /// <summary>
        /// Gets the number of entries waiting to be processed.
        /// </summary>
        public int Count
        {
            get
            {
                Int32 result;
                result = _queue.Count;
                return result;
            }
        }
        #endregion
        #region Queuing
        /// <summary>
        /// Queues the specified entry for processing and returns immediately.
        /// </summary>
        /// <param name="entry">
        /// The entry to queue.
        /// </param>
        public virtual void Enqueue(TQueueEntry entry)
        {
            lock (_lockMe)
            {
                _queue.Enqueue(entry);
            }
            _entryAdded.Set();
        }

        /// <summary>
        /// Queues all the specified entries for processing and returns immediately.
        /// </summary>
        /// <param name="entries">
        /// The entries to queue.
        /// </param>
        public virtual void Enqueue(List<TQueueEntry> entries)
        {
            // An empty list returns before the lock is taken or the event is set, so the worker is
            // not woken for nothing. A null list throws here.
            if (entries.Count <= 0)
                return;
            lock (_lockMe)
                foreach (TQueueEntry queueEntry in entries)
                    _queue.Enqueue(queueEntry);
            _entryAdded.Set();
        }

        /// <summary>
        /// Dequeues a single entry off the queue and returns it.
        /// </summary>
        /// <returns>
        /// The next entry available for processing.
        /// </returns>
        TQueueEntry Dequeue()
        {
            // The unlocked count check is only a fast path. It is repeated under the lock, and an
            // empty queue yields default(TQueueEntry), so ItemDequeued can receive that value.
            if (_queue.Count > 0)
            {
                lock (_lockMe)
                {
                    Boolean result = _queue.Count > 0;
                    if (result)
                        return _queue.Dequeue();
                }
                return default(TQueueEntry);
            }
            return default(TQueueEntry);
        }
        #endregion
        #region Processing
        /// <summary>
        /// Stops background processing and flushes the queue.
        /// </summary>
        public void Flush()
        {
            Boolean wasActive;
            Thread worker;
            lock (_lockMe)
            {
                wasActive = _isActive;
                worker = _monitoringThread;
                StopMonitoring();
            }
            if (worker != null && worker != Thread.CurrentThread)
                worker.Join();
            lock (_lockMe)
            {
                // Flush holds the lock for the whole drain, so an Enqueue from another thread
                // blocks until it finishes. Items are handled here on the caller's thread, not the
                // worker's.
                while (_queue.Count > 0)
                {
                    TQueueEntry currentEntry = Dequeue();
                    ItemDequeued(currentEntry);
                }
                // Monitoring is restarted only if it was running before, so flushing an idle queue
                // leaves it idle.
                if (wasActive)
                    StartMonitoring();
            }
        }

        /// <summary>
        /// When overridden in the derived class, processes a dequeued entry.
        /// </summary>
        /// <param name="entry">
        /// The entry that was dequeued.
        /// </param>
        protected abstract void ItemDequeued(TQueueEntry entry);

        /// <summary>
        /// Processes the queue until told to stop.
        /// </summary>
        void QueueReaderThreaded()
        {
            try
            {
                while (!_isDisposed && !_stop.IsSet)
                {
                    // WaitAny returns the lowest signalled index, so when stop and entry-added are
                    // both set, index 0 wins and stop takes priority over pending work.
                    int whichEvent = WaitHandle.WaitAny(new[] { _stop.WaitHandle, _entryAdded.WaitHandle });
                    var entryAdded = whichEvent == 1;
                    if (!entryAdded)
                        break;
                    try
                    {
                        // The event is reset before draining, so an entry added during the drain
                        // sets it again and the next WaitAny wakes at once instead of leaving that
                        // entry stranded.
                        _entryAdded.Reset();
                        while (!_stop.IsSet && _queue.Count > 0)
                        {
                            TQueueEntry currentEntry = Dequeue();
                            ItemDequeued(currentEntry);
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        // Rethrown so the outer handler ends the thread quietly once the events
                        // have been disposed, instead of reporting it and looping.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                        // The failed entry has already been dequeued and is not retried.
                        // Re-setting the event makes the worker come back for the entries that
                        // remain behind it.
                        _entryAdded.Set();
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                /* Ignored */
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Releases any resources acquired by the class instance.
        /// </summary>
        ~MonitoredQueue()
        {
            this.Dispose();
        }

        /// <summary>
        /// Releases any resources acquired by the class instance.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            // A lock on the instance guards against two threads disposing at once. The flag is
            // checked again inside the lock because another thread may have set it in the
            // meantime.
            lock (this)
            {
                if (_isDisposed)
                    return;
                _isDisposed = true;
                // Suppressed before cleanup, so a disposed instance is not disposed again from the
                // finalizer.
                GC.SuppressFinalize(this);
                this.StopMonitoring();
                this._stop.TryDispose(false);
                this._entryAdded.TryDispose(false);
            }
        }
        #endregion
    }
}
