/*
 * Wraps a records-affected count as an OK result whose equality compares IsOk and RecordsAffected.
 */
namespace GalvoMex.DataAccess {
    public class DataOKResult : OKResult {
        public DataOKResult(int recordsAffected) : base(recordsAffected) {
        }
        public override bool Equals(object obj) {
            // Any object that is not a DataOKResult becomes null here, so the comparison yields
            // false.
            return Equals(obj as DataOKResult);
        }
        public bool Equals(DataOKResult other) {
            var result = other != null && (ReferenceEquals(this, other) || (object.Equals(
                other.IsOk, IsOk) && object.Equals(other.RecordsAffected, RecordsAffected)));
            return result;
        }
        public override int GetHashCode() {
            // Every instance hashes to 0, so equal results always share a hash code.
            var result = 0;
            if (result != 0) {
                return result;
            }
            return result;
        }
    }
}
