/*
 * Represents an operation that did not succeed, holding an error message and, when built from one,
 * the exception behind it. The exception constructor takes the message path, then records the
 * exception. HandleException passes the stored exception, or one wrapping the message, on to
 * ExceptionHandler.
 */
using System;
using GalvoMex.DataAccess;
using GalvoMex.Properties;

namespace GalvoMex
{
    public class FailedResult
        : Result
    {
        private readonly string _error = string.Empty;

        public override bool IsOk { get { return false; } }

        public override bool NotConnected { get { return false; } }

        public override string Error { get { return _error; } }

        public Exception Exception { get; private set; }

        public bool HasException { get { return (Exception != null); } }

        public FailedResult(Exception exception)
            : this(exception.Message)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(Strings.EXCEPTION_NULL__EXCEPTION);
            }

            Exception = exception;
        }

        public override string ToString()
        {
            return "FailedResult";
        }

        /// <summary>
        /// The message is formatted with args, and if formatting throws the raw text is kept, so
        /// "Missing {0}" with no args stays "Missing {0}" instead of failing.
        /// </summary>
        public FailedResult(string error, params object[] args)
            : base(0)
        {
            if (error == null)
            {
                throw new ArgumentNullException(Strings.VAILDATE__NO_ERROR_TEXT);
            }

            try
            {
                _error = String.Format(error, args);
            }
            catch (FormatException)
            {
                _error = error;
            }
        }

        public void HandleException(string extraInfo, params object[] args)
        {
            // When no exception was recorded, the error text is wrapped so the handler always
            // receives one.
            Exception exception = Exception ?? new Exception(Error);
            ExceptionHandler.HandleException(exception, extraInfo, args);
        }

        public void HandleException()
        {
            Exception exception = Exception ?? new Exception(Error);
            ExceptionHandler.HandleException(exception);
        }

        public override bool Equals(object obj)
        {
            bool result = Equals(obj as FailedResult);

            return result;
        }

        public bool Equals(FailedResult other)
        {
            // The stored exception is not compared, so two failures with the same message and
            // connection flag are equal.
            bool result = (!ReferenceEquals(null, other) && (ReferenceEquals(this, other) || (Equals(other.IsFailed, IsFailed) && Equals(other.NotConnected, NotConnected) && Equals(other.Error, Error))));

            return result;
        }

        public override int GetHashCode()
        {
            int result = 0;

            return result;
        }
    }
}
