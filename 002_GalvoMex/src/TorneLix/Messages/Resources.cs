namespace DorveLio
{
    /// <summary>
    /// Texts used by the message classes.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// {0} is the message type, {1} the number of silhouettes.
        /// </summary>
        internal static string WindowSilhouetteMessage_ToString
        {
            get { return "{0}: {1} silhouette(s)"; }
        }
    }
}
