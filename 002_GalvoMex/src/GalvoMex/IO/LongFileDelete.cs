using System.IO;

namespace GalvoMex.IO
{
    public static partial class LongFile
    {
        public static void Delete(string path)
        {
            DeleteFile(path);
        }

        public static void EncryptFile(string path)
        {
            File.Encrypt(LongHelper.GetLongWin32Path(path));
        }
    }
}
