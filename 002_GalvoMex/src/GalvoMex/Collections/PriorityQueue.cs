/*
 * Keeps entries in a sorted dictionary that maps each priority to its own first-in, first-out
 * queue, so that Dequeue returns the entry from the lowest-sorting priority, oldest first. Every
 * change happens under a lock on that dictionary, and a separate counter tracks the total number
 * of entries. A priority's queue is created on its first Enqueue and removed once it is drained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GalvoMex.Collections
{
    public partial class PriorityQueue<TPriority, TQueueEntry>
    {
        private int _overallCount;

        /// <summary>
        /// Holds only priorities that have at least one entry, so the dictionary's key count
        /// doubles as the emptiness test.
        /// </summary>
        private readonly SortedDictionary<TPriority, Queue<TQueueEntry>> _list;

        public PriorityQueue(TPriority defaultPriority)
            : this()
        {
            DefaultPriority = defaultPriority;
        }

        /// <summary>
        /// The given priority applies only to the supplied entries; DefaultPriority stays
        /// default(TPriority).
        /// </summary>
        public PriorityQueue(TPriority priority, IEnumerable<TQueueEntry> collection)
            : this()
        {
            foreach (TQueueEntry entry in collection) Enqueue(priority, entry);
        }

        public PriorityQueue()
        {
            _list = new SortedDictionary<TPriority, Queue<TQueueEntry>>();
            DefaultPriority = default(TPriority);
        }

        public virtual void Enqueue(TQueueEntry value)
        {
            Enqueue(DefaultPriority, value);
        }

        public virtual void Enqueue(TPriority priority, TQueueEntry value)
        {
            lock (_list)
            {
                Queue<TQueueEntry> priorityQueue;

                if (!_list.TryGetValue(priority, out priorityQueue))
                {
                    priorityQueue = new Queue<TQueueEntry>();
                    _list.Add(priority, priorityQueue);
                }

                priorityQueue.Enqueue(value);
                Interlocked.Increment(ref _overallCount);
            }
        }

        public virtual void Enqueue(TPriority priority, List<TQueueEntry> entries)
        {
            if (entries.Count <= 0) return;

            // Monitor locks are re-entrant, so the nested Enqueue calls can take this lock again,
            // and the whole batch goes in without another thread's entries in between.
            lock (_list)
            {
                foreach (var entry in entries)
                {
                    Enqueue(priority, entry);
                }
            }
        }

        public TQueueEntry Dequeue()
        {
            TQueueEntry value = default(TQueueEntry);

            lock (_list)
            {
                if (!IsEmpty)
                {
                    // First() yields the smallest key, so after enqueuing a@3, b@1 and c@1, the
                    // dequeue order is b, c, a.
                    KeyValuePair<TPriority, Queue<TQueueEntry>> pair = _list.First();

                    value = pair.Value.Dequeue();

                    Interlocked.Decrement(ref _overallCount);

                    bool queueIsEmpty = pair.Value.Count == 0;

                    if (queueIsEmpty)
                        _list.Remove(pair.Key);
                }
            }

            // Returns default(TQueueEntry) when the queue is empty, so the caller cannot tell that
            // case from a stored default value.
            return value;
        }

        public int Count
        {
            get
            {
                return _overallCount;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return _list.Count == 0;
            }
        }

        public void Clear()
        {
            lock (_list)
            {
                _list.Clear();
                Interlocked.Exchange(ref _overallCount, 0);
            }
        }

        public SortedDictionary<TPriority, int> CountsPerPriority
        {
            get
            {
                // Builds a new snapshot, so later changes to the queue do not affect the returned
                // counts.
                SortedDictionary<TPriority, int> counts = new SortedDictionary<TPriority, int>();

                lock (_list)
                    foreach (TPriority priority in _list.Keys)
                        counts.Add(priority, _list[priority].Count);

                return counts;
            }
        }

        public TPriority DefaultPriority
        {
            get; set;
        }
    }
}
