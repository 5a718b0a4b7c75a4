/*
 * Int conversions to an enum member or a bool.
 */
using System;


namespace GalvoMex
{
    public static class IntExtensionMethods
    {
        public static T ToAnEnum<T>(this int original) where T : struct
        {
            return original.ToAnEnum(default(T));
        }

        public static T ToAnEnum<T>(this int original, T defaultValue) where T : struct
        {
            var result = defaultValue;

            try
            {
                // A non-enum T throws here and the default is returned; an int with no matching
                // member still converts without error.
                result = (T)Enum.ToObject(typeof(T), original);
            }
            catch
            {
            }

            return result;
        }

        public static bool ToBool(this int original)
        {
            // Any nonzero value, including negatives, is true.
            return (original != 0);
        }
    }
}
