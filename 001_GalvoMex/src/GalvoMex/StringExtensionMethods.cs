using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using GalvoMex.ExtensionMethods;

namespace GalvoMex
{
   public static partial class StringExtensionMethods
   {
       #region Static Fields and Constants

       /// <summary>
       /// A parameterless Version is 0.0. This one instance is returned for every failed ToVersion
       /// call without a default.
       /// </summary>
       private static readonly Version _DefaultVersion = new Version();
       internal static readonly CompareInfo _InvariantCompareInfo = CultureInfo.InvariantCulture.CompareInfo;

       #endregion


       #region Public Methods

       /// <summary>
       /// PadLeftParts takes a string value, and increases its length by padding left, 
       /// any string part, as identified by the split char, to a desired width, 
       /// using a padding char.
       /// 
       /// In addition, it provides the StringSplitOptions param,
       /// so the string can be split and padded, with empty string entries removed,
       /// for example.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="splitChar"></param>
       /// <param name="splitOptions"></param>
       /// <param name="partDesiredWidth"></param>
       /// <param name="partPaddingChar"></param>
       /// <returns></returns>
       public static string PadLeftParts(this string original, char splitChar,
                                       StringSplitOptions splitOptions,
                                       int partDesiredWidth, char partPaddingChar )
       {
           string buffer = original;

           // With RemoveEmptyEntries, consecutive separators collapse, so "1..2" comes back as
           // "1.2" before padding. With None, empty parts are padded to a full run of padding
           // chars. A null original throws here.
           string[] parts = original.Split(new char[] { splitChar }, splitOptions);

           for (int i = 0; i < parts.Length; i ++ )
           {
               // PadLeft only widens a part; it never truncates. For example "1.2.345" with '.',
               // width 2 and '0' gives "01.02.345".
               parts[i] = parts[i].PadLeft(partDesiredWidth, partPaddingChar);
           }
       
           // Parts are rejoined with the same split character, so only padding and any removed
           // empty entries differ from the input.
           buffer = String.Join(splitChar.ToString(), parts);   
           
           return buffer;
       }





       #region Relational Methods

       /// <summary>
       /// Indicates if the original string is greater than the comparison value.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="compareValue"></param>
       /// <param name="ignoreCase"></param>
       /// <returns></returns>
       public static bool GreaterThan(this string original, string compareValue, bool ignoreCase = false)
       {
           return CompareString(original, compareValue, ignoreCase) > 0;
       }



       /// <summary>
       /// Indicates if the original string is less than the comparison value.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="compareValue"></param>
       /// <param name="ignoreCase"></param>
       /// <returns></returns>
       public static bool LessThan(this string original, string compareValue, bool ignoreCase = false)
       {
           return CompareString(original, compareValue, ignoreCase) < 0;
       }




       /// <summary>
       /// Indicates if the original string is equal to the comparison value.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="compareValue"></param>
       /// <param name="ignoreCase"></param>
       /// <returns></returns>
       public static bool EqualTo(this string original, string compareValue, bool ignoreCase = false)
       {
           return CompareString(original, compareValue, ignoreCase) == 0;
       }



       /// <summary>
       /// Indicates if the original string is greater than or equal to the comparison value.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="compareValue"></param>
       /// <param name="ignoreCase"></param>
       /// <returns></returns>
       public static bool GreaterThanOrEqualTo(this string original, string compareValue, bool ignoreCase = false)
       {
           return CompareString(original, compareValue, ignoreCase) >= 0;
       }




       /// <summary>
       /// Indicates if the original string is less than or equal to the comparison value.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="compareValue"></param>
       /// <param name="ignoreCase"></param>
       /// <returns></returns>
       public static bool LessThanOrEqualTo(this string original, string compareValue, bool ignoreCase = false)
       {
           return CompareString(original, compareValue, ignoreCase) <= 0;
       }



       /// <summary>
       /// This is the single ordering rule behind GreaterThan, LessThan, EqualTo and the or-equal
       /// variants, so changing it changes all five.
       /// </summary>
       private static int CompareString(string original, string compareValue, bool ignoreCase)
       {
           if (ignoreCase)
           {
               // Both sides are lowercased invariantly, then compared with String.CompareTo, which
               // uses the current culture's ordering. A null original throws in both branches. A
               // null compareValue throws here, but in the case-sensitive branch it simply counts
               // as smaller.
               return original.ToLowerInvariant().CompareTo(compareValue.ToLowerInvariant());
           }
           else
           {
               return original.CompareTo(compareValue);
           }
       }



       #endregion

       #region String Replace Methods


       #region Non-Simple Replace Methods

       /// <summary>
       /// Replace's instances of the oldValue with the newValue in the
       /// original string, depending on the ignoreCase setting.
       /// 
       /// It is recommended to use Extension Methods that are explicit
       /// in the string comparison type that is being used, if the ignoreCase
       /// parameter, is ever set to false, leaving the door open for inconsistency
       /// in that matter, for the end user.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="oldValue"></param>
       /// <param name="newValue"></param>
       /// <param name="ignoreCase"></param>
       /// <returns></returns>
       public static string Replace(this string original, string oldValue, string newValue, bool ignoreCase)
       {
           // ignoreCase true maps to an ordinal case-insensitive search, but false maps to a
           // culture-sensitive one (CurrentCulture), not ordinal. Results for false can therefore
           // vary with the thread's culture.
           return Replace(original, oldValue, newValue,
               (ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.CurrentCulture), -1);
       }





