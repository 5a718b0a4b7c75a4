using System;
using GalvoMex.DataAccess;

namespace GalvoMex
{
    /// <summary>
    /// Represents the immutable class OKResult.
    /// Instance is immutable and class OKResult is immutable.
    /// </summary>
    public class OKResult : Result
    {
        #region data 

        // The static instance
        internal static readonly OKResult Instance = new OKResult(0);

        #endregion data

        #region boolean

        /// <summary>
        /// Gets a value, indicating wheter the Result is OK or not.
        /// Always true for OKResult.
        /// </summary>
        public override bool IsOk
        {
            // Always OK
            get { return true; }
        }

        /// <summary>
        /// Gets a value, indicating wheter the Result is Not Connected or not.
        /// Always false for OKResult.
        /// </summary>
        public override bool NotConnected
        {
            // An OK result is never a lost connection; FromXml only asks NotConnected when Ok is
            // false.
            get { return false;  }
        }

        #endregion boolean

        #region error string

        /// <summary>
        /// Gets a string representing the error.
        /// Is always empty! OK result...
        /// </summary>
        public override string Error
        {
            // Empty rather than null, so callers can use Error without a null check.
            get { return string.Empty;  }
        }

        #endregion error string

        #region functions

        public override string ToString()
        {
            // Return the result
            return "OK Result";
        }

        /// <summary>
        /// Any object that is not an OKResult, including null, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (Equals(obj as OKResult));
        }

        #endregion functions

        /// <summary>
        /// Protected so only derived types can create counted results; plain OK results share
        /// Instance.
        /// </summary>
        protected OKResult(int recordsAffected) : base(recordsAffected) {}

        #region IEquatable<OKResult>

        public bool Equals(OKResult other)
        {
            if (other == null)
            { return false; }

            if (ReferenceEquals(this, other))
            { return true; }

            // IsOk is always true here, so equality comes down to RecordsAffected, e.g. two
            // results with 5 records are equal.
            return Object.Equals(other.IsOk, IsOk) && 
                Object.Equals(other.RecordsAffected, RecordsAffected);
        }

        public override int GetHashCode()
        {
            // A constant hash keeps equal results in one bucket, since equality depends on the
            // count.
            return 0;
        }

        #endregion IEquatable<OKResult>
    }
}
