/*
 * Normalises a drive or port name into a label, adding a trailing colon by default and rejecting
 * single characters that are not letters.
 */
using GalvoMex;
using System;
using System.Linq;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    public static class Helper
    {
        public static string MakeValidDriveLetter(this string driveOrPortName, bool includeColon = true)
        {
            string label = string.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(driveOrPortName))
                {
                    // Surrounding spaces and all trailing colons are stripped, so " d:: " becomes
                    // "d" and then "d:".
                    label = driveOrPortName.Trim().TrimEnd(':');

                    // Only one-character labels are checked, so "COM1" passes and becomes "COM1:",
                    // while "5" is rejected.
                    if (label.Length == 1 && !label.All(char.IsLetter))
                        throw new ArgumentException(string.Format("'{0}' is not a valid drive label.", label));

                    if (includeColon)
                        label += ':';
                }
            }
            catch(Exception ex)
            {
                // On an invalid label the result is null, while null or blank input returns an
                // empty string.
                label = null;
                ExceptionHandler.HandleException(ex);
            }
            return label;
        }
    }
}
