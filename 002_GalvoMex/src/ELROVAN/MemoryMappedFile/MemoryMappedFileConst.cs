namespace ELROVAN.MemoryMappedFile
{
    public static class MemoryMappedFileConst
    {
        /// <summary>
        /// Name of the shared memory holding a launch request, formatted with the sender's process id
        /// </summary>
        public const string BelreTro_REQUEST = @"Local\{0}_BelreTroRequest";
    }
}
