using GalvoMex.Obsolete;

namespace VDXClient
{
    /// <summary>
    /// Password-based string encryption, as GalvoMex.Obsolete.Crypto does it.
    /// </summary>
    internal static class Encryption
    {
        public static string Encrypt(string value, string password, bool shortEncryption)
        {
            return Crypto.Encrypt(value, password, shortEncryption);
        }

        public static string Decrypt(string value, string password, bool shortEncryption)
        {
            return Crypto.Decrypt(value, password, shortEncryption);
        }
    }
}
