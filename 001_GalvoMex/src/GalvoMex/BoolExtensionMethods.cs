/*
 * Converts a bool to an int bit: true gives 1 and false gives 0.
 */
namespace GalvoMex
{
	public static class BoolExtensionMethods
	{
		public static int ToInt( this bool original )
		{
			int bit;
			bit = (original ? 1 : 0);
			return bit;
		}
	}
}
