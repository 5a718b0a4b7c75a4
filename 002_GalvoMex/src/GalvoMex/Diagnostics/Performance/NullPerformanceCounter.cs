namespace GalvoMex.Diagnostics.Performance
{
    /// <summary>
    /// Stands in when a real counter is missing or could not be created, so callers can keep
    /// counting without checking for null.
    /// </summary>
    public class NullPerformanceCounter : IRESPerformanceCounter
    {
        public long Increment()
        {
            // Return a zero so it's obvious that
            // the actual performance counter is not idncremented
            return 0;
        }

        /// <summary>
        /// Echoes the requested amount back rather than a running total. For example,
        /// IncrementBy(5) returns 5 every time it is called.
        /// </summary>
        public long IncrementBy(long value)
        {
            // Not very useful but at least we know we achieved the goal
            return value;
        }

        public long Decrement()
        {
            // Return a zero so it's obvious that
            // the actual performance counter is not idncremented
            return 0;
        }
    }
}
