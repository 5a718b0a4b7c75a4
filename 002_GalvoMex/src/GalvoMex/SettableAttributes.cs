using System.IO;

namespace GalvoMex
{
    public static partial class FileOperations
    {
        private const FileAttributes SettableAttributes = FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System | FileAttributes.Archive | FileAttributes.Normal | FileAttributes.Temporary | FileAttributes.Offline | FileAttributes.NotContentIndexed;

        public static FileAttributes GetSettableAttributes(FileAttributes attributes)
        {
            return attributes & SettableAttributes;
        }
    }

    public static partial class LongFileOperations
    {
        public static FileAttributes GetSettableAttributes(FileAttributes attributes)
        {
            return FileOperations.GetSettableAttributes(attributes);
        }
    }
}
