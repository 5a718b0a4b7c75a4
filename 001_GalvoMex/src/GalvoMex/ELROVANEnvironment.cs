/*
 * Expands environment-variable references in a string, and reads a single variable without letting
 * exceptions escape. Before expansion, a 32-bit process on a 64-bit OS case-insensitively replaces
 * two substrings, each chosen by dl.vr, so those references resolve to different names.
 */
using System;

namespace GalvoMex
{
    public static class ELROVANEnvironment
    {
        public static string ExpandEnvironmentVariables(string name)
        {
            string text = name;
            // Only a 32-bit process on a 64-bit OS rewrites the text; any other process expands
            // the input unchanged.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    text = text.ReplaceCaseInsensitive(dl.vr(47379), dl.vr(47388));
                    text = text.ReplaceCaseInsensitive(dl.vr(47397), dl.vr(47416));
                }
            }
            return Environment.ExpandEnvironmentVariables(text);
        }

        public static bool TryGetEnvironmentVariable(string variable, out string value)
        {
            bool result = false;
            value = null;
            try
            {
                string text = Environment.GetEnvironmentVariable(variable);
                value = text;
                // A missing variable gives null and so false. A thrown exception goes to
                // ExceptionHandler, and the method also returns false with value still null.
                result = (value != null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }
    }
}
