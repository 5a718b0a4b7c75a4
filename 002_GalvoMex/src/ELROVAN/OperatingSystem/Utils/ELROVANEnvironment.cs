/*
 * Expands environment variables in a string. When a 32-bit process runs on 64-bit Windows, Program
 * Files variables are redirected to the 32-bit folder.
 */
using System;
namespace ELROVAN.OperatingSystem.Utils
{
    public static class ELROVANEnvironment
    {
        public static string ExpandEnvironmentVariables(string name)
        {
            string value;

            value = name;
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                value = value.ToUpper().Replace(@"%PROGRAMW6432%", @"%PROGRAMFILES%");
                // Runs after the first replace, so %PROGRAMW6432% also ends as
                // %PROGRAMFILES(X86)%. The whole string is upper-cased before each match.
                value = value.ToUpper().Replace(@"%PROGRAMFILES%", @"%PROGRAMFILES(X86)%");
            }

            return Environment.ExpandEnvironmentVariables(value);
        }
    }
}