       /// <summary>
       /// Replace's instances of the oldValue with the newValue in the
       /// original string, depending on the specified comparisonType.
       /// 
       /// This is an improvement over the Framework implementation of
       /// the String.Replace, in that it uses a StringBuilder to reduce
       /// performance impacts from repeated object allocations when
       /// the Framework created buffers are iterated. This makes
       /// replace, very efficient with large strings. We don't even
       /// look at string size, so all strings get the benefit of better
       /// performance. We use an initial StringBuilder size/capacity
       /// formula that attempts to set an initial higher capacity size
       /// to reduce object allocations during oldValue to newValue
       /// replacements.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="oldValue"></param>
       /// <param name="newValue"></param>
       /// <param name="comparisonType"></param>
       /// <returns></returns>
       public static string Replace(this string original, string oldValue, string newValue,
                                       StringComparison comparisonType)
       {
           // -1 selects the capacity computed from original's length.
           return Replace(original, oldValue, newValue, comparisonType, -1);
       }




       /// <summary>
       /// Replace's instances of the oldValue with the newValue in the
       /// original string, depending on the specified comparisonType.
       /// 
       /// This is an improvement over the Framework implementation of
       /// the String.Replace, in that it uses a StringBuilder to reduce
       /// performance impacts from repeated object allocations when
       /// the Framework created buffers are iterated. This makes
       /// replace, very efficient with large strings. We don't even
       /// look at string size, so all strings get the benefit of better
       /// performance. We use an initial StringBuilder size/capacity
       /// formula that attempts to set an initial higher capacity size
       /// to reduce object allocations during oldValue to newValue
       /// replacements.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="oldValue"></param>
       /// <param name="newValue"></param>
       /// <param name="comparisonType"></param>
       /// <param name="stringBuilderInitialSize"></param>
       /// <returns></returns>
       static string Replace ( this string original, string oldValue, string newValue,
                               StringComparison comparisonType, int stringBuilderInitialSize )
       {
           // A null original returns null rather than throwing, unlike String.Replace.
           if ( original == null )
               return null;

           // An empty oldValue has to return early. IndexOf finds an empty string at every
           // startAt, and startAt would advance by zero, so the loop below would never end.
           if ( String.IsNullOrEmpty( oldValue ) )
               return original;

           int oldValueSize = oldValue.Length;

           int foundAt;
           int startAt = 0;

           // We set capacity, for performance, since we think our string
           // may be longer than the original, so when it is iterated 
           // during replacements, we want to be sure the capacity allows
           // for new internal buffer allocations, as least, as possible.
           StringBuilder stringBuilder =
                          ( stringBuilderInitialSize < 0 )
                              ? new StringBuilder( ( 4096 < original.Length ) ? 4096 : original.Length )
                              : new StringBuilder( stringBuilderInitialSize );

           // Matches never overlap, because the search resumes right after the previous match. For
           // example, replacing "aa" with "b" in "aaaa" gives "bb", not "bbb". The newValue is
           // never rescanned, so a newValue that contains oldValue cannot cause repeated
           // replacement.
           while ( ( foundAt = original.IndexOf( oldValue, startAt, comparisonType ) ) >= 0 )
           {
               // Add chars that exist before the locationFound index
               // of the oldValue, by appending from start of the string buffer
               // to the index position we found of the oldValue
               stringBuilder.Append( original, startAt, foundAt - startAt );

               // Append the newValue, because it represents the
               // replacment of the oldValue 
               stringBuilder.Append( newValue );

               // startAt moves past the matched text by oldValue's length. Text before startAt is
               // already in the builder.
               startAt = foundAt + oldValueSize;
           }


           // We don't need to evaluate for nothing, so be
           // efficient about it.
           if ( startAt < original.Length )
           {
               // Add remaining characters, since we are
               // done with replacing the oldValues we slewed
               // through
               stringBuilder.Append( original, startAt, original.Length - startAt );
           }
           return stringBuilder.ToString();
       }


       #endregion

       #endregion




       /// <summary>
       /// The shorten method shortens the original string to the given
       /// length if the original string is longer than the given length.
       /// 
       /// If the original string length is smaller than the given length,
       /// the original string is passed through. 
       /// 
       /// If an original string or length is null or empty string, then
       /// the shorten call returns the original string as-is, since the
       /// null or empty string has no length to shorten or a length of 
       /// zero.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="length"></param>
       /// <returns>string</returns>
       public static string Shorten(this string original, int length)
       {
           string ret = original;

           try
           {
               // A null original throws inside the try, and the catch returns it as null. A
               // negative length makes Substring throw, so the original comes back. For example,
               // "abcdef" with length 3 gives "abc", and with length 10 it gives "abcdef".
               if (original.Length > length)
               {
                   ret = original.Substring(0, length);
               }
           }
           catch (Exception ex)
           {
               ExceptionHandler.HandleException(ex);
           }

           return ret;
       }

