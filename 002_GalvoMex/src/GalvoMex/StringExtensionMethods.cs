/*
 * Extension methods on string, plus a few on bool and SecureString, for ordering comparisons,
 * replacement under a chosen comparison, truncation, lenient conversion to bool, Guid, Version,
 * DateTime, int, long and enums, password-based encryption, and hashing. Most of the conversions
 * do not throw on bad input: they fall back to a default, and many catch exceptions, pass them to
 * ExceptionHandler.HandleException, and return the default or the input unchanged. The tokens and
 * format strings used for parsing come from ey.acf calls. Encrypt and Decrypt are a pair and must
 * keep the same key derivation and initialization vector. The AES and hash methods encode text as
 * UTF-16 before handing the bytes to byte-array methods of the same names.
 */
using System;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using GalvoMex.ExtensionMethods;

namespace GalvoMex
{
    public static partial class StringExtensionMethods
    {
        #region Methods

        #region Comparison

        /// <summary>
        /// Like the four comparison methods below, this only maps the sign returned by
        /// CompareString to a bool, so all five share the same case and culture rules.
        /// </summary>
        public static bool GreaterThan(this string original, string compareValue, bool ignoreCase = false)
        {
            return CompareString(original, compareValue, ignoreCase) > 0;
        }

        public static bool LessThan(this string original, string compareValue, bool ignoreCase = false)
        {
            return CompareString(original, compareValue, ignoreCase) < 0;
        }

        public static bool EqualTo(this string original, string compareValue, bool ignoreCase = false)
        {
            return CompareString(original, compareValue, ignoreCase) == 0;
        }

        public static bool GreaterThanOrEqualTo(this string original, string compareValue, bool ignoreCase = false)
        {
            return CompareString(original, compareValue, ignoreCase) >= 0;
        }

        public static bool LessThanOrEqualTo(this string original, string compareValue, bool ignoreCase = false)
        {
            return CompareString(original, compareValue, ignoreCase) <= 0;
        }

        /// <summary>
        /// With ignoreCase, both sides are lower-cased with invariant rules and then compared with
        /// CompareTo, which is culture-sensitive. A null original always throws, and a null
        /// compareValue throws when ignoreCase is set.
        /// </summary>
        private static int CompareString(string original, string compareValue, bool ignoreCase)
        {
            return ignoreCase ? original.ToLowerInvariant().CompareTo(compareValue.ToLowerInvariant()) : original.CompareTo(compareValue);
        }

        #endregion Comparison

        #region Replacement

        /// <summary>
        /// When ignoreCase is false, this uses CurrentCulture rather than ordinal matching, so the
        /// result can differ from string.Replace for culture-sensitive text. Passing -1 lets the
        /// core method choose the buffer size.
        /// </summary>
        public static string Replace(this string original, string oldValue, string newValue, bool ignoreCase)
        {
            return original.Replace(oldValue, newValue, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.CurrentCulture, -1);
        }

        public static string Replace(this string original, string oldValue, string newValue, StringComparison comparisonType)
        {
            return original.Replace(oldValue, newValue, comparisonType, -1);
        }

        /// <summary>
        /// Shared worker for both public overloads. A null original gives null. An empty or null
        /// oldValue returns the input unchanged; without that check, IndexOf would match the empty
        /// string at the same index forever.
        /// </summary>
        private static string Replace(this string original, string oldValue, string newValue, StringComparison comparisonType, int stringBuilderInitialSize)
        {
            if (original == null)
                return null;

            if (!string.IsNullOrEmpty(oldValue))
            {
                var index = 0;
                int newIndex;
                int oldIndex;
                // A negative stringBuilderInitialSize means the capacity is guessed from the
                // input, capped at 4096 characters; the builder still grows if the replacements
                // make the result longer.
                var result = stringBuilderInitialSize >= 0 ? new StringBuilder(stringBuilderInitialSize) : new StringBuilder(Math.Min(4096, original.Length));
                // Example: for "aXbXc" with oldValue "X" and newValue "-", X is found at index 1,
                // so "a" and "-" are appended and the index moves to 2. X is found again at 3, so
                // "b" and "-" are appended and the index moves to 4. When no further match is
                // found, the tail "c" is appended, giving "a-b-c".
                while ((oldIndex = original.IndexOf(oldValue, index, comparisonType)) >= 0)
                {
                    // The search resumes after the matched text, not after the inserted text, so a
                    // newValue that contains oldValue cannot be replaced again.
                    newIndex = oldIndex + oldValue.Length;
                    result.Append(original, index, oldIndex - index);
                    result.Append(newValue);
                    index = newIndex;
                }
                result.Append(original, index, original.Length - index);
                return result.ToString();
            }

            return original;
        }

