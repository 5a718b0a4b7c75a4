/*
 * Adds a try-pattern reader for nullable structs that reports whether a value exists and returns
 * it through an out parameter.
 */
using System;

namespace GalvoMex
{
    public static class NullableExtensions
    {
        public static bool TryGetValue<T>(this Nullable<T> nullable, out T value) where T : struct
        {
            if (nullable.HasValue)
            {
                value = nullable.Value;
                return true;
            }
            else
            {
                // With no value, the out parameter still has to be assigned, so it gets
                // default(T), for example 0 for int.
                value = default(T);
                return false;
            }
        }
    }
}
