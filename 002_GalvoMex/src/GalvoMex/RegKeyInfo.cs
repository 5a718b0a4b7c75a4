namespace GalvoMex
{
    using Microsoft.Win32;
    using System.Diagnostics.CodeAnalysis;
    using System.Security;

    /// <summary>
    /// Holds the number of sub-keys and values of a registry key.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Considered excessive coupling is intentional.")]
    public class RegKeyInfo
    {
        /// <summary>
        /// Both counts are set once in the internal constructor, so outside code can read them but
        /// cannot create or change them.
        /// </summary>
        public int SubKeyCount { get; private set; }

        public int ValueCount { get; private set; }

        /// <summary>
        /// Values are stored as given, with no range check, so a negative count would pass through
        /// unchanged.
        /// </summary>
        internal RegKeyInfo(int subKeyCount, int valueCount)
        {
            this.SubKeyCount = subKeyCount;
            this.ValueCount = valueCount;
        }
    }
}
