/*
 * Extension methods that turn an int into an enum value or into a bool.
 */
using System;

namespace GalvoMex
{
    public static class IntExtensionMethods
    {
        #region Extensions

        public static T ToAnEnum<T>(this int original) where T : struct
        {
            return ToAnEnum<T>(original, default(T));
        }

        public static T ToAnEnum<T>(this int original, T defaultValue) where T : struct
        {
            T retVal = defaultValue;

            try
            {
                // Enum.ToObject accepts numbers that match no named member. The default is used
                // only when this call throws, for example when T is not an enum type.
                retVal = (T)Enum.ToObject(typeof(T), original);
            }
            catch { }

            return retVal;
        }

        public static bool ToBool(this int original)
        {
            return (original != 0);
        }
        #endregion
    }
}
