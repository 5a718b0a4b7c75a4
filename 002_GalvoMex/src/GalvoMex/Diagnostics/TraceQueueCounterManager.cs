/*
 * Sets up two performance counters for a logging queue: how many log items are waiting, and how
 * many are processed per second. On first use, the static constructor makes sure the counter
 * category exists, creating it with both counter definitions if it is missing. It then gets both
 * counter wrappers from PerformanceCounterFactory. Callers reach the counters through the two
 * read-only properties.
 */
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
		/// The category is created before the counters so that the counter names are registered
		/// first. If category creation fails, the warning is logged and the counters are still
		/// requested.
		/// </summary>
		static TraceQueueCounterManager()
		{
			CreateCategory();
			CreateCounters();
		}

		private static void CreateCounters()
		{
			_queuedLogItemsCounter = PerformanceCounterFactory.Create(CATEGORY_NAME, COUNTER_NAME_NUMBER_OF_LOG_ITEMS, ey.acf(65343), false);
			_processedPerSecondslLogItemsCounter = PerformanceCounterFactory.Create(CATEGORY_NAME, COUNTER_NAME_NUMBER_OF_LOG_ITEMS_PERSECOND, ey.acf(65343), false);
		}

		public static GalvoMex.Diagnostics.Performance.IRESPerformanceCounter QueuedLogItemsCounter
		{
			get
			{
				IRESPerformanceCounter c = _queuedLogItemsCounter;
				return c;
			}
		}

		public static GalvoMex.Diagnostics.Performance.IRESPerformanceCounter ProcessedLogItemsCounter
		{
			get
			{
				IRESPerformanceCounter c = _processedPerSecondslLogItemsCounter;
				return c;
			}
		}

		public static void CreateCategory()
		{
			try
			{
				// An existing category is left as it is, even if it holds different counters than
				// the two defined below.
				if (!PerformanceCounterCategory.Exists(CATEGORY_NAME))
				{
					CounterCreationDataCollection CounterCreationDataCollection = new CounterCreationDataCollection();

					// NumberOfItems32 reports the current value as it is, which fits a queue
					// length.
					CounterCreationData counterNumberOfLogItems = new CounterCreationData
					{
						CounterName = COUNTER_NAME_NUMBER_OF_LOG_ITEMS,
						CounterHelp = ey.acf(60206),
						CounterType = PerformanceCounterType.NumberOfItems32
					};

					// RateOfCountsPerSecond64 turns increments into a per-second rate between
					// samples.
					CounterCreationData counterNumberOfLogItemsPerSecond = new CounterCreationData
					{
						CounterName = COUNTER_NAME_NUMBER_OF_LOG_ITEMS_PERSECOND,
						CounterHelp = ey.acf(60371),
						CounterType = PerformanceCounterType.RateOfCountsPerSecond64
					};

					CounterCreationDataCollection.Add(counterNumberOfLogItems);
					CounterCreationDataCollection.Add(counterNumberOfLogItemsPerSecond);

					PerformanceCounterCategory.Create(CATEGORY_NAME, ey.acf(60172), PerformanceCounterCategoryType.SingleInstance, CounterCreationDataCollection);
				}
			}
			catch (System.Exception ex)
			{
				// Failures are logged and swallowed, so a failed setup never stops the type from
				// initializing.
				Tracer.TraceWarning(ey.acf(60410), ex);
			}
		}
	}
}
