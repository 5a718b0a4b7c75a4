using System;
using System.Linq;
using System.Runtime.InteropServices;

using GalvoMex;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    /// <summary>
    /// A helper class of extension methods.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Converts a drive letter or printer name.
        /// </summary>
        /// <param name="driveOrPortName">The drive letter or port name to check.</param>
        /// <param name="includeColon">Indicates whether the drive letter should have a valid colon appended. In the case of a
        /// printer port this value is always ignored and a colon is not appended.</param>
        /// <returns>A <see cref="string"/> indicating the name, or <see langword="null"/> if it is not valid.</returns>
        public static string MakeValidDriveLetter(this string driveOrPortName, bool includeColon = true)
        {
            // Null, empty or whitespace input returns an empty string, not null.
            var result = string.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(driveOrPortName))
                {
                    // Surrounding spaces and any trailing colons are removed first, so "c", "c:"
                    // and " c:: " all become "c".
                    result = driveOrPortName.Trim().TrimEnd(':');
                    // Only a one-character name must be a letter; longer names such as printer
                    // ports pass through unchanged.
                    if (result.Length == 1 && !result.All(char.IsLetter))
                    {
                        throw new ArgumentException(
                            string.Format(Strings.DriveLetterNotValid, result));
                    }
                    // The colon is added to any name that passes, including a longer port name.
                    if (includeColon)
                    {
                        result += ":";
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                // Null is returned only when validation or trimming throws, after the exception
                // handler has been given the exception.
                result = null;
            }
            return result;
        }
    }
}
