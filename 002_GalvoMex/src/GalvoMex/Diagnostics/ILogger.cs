using System;

namespace GalvoMex.Diagnostics
{
    /// <summary>
    /// Defines a class to log data for diagnostic purposes.
    /// </summary>
    public interface ILogger : IDisposable
    {
        /// <summary>
        /// Gets our sets whether the logger should be enabled or not.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Threshold on Tracer.LogSeverity that the logger is meant to filter by; the
        /// property name keeps its spelling, so renaming it breaks every implementer.
        /// </summary>
        Tracer.LogSeverity SeverityThreshhold { get; set; }        
    }
}
