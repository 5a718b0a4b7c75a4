/*
 * Provides two reversible ways to scramble strings and bytes with a caller-supplied key. Encrypt
 * adds password character codes to each character and writes the sums as fixed-width hex, and
 * Decrypt subtracts them back. EncryptEx turns text into bytes, either through a code page or from
 * the string's raw UTF-16 memory. It then runs four chained XOR passes keyed from a long,
 * optionally wrapping the data in four random salt bytes, and DecryptEx undoes the same steps in
 * reverse. Each private worker catches exceptions, passes them to ExceptionHandler.HandleException
 * and returns whatever result it held, usually empty.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using GalvoMex;

namespace GalvoMex.Obsolete
{
    public static class Crypto
    {
        #region Methods

        public static string Encrypt(string value, string password)
        {
            return Encrypt_Private(value, password, false);
        }

        public static string Encrypt(string value, string password, bool shortEncryption)
        {
            return Encrypt_Private(value, password, shortEncryption);
        }

        /// <summary>
        /// Worker for both Encrypt overloads. An empty value gives an empty string and an empty
        /// password returns value unchanged. Otherwise each character becomes 4 hex digits, or 2 in
        /// short mode, so the output is 4 or 2 times the input length.
        /// </summary>
        private static string Encrypt_Private(string value, string password, bool shortEncryption)
        {
            string result = string.Empty;

            try
            {
                if (value.Length != 0)
                {
                    if (password.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder();

                        int c;

                        for (int i = 0; i < value.Length; i++)
                        {
                            // The character code is shifted by the password character one position
                            // ahead, wrapping around: with password "abc", position 0 uses 'b',
                            // position 1 uses 'c' and position 2 uses 'a'.
                            c = (short)value[i];

                            c += (short)password[(i + 1) % password.Length];

                            string byteN;

                            if (shortEncryption)
                            {
                                // Short mode keeps only the last two hex digits, the low byte of
                                // the sum. 'A' (0x41) plus 'b' (0x62) is 0xA3 and gives "A3", but
                                // a sum of 0x1A3 would also give "A3".
                                byteN = string.Format("{0}", (c % 65535).ToString("X2"));
                                byteN = byteN.Substring(byteN.Length - 2, 2);
                            }
                            else
                            {
                                // Long mode turns the same sum into "00A3". Keeping the last four
                                // digits also trims the eight-digit text ToString("X4") gives for
                                // a negative int, which occurs when a character above 0x7FFF turns
                                // negative in the short cast.
                                byteN = string.Format("{0}", (c % 65535).ToString("X4"));
                                byteN = byteN.Substring(byteN.Length - 4, 4);
                            }

                            sb.Append(byteN);
                        }

                        result = sb.ToString();
                    }
                    else
                    {
                        result = value;
                    }
                }
            }
            catch (Exception ex)
            { ExceptionHandler.HandleException(ex); }

            return result;
        }

        public static string EncryptEx(string value, long key, bool salt, bool convertToANSI)
        {
            return EncryptEx_Private(value, key, salt, convertToANSI);
        }

        /// <summary>
        /// Unlike the bool overload, this one always takes the encoding path, using the given code
        /// page in place of Encoding.Default.
        /// </summary>
        public static string EncryptEx(string value, long key, bool salt, int codepage)
        {
            return EncryptEx_Private(value, key, salt, true, codepage);
        }

        /// <summary>
        /// A codepage of -1 means no explicit code page. The same conversion is used on both sides
        /// of the byte transform, so DecryptEx needs the same convertToANSI or code page choice to
        /// get the text back.
        /// </summary>
        private static string EncryptEx_Private(string value, long key, bool salt, bool convertToANSI, int codepage = -1)
        {
            byte[] byteEncrypt;

            string result = string.Empty;

            try
            {
                if (convertToANSI)
                {
                    if (codepage != -1)
                    {
                        byteEncrypt = Encoding.GetEncoding(codepage).GetBytes(value);
                    }
                    else
                    {
                        byteEncrypt = Encoding.Default.GetBytes(value);
                    }
                }
                else
                {
                    byteEncrypt = StringToByteArray(value);
                }

                // Calls the byte[] overload, which does the actual scrambling.
                byteEncrypt = EncryptEx_Private(byteEncrypt, key, salt);

                if (convertToANSI)
                {
                    if (codepage != -1)
                    {
                        result = Encoding.GetEncoding(codepage).GetString(byteEncrypt);
                    }
                    else
                    {
                        result = Encoding.Default.GetString(byteEncrypt);
                    }
                }
                else
                {
                    result = ByteArrayToString(byteEncrypt);
                }
            }
            catch (Exception ex)
            { ExceptionHandler.HandleException(ex); }

            return result;
        }

        public static byte[] EncryptEx(byte[] value, long key, bool salt)
        {
            return EncryptEx_Private(value, key, salt);
        }

        /// <summary>
        /// An empty input returns an empty array. Without salt the passes overwrite the caller's
        /// array and return it. With salt, Array.Resize allocates a new array first, so the
        /// caller's array is left as it was.
        /// </summary>
        private static byte[] EncryptEx_Private(byte[] value, long key, bool salt)
        {
            byte[] result = new byte[] { };

            try
            {
                if (value.Length == 0)
                {
                    return result;
                }

                int lb, ub;

                lb = value.GetLowerBound(0);
                ub = value.GetUpperBound(0);

                /***                [Lenght 2]                  ***
                 *** [salt] [salt] [xor*]  [xor] [salt] [salt]  ***
                 *************************************************/
                if (salt)
                {
                    // Salted output is four bytes longer, and ub becomes the last index of the
                    // enlarged array.
                    ub += 4;

                    Array.Resize<byte>(ref value, ub + 1);

                    // Array.Copy handles overlapping source and destination, so the original bytes
                    // shift right by two intact. A 3-byte input b0 b1 b2 ends up as r r b0 b1 b2 r
                    // r once the random bytes are set.
                    Array.Copy(value, lb, value, lb + 2, value.Length - 4);

                    // The random bytes come from ELROVANRandom.Instance, so the same input and key
                    // can produce different output on each call. DecryptEx discards these four
                    // bytes.
                    value[lb + 0] = (byte)ELROVANRandom.Instance.Next(0, 255);
                    value[lb + 1] = (byte)ELROVANRandom.Instance.Next(0, 255);

                    value[ub - 1] = (byte)ELROVANRandom.Instance.Next(0, 255);
                    value[ub - 0] = (byte)ELROVANRandom.Instance.Next(0, 255);
                }

                // Four round keys are derived from the key modulo four different primes. For key
                // 1000 this gives k1 = 11+68 = 79, k2 = 7+44 = 51, k3 = 5+36 = 41 and k4 = 3+247 =
                // 250.
                long k1 = 11 + (key % 233);
                long k2 = 7 + (key % 239);
                long k3 = 5 + (key % 241);
                long k4 = 3 + (key % 251);

                // Forward pass: each byte is XORed with the already transformed byte before it and
                // with that byte times k1 mod 256. A change near the front therefore spreads to
                // every later byte.
                for (int i = lb + 1; i <= ub; i++)
                {
                    value[i] = (byte)(value[i] ^ value[i - 1] ^ (byte)(((ulong)value[i - 1]) * (ulong)k1 % 256));
                }

                // The backward pass does the same from the end using k2 and spreads changes toward
                // the front. With salt, this lets the random bytes at both ends affect every byte.
                for (int i = ub - 1; i >= lb; i--)
                {
                    value[i] = (byte)(value[i] ^ value[i + 1] ^ (byte)(((ulong)value[i + 1]) * (ulong)k2 % 256));
                }


                // The third and fourth passes XOR with the byte two positions away and take the
                // multiplier from the adjacent neighbour. Both loops run zero times when there are
                // fewer than three bytes.
                for (int i = lb + 2; i <= ub; i++)
                {
                    value[i] = (byte)(value[i] ^ value[i - 2] ^ (byte)(((ulong)value[i - 1]) * (ulong)k3 % 256));
                }

                for (int i = ub - 2; i >= lb; i--)
                {
                    value[i] = (byte)(value[i] ^ value[i + 2] ^ (byte)(((ulong)value[i + 1]) * (ulong)k4 % 256));
                }

                result = value;
            }
            catch (Exception ex)
            { ExceptionHandler.HandleException(ex); }

            return result;
        }

        public static string Decrypt(string value, string password)
        {
            return Decrypt_Private(value, password, false);
        }

        public static string Decrypt(string value, string password, bool shortEncryption)
        {
            return Decrypt_Private(value, password, shortEncryption);
        }

        /// <summary>
        /// Worker for both Decrypt overloads, and shortEncryption must match the value used to
        /// encrypt. Input whose length is not a multiple of the chunk width (2 or 4) is returned
        /// unchanged, and so is any input when the password is empty.
        /// </summary>
        private static string Decrypt_Private(string value, string password, bool shortEncryption)
        {
            string result = string.Empty;

            try
            {
                if (value.Length == 0)
                {
                    return result;
                }

                if (password.Length > 0)
                {
                    StringBuilder sb = new StringBuilder();

                    if (shortEncryption)
                    {
                        if (value.Length % 2 != 0)
                        {
                            return value;
                        }

                        for (int i = 0; i < value.Length; i += 2)
                        {
                            // Each two-digit chunk is parsed as hex, and the password character
                            // that Encrypt added is subtracted, with i/2 as the character
                            // position. "A3" with password "b" gives 0xA3 - 0x62 = 'A'. A chunk
                            // that does not parse adds no character.
                            if (Int32.TryParse(string.Format("{0}", value.Substring(i, 2)), System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out int c))
                            {
                                c -= (short)password[((i / 2) + 1) % password.Length];

                                sb.Append((char)(c % 65535));
                            }
                        }
                    }
                    else
                    {
                        if (value.Length % 4 != 0)
                        {
                            return value;
                        }

                        for (int i = 0; i < value.Length; i += 4)
                        {
                            // Four-digit chunks work the same way with position i/4, so "00A3"
                            // with password "b" also yields 'A'.
                            if (Int32.TryParse(string.Format("{0}", value.Substring(i, 4)), System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out int c))
                            {
                                c -= (short)password[((i / 4) + 1) % password.Length];

                                sb.Append((char)(c % 65535));
                            }
                        }

                    }

                    result = sb.ToString();
                }
                else
                {
                    result = value;
                }
            }
            catch (Exception ex)
            { ExceptionHandler.HandleException(ex); }

            return result;
        }

        public static string DecryptEx(string encrypted, long key, bool salt, bool convertToANSI)
        {
            return DecryptExPrivate(encrypted, key, salt, convertToANSI);
        }

        public static string DecryptEx(string encrypted, long key, bool salt, int codepage)
        {
            return DecryptExPrivate(encrypted, key, salt, true, codepage);
        }

        /// <summary>
        /// Mirrors EncryptEx_Private: text to bytes, the inverse passes, then bytes back to text.
        /// On the encoding path, a codepage of -1 means Encoding.Default.
        /// </summary>
        private static string DecryptExPrivate(string encrypted, long key, bool salt, bool convertToANSI, int codepage = -1)
        {
            byte[] byteEncrypt;

            string result = string.Empty;

            try
            {
                if (convertToANSI)
                {
                    if (codepage != -1)
                    {
                        byteEncrypt = Encoding.GetEncoding(codepage).GetBytes(encrypted);
                    }
                    else
                    {
                        byteEncrypt = Encoding.Default.GetBytes(encrypted);
                    }
                }
                else
                {
                    byteEncrypt = StringToByteArray(encrypted);
                }

                byteEncrypt = DecryptExPrivate(byteEncrypt, key, salt);

                if (convertToANSI)
                {
                    if (codepage != -1)
                    {
                        result = Encoding.GetEncoding(codepage).GetString(byteEncrypt);
                    }
                    else
                    {
                        result = Encoding.Default.GetString(byteEncrypt);
                    }
                }
                else
                {
                    result = ByteArrayToString(byteEncrypt);
                }
            }
            catch (Exception ex)
            { ExceptionHandler.HandleException(ex); }

            return result;
        }

        public static byte[] DecryptEx(byte[] encrypted, long key, bool salt)
        {
            return DecryptExPrivate(encrypted, key, salt);
        }

        /// <summary>
        /// Works on a copy, so the caller's array is not changed. An empty input returns an empty
        /// array.
        /// </summary>
        private static byte[] DecryptExPrivate(byte[] encrypted, long key, bool salt)
        {
            byte[] data = null;

            byte[] result = new byte[] { };

            try
            {
                long k1 = 11 + (key % 233);
                long k2 = 7 + (key % 239);
                long k3 = 5 + (key % 241);
                long k4 = 3 + (key % 251);

                data = new byte[encrypted.Length];
                System.Array.Copy(encrypted, data, encrypted.Length);

                int lb = -1, ub = -1;

                if (data != null)
                {
                    lb = data.GetLowerBound(0);
                    ub = data.GetUpperBound(0);
                }

                if (ub == -1 && lb == -1 || ub < lb)
                {
                    return result;
                }

                // The encrypting passes are undone in reverse order (k4, k3, k2, k1). Each runs in
                // the opposite direction to its encrypting pass, so the neighbours it reads still
                // hold the values that pass used. Since x ^ n ^ f(n), applied twice with the same
                // n, returns x, each byte is restored.
                for (int i = lb; i <= ub - 2; i++)
                {
                    data[i] = (byte)(data[i] ^ data[i + 2] ^ (byte)(((ulong)data[i + 1]) * (ulong)k4 % 256));
                }

                for (int i = ub; i >= lb + 2; i--)
                {
                    data[i] = (byte)(data[i] ^ data[i - 2] ^ (byte)(((ulong)data[i - 1]) * (ulong)k3 % 256));
                }

                for (int i = lb; i <= ub - 1; i++)
                {
                    data[i] = (byte)(data[i] ^ data[i + 1] ^ (byte)(((ulong)data[i + 1]) * (ulong)k2 % 256));
                }

                for (int i = ub; i >= lb + 1; i--)
                {
                    data[i] = (byte)(data[i] ^ data[i - 1] ^ (byte)(((ulong)data[i - 1]) * (ulong)k1 % 256));
                }

                // For salted data, shifting left by two drops the leading pair and shrinking by
                // four drops the trailing pair. Four bytes are only salt around empty data, and
                // shorter input cannot hold the salt, so in both cases result stays an empty
                // array.
                if (salt)
                {
                    if (1 + ub - lb > 4)
                    {
                        System.Array.Copy(data, lb + 2, data, lb, 1 + ub - lb - 4);
                        Array.Resize<byte>(ref data, data.Length - 4);

                        result = data;
                    }
                    else if (1 + ub - lb == 4)
                    {
                        //|  X  |  X  |  X  |  X  |
                    }
                    else
                    {
                        //Error                       
                    }
                }
                else
                {
                    result = data;
                }
            }
            catch (Exception ex)
            {  ExceptionHandler.HandleException(ex);  }

            return result;
        }

        #region Utilities

        /// <summary>
        /// Copies the string's UTF-16 code units directly from its pinned memory, two bytes per
        /// character in the machine's byte order. Encoding.Unicode is used only to size the array,
        /// and its count matches two bytes per character. If an exception occurs, null is returned.
        /// </summary>
        private static byte[] StringToByteArray(string input)
        {
            var hGlobal = default(GCHandle);

            var strPtr = IntPtr.Zero;

            byte[] output = null;

            try
            {
                output = new byte[Encoding.Unicode.GetByteCount(input)];

                // The string must stay pinned until Marshal.Copy finishes, because the garbage
                // collector could otherwise move it while its address is in use.
                hGlobal = GCHandle.Alloc(input, GCHandleType.Pinned);

                strPtr = hGlobal.AddrOfPinnedObject();

                Marshal.Copy(strPtr, output, 0, output.Length);

                hGlobal.Free();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return output;
        }

        /// <summary>
        /// Reverse of StringToByteArray: a new string of bytes.Length/2 NUL characters is pinned,
        /// and its characters are overwritten in place with the bytes. For example, 4 bytes become
        /// a 2-character string.
        /// </summary>
        private static string ByteArrayToString(byte[] bytes)
        {
            var hGlobal = default(GCHandle);

            var unmanagedPointer = IntPtr.Zero;

            string output = null;

            try
            {
                output = new string('\0', bytes.Length / 2);

                hGlobal = GCHandle.Alloc(output, GCHandleType.Pinned);

                unmanagedPointer = hGlobal.AddrOfPinnedObject();

                Marshal.Copy(bytes, 0, unmanagedPointer, bytes.Length);

                hGlobal.Free();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return output;
        }

        #endregion Utilities

        #endregion Methods
    }
}
