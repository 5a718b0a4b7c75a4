using System;
using System.Diagnostics.CodeAnalysis;

namespace GalvoMex
{
    /// <summary>
    /// Provides functionality to work with environment
    /// </summary>
    public static class ELROVANEnvironment
    {
        /// <summary>
        /// Replaces the name of each environment variable embedded in the specified string with the string equivalent of the value of the variable, 
        /// then returns the resulting string.
        /// </summary>
        /// <param name="name">A string containing the names of zero or more environment variables. Each environment variable is quantified with a preceding and following percent sign (%).</param>
        /// <returns>A string with each environment variable replaced by its value.</returns>
        /// <exception cref="T:System.ArgumentNullException">
        ///   <paramref name="name" /> is null.</exception>
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "Not used as URI here")]
        public static string ExpandEnvironmentVariables([NotNull] string name)
        {
            var edited = name;

            // In a 32-bit process on 64-bit Windows, %ProgramFiles% and %CommonProgramFiles%
            // expand to the x86 folders, so they are rewritten to the W6432 variables that hold
            // the native paths.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                // The match ignores case, so %programfiles% is rewritten too; %ProgramFiles(x86)%
                // never matches because the closing percent sign must follow directly.
                edited = edited.ReplaceCaseInsensitive(@"%ProgramFiles%", @"%ProgramW6432%");
                edited = edited.ReplaceCaseInsensitive(@"%CommonProgramFiles%", @"%CommonProgramW6432%");
            }

            // Names that are not defined are left as written, percent signs included, and a string
            // with no variables comes back unchanged.
            var expanded = Environment.ExpandEnvironmentVariables(edited);
            return expanded;
        }

        /// <summary>
        /// Retrieves the value of an environment variable.
        /// </summary>
        /// <param name="variable">The name of the environment variable.</param>
        /// <param name="value">An environment variable's value or null if the environment variable is not found.</param>
        /// <returns>true when the environment variable with name "variable" is found; otherwise, false. </returns>
        public static bool TryGetEnvironmentVariable([NotNull] string variable, out string value)
        {
            // Set before the try so the out value is null on every failure path.
            value = null;

            // we need to catch all exceptions here and log it because of extremely critical location of use
            try
            {
                // Null here means the variable is not defined; an empty string can still count as
                // found.
                var tmp = Environment.GetEnvironmentVariable(variable);
                value = tmp;
                return tmp != null;
            }
            catch (Exception e)
            {
                // Every failure is reported through the handler and turned into a false result, so
                // callers never see an exception from here.
                ExceptionHandler.HandleException(e);
                return false;
            }
        }
    }
}
