using System;
using System.Collections.Generic;
using System.Linq;
using GalvoMex.CommandLine;

namespace GalvoMex
{
    /// <summary>
    /// Class wrapping command line argument read operations.
    /// </summary>
    public static partial class CommandLineOperations
    {
        /// <summary>
        /// Switches regarding to consider space a delimiter while reading args with separator.
        /// </summary>
        private static bool _ConsiderSpaceSeparator;

        /// <summary>
        /// Contains the separator characters used to read key values.
        /// </summary>
        private static char[] _SeparatorChars;

        /// <summary>
        /// Contains the separator characters used to read key values.
        /// </summary>
        public static char[] SeparatorChars
        {
            get
            {
                return _SeparatorChars;
            }
            set
            {
                // Null or empty separators are rejected because ReadKeyValueArgRegular splits on
                // them and needs at least one to find a key.
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Invalid value for {0}.", SeparatorChars));
                }

                _SeparatorChars = value;
                // The space-delimited lookup in ReadKeyValueArg is only attempted when a space is
                // among the separators, so this flag must be recomputed on every assignment.
                _ConsiderSpaceSeparator = _SeparatorChars.Any(c => c == ' ');
            }
        }

        /// <summary>
        /// Type constructor
        /// </summary>
        static CommandLineOperations()
        {
            // Default separators accept both "/key:value" and "/key=value"; space is off until set
            // here.
            _SeparatorChars = new char[] {':', '='};
        }


        /// <summary>
        /// Reads command line and checks if the passed argument exists as a switch.
        /// </summary>
        /// <param name="argumentName">Argument to read.</param>
        /// <returns>True if there's such argument; false otherwise
        public static bool ArgumentSwitchAvailable(string argumentName)
        {
            return ArgumentSwitchAvailable(argumentName, Environment.GetCommandLineArgs());
        }