       #region Bool Parse Methods

       /// <summary>
       /// Attempts to parse an original string as a Boolean.
       /// 
       /// If the parsing fails, then the default value is returned.
       /// 
       /// Supports TrueString, FalseString, TRUE, FALSE,
       /// Y, N, ON, OFF, Enabled, Disabled, and either 1 or 0.
       /// 
       /// The previous identifies the acceptable Boolean String representations.
       /// 
       /// Basically Boolean.TryParse + a few other supported strings, such as
       /// 1,0, ON, OFF, Y, N, Yes, No, Enabled, and Disabled. 
       /// 
       /// The Framework version of TryParse only supported the English version of TrueString and
       /// FalseString, so this versions adds support for true (lower case),
       /// TRUE (uppercase), false (lower case), and FALSE (upper case),
       /// and these are all have been tested to pass all four combinations
       /// of case in the original string using the Framework's TryParsing
       /// fails because it does not support such.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="defaultValue"></param>
       /// <returns></returns>
       public static bool ToBool(this string original, bool defaultValue)
       {
           ExtensionMethods.BooleanStringRepresentation usedRepresentation;

           return ToBool(original, defaultValue, out usedRepresentation);
       }





       /// <summary>
       /// Attempts to parse an original string as a Boolean.
       /// 
       /// If the parsing fails, then the default value is returned.
       /// 
       /// Supports TrueString, FalseString, TRUE, FALSE,
       /// Y, N, ON, OFF, Enabled, Disabled, and either 1 or 0.
       /// 
       /// The previous identifies the acceptable Boolean String representations.
       /// 
       /// Basically Boolean.TryParse + a few other supported strings, such as
       /// 1,0, ON, OFF, Y, N, Yes, No, Enabled, and Disabled. 
       /// 
       /// The Framework version of TryParse only supported the English version of TrueString and
       /// FalseString, so this versions adds support for true (lower case),
       /// TRUE (uppercase), false (lower case), and FALSE (upper case),
       /// and these are all have been tested to pass all four combinations
       /// of case in the original string using the Framework's TryParsing
       /// fails because it does not support such.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="defaultValue"></param>
       /// <param name="booleanStringRepresentation"></param>
       /// <returns></returns>
       public static bool ToBool (this string original, bool defaultValue, out ExtensionMethods.BooleanStringRepresentation booleanStringRepresentation)
       {
           bool ret;

           // Only the Result decides the outcome. On failure defaultValue is returned, even though
           // TryParse has set its out value to false.
           return
               (bool)TryParse(original, out ret, out booleanStringRepresentation)
               ? ret
               : defaultValue;
       }



       /// <summary>
       /// Attempts to TryParse an original string as a Boolean.
       /// 
       /// If the parsing fails, value is set to false.
       /// 
       /// Supports TrueString, FalseString, TRUE, FALSE,
       /// Y, N, ON, OFF, Enabled, Disabled, and either 1 or 0.
       /// 
       /// The previous identifies the acceptable Boolean String representations.
       /// 
       /// Basically Boolean.TryParse + a few other supported strings, such as
       /// 1,0, ON, OFF, Y, N, Yes, No, Enabled, and Disabled. 
       /// 
       /// The Framework version of TryParse only supported the English version of TrueString and
       /// FalseString, so this versions adds support for true (lower case),
       /// TRUE (uppercase), false (lower case), and FALSE (upper case),
       /// and these are all have been tested to pass all four combinations
       /// of case in the original string using the Framework's TryParsing
       /// fails because it does not support such.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="value"></param>
       /// <returns></returns>
       public static bool TryParse(this string original, out bool value)
       {
           ExtensionMethods.BooleanStringRepresentation ignored;
           // The representation is discarded; only success or failure and the parsed value are
           // kept.
           return (bool)original.TryParse(out value, out ignored);
       }




