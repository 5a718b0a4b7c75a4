namespace GalvoMex.Properties
{
    internal static class Resources
    {
        internal const string ErrorInvalidLineNumber = "Invalid line number.";
        internal const string ErrorInvalidLinePosition = "Invalid line position.";
        internal const string ErrorLineNumberPositiveRequired = "Line number must be greater than zero.";
        internal const string ErrorLinePositionPositiveRequired = "Line position must be greater than zero.";
        internal const string ErrorPositiveRequired = "Value must be greater than zero";
        internal const string ErrorXMLSave = "Error saving XML document to '{0}': {1}";
        internal const string ExceptionsAndLoggingConfiguration_Exception_occured_during_defaultConfigurationSetup = "ExceptionsAndLoggingConfiguration.Setup: Unable to set up file logging to ";
        internal const string ExceptionsAndLoggingConfiguration_LogDirectoryCouldNotBeFound = "ExceptionsAndLoggingConfiguration.Setup: Unable to locate or access folder for logfile writing, reverting to default temp-location: ";
        internal const string ExceptionsAndLoggingConfiguration_ispossibletosetupusingthismethodonlyonce = "ExceptionsAndLoggingConfiguration: Calling setup again after already being setup before is not allowed!";
        internal const string FileNotExist = "{0} does not exist";
        internal const string FixAndCreateFormatString = "{0}{1}{2}";
        internal const string ParameterNameLineNumber = "lineNumber";
        internal const string ParameterNameLinePosition = "linePosition";
        internal const string REGOPS_COPYSUBKEYTREE_NO_VALUE_READ = "Target key '{2}' not found (hive '{1}', view '{0}').";
        internal const string REGOPS_COPYSUBKEYTREE_PARAM_NAME_TARGETKEY = "targetKeyName";
        internal const string REGOPS_COPYSUBKEYTREE_SOURCEKEY_NOTFOUND = "Source key '{0}' not found.";
        internal const string REGOPS_COPY_SUBKEYTREE_EXC = "sourceLocation";
        internal const string REGOPS_REGHIVE_CLASSESROOT = "HKCR";
        internal const string REGOPS_REGHIVE_CURRENTCONFIG = "HKCC";
        internal const string REGOPS_REGHIVE_CURRENTUSER = "HKCU";
        internal const string REGOPS_REGHIVE_LOCALMACHINE = "HKLM";
        internal const string REGOPS_REGHIVE_USERS = "HKU";
        internal const string REGOPS_RENAME_REGKEY_EXC = "targetLocation";
        internal const string REGOPS_SET_OBJECT_EXC = "Failed to set registry object at location '{0}'.";
        internal const string REGOPS_SRC_EQUALS_TRG = "Copy functionality does not make much sense when source {0} and target locations are same.";
        internal const string REGOPS_VALUE_EXISTS_EXC = "Failed to check if registry value '{1}' exists at location '{0}'.";
        internal const string WarningInvalidCharacterEscaped = "Invalid character '{0}' escaped as '{1}'.";
        internal const string naming_Date_Location = "_{0}_{1}_{2}_{3:yyyy-MM-dd}";
    }
}
