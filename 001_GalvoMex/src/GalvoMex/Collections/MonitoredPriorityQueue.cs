/*
 * Runs a background thread that passes each entry of a priority queue to ItemDequeued soon after
 * it is added. Enqueue and PurgeQueue change the base queue under one shared lock, and Enqueue
 * then signals the entry-added event. The thread started by StartMonitoring waits on that event or
 * the stop event, then drains the queue one entry at a time. StopMonitoring sets the stop event,
 * which ends the wait, or ends the drain loop before its next entry.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace GalvoMex.Collections
{
    public abstract class MonitoredPriorityQueue<TPriority, TQueueEntry> : PriorityQueue<TPriority, TQueueEntry>
    {
        /// <summary>
        /// Called on the reader thread, outside the lock, for each dequeued entry; any exception it
        /// throws is caught by the reader loop.
        /// </summary>
        protected abstract void ItemDequeued(TQueueEntry entry);

        private readonly ManualResetEventSlim _entryAdded = new ManualResetEventSlim(false);
        private readonly ManualResetEventSlim _stop = new ManualResetEventSlim(false);
        private readonly object _lockMe = new object();

        protected MonitoredPriorityQueue() { }
        protected MonitoredPriorityQueue(TPriority priority, IEnumerable<TQueueEntry> collection) : base(priority, collection) { }

        public void StartMonitoring(ThreadPriority priority = ThreadPriority.Normal)
        {
            Thread thread = new Thread(QueueReaderThreaded) { Name = GetType().Name, IsBackground = true, Priority = priority };
            // Reset before Start so that a thread started after StopMonitoring does not exit at
            // once.
            _stop.Reset();
            thread.Start();
        }
        public void StopMonitoring()
        {
            _stop.Set();
        }
        public sealed override void Enqueue(TPriority priority, TQueueEntry entry)
        {
            lock (_lockMe)
            {
                base.Enqueue(priority, entry);
            }
            _entryAdded.Set();
        }
        public sealed override void Enqueue(TPriority priority, List<TQueueEntry> entries)
        {
            lock (_lockMe)
            {
                base.Enqueue(priority, entries);
            }
            _entryAdded.Set();
        }

        public void PurgeQueue()
        {
            lock (_lockMe)
                Clear();
        }

        TQueueEntry Dequeue()
        {
            // An unlocked quick check; Count is checked again under the lock because PurgeQueue
            // may empty the queue in between.
            if (Count <= 0) return default(TQueueEntry);

            lock (_lockMe)
                return Count <= 0 ? default(TQueueEntry) : base.Dequeue();
        }

        void QueueReaderThreaded()
        {
            try
            {
                while (!_stop.IsSet)
                {
                    // Index 0 is the stop event, so any result other than 1 leaves the loop.
                    if (WaitHandle.WaitAny(new[] { _stop.WaitHandle, _entryAdded.WaitHandle }) == 1)
                    {
                        try
                        {
                            // Reset before draining, so an entry enqueued during the drain sets
                            // the event again and is handled after the next wait.
                            _entryAdded.Reset();
                            while (Count > 0)
                            {
                                if (_stop.IsSet) break;

                                TQueueEntry entry = Dequeue();
                                ItemDequeued(entry);

                            }
                        }
                        catch (ObjectDisposedException) { throw; }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                            // Sets the event again so the loop wakes at once and keeps draining
                            // entries still queued after the failure.
                            _entryAdded.Set();
                        }
                    }
                    else break;
                }
            }
            catch (ObjectDisposedException) { }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }
    }
}
