namespace GalvoMex.Properties
{
    internal static class WinTabResources
    {
        internal const string UnhandledExceptionOccured = "The original unhandled exception was not of type 'Exception', but '{0}'!";
    }
}