       /// <summary>
       /// Attempts to TryParse an original string as a Boolean.
       /// 
       /// If the parsing fails, value is set to false.
       /// 
       /// Supports TrueString, FalseString, TRUE, FALSE,
       /// Y, N, ON, OFF, Enabled, Disabled, and either 1 or 0.
       /// 
       /// The previous identifies the acceptable Boolean String representations.
       /// 
       /// Basically Boolean.TryParse + a few other supported strings, such as
       /// 1,0, ON, OFF, Y, N, Yes, No, Enabled, and Disabled. 
       /// 
       /// The Framework version of TryParse only supported the English version of TrueString and
       /// FalseString, so this versions adds support for true (lower case),
       /// TRUE (uppercase), false (lower case), and FALSE (upper case),
       /// and these are all have been tested to pass all four combinations
       /// of case in the original string using the Framework's TryParsing
       /// fails because it does not support such.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="value"></param>
       /// <param name="booleanStringRepresentation"></param>
       /// <returns></returns>
       public static Result TryParse(this string original, out bool value,
                                       out ExtensionMethods.BooleanStringRepresentation booleanStringRepresentation)
       {
           Result ret = null;

           // Both out values are set before anything else, so callers always get value false and
           // the YesNo representation on null input, unknown text or an exception.
           value = false;

           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.YesNo;

           try
           {
               if (original != null)
               {
                   // Input is trimmed and lowercased invariantly, so " TRUE ", "Yes" and "oFF" all
                   // match. Every case label below must therefore stay lowercase and
                   // untrimmed-free, or it can never match.
                   string boolKey = original.Trim().ToLowerInvariant();

                   switch (boolKey)
                   {
                       case "yes":
                           value = true;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.YesNo;
                           ret = Result.OKResult;
                           break;

                       case "no":
                           value = false;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.YesNo;
                           ret = Result.OKResult;
                           break;

                       case "1":
                           value = true;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.OneZero;
                           ret = Result.OKResult;
                           break;

                       case "0":
                           value = false;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.OneZero;
                           ret = Result.OKResult;
                           break;

                       case "true":
                           value = true;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.TrueFalse;
                           ret = Result.OKResult;
                           break;

                       case "false":
                           value = false;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.TrueFalse;
                           ret = Result.OKResult;
                           break;

                       case "y":
                           value = true;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.YN;
                           ret = Result.OKResult;
                           break;

                       case "n":
                           value = false;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.YN;
                           ret = Result.OKResult;
                           break;

                       case "on":
                           value = true;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.OnOff;
                           ret = Result.OKResult;
                           break;

                       case "off":
                           value = false;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.OnOff;
                           ret = Result.OKResult;
                           break;

                       case "enabled":
                           value = true;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.EnabledDisabled;
                           ret = Result.OKResult;
                           break;

                       case "disabled":
                           value = false;
                           booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.EnabledDisabled;
                           ret = Result.OKResult;
                           break;

                       // Unrecognised text leaves value false and the representation YesNo. Only
                       // the returned Result tells failure apart from a genuine "no".
                       default:
                           ret = new FailedResult(
                               String.Format(
                               RM.GetString(ResourceEnums.CasedStringValueOfMethod, "original"),
                               original ) );
                           break;
                   }
               }
               else
               {
                   // Null input is reported as a failed Result instead of throwing.
                   ret = new FailedResult( RM.GetString( ResourceEnums.ObjectNotSet, "value" ) );
               }
           }
           catch (Exception e)
           {
               // Any exception is turned into a failed Result and also passed to the handler, so
               // TryParse itself never throws.
               ret = new FailedResult(e);
               ExceptionHandler.HandleException(e);
           }

           return ret;
       }





       /// <summary>
       /// Returns a string version of a Boolean type.
       /// </summary>
       /// <param name="original"></param>
       /// <returns></returns>
       public static string ToBoolString(this bool original)
       {
           // With no representation given, the YesNo representation is used.
           return original.ToBoolString(ExtensionMethods.BooleanStringRepresentation.YesNo);
       }
       #endregion

       #region GUID Parse Methods

       /// <summary>
       /// Attempts to TryParse an original string as a Guid.
       /// 
       /// Uses a specified defaultValue, if the parse fails.
       /// 
       /// You can use Guid.Empty as the defaultValue parameter, that is basically
       /// what ToGuid(string) is doing without it having to be explicitly
       /// specified. A string parse failure on empty or null original strings,
       /// will result in the Guid.Empty value being returned, but you can 
       /// override that with the defaultValue parameter in this case.
       /// </summary>
       /// <param name="original"></param>
       /// <returns></returns>
       public static Guid ToGuid (this string original)
       {
           return ToGuid(original, Guid.Empty);
       }





