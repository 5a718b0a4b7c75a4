/*
 * Encrypts and decrypts byte arrays through AesCryptoProvider, and turns byte arrays into hex
 * digest strings. Each AES call creates and disposes its own provider, so no state is shared
 * between calls. Both hash methods return null for null input, and also return null when hashing
 * throws, after passing the exception to ExceptionHandler.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using GalvoMex.Security;
using GalvoMex.Security.BackwardsCompatibility;

namespace GalvoMex.ExtensionMethods
{
    public static class ByteExtensionMethods
    {
        public static byte[] EncryptAes(this byte[] original)
        {
            using (var crypto = new AesCryptoProvider())
            {
                return crypto.Encrypt(original);
            }
        }

        public static byte[] DecryptAes(this byte[] original)
        {
            using (var crypto = new AesCryptoProvider())
            {
                return crypto.Decrypt(original);
            }
        }

        public static string DecryptAesToString(this byte[] original)
        {
            // Encoding.Unicode is UTF-16 little-endian, so the decrypted bytes must have been
            // encoded that way; use the other overload for any other encoding.
            return original.DecryptAesToString(Encoding.Unicode);
        }

        public static string DecryptAesToString(this byte[] original, Encoding encoding)
        {
            byte[] data = original.DecryptAes();
            return encoding.GetString(data);
        }

        public static string GetMD5HashValue(this byte[] original)
        {
            if (original == null)
            {
                return null;
            }

            try
            {
                using (var md5 = new RESMD5CryptoServiceProvider())
                {
                    byte[] hash = md5.ComputeHash(original);
                    // BitConverter.ToString turns the bytes {0x0A, 0xFF} into "0A-FF", and
                    // removing the dashes gives "0AFF": two uppercase hex digits per byte.
                    return BitConverter.ToString(hash).Replace("-", string.Empty);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }

            // Reached only after an exception, so callers cannot tell this null from the null
            // returned for null input.
            return null;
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
                    hash = BitConverter.ToString(data).Replace("-", string.Empty);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                hash = null;
            }

            return hash;
        }
    }
}
