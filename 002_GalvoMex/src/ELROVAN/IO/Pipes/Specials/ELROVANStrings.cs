namespace ELROVAN.IO.Pipes.Specials
{
    internal static class ELROVANStrings
    {
        public const string RESERVICE_VERBOSITY_CATEGORY = @"IO Pipes";
        public const string EXC_DONOTCREATENEWINSTANCES = @"The pipe server instance manager has been disposed; no new pipe instances can be created.";
        public const string EXC_UNRELEASEDMMF = @"Unable to update the client registry memory mapped file: {0}";
        public const string DBG_ALLOWLOWER = @"Pipe {0}: lower integrity level allowed: {1}";
        public const string EXC_REESTABLISH_LOWER = @"Unable to create the pipe with a lower integrity level: {0}";
    }
}
