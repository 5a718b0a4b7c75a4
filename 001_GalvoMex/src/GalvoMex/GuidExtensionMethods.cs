/*
 * Extension methods on Guid that check a value against a settable invalid marker and format it as
 * uppercase strings, including a license code built from its characters. InvalidGuid starts as
 * Guid.Empty and can be reassigned, which changes the result of every later IsValid call.
 */
using System;
using System.Linq;

namespace GalvoMex
{
    public static class GuidExtensionMethods
    {
        public static Guid InvalidGuid { get; set; }

        static GuidExtensionMethods()
        {
            InvalidGuid = Guid.Empty;
        }

        public static bool IsValid(this Guid guid)
        {
            return (guid != InvalidGuid);
        }

        /// <summary>
        /// A null value counts as invalid, just like a value equal to InvalidGuid.
        /// </summary>
        public static bool IsValid(this Guid? guid)
        {
            if (guid.HasValue && guid.Value != InvalidGuid)
                return true;
            else
                return false;
        }

        public static string ToELROVANString(this Guid guid)
        {
            return guid.ToString(dl.vr(46296)).ToUpper();
        }
        /// <summary>
        /// Converts a SiteID member to its ELROVAN License Code
        /// </summary>
        /// <param name="siteID">Value to convert.</param>
        /// <returns>The license code built from the site ID.</returns>
        public static string ToELROVANLicenseCode(this Guid siteID)
        {
            string ELROVANSiteID = ToELROVANString(siteID).Replace(dl.vr(46302), string.Empty).Replace(dl.vr(46300), string.Empty).Replace(dl.vr(46242), string.Empty).ToUpper();

            // Takes eight groups of four characters from the first 32 characters left after the
            // removals. If fewer than 32 remain, Substring throws ArgumentOutOfRangeException.
            return string.Format(dl.vr(46240), ELROVANSiteID.Substring(0, 4), ELROVANSiteID.Substring(4, 4), ELROVANSiteID.Substring(8, 4), ELROVANSiteID.Substring(12, 4), ELROVANSiteID.Substring(16, 4), ELROVANSiteID.Substring(20, 4), ELROVANSiteID.Substring(24, 4), ELROVANSiteID.Substring(28, 4));
        }
    }
}
