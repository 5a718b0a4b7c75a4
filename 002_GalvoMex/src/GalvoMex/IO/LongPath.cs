using System.IO;

namespace GalvoMex.IO
{
    internal static class LongPath
    {
        internal static readonly char DirectorySeparatorChar = Path.DirectorySeparatorChar;
        internal static readonly char AltDirectorySeparatorChar = Path.AltDirectorySeparatorChar;
        internal static readonly char VolumeSeparatorChar = Path.VolumeSeparatorChar;

        internal static string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        internal static string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(LongHelper.GetNormalPath(path));
        }

        internal static string GetFileName(string path)
        {
            return Path.GetFileName(LongHelper.GetNormalPath(path));
        }

        internal static string GetNormalPath(string path)
        {
            return LongHelper.GetNormalPath(path);
        }

        internal static string GetPathRoot(string path)
        {
            return Path.GetPathRoot(LongHelper.GetNormalPath(path));
        }

        internal static string GetTempFileName()
        {
            return Path.GetTempFileName();
        }

        internal static string GetTempPath()
        {
            return Path.GetTempPath();
        }
    }
}
