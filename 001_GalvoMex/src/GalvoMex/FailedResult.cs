using System;

namespace GalvoMex
{
    /// <summary>
    /// The <see cref="FailedResult"/> represents an failed operation with information about info about the evenet that causes the failure.
    /// FailedRescult provides an error string and an inner exception if the error was caused by an exception.
    /// </summary>
    public partial class FailedResult : Result
    {
        private readonly string _error = string.Empty;

        #region boolean

        /// <summary>
        /// Gets a value, indicating wheter the Result is OK or not.
        /// Always false for FailedResult.
        /// </summary>
        public override bool IsOk
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value, indicating wheter the Result is Not Connected or not.
        /// Always false for FailedResult.
        /// </summary>
        public override bool NotConnected
        {
            get { return false;  }
        }
        #endregion boolean

        #region error string

        public override string Error
        {
            get { return _error; }
        }

        #endregion error string

        public Exception Exception { get; private set; }

        public bool HasException
        {
            get { return (Exception != null); }
        }

        /// <summary>
        /// Initializes a new <see cref="FailedResult"/> with the specified error and no inner exception.
        /// </summary>
        /// <param name="error"> A string specifying the cause of the error. </param>
        /// <param name="args"> A set of arguments to use when formating the error string. </param>
        public FailedResult(string error, params object[] args) : base(0)
        {
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }

            // The error doubles as a format string; text with stray braces, e.g. "a {x}", throws
            // FormatException and is kept unformatted.
            try
            {
                _error = String.Format(error, args);
            }
            catch(FormatException)
            {
                _error = error;
            }
        }

        /// <summary>
        /// Initializes a new <see cref="FailedResult"/> with the specified inner exception exception.
        /// </summary>
        /// <param name="exception"> The exception causing the failed result. </param>
        public FailedResult(Exception exception) : this(exception.Message)
        {
            // This check runs after exception.Message was read in the chained constructor, so a
            // null exception fails before reaching it.
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            Exception = exception;
        }

        #region functions

        public void HandleException(string extraInfo, params object[] args)
        {
            // Without a stored exception one is built from the error text, so the handler always
            // receives an exception.
            Exception exception = Exception ?? new Exception(Error);

            ExceptionHandler.HandleException(exception, extraInfo, args);
        }

        public void HandleException()
        {
            Exception exception = Exception ?? new Exception(Error);

            ExceptionHandler.HandleException(exception);
        }

        public override string ToString()
        {
            // Return the result
            return "Failed Result";
        }

        public override bool Equals(object obj)
        {
            // Equals(FailedResult) is not defined here, so this binds to the nearest overload that
            // takes a FailedResult.
            return (Equals(obj as FailedResult));
        }

        public override int GetHashCode()
        {
            // Constant hash, consistent with any equality but giving no spread across buckets.
            return 0;
        }

        #endregion functions
    }
}
