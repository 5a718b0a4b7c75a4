/*
 * Guid helpers: validity checks against a configurable sentinel, and two uppercase text forms, the
 * second built from the first.
 */
using System;


namespace GalvoMex
{
    public static class GuidExtensionMethods
    {
        /// <summary>
        /// Settable, so changing it changes what every IsValid call rejects.
        /// </summary>
        public static Guid InvalidGuid { get; set; } = Guid.Empty;
        public static bool IsValid(this Guid guid)
        {
            return guid != InvalidGuid; // default value
        }

        /// <summary>
        /// A null Guid is invalid.
        /// </summary>
        public static bool IsValid(this Guid? guid)
        {
            return (guid.HasValue == true && guid.Value != InvalidGuid);
        }

        public static string ToELROVANString(this Guid guid)
        {
            return guid.ToString("B").ToUpper();
        }

        public static string ToELROVANLicenseCode(this Guid siteID)
        {
            var rawSiteCode = siteID.ToELROVANString().Replace("{", string.Empty).Replace("-", string.Empty).Replace("}", string.Empty).ToUpper();
            // The 32 hex digits are regrouped in fours, so 00112233-4455-6677-8899-aabbccddeeff
            // becomes 0011-2233-4455-6677-8899-AABB-CCDD-EEFF.
            var siteCode = $"{rawSiteCode.Substring(0, 4)}-{rawSiteCode.Substring(4, 4)}-{rawSiteCode.Substring(8, 4)}-{rawSiteCode.Substring(12, 4)}-{rawSiteCode.Substring(16, 4)}-{rawSiteCode.Substring(20, 4)}-{rawSiteCode.Substring(24, 4)}-{rawSiteCode.Substring(28, 4)}";

            return siteCode;
        }
    }
}