       /// <summary>
       /// Attempts to TryParse an original string as a Guid.
       /// 
       /// Uses a specified defaultValue, if the parse fails.
       /// 
       /// You can use Guid.Empty as the defaultValue parameter, that is basically
       /// what ToGuid(string) is doing without it having to be explicitly
       /// specified. A string parse failure on empty or null original strings,
       /// will result in the Guid.Empty value being returned, but you can 
       /// override that with the defaultValue parameter in this case.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="defaultValue"></param>
       /// <returns></returns>
       public static Guid ToGuid(this string original, Guid defaultValue)
       {
           Guid ret = defaultValue;

           // Null, empty and whitespace-only input skip parsing and return defaultValue.
           // Guid.TryParse accepts the hyphenated, plain 32-digit and braced forms.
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

       #region Version Parse Methods

       /// <summary>
       /// Attempts to TryParse an original string as a Version. If it
       /// cannot parse, the method returns the Framework Version struct's
       /// default value of {version 0.0}, set by the Framework when calling
       /// Version that's parameterless. If you want to be able to specify a 
       /// custom default value for the return value, on a parse failure, use
       /// the overload of ToVersion that takes a version as a param.
       /// </summary>
       /// <param name="original"></param>
       /// <returns></returns>
       public static Version ToVersion(this string original)
       {
           // Every failure returns the same _DefaultVersion reference.
           return ToVersion(original, _DefaultVersion);
       }




       /// <summary>
       /// Attempts to TryParse an original string as a Version. If it
       /// cannot parse, the method returns the specified default value
       /// provided.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="defaultValue"></param>
       /// <returns></returns>
       public static Version ToVersion(this string original, Version defaultValue)
       {
           Version ret;

           // Version.TryParse returns false for null or malformed text, and needs at least
           // major.minor. A bare "5" yields defaultValue.
           return
               Version.TryParse(original, out ret)
               ? ret
               : defaultValue;
       }
       #endregion

       #region DateTime Parse Methods

       /// <summary>
       /// Attempts to TryParse an original string as a Date.
       /// 
       /// Uses DateTime.MinValue as its default in the event
       /// that the parse fails.
       /// </summary>
       /// <param name="original"></param>
       /// <returns></returns>
       public static DateTime ToDate(this string original)
       {
           return ToDate(original, DateTime.MinValue);
       }





       /// <summary>
       /// Attempts to TryParse an original string as a DateTime
       /// using a specified format.
       /// 
       /// Uses DateTime.MinValue as its default in the event
       /// that the parse fails.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="format"></param>
       /// <returns></returns>
       public static DateTime ToDate(this string original, string format)
       {
           return ToDate(original, format, DateTime.MinValue);
       }





       /// <summary>
       /// This method parses YYYYMMDD (Sortable) datetime formats,
       /// YYYYMMDDHHMMSS (Sortable) datetime formats, and inverse byte
       /// order version of YYYYMMDD and YYYYMMDDHHMMSS datetime formats.
       /// 
       /// The format is chosen by the length of the original string
       /// (4, 8, 14 or 17 characters); any other length returns the
       /// default value.
       /// 
       /// The method uses DateTimeFormatInfo.InvariantInfo for parsing.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="defaultValue"></param>
       /// <returns></returns>
       public static DateTime ToDate(this string original, DateTime defaultValue)
       {
           if (!String.IsNullOrWhiteSpace(original))
           {
               
               string format = String.Empty;
      
               // The format is picked only by length: 8, 14, 4 or 17 characters each map to one
               // resource format. Every other length returns the default without parsing. Adding a
               // format means adding a length case here.
               switch (original.Length)
               {
                   case 8:
                       format = RM.GetString(ResourceEnums.dateExtYYYYMMDD);
                       break;
                   case 14:
                       format = RM.GetString(ResourceEnums.dateYYYYMMDDHHmmss);
                       break;
                   case 4:
                       format = RM.GetString(ResourceEnums.dateInverseYYYYMMDD);
                       break;
                   case 17:
                       format = RM.GetString(ResourceEnums.dateInverseYYYYMMDDHHmmss);
                       break;
                   default:
                       return defaultValue;
               }
               
               return ToDate(original, format, defaultValue);
           }
           else
           {
               return defaultValue;
           }
       }




       /// <summary>
       /// Attempts to parse a numeric original string as a DateTime
       /// using the specified format and DateTimeFormatInfo.InvariantInfo.
       /// 
       /// If the original string is not numeric, or the parse fails,
       /// the default value is returned.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="format"></param>
       /// <param name="defaultValue"></param>
       /// <returns></returns>
       public static DateTime ToDate(this string original, string format, DateTime defaultValue)
       {
           DateTime parsed = defaultValue;

           try
           {
               // Only numeric originals are parsed with the format.
               decimal numberTest;

               // Only strings that parse as a decimal under the current culture reach the exact
               // parse. Text with letters or separators such as '/' or ':' returns the default
               // without trying the format, so formats used here must be purely digit-based.
               bool exWon = decimal.TryParse(original, out numberTest);

               if (exWon)
               {
                   // DateTime.TryParseExact overwrites parsed with DateTime.MinValue when it
                   // fails, so the default has to be restored afterwards. Without that, a
                   // caller-supplied default would never come back from a failed exact parse.
                   if (!DateTime.TryParseExact(original, format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out parsed))
                   {
                       // If that fails, fall back to the default value.
                       parsed = defaultValue;
                   }
               }
           }
           catch { /* do not propigate to caller */ }

           return parsed;
       }




       #endregion

       #region Integer Parse Methods

       /// <summary>
       /// Attempts to TryParse an original string as an int.
       /// 
       /// Uses zero (0) as its default value in the event that
       /// the parse fails.
       /// </summary>
       /// <param name="original"></param>
       /// <returns></returns>
       public static int ToInt(this string original)
       {
           return ToInt(original, 0);
       }





       /// <summary>
       /// Attempts to TryParse an original string as an int.
       /// 
       /// You provide a default value for this parse, in the 
       /// event that the parse fails.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="defaultValue"></param>
       /// <returns></returns>
       public static int ToInt(this string original, int defaultValue)
       {
           int ret = defaultValue;

           try
           {
               int tempRet;

               // Int32.TryParse returns false for null, non-numeric text and values out of range,
               // so "2147483648" yields defaultValue rather than an overflow. Leading and trailing
               // whitespace and a leading sign are accepted.
               bool test = Int32.TryParse(original, out tempRet);

               if (test)
               {
                   ret = tempRet;
               }
           }
           catch (Exception x)
           {
               ExceptionHandler.HandleException(x);
           }

           return ret;
       }




       /// <summary>
       /// Attempts to TryParse an original string as a Long.
       /// 
       /// Uses zero (0) as its default value in the event that the parse
       /// fails.
       /// </summary>
       /// <param name="original"></param>
       /// <returns></returns>
       public static Int64 ToLong(this string original)
       {
           return ToLong(original, (long)0);
       }





       /// <summary>
       /// Attempts to TryParse an original string as a Long.
       /// 
       /// You provide a default value for this parse, in the 
       /// event that the parse fails.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="defaultValue"></param>
       /// <returns></returns>
       public static Int64 ToLong(this string original, long defaultValue)
       {
           Int64 ret = defaultValue;

           try
           {
               Int64 tempRet;

               // Int64.TryParse follows the same rules as ToInt. Values beyond Int64's range, or
               // non-numeric text, give defaultValue.
               bool test = Int64.TryParse(original, out tempRet);

               if (test)
               {
                   ret = tempRet;
               }
           }
           catch (Exception x)
           {
               ExceptionHandler.HandleException(x);
           }

           return ret;
       }

       #endregion

       #region Enum Parse Methods

       /// <summary>
       /// Attempts to TryParse an original string as a Enum value.
       /// 
       /// If parsing fails, the specified default value is returned.
       /// 
       /// The TryParse method is case-sensitive if ignoreCase is false;
       /// otherwise, it is case-insensitive.
       /// </summary>
       /// <typeparam name="T"></typeparam>
       /// <param name="original"></param>
       /// <param name="ignoreCase"></param>
       /// <param name="defaultValue"></param>
       /// <returns></returns>
       public static T ToEnum<T>(this string original, bool ignoreCase, T defaultValue) where T : struct
       {
           // The struct constraint also admits non-enum value types, so the enum check has to
           // happen at run time and throws NotSupportedException. Enum.TryParse also accepts
           // numeric text, including values with no named member, and comma-separated names.
           if (!typeof(T).IsEnum)
           {
               throw new NotSupportedException(RM.GetString(ResourceEnums.EnumTypeNotSupported));
           }

           T ret;

           return
               Enum.TryParse(original, ignoreCase, out ret)
               ? ret
               : defaultValue;
       }
       #endregion

       #region ELROVANLicenseCode Conversion Methods

       /// <summary>
       /// Converts the provided ELROVANLicenseCode to a GUID value, returning 
       /// the new GUID, if the conversion succeeds, or Guid.Empty if the
       /// conversion fails.
       /// 
       /// Also handles any "original" strings that are in GUID format in any
       /// string case, including conversion to standard non-hyphen upper-case
       /// format, based on the original input string.
       /// </summary>
       /// <param name="license"></param>
       /// <returns></returns>
       public static Guid ELROVANLicenseCodeToGuid(this string license)
       {
           // The prefix and dash delimiter are stripped first. The remaining string must be at
           // least 32 characters, split 8-4-4-4-12 (8+4+4+4+12 = 32). Any characters past 32 are
           // ignored. A shorter remainder makes Substring throw ArgumentOutOfRangeException, which
           // is not caught here, and a null license throws before any of this.
           string provStr = license.Replace(RM.GetString(ResourceEnums.licELROVANLicenseCodePrefix), String.Empty)
                                     .Replace(RM.GetString(ResourceEnums.licELROVANLicenseCodeDashDelim), String.Empty);

           string quasiProvWithFormat =
               String.Format(RM.GetString(ResourceEnums.commonGuidQuasiProvWFmt), 
                               provStr.Substring(0, 8), provStr.Substring(8, 4), 
                               provStr.Substring(12, 4), provStr.Substring(16, 4),
                               provStr.Substring(20, 12));

           // Non-hex content in the reformatted string fails Guid.TryParse inside ToGuid, so the
           // result is Guid.Empty rather than an exception.
           return quasiProvWithFormat.ToGuid();
       }


       #endregion

       #region AES Encrypt / Decrypt Methods

       /// <summary>
       /// Returns the byte array representation of a specified
       /// original string.
       /// 
       /// Basically this is a wrapper for calling EncryptAes on
       /// a byte array from a custom string encoding, specified.
       /// </summary>
       /// <param name="original"></param>
       /// <returns></returns>
       public static byte[] EncryptAes(this string original)
       {
           // Encoding.Unicode is UTF-16 little-endian, two bytes per character. Anything
           // decrypting these bytes back into text must use the same encoding.
           return original.EncryptAes(System.Text.Encoding.Unicode);
       }




       /// <summary>
       /// Returns the byte array representation of a specified
       /// original string.
       /// 
       /// Basically this is a wrapper for calling EncryptAes on
       /// a byte array from a custom string encoding, specified.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="encoding"></param>
       /// <returns></returns>
       public static byte[] EncryptAes(this string original, Encoding encoding)
       {
           // A null original or a null encoding throws here, before any encryption starts.
           byte[] origBytes = encoding.GetBytes(original);

           return origBytes.EncryptAes();
       }




       /// <summary>
       /// Encrypts the original string, with the specified password,
       /// returning the encrypted version of the value. If the 
       /// encryption fails, the original string is returned.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="password"></param>
       /// <returns></returns>
       public static string Encrypt(this string original, string password)
       {
           return Encrypt_Private (original, password);
       }




       private static string Encrypt_Private ( this string original, string password )
       {
           string ret = original;

           // Initialization vector for the DESCryptoService.
           // Must be 8 bytes in length.
           byte[] KEY = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

           try
           {
               // Null and empty input are returned as-is without touching the cipher.
               if ( !String.IsNullOrEmpty( original ) )
               {
                   using ( var ms = new MemoryStream() )
                   {
                       using ( var cryptoService = new DESCryptoServiceProvider() )
                       {
                           byte[] toEncryptBytes = Encoding.UTF8.GetBytes( original );

                           // The key is the UTF-8 bytes of the first 8 password characters, and
                           // DES accepts only an 8-byte key. A shorter password, or one with
                           // non-ASCII characters in its first 8, gives a different byte count.
                           // CreateEncryptor then throws, and the catch hands back the original
                           // text unencrypted.
                           using ( var cs = new CryptoStream( ms, cryptoService.CreateEncryptor( Encoding.UTF8.GetBytes( Shorten( password, 8 ) ), KEY ), CryptoStreamMode.Write ) )
                           {
                               cs.Write( toEncryptBytes, 0, toEncryptBytes.Length );
                               // FlushFinalBlock writes the last padded block. Without it the
                               // final partial block would be missing from ms. ms.ToArray is read
                               // after the using block has disposed the CryptoStream, which also
                               // closes ms; MemoryStream.ToArray still returns the bytes of a
                               // closed stream.
                               cs.FlushFinalBlock();
                           }
                       }
                       // Base64 is taken from the finished ciphertext. With the provider's default
                       // padding, input is padded up to the next 8-byte block. For example "hello"
                       // is 5 UTF-8 bytes, which becomes 8 cipher bytes and 12 Base64 characters.
                       // An input of exactly 8 bytes grows to 16 cipher bytes.
                       ret = Convert.ToBase64String( ms.ToArray() );
                   }
               }
           }
           catch ( Exception x )
           {
               ExceptionHandler.HandleException( x );
           }

           return ret;
       }



       /// <summary>
       /// Decrypts the original string, with the specified password,
       /// returning the decrypted version of the value. If the 
       /// decryption fails, the original string is returned.
       /// </summary>
       /// <param name="original"></param>
       /// <param name="password"></param>
       /// <returns></returns>
       public static string Decrypt(this string original, string password)
       {
           return Decrypt_Private (original, password);
       }




       private static string Decrypt_Private ( this string original, string password )
       {
           string ret = original;

           // Initialization vector for the DESCryptoService.
           // Must be 8 bytes in length.
           byte[] KEY = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

           try
           {
               // Null and empty input are returned as-is, mirroring Encrypt_Private.
               if ( !String.IsNullOrEmpty( original ) )
               {
                   using ( var ms = new MemoryStream() )
                   {
                       using ( var cryptoService = new DESCryptoServiceProvider() )
                       {
                           // Input that is not valid Base64 throws a FormatException here, so
                           // plain text passes through unchanged. A caller therefore cannot tell a
                           // failed decryption from an input that was never encrypted by comparing
                           // types; both come back as a string.
                           byte[] encrByteArray = Convert.FromBase64String( original );

                           using ( var cs = new CryptoStream( ms, cryptoService.CreateDecryptor( Encoding.UTF8.GetBytes( Shorten( password, 8 ) ), KEY ), CryptoStreamMode.Write ) )
                           {
                               cs.Write( encrByteArray, 0, encrByteArray.Length );
                               // Padding is checked and removed here. A wrong password usually
                               // surfaces as a padding error at this point, and the catch then
                               // returns the original Base64 text.
                               cs.FlushFinalBlock();
                           }
                       }
                       // This decoding must stay UTF-8 to mirror the UTF-8 encoding in
                       // Encrypt_Private; otherwise round-tripped text changes.
                       ret = Encoding.UTF8.GetString( ms.ToArray() );
                   }
               }
           }
           catch ( Exception x )
           {
               ExceptionHandler.HandleException( x );
           }
           return ret;
       }




       #endregion

   #region Replace Methods

       /// <summary>
       /// This method performs a simple replace in the provided expression,
       /// of the given find value with the supplied replacement value from
       /// the caller semantics.
       /// 
       /// It is especially useful when used to replace Visual Studio Specific
       /// Tokens:
       /// <P>
       /// http://msdn.microsoft.com/en-us/library/wkaa6feb(v=vs.110).aspx
       /// </P>
       /// Using that dynamic tokens can be embedded in XML or other files,
       /// and then passed through this method for each token that is embedded
       /// in said files, and the Visual Studio value is supplied using Visual
       /// Studio Specific Dynamic Token value.
       /// 
       /// For example, the following example loads a file contents and then
       /// changes the dynamic Visual Studio token $item$ with the name of a 
       /// ProjectItem, for this example:
       /// 
       /// <code>
        /// string file = FileSystem.ReadFile(@"..\path\Sample.xml");
        /// file = file.ReplaceCaseInsensitive("$item$", dte.ActiveWindow.ProjectItem.Name);
       /// </code>
       /// 
       /// </summary>
       /// <param name="expression"></param>
       /// <param name="find"></param>
       /// <param name="replacement"></param>
       /// <returns></returns>
       public static string ReplaceCaseInsensitive(this string expression, string find, string replacement)
       {
           if (expression == null)
           {
               return null;
           }

           // An empty find returns the expression unchanged, matching the guard in Replace.
           if (String.IsNullOrEmpty(find))
           {
               return expression;
           }

           string ret;
           try
           {
               // Unlike the other helpers in this class, this method rethrows after the handler
               // runs, so failures reach the caller.
               ret = ReplaceInternal(expression, find, replacement, StringLike.CompareMethod.Text);
           }
           catch (Exception x)
           {
               ExceptionHandler.HandleException( x );
               throw;
           }

           return ret;
       }

       #endregion

   #region Contains Extension Method ( String.Contains )

       /// <summary>
       /// Returns a value indicating whether a specified string occurs within 
       /// this string, using the specified comparison rules.
       /// </summary>
       /// <param name="value"></param>
       /// <param name="toSeek"></param>
       /// <param name="comparisonType"></param>
       /// <returns></returns>
       public static bool Contains(this string value, string toSeek, StringComparison comparisonType)
       {
           // An empty toSeek is found at index 0, so the result is true. A null value or a null
           // toSeek throws.
           return (value.IndexOf(toSeek, comparisonType) >= 0);
       }


       #endregion

   #region SecureString to String conversion

       /// <summary>
       /// Converts any string that was passed in, 
       /// to a SecureString variant of the string
       /// that was passed in.
       /// </summary>
       /// <param name="input">string to convert</param>
       /// <returns>SecureString variant of input</returns>
       public static SecureString ToSecureString(this string input)
       {
           // Null and empty input both return null, not an empty SecureString, so callers must
           // handle null.
           if (string.IsNullOrEmpty(input))
               return null;

           var secureString = new SecureString();

           string shiftedString = input;

           int index = 0;
           char chr;

           while (index < shiftedString.Length)
           {
               chr = shiftedString[index];
               secureString.AppendChar(chr);
               index++;
           }
           // After MakeReadOnly, any further AppendChar throws InvalidOperationException. The
           // caller owns the SecureString and its disposal.
           secureString.MakeReadOnly();
           return secureString;
       }



       /// <summary>
       /// Converts a SecureString to a 
       /// standard string type.Used to 
       /// convert SecureString password
       /// values before, as an example,
       /// passing to SQL to validate / 
       /// authenticate users.
       /// . 
       /// </summary>
       /// <param name="input">SecureString to convert</param>
       /// <returns>string variant of input</returns>
       public static string ToNormalString(this SecureString input)
       {
           if ( input == null )
           {
               return null;
           }

           string ret = "";

           // The SecureString content is copied into a BSTR, which is read back as a managed
           // string on the next line.
           IntPtr unmanagedString = SecureStringToBSTR( input );

           ret = PtrToStringBSTR( unmanagedString );

           return ret;
       }



       /// <summary>
       /// Copies the contents of a SecureString
       /// into an unmanaged BSTR and returns
       /// its pointer.
       /// </summary>
       /// <param name="ss"></param>
       /// <returns></returns>
       private static IntPtr SecureStringToBSTR (SecureString ss)
       {
           // The BSTR is unmanaged memory that belongs to the caller. Marshal.ZeroFreeBSTR
           // releases it and clears its contents.
           return Marshal.SecureStringToBSTR(ss);
       }

   #endregion

       #region GetHashValue Extensions (SHA1, MD5)


       /// <summary>
       /// Returns the SHA1 hash value of the provided string, or null
       /// if a null string is passed in.
       /// </summary>
       /// <param name="original"></param>
       /// <returns></returns>
       public static string GetSHA1HashValue(this string original)
       {
           if (original == null)
           {
               return null;
           }
           else
           {
               try
               {
                   // The hash is taken over UTF-16 little-endian bytes, so "abc" hashes 6 bytes.
                   // It will not match a hash of the same text encoded as UTF-8.
                   byte[] origBytes = Encoding.Unicode.GetBytes(original);

                   // Hashes the Unicode byte stream of the original string.
                   return origBytes.GetSHA1HashValue();
               }
               catch (Exception x)
               {
                   // A failure returns null, the same result as a null input.
                   ExceptionHandler.HandleException(x);
               }
           }

           // If we make it this far, there was a failure and we are going to return null.
           return null;
       }





       /// <summary>
       /// Returns the MD5 hash value of the provided string, or null
       /// if a null string is passed in.
       /// </summary>
       /// <param name="original"></param>
       /// <returns></returns>
       public static string GetMD5HashValue(this string original)
       {
           if (original == null)
           {
               return null;
           }
           else
           {
               try
               {
                   // As with SHA1, the bytes are UTF-16 little-endian, so the digest only matches
                   // others computed over that encoding.
                   byte[] origBytes = Encoding.Unicode.GetBytes(original);

                   // Hashes the Unicode byte stream of the original string.
                   return origBytes.GetMD5HashValue();
               }
               catch (Exception x)
               {
                   ExceptionHandler.HandleException(x);
               }
           }

           // If we make it this far, there was a failure and we are going to return null.
           return null;
       }




       #endregion


       #endregion
   }
}
