/*
 * Reversible scrambling of strings and byte arrays, in two independent schemes. The password
 * scheme adds a password character to each input character and writes each sum as a fixed-width
 * group of text; the Decrypt overloads parse each group as hex and subtract the same password
 * character. The key scheme can pad a byte array with four random salt bytes, then runs four
 * chained XOR passes whose multipliers come from the key; DecryptEx runs the inverse passes in
 * reverse order and then strips the salt. The string overloads of the key scheme first turn text
 * into bytes, either through a code page or as raw UTF-16 code units, and turn the result back the
 * same way. Each worker catches any exception, passes it to ExceptionHandler.HandleException and
 * returns its initial result.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace GalvoMex.Obsolete
{
    /// <summary>
    /// Provides helper functions to encrypt and decrypt strings.
    /// </summary>
    [Obsolete]
    public static class Crypto
    {
        /// <summary>
        /// Encrypts a string using a password.
        /// </summary>
        /// <param name="value">The string that should be encrypted.</param>
        /// <param name="password">The password that should be used to encrypt the string.</param>
        public static string Encrypt(string value, string password)
        {
            return Encrypt_Private(value, password, false);
        }

        /// <summary>
        /// shortEncryption writes two characters per input character instead of four, and Decrypt
        /// must be called with the same flag to split the text into groups of the right width.
        /// </summary>
        public static string Encrypt(string value, string password, bool shortEncryption)
        {
            return Encrypt_Private(value, password, shortEncryption);
        }

        private static string Encrypt_Private(
          string value,
          string password,
          bool shortEncryption)
        {
            string empty = string.Empty;
            try
            {
                // A null value throws here; the exception is handled below and the method still
                // returns an empty string.
                if (value.Length == 0)
                    return empty;
                // With an empty password the input comes back unchanged, and Decrypt_Private does
                // the same, so the two remain inverses.
                if (password.Length > 0)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    for (int index = 0; index < value.Length; ++index)
                    {
                        // The password index is shifted by one. With a three-character password,
                        // input positions 0, 1 and 2 use password positions 1, 2 and 0.
                        int num = (short)value[index] + (short)password[(index + 1) % password.Length];
                        string s = !shortEncryption ? string.Format(ey.acf(60682), (object)(num % (int)ushort.MaxValue).ToString(ey.acf(40899))) : string.Format(ey.acf(60676), (object)(num % (int)ushort.MaxValue).ToString(ey.acf(40899)));
                        // Only the last four characters (two in short mode) of the formatted sum
                        // are kept, so every input character yields a group of the same width,
                        // which Decrypt_Private relies on when it slices the text.
                        stringBuilder.Append(!shortEncryption ? s.Substring(s.Length - 4, 4) : s.Substring(s.Length - 2, 2));
                    }
                    empty = stringBuilder.ToString();
                }
                else
                    empty = value;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return empty;
        }

        public static string EncryptEx(string value, long key, bool salt, bool convertToANSI)
        {
            return EncryptEx_Private(value, key, salt, convertToANSI);
        }

        /// <summary>
        /// Passing a code page always routes the text through that encoding, and never through the
        /// raw UTF-16 path.
        /// </summary>
        public static string EncryptEx(string value, long key, bool salt, int codepage)
        {
            return EncryptEx_Private(value, key, salt, true, codepage);
        }

        /// <summary>
        /// A codepage of -1 means Encoding.Default is used whenever convertToANSI is true.
        /// </summary>
        private static string EncryptEx_Private(
          string value,
          long key,
          bool salt,
          bool convertToANSI,
          int codepage = -1)
        {
            string empty = string.Empty;
            try
            {
                byte[] encrypted;
                if (convertToANSI)
                    encrypted = codepage != -1 ? Encoding.GetEncoding(codepage).GetBytes(value) : Encoding.Default.GetBytes(value);
                else
                    encrypted = StringToByteArray(value);
                byte[] bytes = EncryptEx_Private(encrypted, key, salt);
                // The scrambled bytes are turned back into text by the same route that produced
                // them, so DecryptEx with the same salt, key and conversion settings reads this
                // output.
                empty = !convertToANSI ? ByteArrayToString(bytes) : (codepage != -1 ? Encoding.GetEncoding(codepage).GetString(bytes) : Encoding.Default.GetString(bytes));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return empty;
        }

        public static byte[] EncryptEx(byte[] value, long key, bool salt)
        {
            return EncryptEx_Private(value, key, salt);
        }

        private static byte[] EncryptEx_Private(byte[] value, long key, bool salt)
        {
            byte[] numArray = new byte[0];
            try
            {
                // An empty array returns an empty array. A null array throws, is handled below and
                // also yields an empty array.
                if (value.Length == 0)
                    return numArray;
                int lowerBound = value.GetLowerBound(0);
                int upperBound = value.GetUpperBound(0);
                // Salting grows the array by four. The original bytes move two places right, and
                // random bytes fill the two leading and two trailing slots. Array.Copy handles the
                // overlapping source and destination.
                if (salt)
                {
                    upperBound += 4;
                    Array.Resize(ref value, upperBound + 1);
                    Array.Copy(value, lowerBound, value, lowerBound + 2, value.Length - 4);
                    value[lowerBound] = (byte)ELROVANRandom.Instance.Next(0, (int)byte.MaxValue);
                    value[lowerBound + 1] = (byte)ELROVANRandom.Instance.Next(0, (int)byte.MaxValue);
                    value[upperBound - 1] = (byte)ELROVANRandom.Instance.Next(0, (int)byte.MaxValue);
                    value[upperBound] = (byte)ELROVANRandom.Instance.Next(0, (int)byte.MaxValue);
                }
                // Each multiplier is a small constant plus the key modulo a prime. For key 1000
                // they are 79, 51, 41 and 250. A negative key gives negative remainders, and the
                // later cast to byte still keeps only the low eight bits.
                long num1 = 11L + key % 233L;
                long num2 = 7L + key % 239L;
                long num3 = 5L + key % 241L;
                long num4 = 3L + key % 251L;
                // Four passes run forward, backward, forward and backward. Each step mixes a byte
                // with a neighbour that has already been updated, so a change near one end spreads
                // across the array. With a single byte no pass does anything, and with two bytes
                // only the first two passes do.
                for (int index = lowerBound + 1; index <= upperBound; ++index)
                    value[index] = (byte)((uint)value[index] ^ (uint)value[index - 1] ^ (uint)(num1 * value[index - 1] % 256L));
                for (int index = upperBound - 1; index >= lowerBound; --index)
                    value[index] = (byte)((uint)value[index] ^ (uint)value[index + 1] ^ (uint)(num2 * value[index + 1] % 256L));
                for (int index = lowerBound + 2; index <= upperBound; ++index)
                    value[index] = (byte)((uint)value[index] ^ (uint)value[index - 2] ^ (uint)(num3 * value[index - 1] % 256L));
                for (int index = upperBound - 2; index >= lowerBound; --index)
                    value[index] = (byte)((uint)value[index] ^ (uint)value[index + 2] ^ (uint)(num4 * value[index + 1] % 256L));
                // Without salt, the caller's array is changed in place and returned. With salt,
                // Array.Resize has already switched to a new array.
                numArray = value;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return numArray;
        }

        public static string Decrypt(string value, string password)
        {
            return Decrypt_Private(value, password, false);
        }

        public static string Decrypt(string value, string password, bool shortEncryption)
        {
            return Decrypt_Private(value, password, shortEncryption);
        }

        private static string Decrypt_Private(
          string value,
          string password,
          bool shortEncryption)
        {
            string empty = string.Empty;
            try
            {
                if (value.Length == 0)
                    return empty;
                if (password.Length > 0)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    int result;
                    if (!shortEncryption)
                    {
                        // Text whose length is not a whole number of groups is returned unchanged
                        // rather than decrypted.
                        if (value.Length % 4 != 0)
                            return value;
                        for (int index = 0; index < value.Length; index += 4)
                        {
                            // A group that does not parse as hex is skipped, so it adds no
                            // character to the result.
                            if (!int.TryParse(string.Format(ey.acf(64067), (object)value.Substring(index, 4)), NumberStyles.AllowHexSpecifier, (IFormatProvider)CultureInfo.InvariantCulture, out result))
                                continue;
                            // index / 4 + 1 picks the same password position that Encrypt_Private
                            // used for this character's group.
                            result -= (int)(short)password[(index / 4 + 1) % password.Length];
                            stringBuilder.Append((char)(result % (int)ushort.MaxValue));
                        }
                    }
                    else
                    {
                        if (value.Length % 2 != 0)
                            return value;
                        for (int index = 0; index < value.Length; index += 2)
                        {
                            if (!int.TryParse(string.Format(ey.acf(60676), (object)value.Substring(index, 2)), NumberStyles.AllowHexSpecifier, (IFormatProvider)CultureInfo.InvariantCulture, out result))
                                continue;
                            result -= (int)(short)password[(index / 2 + 1) % password.Length];
                            stringBuilder.Append((char)(result % (int)ushort.MaxValue));
                        }
                    }
                    empty = stringBuilder.ToString();
                }
                else
                    empty = value;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return empty;
        }

        public static string DecryptEx(string encrypted, long key, bool salt, bool convertToANSI)
        {
            return DecryptExPrivate(encrypted, key, salt, convertToANSI);
        }

        /// <summary>
        /// A code page argument always routes the text through that encoding, matching the
        /// EncryptEx overload that takes a code page.
        /// </summary>
        public static string DecryptEx(string encrypted, long key, bool salt, int codepage)
        {
            return DecryptExPrivate(encrypted, key, salt, true, codepage);
        }

        private static string DecryptExPrivate(
          string encrypted,
          long key,
          bool salt,
          bool convertToANSI,
          int codepage = -1)
        {
            string empty = string.Empty;
            try
            {
                byte[] encrypted1;
                if (convertToANSI)
                    encrypted1 = codepage != -1 ? Encoding.GetEncoding(codepage).GetBytes(encrypted) : Encoding.Default.GetBytes(encrypted);
                else
                    encrypted1 = StringToByteArray(encrypted);
                // The byte scheme is undone before the bytes are decoded back to text in the same
                // way EncryptEx encoded them.
                byte[] bytes = DecryptExPrivate(encrypted1, key, salt);
                empty = !convertToANSI ? ByteArrayToString(bytes) : (codepage != -1 ? Encoding.GetEncoding(codepage).GetString(bytes) : Encoding.Default.GetString(bytes));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return empty;
        }

        public static byte[] DecryptEx(byte[] encrypted, long key, bool salt)
        {
            return DecryptExPrivate(encrypted, key, salt);
        }

        private static byte[] DecryptExPrivate(byte[] encrypted, long key, bool salt)
        {
            byte[] numArray1 = new byte[0];
            try
            {
                // The input is copied, so the caller's array is never modified by the passes
                // below.
                byte[] value = new byte[encrypted.Length];
                Array.Copy(encrypted, value, encrypted.Length);
                int num1 = -1;
                int num2 = -1;
                if (value != null)
                {
                    num1 = value.GetLowerBound(0);
                    num2 = value.GetUpperBound(0);
                }
                // An empty input gives an upper bound of -1 below the lower bound of 0 and returns
                // an empty array.
                if (num2 == -1 && num1 == -1 || num2 < num1)
                    return numArray1;
                long num3 = 11L + key % 233L;
                long num4 = 7L + key % 239L;
                long num5 = 5L + key % 241L;
                long num6 = 3L + key % 251L;
                // The passes run in the reverse order of EncryptEx_Private and in the opposite
                // direction. When this ascending loop restores byte i, bytes i+1 and i+2 still
                // hold the values that the descending encryption pass used for it, so the same XOR
                // cancels out.
                for (int index = num1; index <= num2 - 2; ++index)
                    value[index] = (byte)((uint)value[index] ^ (uint)value[index + 2] ^ (uint)(num6 * value[index + 1] % 256L));
                for (int index = num2; index >= num1 + 2; --index)
                    value[index] = (byte)((uint)value[index] ^ (uint)value[index - 2] ^ (uint)(num5 * value[index - 1] % 256L));
                for (int index = num1; index <= num2 - 1; ++index)
                    value[index] = (byte)((uint)value[index] ^ (uint)value[index + 1] ^ (uint)(num4 * value[index + 1] % 256L));
                for (int index = num2; index >= num1 + 1; --index)
                    value[index] = (byte)((uint)value[index] ^ (uint)value[index - 1] ^ (uint)(num3 * value[index - 1] % 256L));
                // With salt, an input of four bytes or fewer leaves the result as the empty array.
                if (!salt)
                    numArray1 = value;
                else if (1 + num2 - num1 > 4)
                {
                    // The bytes after the two leading salt bytes shift left by two, and the resize
                    // then drops the two trailing salt bytes.
                    Array.Copy(value, num1 + 2, value, num1, 1 + num2 - num1 - 4);
                    Array.Resize(ref value, value.Length - 4);
                    numArray1 = value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return numArray1;
        }

        private static byte[] StringToByteArray(string input)
        {
            byte[] numArray = (byte[])null;
            try
            {
                // The array holds the string's UTF-16 code units as they lie in memory, two bytes
                // per character, copied straight from the pinned string.
                numArray = new byte[Encoding.Unicode.GetByteCount(input)];
                GCHandle gcHandle = GCHandle.Alloc((object)input, GCHandleType.Pinned);
                IntPtr hglobal = gcHandle.AddrOfPinnedObject();
                Marshal.Copy(hglobal, numArray, 0, numArray.Length);
                gcHandle.Free();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return numArray;
        }

        private static string ByteArrayToString(byte[] bytes)
        {
            string input = (string)null;
            try
            {
                // The result has bytes.Length / 2 characters, built from consecutive byte pairs in
                // the layout StringToByteArray produces.
                input = new string(char.MinValue, bytes.Length / 2);
                GCHandle gcHandle = GCHandle.Alloc((object)input, GCHandleType.Pinned);
                IntPtr hglobal = gcHandle.AddrOfPinnedObject();
                Marshal.Copy(bytes, 0, hglobal, bytes.Length);
                gcHandle.Free();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return input;
        }
    }
}
