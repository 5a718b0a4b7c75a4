using System;
using System.Diagnostics;
using System.Security.Permissions;

namespace GalvoMex.Diagnostics.Performance
{
    /// <summary>
    /// This class wraps the PerformanceCounter class to add a little bit of functionality
    /// in addition to the core PerformanceCounter class.
    /// </summary>
    public class ELROVANPerformanceCounter : IRESPerformanceCounter
    {
        #region Constructors

        /// <summary>
        /// Default constructor that uses the local machine name
        /// and a readOnly value of false ( = read/write)
        /// </summary>
        public ELROVANPerformanceCounter(string category, string name) 
            : this(category, name, Environment.MachineName, false)
        {
        }


        /// <summary>
        /// Constructor all that is needed for a counter that does NOT depend on an instance
        /// </summary>
        public ELROVANPerformanceCounter(string category, string name, string machinename, bool readOnly)
        {
            // Setting the properties does not open the counter, so a bad name or missing access
            // shows up on the first Increment, IncrementBy or Decrement rather than here.
            _pc = new PerformanceCounter 
            { 
                CategoryName = category, 
                CounterName = name, 
                MachineName = machinename, 
                ReadOnly = readOnly 
            };
        }

        /// <summary>
        /// Constructor needed if the counter needs to be 'opened' against a specific instance
        /// name.
        /// </summary>
        public ELROVANPerformanceCounter(string category, string name, string machinename, string instanceName, bool readOnly)
        {
            // A Process lifetime makes the instance go away when this process exits instead of
            // lasting until the machine restarts. The .NET Framework allows this setting only for
            // writable counters in a custom category.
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


        #region Public methods
        /// <summary>
        /// Increment the performance counter by 1
        /// Return value appears to be the actual counter value at this 
        /// moment which is usually one more than it was before the operation
        /// </summary>
        public long Increment()
        {
            // Return the long representation of the return value from PerformanceCounter.Increment()
            return _pc.Increment();
        }


        /// <summary>
        /// Increment the performance counter by some arbitrary value
        /// Return value appears to be the actual counter value at this 
        /// moment so will usually be one greater than it was before the operation
        /// </summary>
        public long IncrementBy(long value)
        {
            // The PerformanceCounter returns the counter value after the change. For example, a
            // value of 10 followed by IncrementBy(3) returns 13.
            return _pc.IncrementBy(value);
        }


        /// <summary>
        /// Decrement the performance counter by 1. The return value from this
        /// operation has no obvious meaning.
        /// </summary>
        public long Decrement()
        {
            // PerformanceCounter.Decrement returns the counter value after the change, so from 10
            // it returns 9.
            return _pc.Decrement();
        }
        #endregion


        #region Fields
        private PerformanceCounter _pc = null;
        #endregion
    }
}