        public static bool ArgumentSwitchAvailable(string argumentName, IEnumerable<string> args)
        {
            bool available = false;

            try
            {
                argumentName = string.Format("/{0}", argumentName.ToLowerInvariant());

                available = args.Any(argument => argument.ToLowerInvariant() == argumentName);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return available;
        }

        /// <summary>
        /// Reads specified arg list and checks if the passed argument exists.
        /// </summary>
        /// <param name="argumentName">Argument to read.</param>
        /// <returns>True if there's such argument; false otherwise
        public static bool ArgumentAvailable(string argumentName, IEnumerable<string> args)
        {
            var ret = false;

            if (args != null)
            {
                try
                {
                    // Unlike ReadArgExists, the leading "/" is added here, so callers pass the
                    // bare name.
                    argumentName = string.Format("/{0}", argumentName.ToLowerInvariant());
                    // This is a prefix test, so "/verb" also matches "/verbose" and "/verb:x".
                    ret = args.Any(argument => argument.StartsWith(argumentName, StringComparison.OrdinalIgnoreCase));
                }
                catch (Exception e)
                {
                    // Failures such as a null argumentName are passed to the handler and the
                    // method reports false instead of throwing.
                    ExceptionHandler.HandleException(e);
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads command line and checks if the passed argument exists.
        /// </summary>
        /// <param name="argumentName">Argument to read.</param>
        /// <returns>True if there's such argument; false otherwise</returns>
        public static bool ArgumentAvailable(string argumentName)
        {
            return ArgumentAvailable(argumentName, Environment.GetCommandLineArgs());
        }

        /// <summary>
        /// Reads command line and returns the value accompanied by the passed argument.
        /// </summary>
        /// <param name="argumentName">Argument to read.</param>
        /// <returns>The value if there's such argument; empty string otherwise</returns>
        public static string GetArgumentValue(string argumentName)
        {
            return GetArgumentValue(argumentName, string.Empty, Environment.GetCommandLineArgs());
        }

        /// <summary>
        /// Reads a list of args and returns the value accompanied by the passed argument.
        /// </summary>
        /// <param name="argumentName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string GetArgumentValue(string argumentName, IEnumerable<string> args)
        {
            return GetArgumentValue(argumentName, string.Empty, args);
        }

        /// <summary>
        /// Reads command line and returns the value accompanied by the passed argument.
        /// </summary>
        /// <param name="argumentName">Argument to read.</param>
        /// <param name="defaultValue">The value to return should the argument is missing.</param>
        /// <returns>The value if there's such argument; default value otherwise</returns>
        public static string GetArgumentValue(string argumentName, string defaultValue)
        {
            return GetArgumentValue(argumentName, defaultValue, Environment.GetCommandLineArgs());
        }

        /// <summary>
        /// Reads the specified argument set and returns the value accompanied by the passed argument.
        /// </summary>
        /// <param name="argumentName">Argument to read.</param>
        /// <param name="defaultValue">The value to return should the argument is missing.</param>
        /// <returns>The value if there's such argument; default value otherwise</returns>
        public static string GetArgumentValue(string argumentName, string defaultValue, IEnumerable<string> args)
        {
            var ret = defaultValue;

            if (args != null)
            {
                try
                {
                    argumentName = string.Format("/{0}", argumentName.ToLower());
                    foreach (string argument in args)
                    {
                        // The first argument starting with "/name" wins; its text after the prefix
                        // is returned with any separator still attached, e.g. "/out:x" for name
                        // "out" gives ":x".
                        if (argument.StartsWith(argumentName, StringComparison.OrdinalIgnoreCase))
                        {
                            ret = argument.Substring(argumentName.Length);
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // On failure the value found so far, normally defaultValue, is returned.
                    ExceptionHandler.HandleException(e);
                }
            }

            return ret;
        }

        /// <summary>
        /// Fills the provided class from the command line.
        /// The classes to input must have been decorated with <see cref="CmdLineArgAttribute"/>.
        /// </summary>
        /// <param name="objectToFill"></param>
        public static void FillFromCmdLine(object objectToFill)
        {
            FillFromCmdLine(objectToFill, Environment.GetCommandLineArgs());
        }

        /// <summary>
        /// Fills the provided class from the command line.
        /// The classes to input must have been decorated with <see cref="CmdLineArgAttribute"/>.
        /// </summary>
        /// <param name="objectToFill"></param>
        public static void FillFromCmdLine(object objectToFill, IEnumerable<string> args)
        {
            if (objectToFill == null)
            {
                throw new ArgumentNullException("objectToFill");
            }

            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
            
            // Materialised once because each property below scans the list again and the
            // space-delimited reader needs indexed access.
            var argsList = args.ToList();

            var type = objectToFill.GetType();

            // Only writable properties whose type matches their ArgType are filled: strings for
            // KeyValue, booleans for Switch; any other pairing is silently ignored.
            var cmdArgPropertyPairs = type
                .GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy)
                .Select(p => new { p, a = p.GetFirstCustomAttribute<CmdLineArgAttribute>(false) })
                .Where(a => a.a != null 
                    && a.p.CanWrite 
                    && ((a.a.ArgumentType == ArgType.KeyValue && a.p.PropertyType == typeof(string)) || (a.a.ArgumentType == ArgType.Switch && a.p.PropertyType == typeof(bool))))
                .Select(a => new { Attrib = a.a, Prop = a.p });

            foreach (var cmdArgPropertyPair in cmdArgPropertyPairs)
            {
                switch (cmdArgPropertyPair.Attrib.ArgumentType)
                {
                    case GalvoMex.CommandLine.ArgType.Switch:
                        // Switch properties are always written, so a missing switch resets a true
                        // default to false.
                        cmdArgPropertyPair.Prop.SetValue(objectToFill, ReadArgExists(argsList, cmdArgPropertyPair.Attrib.KeyName), null);
                        break;
                    case GalvoMex.CommandLine.ArgType.KeyValue:
                        var value = ReadKeyValueArg(argsList, cmdArgPropertyPair.Attrib.KeyName);
                        // KeyValue properties keep their existing value when the key is absent or
                        // its value is empty.
                        if (!string.IsNullOrEmpty(value))
                        {
                            cmdArgPropertyPair.Prop.SetValue(objectToFill, value, null);    
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Reads the specified key-value combo.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string ReadKeyValueArg(IList<string> args, string keyName)
        {
            string ret = null;

            // The space-delimited form needs at least a key and a following value, so lists with
            // one entry go straight to the separator form.
            if (_ConsiderSpaceSeparator && args.Count > 1)
            {
                ret = ReadKeyValueArgSpaceDelimited(args, keyName);
            }

            // An empty or missing space-delimited match falls back to the "/key:value" form, so
            // both spellings are accepted for the same key.
            if (string.IsNullOrEmpty(ret))
            {
                ret = ReadKeyValueArgRegular(args, keyName);
            }

            return ret;
        }

        /// <summary>
        /// Reads the specified key-value combo in a space-delimited argument list.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string ReadKeyValueArgSpaceDelimited(IList<string> args, string keyName)
        {
            string ret = null;

            // Stops one short of the end because each match reads the next entry as its value.
            for (int i = 0; i < args.Count - 1; i++)
            {
                string a = args[i];
                // Matching is the whole argument, case-insensitive, and KeyName is used as given,
                // including any "/"; single-character entries are never treated as keys.
                if (a.Length > 1 && a.ToLowerInvariant() == keyName.ToLowerInvariant())
                {
                    var faithful = true;
                    var candidate = args[i + 1];

                    // A following entry starting with "/" is taken as the next argument rather
                    // than a value, and scanning continues for a later occurrence of the key.
                    if (candidate.StartsWith("/"))
                    {
                        faithful = false;
                    }

                    if (faithful)
                    {
                        // Surrounding quotes and spaces are stripped; "\"a b\"" becomes "a b".
                        ret = candidate.Trim(new[] { '"', ' ' });

                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads the specified key-value combo in a regular argument list.
        /// Such lists are generally colon delimited, like "/key:value".
        /// </summary>
        /// <param name="args"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string ReadKeyValueArgRegular(IEnumerable<string> args, string keyName)
        {
            // Split on every separator char, so "/out:c:\dir" has more than two parts; only
            // parts[0] must match the key, and the value comes from the whole argument rather than
            // parts[1].
            var value = args
                .Select(arg => new { arg, parts = arg.Split(_SeparatorChars) })
                .Where(a => a.parts.Length > 1 && a.parts[0].ToLowerInvariant() == keyName.ToLowerInvariant())
                .Select(a => new { Result = a.arg.Substring(a.parts[0].Length).TrimStart(_SeparatorChars).Trim(new[] { '"' }) })
                .FirstOrDefault();
            
            // No match yields an empty string, which ReadKeyValueArg treats the same as not found.
            var ret = value != null ? value.Result : string.Empty;
            
            return ret;
        }

        /// <summary>
        /// Reads a switch out of a list of arguments.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static bool ReadArgExists(IEnumerable<string> args, string keyName)
        {
            // Whole-argument, case-insensitive match, so "/v:1" does not count as switch "/v".
            var ret = args.Where(a => a.ToLowerInvariant() == keyName.ToLowerInvariant()).Any();

            return ret;
        }
    }
}
