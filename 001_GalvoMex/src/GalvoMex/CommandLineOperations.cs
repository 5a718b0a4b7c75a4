/*
 * Parses command-line arguments in two ways: by looking up a "/name" switch or "/name" prefix in
 * the argument list, and by using reflection to fill an object's properties that carry
 * CmdLineArgAttribute. Overloads without an args parameter read Environment.GetCommandLineArgs().
 * FillFromCmdLine picks out the eligible properties and sends each one to ReadArgExists or
 * ReadKeyValueArg. The separator characters are static shared state, and setting them also decides
 * whether space-delimited pairs are tried first, so a change affects every later parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalvoMex.CommandLine;

using System.Reflection;


namespace GalvoMex
{
    public static partial class CommandLineOperations
    {


        #region Defer to our own classes...
        /// <summary>
        /// Only the SeparatorChars setter changes this flag. With the default ':' and '=' it stays
        /// false, so space-delimited lookup is off until a space is added to the separators.
        /// </summary>
        private static bool _ConsiderSpaceSeparator;
        private static char[] _SeparatorChars = new char[] { ':', '=' };
        public static char[] SeparatorChars
        {
            get
            {
                return _SeparatorChars;
            }
            set
            {
                // An empty array is rejected because ReadKeyValueArgRegular splits each argument
                // on these characters to find the key.
                if (value == null || value.Length == 0)
                    throw new ArgumentOutOfRangeException(nameof(value), Properties.Resources.CommandLineOperations_SeparatorChars_ERROR_AT_LEAST_1_CHAR);

                _SeparatorChars = value;
                _ConsiderSpaceSeparator = _SeparatorChars.Any(c => c == ' ');

            }
        }

        public static bool ArgumentSwitchAvailable(string argumentName, IEnumerable<string> args)
        {
            bool available = false;

            try
            {
                // The whole argument must equal "/name", ignoring case. So "/Verbose" matches the
                // name "verbose", but "/verbose:1" does not.
                argumentName = string.Format("/{0}", argumentName.ToLowerInvariant());

                available = args.Any(argument => argument.ToLowerInvariant() == argumentName);
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a null name or a null argument list, is passed
                // to the handler, and the result stays false.
                ExceptionHandler.HandleException(ex);
            }

            return available;
        }


        public static bool ArgumentSwitchAvailable(string argumentName)
        {
            return ArgumentSwitchAvailable(argumentName, Environment.GetCommandLineArgs());
        }

        public static bool ArgumentAvailable(string argumentName)
        {
            return ArgumentAvailable(argumentName, Environment.GetCommandLineArgs());

        }

        public static string GetArgumentValue(string argumentName)
        {
            return GetArgumentValue(argumentName, string.Empty, Environment.GetCommandLineArgs());
        }

        public static string GetArgumentValue(string argumentName, IEnumerable<string> args)
        {
            return GetArgumentValue(argumentName, string.Empty, args);
        }

        public static string GetArgumentValue(string argumentName, string defaultValue)
        {
            return GetArgumentValue(argumentName, defaultValue, Environment.GetCommandLineArgs());
        }

        public static string GetArgumentValue(string argumentName, string defaultValue, IEnumerable<string> args)
        {
            string argToReturn = defaultValue;

            // A null argument list returns defaultValue without searching.
            if (args != null)
            {
                try
                {
                    // This is a prefix match, and the rest of the argument is returned as it is,
                    // including any separator. For example, the name "out" with the argument
                    // "/out:file" returns ":file". The first matching argument wins.
                    argumentName = string.Format("/{0}", argumentName.ToLower());

                    foreach (var arg in args)
                    {
                        if (arg.StartsWith(argumentName, StringComparison.OrdinalIgnoreCase))
                        {
                            argToReturn = arg.Substring(argumentName.Length);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }

            }

            return argToReturn;
        }

        #region Backport



        public static void FillFromCmdLine(object objectToFill)
        {
            FillFromCmdLine(objectToFill, Environment.GetCommandLineArgs());
        }

        public static void FillFromCmdLine(object objectToFill, IEnumerable<string> args)
        {
            if (objectToFill == null)
            {
                throw new ArgumentNullException(nameof(objectToFill));
            }
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // The list is built once so that index access and the repeated enumeration in each
            // reader work on the same snapshot.
            IList<string> argList = args.ToList();

            var props = objectToFill.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);

            var attribProps = props.Select(p => new { p, attrib = p.GetFirstCustomAttribute<CmdLineArgAttribute>(false) });
            // A property is kept only if it has the attribute and is writable, and it is also a
            // string, or is marked KeyValue, or is a bool marked Exists.
            var attribProps2 = attribProps.Where(a => { return a.attrib != null && (a.p.CanWrite && (a.p.PropertyType == typeof(string) || a.attrib.ArgumentType == ArgType.KeyValue || (a.attrib.ArgumentType == ArgType.Exists && a.p.PropertyType == typeof(bool)))); });
            var attribProps3 = attribProps2.Select(a => new { attrib = a.attrib, prop = a.p });


            foreach (var q in attribProps3)
            {
                ArgType m = q.attrib.ArgumentType;
                switch (m)
                {

                    case ArgType.Exists:
                        // Exists properties are always written, with true or false.
                        q.prop.SetValue(objectToFill, ReadArgExists(argList, q.attrib.KeyName), null);
                        break;
                    case ArgType.KeyValue:
                        var argValue = ReadKeyValueArg(argList, q.attrib.KeyName);
                        // A missing or empty value leaves the property's current value unchanged.
                        if (!string.IsNullOrEmpty(argValue))
                        {
                            q.prop.SetValue(objectToFill, argValue, null);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

        }

        /// <summary>
        /// Reads a single command line keyValueArgument.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string ReadKeyValueArg(IList<string> args, string keyName)
        {
            string returnVal = null;
            // The space-delimited form is tried first only when a space is a separator and there
            // are at least two arguments. If it finds nothing, the code falls back to the regular
            // split.
            if (_ConsiderSpaceSeparator)
            {
                if (args.Count > 1)
                {
                    returnVal = ReadKeyValueArgSpaceDelimited(args, keyName);
                }
            }
            if (string.IsNullOrEmpty(returnVal))
            {
                returnVal = ReadKeyValueArgRegular(args, keyName);
            }

            return returnVal;
        }

        /// <summary>
        /// Reads key - value - pair from command line in a space separated way.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string ReadKeyValueArgSpaceDelimited(IList<string> args, string keyName)
        {
            string returnVal = null;

            // The loop stops before the last argument because the value is the argument that
            // follows the key. The key must equal the whole argument, ignoring case.
            for (int i = 0; i < args.Count - 1; i++)
            {
                string arg = args[i];
                if (arg.Length > 1 && arg.ToLowerInvariant() == keyName.ToLowerInvariant())
                {
                    returnVal = args[i + 1];
                    // possibly another parameter, not a value
                    if (returnVal.StartsWith("-"))
                    {
                        returnVal = null;
                        continue;
                    }
                    // Surrounding quotes and spaces are removed from the value, for example "\"a
                    // b\"" becomes "a b".
                    returnVal = returnVal.Trim(new[] { '"', ' ' });
                    break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Reads key - value - pair in a regular way that is separated by ":" or "="
        /// </summary>
        /// <param name="args"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string ReadKeyValueArgRegular(IEnumerable<string> args, string keyName)
        {
            // The key is the text before the first separator. With the defaults, "Mode=fast:1"
            // splits into ["Mode","fast","1"], so parts[0] is "Mode".
            var argsWithSpecifiedArg = from arg in args select new { arg, parts = arg.Split(_SeparatorChars) };

            var argsWhichStartWith = argsWithSpecifiedArg.Where(a => a.parts.Length > 1 && a.parts[0].ToLowerInvariant() == keyName.ToLowerInvariant());

            // The value is taken from the original text, not from the split parts. For
            // "Mode=fast:1" this gives "=fast:1", then "fast:1" after the leading separators are
            // trimmed, and finally any quotes are stripped.
            var argsTrimmed = argsWhichStartWith.Select(a => new { Result = a.arg.Substring(a.parts[0].Length).TrimStart(_SeparatorChars).Trim(new[] { '"' }) });

            var argResult = argsTrimmed.FirstOrDefault();

            // When nothing matches, the result is an empty string, which the callers treat as no
            // value.
            string returnVal = argResult != null ? argResult.Result : string.Empty;

            return returnVal;
        }

        private static bool ReadArgExists(IEnumerable<string> args, string keyName)
        {
            bool returnVal = false;
            // The argument must equal the key name exactly, ignoring case, so any prefix such as
            // "-" has to be part of KeyName.
            var x = from a in args where a.ToLowerInvariant() == keyName.ToLowerInvariant() select a;
            returnVal = x.Any();
            return returnVal;
        }
        #endregion backport

        #endregion
    }
}