        #endregion Replacement

        #region Truncation

        /// <summary>
        /// Returns at most length characters, for example "abcdef".Shorten(3) gives "abc", while a
        /// shorter string comes back as the same instance. A null input is reported and yields
        /// null, and a negative length is reported and yields the input unchanged.
        /// </summary>
        public static string Shorten(this string original, int length)
        {
            var result = original;
            try
            {
                if (original.Length > length)
                    result = original.Substring(0, length);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        #endregion

        #region Conversion

        #region Bool

        /// <summary>
        /// Discards which textual form was recognized and returns defaultValue when the text is not
        /// one of the known tokens.
        /// </summary>
        public static bool ToBool(this string original, bool defaultValue)
        {
            BooleanStringRepresentation booleanStringRepresentation;
            return original.ToBool(defaultValue, out booleanStringRepresentation);
        }

        public static bool ToBool(this string original, bool defaultValue, out BooleanStringRepresentation booleanStringRepresentation)
        {
            bool result;
            // Result is tested as a bool here and cast explicitly in TryParse below, so its bool
            // conversion decides success.
            if (!original.TryParse(out result, out booleanStringRepresentation))
                result = defaultValue;
            return result;
        }

        public static bool TryParse(this string original, out bool value)
        {
            BooleanStringRepresentation dummy;
            return (bool)original.TryParse(out value, out dummy);
        }

        /// <summary>
        /// Surrounding whitespace and letter case are ignored. The text is compared against twelve
        /// tokens that form six true/false pairs, one pair for each BooleanStringRepresentation
        /// value, and a match reports both the value and which pair it came from. Any other text,
        /// or null, yields a FailedResult while value stays false and the representation stays
        /// YesNo.
        /// </summary>
        public static Result TryParse(this string original, out bool value, out BooleanStringRepresentation booleanStringRepresentation)
        {
            Result result;
            value = false;
            booleanStringRepresentation = BooleanStringRepresentation.YesNo;
            try
            {
                if (original != null)
                {
                    var valueToTest = original.Trim().ToLowerInvariant();
                    if (valueToTest == ey.acf(39931))
                    {
                        value = true;
                        booleanStringRepresentation = BooleanStringRepresentation.YesNo;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(57536))
                    {
                        value = false;
                        booleanStringRepresentation = BooleanStringRepresentation.YesNo;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(57541))
                    {
                        value = true;
                        booleanStringRepresentation = BooleanStringRepresentation.OneZero;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(57543))
                    {
                        value = false;
                        booleanStringRepresentation = BooleanStringRepresentation.OneZero;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(44610))
                    {
                        value = true;
                        booleanStringRepresentation = BooleanStringRepresentation.TrueFalse;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(44476))
                    {
                        value = false;
                        booleanStringRepresentation = BooleanStringRepresentation.TrueFalse;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(57545))
                    {
                        value = true;
                        booleanStringRepresentation = BooleanStringRepresentation.YN;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(57547))
                    {
                        value = false;
                        booleanStringRepresentation = BooleanStringRepresentation.YN;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(57549))
                    {
                        value = true;
                        booleanStringRepresentation = BooleanStringRepresentation.OnOff;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(57550))
                    {
                        value = false;
                        booleanStringRepresentation = BooleanStringRepresentation.OnOff;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(57554))
                    {
                        value = true;
                        booleanStringRepresentation = BooleanStringRepresentation.EnabledDisabled;
                        result = Result.OKResult;
                    }
                    else if (valueToTest == ey.acf(57562))
                    {
                        value = false;
                        booleanStringRepresentation = BooleanStringRepresentation.EnabledDisabled;
                        result = Result.OKResult;
                    }
                    else
                        result = new FailedResult(string.Format(ey.acf(57573), original));
                }
                else
                    result = new FailedResult(ey.acf(57485));
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        /// <summary>
        /// Formats with the YesNo representation, which matches the fallback representation that
        /// TryParse reports.
        /// </summary>
        public static string ToBoolString(this bool original)
        {
            return original.ToBoolString(BooleanStringRepresentation.YesNo);
        }

        #endregion

        #region Guid

        public static Guid ToGuid(this string original)
        {
            return original.ToGuid(Guid.Empty);
        }

        /// <summary>
        /// Null, empty or whitespace text and anything Guid.TryParse rejects all return
        /// defaultValue, so a caller cannot tell a parsed Guid.Empty from a failure when the
        /// default is also Guid.Empty.
        /// </summary>
        public static Guid ToGuid(this string original, Guid defaultValue)
        {
            Guid ret = defaultValue;

            if (!String.IsNullOrWhiteSpace(original))
            {
                Guid tempRet;

                bool test = Guid.TryParse(original, out tempRet);

                if (test)
                {
                    ret = tempRet;
                }
            }

            return ret;
        }

        #endregion

        #region Version

        /// <summary>
        /// Unparseable or null text yields _DefaultVersion, which is the same shared Version 0.0
        /// instance on every call.
        /// </summary>
        public static Version ToVersion(this string original)
        {
            return original.ToVersion(_DefaultVersion);
        }

        public static Version ToVersion(this string original, Version defaultValue)
        {
            Version result;
            if (!Version.TryParse(original, out result))
                result = defaultValue;
            return result;
        }

        #endregion

        #region Date

        public static DateTime ToDate(this string original)
        {
            return original.ToDate(DateTime.MinValue);
        }

        public static DateTime ToDate(this string original, string format)
        {
            return original.ToDate(format, DateTime.MinValue);
        }

        /// <summary>
        /// Picks a parse format from the length alone: lengths 8, 4, 14 and 17 each map to their
        /// own format, and any other length, for example 10, returns defaultValue without parsing.
        /// Null or whitespace also returns defaultValue.
        /// </summary>
        public static DateTime ToDate(this string original, DateTime defaultValue)
        {
            var format = string.Empty;
            if (!string.IsNullOrWhiteSpace(original))
            {
                var length = original.Length;
                if (length == 8)
                    format = ey.acf(57667);
                else if (length == 4)
                    format = ey.acf(57674);
                else if (length > 8)
                {
                    if (length == 14)
                        format = ey.acf(57522);
                    else if (length == 17)
                        format = ey.acf(57409);
                    else
                        return defaultValue;
                }
                else
                    return defaultValue;
            }
            else
                return defaultValue;
            return original.ToDate(format, defaultValue);
        }

        /// <summary>
        /// Only text that decimal.TryParse accepts is parsed as a date, so any value containing
        /// separators that break number parsing gives defaultValue. Parsing is exact and uses
        /// invariant culture, and any exception is swallowed silently rather than reported.
        /// </summary>
        public static DateTime ToDate(this string original, string format, DateTime defaultValue)
        {
            var failedConversion = default(bool);
            var result = defaultValue;
            try
            {
                decimal dummy;
                if (decimal.TryParse(original, out dummy))
                {
                    // handles dates in numeric format
                    failedConversion = !DateTime.TryParseExact(original, format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out result);
                    if (failedConversion)
                        result = defaultValue;
                }
            }
            catch
            {
            }
            return result;
        }

        #endregion

        #region Int

        public static int ToInt(this string original)
        {
            return original.ToInt(0);
        }

        /// <summary>
        /// A null, non-numeric or out-of-range input returns defaultValue, for example
        /// "2147483648".ToInt(-1) gives -1, because int.TryParse returns false instead of throwing.
        /// </summary>
        public static int ToInt(this string original, int defaultValue)
        {
            var result = defaultValue;
            try
            {
                int intValue;
                if (int.TryParse(original, out intValue))
                    result = intValue;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        #endregion

        #region Long

        public static long ToLong(this string original)
        {
            return original.ToLong(0L);
        }

        /// <summary>
        /// Same pattern as ToInt but for 64-bit values. Overflow beyond the long range returns
        /// defaultValue.
        /// </summary>
        public static long ToLong(this string original, long defaultValue)
        {
            var result = defaultValue;
            try
            {
                long longValue;
                if (long.TryParse(original, out longValue))
                    result = longValue;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        #endregion

        #region Enum

        /// <summary>
        /// Unlike the other conversions, this throws NotSupportedException when T is not an enum
        /// type. Enum.TryParse also accepts numeric text, so a number with no named member still
        /// converts instead of falling back to defaultValue.
        /// </summary>
        public static T ToEnum<T>(this string original, bool ignoreCase, T defaultValue) where T : struct
        {
            if (!typeof(T).IsEnum)
                throw new NotSupportedException(ey.acf(57681));
            T result;
            return System.Enum.TryParse(original, ignoreCase, out result) ? result : defaultValue;
        }

        #endregion

        #endregion Conversion

        #region Licensing

        /// <summary>
        /// Removes all occurrences of two substrings, then regroups the remaining characters as
        /// 8-4-4-4-12 through a format string before parsing. Fewer than 32 characters left after
        /// stripping makes Substring throw, and this exception is not caught. Text that does not
        /// form a valid Guid returns Guid.Empty through ToGuid.
        /// </summary>
        public static Guid ELROVANLicenseCodeToGuid(this string license)
        {
            var hexChars = license.Replace(ey.acf(57726), string.Empty).Replace(ey.acf(57431), string.Empty);
            var guidString = string.Format(ey.acf(57706), hexChars.Substring(0, 8), hexChars.Substring(8, 4), hexChars.Substring(12, 4), hexChars.Substring(16, 4), hexChars.Substring(20, 12));
            return guidString.ToGuid();
        }

        /// <summary>
        /// Text is encoded as UTF-16 by default, so whoever decrypts the bytes must decode them
        /// with the same encoding to get the original string back.
        /// </summary>
        public static byte[] EncryptAes(this string original)
        {
            return original.EncryptAes(Encoding.Unicode);
        }

        public static byte[] EncryptAes(this string original, Encoding encoding)
        {
            var bytes = encoding.GetBytes(original);
            return bytes.EncryptAes();
        }

        public static string Encrypt(this string original, string password)
        {
            return original.Encrypt_Private(password);
        }

        /// <summary>
        /// Uses DES with a key made from the UTF-8 bytes of the first eight password characters,
        /// and returns the ciphertext as Base64. DES needs exactly eight key bytes, so a shorter
        /// password, a null password, or non-ASCII characters that change the byte count all throw
        /// inside the try. The exception is reported and the plain input is returned unchanged.
        /// </summary>
        private static string Encrypt_Private(this string original, string password)
        {
            var result = original;
            // These bytes must match the vector in Decrypt_Private exactly, or decryption fails.
            var initializationVector = new byte[]
            {
                0x12,
                0x34,
                0x56,
                0x78,
                0x88,
                0xab,
                0xcd,
                0xef
            };
            // Null or empty text is returned as-is without touching the cipher.
            if (string.IsNullOrEmpty(original))
                return result;
            try
            {
                using (var msToEncrypt = new MemoryStream())
                {
                    using (var desProvider = new DESCryptoServiceProvider())
                    {
                        var unencryptedBytes = Encoding.UTF8.GetBytes(original);
                        var bytesKey = Encoding.UTF8.GetBytes(password.Shorten(8));
                        using (var encryptor = new CryptoStream(msToEncrypt, desProvider.CreateEncryptor(bytesKey, initializationVector), CryptoStreamMode.Write))
                        {
                            encryptor.Write(unencryptedBytes, 0, unencryptedBytes.Length);
                            // FlushFinalBlock writes the padded last block; without it the
                            // ciphertext would be truncated and could not be decrypted.
                            encryptor.FlushFinalBlock();
                        }
                    }
                    // This read happens after the CryptoStream has been disposed, which also
                    // closes the MemoryStream; ToArray still works on a closed MemoryStream.
                    result = Convert.ToBase64String(msToEncrypt.ToArray());
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        public static string Decrypt(this string original, string password)
        {
            return original.Decrypt_Private(password);
        }

        /// <summary>
        /// Reverses Encrypt_Private using the same key derivation and vector. Input that is not
        /// valid Base64, or that was encrypted with a different password, throws inside the try and
        /// is reported, and then the encrypted input itself is returned.
        /// </summary>
        private static string Decrypt_Private(this string original, string password)
        {
            var result = original;
            var initializationVector = new byte[]
            {
                0x12,
                0x34,
                0x56,
                0x78,
                0x88,
                0xab,
                0xcd,
                0xef
            };
            if (string.IsNullOrEmpty(original))
                return result;
            try
            {
                using (var msToDecrypt = new MemoryStream())
                {
                    using (var desProvider = new DESCryptoServiceProvider())
                    {
                        var encryptedBytes = Convert.FromBase64String(original);
                        var bytesKey = Encoding.UTF8.GetBytes(password.Shorten(8));
                        using (var decryptor = new CryptoStream(msToDecrypt, desProvider.CreateDecryptor(bytesKey, initializationVector), CryptoStreamMode.Write))
                        {
                            decryptor.Write(encryptedBytes, 0, encryptedBytes.Length);
                            decryptor.FlushFinalBlock();
                        }
                    }
                    // The bytes are decoded as UTF-8, matching the encoding used by
                    // Encrypt_Private.
                    result = Encoding.UTF8.GetString(msToDecrypt.ToArray());
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Null returns null and an empty or null find returns the expression unchanged. Unlike
        /// most methods here, an exception is reported and then rethrown to the caller.
        /// </summary>
        public static string ReplaceCaseInsensitive(this string expression, string find, string replacement)
        {
            try
            {
                if (expression == null)
                    return null;
                if (!string.IsNullOrEmpty(find))
                {
                    return ReplaceInternal(expression, find, replacement, StringLike.CompareMethod.Text);
                }
                return expression;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// A null value throws. An empty toSeek returns true, because IndexOf finds the empty
        /// string at position 0.
        /// </summary>
        public static bool Contains(this string value, string toSeek, StringComparison comparisonType)
        {
            return value.IndexOf(toSeek, comparisonType) >= 0;
        }

        /// <summary>
        /// A null input returns null. Otherwise the secure contents are copied into an unmanaged
        /// BSTR and read back into an ordinary managed string.
        /// </summary>
        public static string ToNormalString(this SecureString input)
        {
            var valuePtr = default(IntPtr);
            var result = default(string);
            if (input == null)
                return null;
            var strvalue = ey.acf(57431);
            valuePtr = SecureStringToBSTR(input);
            strvalue = PtrToStringBSTR(valuePtr);
            result = strvalue;
            return result;
        }

        #region Unmanaged Converstion to normal string

        /// <summary>
        /// The returned pointer refers to unmanaged memory allocated by Marshal.SecureStringToBSTR.
        /// </summary>
        private static IntPtr SecureStringToBSTR(SecureString ss)
        {
            IntPtr result;
            result = Marshal.SecureStringToBSTR(ss);
            return result;
        }

        #endregion Unmanaged Converstion to normal string

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Returns the last length characters, for example "abcdef".Right(2) gives "ef". When
        /// length exceeds the string, the whole string is returned, as with Right(10). A null s or
        /// a negative length throws.
        /// </summary>
        public static string Right(this string s, int length)
        {
            var len = s.Length;
            var isLengthValid = (len >= length);
            return (isLengthValid) ? s.Substring(len - length, length) : s;
        }

        /// <summary>
        /// Mirror of Right that keeps the leading characters: "abcdef".Left(2) gives "ab" and
        /// Left(10) gives "abcdef".
        /// </summary>
        public static string Left(this string s, int length)
        {
            var len = s.Length;
            var isLengthValid = (len >= length);
            return (isLengthValid) ? s.Substring(0, length) : s;
        }

        #region Hash Generation

        /// <summary>
        /// Hashes the UTF-16 bytes of the text, so the result differs from a hash of the same text
        /// encoded as UTF-8. A null input returns null, and a reported exception also yields null.
        /// </summary>
        public static string GetSHA1HashValue(this string original)
        {
            string result = null;
            if (original != null)
            {
                try
                {
                    var bytes = Encoding.Unicode.GetBytes(original);
                    result = bytes.GetSHA1HashValue();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as GetSHA1HashValue but through the byte-array MD5 helper.
        /// </summary>
        public static string GetMD5HashValue(this string original)
        {
            string result = null;
            if (original != null)
            {
                try
                {
                    var bytes = Encoding.Unicode.GetBytes(original);
                    result = bytes.GetMD5HashValue();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
            return result;
        }

        #endregion Hash Generation

        #endregion

        #region Fields

        /// <summary>
        /// An invariant-culture CompareInfo that is created once and visible to the rest of the
        /// assembly.
        /// </summary>
        internal static readonly CompareInfo _InvariantCompareInfo = CultureInfo.InvariantCulture.CompareInfo;

        /// <summary>
        /// A parameterless Version is 0.0. ToVersion returns this one shared instance whenever
        /// parsing fails.
        /// </summary>
        private static readonly Version _DefaultVersion = new Version();

        #endregion Fields
    }
}
