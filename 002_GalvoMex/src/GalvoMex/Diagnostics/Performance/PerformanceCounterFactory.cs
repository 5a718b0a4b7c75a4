using System;
using System.Diagnostics;

namespace GalvoMex.Diagnostics.Performance
{
    public static class PerformanceCounterFactory
    {
        /// <summary>
        /// Create an instance of a performance counter for the local computer.
        /// If the performance counter category or the specific counter do not exist,
        /// the object that is created is of type NullPerformanceCounter to indicate
        /// that the counter will not be incremented.
        /// </summary>
        /// <param name="categoryName">Name of the counter category</param>
        /// <param name="counterName">Name of the counter within a category. The counter
        /// category and the counter name must exist on the local computer before
        /// an actual performance counter can be created.
        /// </param>
        public static IRESPerformanceCounter Create(string categoryName,
                                                                        string counterName)
        {
            // Uses the local machine and a writable counter.
            return Create(categoryName, counterName, Environment.MachineName, false);
        }

        /// <summary>
        /// Never throws and never returns null. A missing category or counter, or any exception,
        /// yields a NullPerformanceCounter, and only the exception case is traced.
        /// </summary>
        public static IRESPerformanceCounter Create(string categoryName,
                                                                    string counterName,
                                                                    string machine,
                                                                    bool readOnly)
        {
            IRESPerformanceCounter myCounter = null;

            try
            {
                // Return a dummy performance counter object if the category or the counter
                // do not exist. This is so that the caller can continue to perform
                // normally and not have a performance counter fault that might 
                // crash the software
                if (PerformanceCounterCategory.Exists(categoryName)
                    && PerformanceCounterCategory.CounterExists(counterName, categoryName, machine))
                {
                    myCounter = new ELROVANPerformanceCounter(categoryName, counterName, machine, readOnly);
                }
                else
                {
                    myCounter = new NullPerformanceCounter();
                }
            }
            catch (Exception ex)
            {
                // This is so the system can be installed and run without
                // the performance counters created until someone gets
                // around to creating the factory installer and calls it
                // as part of an msiepc_**** installer project
                Tracer.TraceWarning(string.Format("Unexpected error creating performance counter. " +
                                                           "Category: [{0}] Counter: [{1}] Exception type: [{2}]",
                                                           categoryName, counterName, ex.ToString()));

                myCounter = new NullPerformanceCounter();
            }

            return myCounter;
        }


        /// <summary>
        /// Same as the overload above, but it opens the counter against a named instance. The
        /// existence checks do not look at the instance name.
        /// </summary>
        public static IRESPerformanceCounter Create(string categoryName,
                                                                    string counterName,
                                                                   string machine,
                                                                    string instanceName,
                                                                    bool readOnly)
        {
            IRESPerformanceCounter myCounter = null;

            try
            {
                // Return a dummy performance counter object if the category or the counter
                // do not exist. This is so that the caller can continue to perform
                // normally and not have a performance counter fault that might 
                // crash the software
                if (PerformanceCounterCategory.Exists(categoryName)
                    && PerformanceCounterCategory.CounterExists(counterName, categoryName, machine))
                {
                    myCounter = new ELROVANPerformanceCounter(categoryName, counterName, machine, instanceName, readOnly);
                }
                else
                {
                    myCounter = new NullPerformanceCounter();
                }
            }
            catch (Exception ex)
            {
                // This is so the system can be installed and run without
                // the performance counters created until someone gets
                // around to creating the factory installer and calls it
                // as part of an msiepc_**** installer project
                Tracer.TraceWarning(string.Format("Unexpected error creating performance counter. " +
                                                          "Category: [{0}] Counter: [{1}] Exception type: [{2}]",
                                                          categoryName, counterName, ex.ToString()));

                myCounter = new NullPerformanceCounter();
            }

            return myCounter;
        }
    }
}
