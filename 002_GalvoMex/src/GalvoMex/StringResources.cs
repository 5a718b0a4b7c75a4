namespace GalvoMex
{
    internal static class StringResources
    {
        internal const string WifiNotInitialized = "The Wi-Fi monitor is not initialized.";
    }
}
