/*
 * Sets up two Windows performance counters for the logger's queue: a gauge of how many items are
 * waiting and a rate of items processed per second. The static constructor first makes sure the
 * category exists, then asks PerformanceCounterFactory for both counters by category and counter
 * name. Callers only reach the counters through the two read-only properties.
 */
using System;
using System.Diagnostics;
using GalvoMex.Diagnostics.Performance;

namespace GalvoMex.Diagnostics
{
    internal static class TraceQueueCounterManager
    {
        private const string CATEGORY_NAME = "ELROVAN Diagnostics";
        private const string COUNTER_NAME_NUMBER_OF_LOG_ITEMS = "#log items in queue";
        private const string COUNTER_NAME_NUMBER_OF_LOG_ITEMS_PERSECOND = "log items processed /sec";

        private static IRESPerformanceCounter _queuedLogItemsCounter = null;

        private static IRESPerformanceCounter _processedPerSecondslLogItemsCounter = null;

        /// <summary>
        /// Runs once, before either property is first read; the category is created before the
        /// counters because both counters are requested under that category's name.
        /// </summary>
        static TraceQueueCounterManager()
        {
            CreateCategory();
            CreateCounters();
        }

        private static void CreateCounters()
        {
            _queuedLogItemsCounter      = PerformanceCounterFactory.Create(CATEGORY_NAME, COUNTER_NAME_NUMBER_OF_LOG_ITEMS);
            _processedPerSecondslLogItemsCounter = PerformanceCounterFactory.Create(CATEGORY_NAME, COUNTER_NAME_NUMBER_OF_LOG_ITEMS_PERSECOND);
        }

        public static IRESPerformanceCounter QueuedLogItemsCounter { get { return _queuedLogItemsCounter; } }

        public static IRESPerformanceCounter ProcessedLogItemsCounter { get { return _processedPerSecondslLogItemsCounter; } }

        public static void CreateCategory()
        {
            try
            {
                // The category is created only when missing, so an existing category keeps
                // whatever counters it already has, even if they differ from the two defined here.
                if (!PerformanceCounterCategory.Exists(CATEGORY_NAME))
                {
                    var collection = new CounterCreationDataCollection();
                    // NumberOfItems32 shows the raw value last set, while RateOfCountsPerSecond64
                    // shows how fast its count grows between two samples.
                    var counterRate = new CounterCreationData { CounterName = COUNTER_NAME_NUMBER_OF_LOG_ITEMS, CounterHelp = "The number of items in the log queue as given by Queue.Count", CounterType = PerformanceCounterType.NumberOfItems32 };
                    var counterNumber = new CounterCreationData { CounterName = COUNTER_NAME_NUMBER_OF_LOG_ITEMS_PERSECOND, CounterHelp = "The number of items the logger processed per second", CounterType = PerformanceCounterType.RateOfCountsPerSecond64 };

                    collection.Add(counterRate);
                    collection.Add(counterNumber);

                    // A SingleInstance category is why the counters are requested without an
                    // instance name.
                    PerformanceCounterCategory.Create(CATEGORY_NAME, "ELROVAN Diagnostics counters", PerformanceCounterCategoryType.SingleInstance, collection);
                }
            }
            catch (Exception ex)
            {
                // A failure, for instance lacking the rights to register a category, is only
                // logged as a warning; the static constructor still goes on to request the
                // counters afterwards.
                Tracer.TraceWarning("Performance category " + CATEGORY_NAME + " and its counters could not have been created in the catch block. Performance counters for Tracer will not be available. See exception for details.\n\n{0}", ex);
            }
        }
    }
}
