/*
 * Runs a background thread that takes items off a first-in, first-out queue and hands each, in
 * order, to the subclass's ItemDequeued. Enqueue adds items under a shared lock and signals an
 * event. The worker waits on that event or a stop event, then drains the queue until it is empty
 * or stop is set. Nothing is processed until StartMonitoring is called; StopMonitoring ends the
 * worker. Flush drains what remains on the caller's thread, and Dispose stops the worker and
 * releases both events.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace GalvoMex.Collections
{
    public abstract class MonitoredQueue<TQueueEntry> : IDisposable
    {
        private readonly Queue<TQueueEntry> _queue;
        /// <summary>
        /// Guarded by _lockMe; true from StartMonitoring until StopMonitoring, so a second
        /// StartMonitoring call returns without creating another worker.
        /// </summary>
        private bool _isActive;
        private volatile bool _isDisposed;
        private readonly ManualResetEventSlim _entryAdded = new ManualResetEventSlim(false);
        private readonly ManualResetEventSlim _stop = new ManualResetEventSlim(false);

        private readonly object _lockMe = new object();
        private volatile Thread _worker;

        protected MonitoredQueue()
        {
            _queue = new Queue<TQueueEntry>();
        }

        protected MonitoredQueue(int capacity)
        {
            _queue = new Queue<TQueueEntry>(capacity);
        }

        protected MonitoredQueue(IEnumerable<TQueueEntry> collection)
        {
            _queue = new Queue<TQueueEntry>(collection);
        }

        public void StartMonitoring(ThreadPriority priority = ThreadPriority.Normal)
        {
                if ( _isDisposed )
                {
                    throw new ObjectDisposedException(nameof(MonitoredQueue<TQueueEntry>));
                }

                lock (_lockMe)
                {
                    if (_isActive)
                    {
                        return;
                    }
                     
                    _isActive = true;
                }

                // Stop must be cleared before the thread starts; otherwise the worker's loop
                // condition sees it still set and the thread exits at once.
                _stop.Reset();

                var thread = new Thread(QueueReaderThreaded)
                {
                    Name = GetType().Name,
                    IsBackground = true,
                    Priority = priority
                };

                _worker = thread;
                thread.Start();

        }

        public void StopMonitoring()
        {
                // Setting stop wakes the worker's WaitAny with index 0 so it leaves its loop; the
                // worker also checks stop between items, so only the item in progress finishes.
                _stop.Set();

                lock (_lockMe)
                {
                    _isActive = false;
                }
        }

        public int Count
        {
            get
            {
                return _queue.Count;
            }
        }

        protected abstract void ItemDequeued(TQueueEntry entry);

        public virtual void Enqueue(TQueueEntry entry)
        {
            lock (_lockMe)
            {
                _queue.Enqueue(entry);
            }

            _entryAdded.Set();
        }

        public virtual void Enqueue(List<TQueueEntry> entries)
        {
            if (entries.Count > 0)
            {
                lock (_lockMe)
                {
                    foreach (var entry in entries)
                        _queue.Enqueue(entry);
                }

                _entryAdded.Set();
            }
        }

        private TQueueEntry Dequeue()
        {
            TQueueEntry entry;

            // The unlocked count check skips the lock when the queue looks empty, and the locked
            // recheck covers another thread emptying it in between; an empty queue yields default.
            if (_queue.Count > 0)
            {
                lock (_lockMe)
                {
                    var empty = _queue.Count <= 0;

                    if (!empty)
                    {
                        entry = _queue.Dequeue();
                        return entry;
                    }
                }
            }

            entry = default;
            return entry;
        }

        public void Flush()
        {
            bool wasActive;
            Thread worker;

            lock (_lockMe)
            {
                wasActive = _isActive;
                worker = _worker;
            }

            StopMonitoring();

            // Wait outside the lock so the worker can finish its current item and exit before a
            // new one is started.
            if (wasActive && worker != null && worker != Thread.CurrentThread)
            {
                worker.Join();
            }

            // The drain runs on the caller's thread while holding _lockMe, so concurrent Enqueue
            // calls block until the drain and any restart finish.
            lock (_lockMe)
            {
                while ( _queue.Count > 0 )
                {
                    var entry = Dequeue();

                    ItemDequeued(entry);
                }

                if ( wasActive )
                {
                    // Monitor locks are reentrant, so StartMonitoring can take _lockMe here;
                    // _isActive was cleared by StopMonitoring, so a fresh worker starts.
                    StartMonitoring();
                }
            }
        }

        /// <summary>
        /// Drops every queued item without passing it to ItemDequeued.
        /// </summary>
        public void PurgeQueue()
        {
            lock (_lockMe)
            {
                _queue.Clear();
            }
        }

        private void QueueReaderThreaded()
        {
            try
            {
                while (!_isDisposed && !_stop.IsSet)
                {
                    var waitHandles = new WaitHandle[2] { _stop.WaitHandle, _entryAdded.WaitHandle };

                    // If both events are set, WaitAny returns the lowest index, so a stop request
                    // wins over pending items.
                    var index = WaitHandle.WaitAny(waitHandles);

                    if (index != 1)
                    {
                        break;
                    }

                    try
                    {
                        // Reset before draining, so an item enqueued during the drain sets the
                        // event again and triggers another pass instead of waiting for the next
                        // Enqueue.
                        _entryAdded.Reset();

                        while (_queue.Count > 0)
                        {
                            if (_stop.IsSet)
                            {
                                break;
                            }

                            var entry = Dequeue();

                            ItemDequeued(entry);
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        // Rethrown so the outer handler ends the thread without reporting it.
                        throw;
                    }
                    catch (Exception ex) when (!(ex is ThreadAbortException))
                    {
                        ExceptionHandler.HandleException(ex);
                        // The failing item was already dequeued and is dropped; re-signalling
                        // makes the loop go on with the remaining items instead of waiting for a
                        // new Enqueue.
                        _entryAdded.Set();
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // we expect this to happen sometimes when the
                // queue is disposed, since this is a background
                // thread
            }
            catch (Exception ex) when (!(ex is ThreadAbortException))
            {
                // A thread abort is how the runtime ends this background thread when the
                // program exits; it is no fault.
                ExceptionHandler.HandleException(ex);
            }
        }

        ~MonitoredQueue()
        {
            // Runs only if Dispose was never called, since Dispose suppresses finalization.
            Dispose();
        }

        public void Dispose()
        {
            if (!_isDisposed)
            {
                // The flag is checked again under the lock, so only the first of several
                // concurrent callers stops monitoring and disposes the events.
                lock (this)
                {
                    if ( _isDisposed )
                    {
                        return;
                    }

                    _isDisposed = true;
                    GC.SuppressFinalize(this);

                    StopMonitoring();

                    _stop.TryDispose(false);
                    _entryAdded.TryDispose(false);
                }
            }
        }
}
}
