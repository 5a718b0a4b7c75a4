/*
 * Extension methods on byte arrays that encrypt or decrypt with AES through a new
 * AesCryptoProvider on each call, decode decrypted bytes to a string, and compute a hex SHA-1
 * digest.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using GalvoMex.Security;

namespace GalvoMex.ExtensionMethods
{
    public static class ByteExtensionMethods
    {
        public static byte[] EncryptAes(this byte[] original)
        {
            using (var cryptoProvider = new AesCryptoProvider())
            {
                return cryptoProvider.Encrypt(original);
            }
        }

        public static byte[] DecryptAes(this byte[] original)
        {
            using (var cryptoProvider = new AesCryptoProvider())
            {
                return cryptoProvider.Decrypt(original);
            }
        }

        public static string DecryptAesToString(this byte[] original)
        {
            // Encoding.Unicode is UTF-16 little-endian, so this overload only round-trips text
            // that was encoded the same way before encryption.
            return original.DecryptAesToString(Encoding.Unicode);
        }

        public static string DecryptAesToString(this byte[] original, Encoding encoding)
        {
            return encoding.GetString(original.DecryptAes());
        }

        public static string GetSHA1HashValue(this byte[] original)
        {
            if (original == null) return null;

            string hash;
            try
            {
                using (var hashAlgorithm = new SHA1CryptoServiceProvider())
                {
                    var data = hashAlgorithm.ComputeHash(original);
                    // BitConverter yields pairs like "0A-1B"; removing the dashes leaves 40
                    // uppercase hex characters for SHA-1's 20 bytes.
                    hash = BitConverter.ToString(data).Replace("-", string.Empty);
                }
            }
            catch (Exception ex)
            {
                // Hashing errors go to ExceptionHandler and the method returns null, the same
                // result as null input.
                ExceptionHandler.HandleException(ex);
                hash = null;
            }

            return hash;
        }
    }
}
