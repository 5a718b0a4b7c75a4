/*
 * Unwraps a nullable struct in Try style, returning true with its value, or false with default(T),
 * which is 0 for int.
 */
namespace GalvoMex
{
	public static class NullableExtensions
	{
		public static bool TryGetValue<T>(
			this T? nullable,
			out T value )
			where T : struct
		{
			bool success;

			if (nullable.HasValue)
			{
				value = nullable.Value;
				success = true;
			}
			else
			{
				value = default( T );
				success = false;
			}

			return success;
		}
	}
}
