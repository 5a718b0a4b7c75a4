/*
 * Represents success with empty error text, sharing one zero-record instance; the protected
 * constructor lets derived types carry another count.
 */
namespace GalvoMex
{
    public class OKResult
        : Result
    {
        internal static readonly OKResult Instance = new OKResult(0);

        public override bool IsOk { get { return true; } }

        public override bool NotConnected { get { return false; } }

        public override string Error { get { return string.Empty; } }

        protected OKResult(int recordsAffected)
            : base(recordsAffected)
        {
        }

        public override string ToString()
        {
            return "OKResult";
        }

        public override bool Equals(object obj)
        {
            bool result = Equals(obj as OKResult);

            return result;
        }

        public bool Equals(OKResult other)
        {
            // Results are equal when both succeed with the same record count; Error is always
            // empty here, so it is not compared.
            bool result = (!ReferenceEquals(null, other) && (ReferenceEquals(this, other) || (Equals(other.IsOk, IsOk) && Equals(other.RecordsAffected, RecordsAffected))));

            return result;
        }

        public override int GetHashCode()
        {
            // Every instance hashes to zero, so equal results always share a hash code.
            int result = 0;

            return result;
        }
    }
}
