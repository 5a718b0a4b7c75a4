using System;

namespace GalvoMex.CommandLine
{
    /// <summary>
    /// This custom attribute is part of the ELROVAN command line parsing framework. This attribute
    /// is applied to class properties to specify the command line key name and whether or not
    /// a non-boolean value is expected as part of the command line.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class CmdLineArgAttribute : Attribute
    {
        #region Constructor

        /// <summary>
        /// Construct an instance of the CmdLineArgAttribute class using the given key name
        /// and the specified argument type.
        /// </summary>
        /// <param name="keyName">Name on the command line used to identify the expected argument</param>
        /// <param name="argumentType">Flag specifying whether the argument is boolean or expects a value</param>
        public CmdLineArgAttribute(string keyName, ArgType argumentType)
        {
            // A key name must be specified in this application
            if (keyName == null)
                throw new ArgumentNullException("ERROR: An argument value must be specified for the command line argument attribute.");

            // An empty string is accepted here because only null is rejected.
            KeyName = keyName;
            ArgumentType = argumentType;
        }
        #endregion



        #region Public properties
        public string KeyName { get; private set; }

        public ArgType ArgumentType { get; private set; }
        #endregion
    }
}
