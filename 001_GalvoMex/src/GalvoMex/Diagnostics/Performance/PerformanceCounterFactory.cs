using System;
using System.Diagnostics;
using GalvoMex.Diagnostics.Tracing;

namespace GalvoMex.Diagnostics.Performance
{
    #region Factory 

    /// <summary>
    /// Every Create overload returns a usable counter and never null: a missing category or
    /// counter, or any exception while checking, gives a NullPerformanceCounter.
    /// </summary>
    public static class PerformanceCounterFactory
    {
        #region Static Methods
        /// <summary>
        /// Factory method to create a performance counter
        /// </summary>
        public static IRESPerformanceCounter Create(string categoryName, string counterName)
        {
            // Uses the local machine and opens the counter writable.
            return Create(categoryName, counterName, Environment.MachineName, false);
        }
        
        /// <summary>
        /// Factory method to create a performance counter
        /// </summary>
        public static IRESPerformanceCounter Create(string categoryName, string counterName, string machine, bool readOnly)
        {
            IRESPerformanceCounter pc = null;
            
            try
            {
                // CounterExists is checked against the given machine, but Exists only against the
                // local one, so a category missing locally falls back to the null counter even
                // when the remote machine has it.
                if (PerformanceCounterCategory.Exists(categoryName) && PerformanceCounterCategory.CounterExists(counterName, categoryName, machine))
                {
                    pc = new ELROVANPerformanceCounter(categoryName, counterName, machine, readOnly);
                }
                else
                {
                    pc = new NullPerformanceCounter();
                }
            }
            catch (Exception ex)
            {
                pc = new NullPerformanceCounter();
                Tracer.TraceWarning(string.Format("Failed to load [{0}].[{1}] : [{2}]", categoryName, counterName, ex.ToString()));
            }

            return pc;
        }

        /// <summary>
        /// Factory method to create a performance counter
        /// </summary>
        public static IRESPerformanceCounter Create(string categoryName, string counterName, string machine, string instanceName, bool readOnly)
        {
            IRESPerformanceCounter pc = null;

            try
            {
                if (PerformanceCounterCategory.Exists(categoryName) && PerformanceCounterCategory.CounterExists(counterName, categoryName, machine))
                {
                    pc = new ELROVANPerformanceCounter(categoryName, counterName, machine, instanceName, readOnly);
                }
                else
                {
                    pc = new NullPerformanceCounter();
                }
            }
            catch (Exception ex)
            {
                pc = new NullPerformanceCounter();
                Tracer.TraceWarning(string.Format("Failed to load [{0}].[{1}] : [{2}]", categoryName, counterName, ex.ToString()));
            }

            return pc;
        }
        #endregion Static Methods
    }
    #endregion Factory

    #region Null Performance Counter
    /// <summary>
    /// Null object implementation of Performance counter.
    /// </summary>
    public class NullPerformanceCounter : IRESPerformanceCounter
    {
        #region IRESPerformanceCounter Members

        /// <summary>
        /// Null object increment by 0
        /// </summary>
        public long Increment()
        {
            long retVal = 0;
            return retVal;
        }

        /// <summary>
        /// null object simply returns the value
        /// </summary>
        public long IncrementBy(long value)
        {
            // Echoes the argument, so IncrementBy(5) returns 5 whatever came before.
            return value;
        }

        /// <summary>
        /// Null object decrement by 0
        /// </summary>
        public long Decrement()
        {
            long retVal = 0;
            return retVal;
        }
        #endregion
    }
    #endregion

    #region ELROVAN Performance Counter
    /// <summary>
    /// Simple wrapper around windows performance counter.
    /// </summary>
    public class ELROVANPerformanceCounter : IRESPerformanceCounter
    {
        #region Private Variables

        /// <summary>
        /// Underlying performance counter.
        /// </summary>
        private PerformanceCounter _pc = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor setting category names, counter name misc settings.
        /// </summary>
        public ELROVANPerformanceCounter(string category, string name)
            : this(category, name, Environment.MachineName, false)
        {
        }

        /// <summary>
        /// Constructor setting category names, counter name misc settings.
        /// </summary>
        public ELROVANPerformanceCounter(string category, string name, string machinename, bool readOnly)
        {
            // The underlying counter is not disposed by this wrapper.
            _pc = new PerformanceCounter
                      {
                          CategoryName = category,
                          CounterName = name,
                          MachineName = machinename,
                          ReadOnly = readOnly
                      };
        }

        /// <summary>
        /// Constructor setting category names, counter name, instance name new and misc settings.
        /// </summary>
        public ELROVANPerformanceCounter(string category, string name, string machinename, string instanceName, bool readOnly)
        {
            _pc = new PerformanceCounter
                      {
                          CategoryName = category,
                          CounterName = name,
                          MachineName = machinename,
                          InstanceName = instanceName,
                          InstanceLifetime = PerformanceCounterInstanceLifetime.Process,
                          ReadOnly = readOnly
                      };
        }
        #endregion

        #region IRESPerformanceCounter Members  

        /// <summary>
        /// Wraps performance counter method.
        /// </summary>
        public long Increment()
        {
            long retVal;

            retVal = _pc.Increment();

            return retVal;
        }

        /// <summary>
        /// Wraps performance counter method.
        /// </summary>
        public long IncrementBy(long value)
        {
            long retVal;

            retVal = _pc.IncrementBy(value);

            return retVal;
        }

        /// <summary>
        /// Wraps performance counter method.
        /// </summary>
        public long Decrement()
        {
            long retVal;

            retVal = _pc.Decrement();

            return retVal;
        }
        #endregion

    }


    #endregion
}
