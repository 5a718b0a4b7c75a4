/*
 * Converts a bool to an integer flag: true gives 1, false gives 0.
 */
namespace GalvoMex
{
    public static class BoolExtensionMethods
    {
        public static int ToInt(this bool original)
        {
            return original ? 1 : 0;
        }
    }
}
