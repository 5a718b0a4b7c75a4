/*
 * Attribute that tags a property with a command-line key name and an ArgType. It can be applied at
 * most once per property and is not inherited.
 */
using System;

namespace GalvoMex.CommandLine
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class CmdLineArgAttribute : Attribute
    {
        public CmdLineArgAttribute(string keyName, ArgType argumentType)
        {
            // Only null is rejected; an empty key passes.
            if (keyName == null)
            {
                throw new ArgumentNullException(nameof(keyName));
            }

            KeyName = keyName;
            ArgumentType = argumentType;
        }

        #region Properties

        public string KeyName
        {
            get;
            private set;
        }

        public ArgType ArgumentType
        {
            get;
            private set;
        }

        #endregion
    }
}
