namespace VDXCommonLib
{
    public static class Strings
    {
        /// <summary>
        /// Name of the event signalled when an engine stops; {0} is the engine ID.
        /// </summary>
        public const string VDXEngineStop = "VDXEngineStop_{0}";
    }
}
