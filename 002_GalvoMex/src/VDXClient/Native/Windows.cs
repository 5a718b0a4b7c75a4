namespace Native
{
    /// <summary>
    /// GetDeviceCaps indexes.
    /// </summary>
    public static class Windows
    {
        public const int VERTRES = 10;
        public const int DESKTOPVERTRES = 117;
    }
}
