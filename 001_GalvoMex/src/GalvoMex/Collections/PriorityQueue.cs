using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GalvoMex.Collections
{
    /// <summary>
    ///     Eine threadsichere Datenstruktur, die Einträge speichert und nach ihrer Priorität sortiert abruft. Analog zu
    ///     System.Collections.Generic.Queue.
    /// <typeparam name="TPriority"></typeparam>
    /// <typeparam name="TQueueEntry"></typeparam>
    /// </summary>
    public class PriorityQueue<TPriority, TQueueEntry>
    {
        /// <summary>
        /// SortedDictionary keeps priorities in ascending key order, so First() is always the
        /// smallest priority; each key holds a FIFO queue, so equal priorities leave in insertion
        /// order.
        /// </summary>
        private readonly SortedDictionary<TPriority, Queue<TQueueEntry>> _list =
            new SortedDictionary<TPriority, Queue<TQueueEntry>>();

        /// <summary>
        /// Cached total across all inner queues, kept so Count needs no lock; it is only changed
        /// while _list is locked.
        /// </summary>
        private int _overallCount;

        /// <summary>
        ///     Initialisiert eine neue Instanz der PriorityQueue-Klasse.
        /// </summary>
        public PriorityQueue()
        {
            DefaultPriority = default(TPriority);
        }

        public PriorityQueue(TPriority defaultPriority)
        {
            DefaultPriority = defaultPriority;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so DefaultPriority is default(TPriority) here,
        /// not the given priority.
        /// </summary>
        public PriorityQueue(TPriority priority, IEnumerable<TQueueEntry> collection) : this()
        {
            using (var enumerator = collection.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;
                    Enqueue(priority, item);
                }
            }
        }

        public TPriority DefaultPriority { get; set; }

        public virtual void Enqueue(TQueueEntry value)
        {
            Enqueue(DefaultPriority, value);
        }

        /// <summary>
        ///     Fügt einen Wert und die damit assoziierte Priorität dieser Datenstruktur hinzu.
        /// </summary>
        /// <param name="priority">Die Priorität, mit die der Wert assoziiert wird.</param>
        /// <param name="value">Der Wert, der dieser Datenstruktur hinzugefügt werden soll.</param>
        public virtual void Enqueue(TPriority priority, TQueueEntry value)
        {
            // The lock guards both the dictionary and the per-priority queues; SortedDictionary is
            // not thread-safe on its own.
            lock (_list)
            {
                Queue<TQueueEntry> priorityQueue;

                // A priority key exists only while its queue is non-empty; Dequeue removes emptied
                // keys, so the queue is created on first use.
                if (!_list.TryGetValue(priority, out priorityQueue))
                {
                    priorityQueue = new Queue<TQueueEntry>();
                    _list.Add(priority, priorityQueue);
                }

                priorityQueue.Enqueue(value);
                Interlocked.Increment(ref _overallCount);
            }
        }

        /// <summary>
        /// Fügt eine Liste mit Einträgen an die priorisierte Queue an.
        /// </summary>
        /// <param name="priority">Die Prorität der Einträge.</param>
        /// <param name="entries">Die Liste, die angehängt werden soll.</param>
        public virtual void Enqueue(TPriority priority, List<TQueueEntry> entries)
        {
            // An empty list returns without taking the lock.
            if (entries.Count <= 0) return;
            // Holding the lock across the loop makes the batch appear at once; the nested lock in
            // Enqueue re-enters because Monitor is reentrant.
            lock (_list)
            {
                foreach (var item in entries)
                {
                    Enqueue(priority, item);
                }
            }
        }

        /// <summary>
        ///     Entfernt und gibt den Wert, der dieser Datenstruktur vorne zusteht, zurück.
        /// </summary>
        /// <returns>Der Wert, zu dem als Nächstes gesprungen werden soll.</returns>
        public TQueueEntry Dequeue()
        {
            // On an empty queue the caller gets default(TQueueEntry), e.g. null or 0, with no
            // exception, so it cannot be told apart from a stored default value.
            var result = default(TQueueEntry);
            lock (_list)
            {
                if (!IsEmpty)
                {
                    var firstList = _list.First();
                    var dequeueList = firstList.Value;
                    result = dequeueList.Dequeue();

                    Interlocked.Decrement(ref _overallCount);

                    // Dropping the emptied key keeps IsEmpty and First() valid: with keys 1 and 2
                    // holding one entry each, two dequeues leave the dictionary empty.
                    if (dequeueList.Count == 0)
                        _list.Remove(firstList.Key);
                }
            }
            return result;
        }

        public int Count
        {
            get {
                return _overallCount;
                }
        }

        public bool IsEmpty
        {
            // Read without the lock; it is only exact while the caller holds the lock, as Dequeue
            // does.
            get { return _list.Count == 0; }
        }

        /// <summary>
        ///     Entfernt alle Elemente dieser Datenstruktur.
        /// </summary>
        public void Clear()
        {
            lock (_list)
            {
                _list.Clear();
                Interlocked.Exchange(ref _overallCount, 0);
            }
        }

        /// <summary>
        /// Returns a snapshot copy taken under the lock, so later changes to the queue do not show
        /// in it.
        /// </summary>
        public SortedDictionary<TPriority, int> CountsPerPriority
        {
            get
            {
                var prioritiesWithCounts = new SortedDictionary<TPriority, int>();
                lock (_list)
                {
                    foreach (var priority in _list.Keys)
                    {
                        prioritiesWithCounts.Add(priority, _list[priority].Count);
                    }
                    return prioritiesWithCounts;
                }
            }
        }
    }
}
