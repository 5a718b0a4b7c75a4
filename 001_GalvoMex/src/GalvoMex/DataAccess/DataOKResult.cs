using System;

namespace GalvoMex.DataAccess
{
    /// <summary>
    /// Identifies an OK result that was derived from an encapsulation of a data operation, like an UPSERT or a DELETE, that performs the operation but provides a count of the affected data records.
    /// </summary>
    public partial class DataOKResult : OKResult
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataOKResult"/> class.
        /// </summary>
        /// <param name="recordsAffected">The records affected by the operation.</param>
        /// <exception cref="System.ArgumentException">An <see cref="ArgumentException"/> will be generated if <paramref name="recordsAffected"/> is less than zero.
        ///  Negative records affected is a mathmatical impossibility and as such should never be seen.</exception>
        public DataOKResult(int recordsAffected)
            : base(recordsAffected)
        { }

        #endregion

        #region Methods

        #region IEquatable<DataOKResult> Members


        /// <inheritdoc cref="object.Equals(object)" />
        /// <param name="obj">The object to compare.</param>
        /// <returns>A value indicating if the specified objective is equal to the current instance.</returns>
        public override bool Equals(object obj)
        {
            // A non-DataOKResult argument becomes null and is passed to the typed Equals overload,
            // which decides equality, including the null case.
            return (Equals(obj as DataOKResult));
        }

        /// <inheritdoc cref="object.GetHashCode()" />
        /// <returns>The hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // The hash starts at 0 and stays 0, because 0 times 397 is 0. Every instance gets the
            // same hash code, so all instances fall into one hash bucket, while equality is still
            // decided by Equals.
            int hashcode = 0;

            // ReSharper disable NonReadonlyFieldInGetHashCode
            hashcode = unchecked(hashcode * 397);
            // A constant hash keeps the rule that equal objects have equal hashes, whatever fields
            // Equals compares.
            return hashcode;
            // ReSharper restore NonReadonlyFieldInGetHashCode
        }

        #endregion

        #endregion
    }
}
