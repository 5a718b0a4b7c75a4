namespace VDXClient
{
    /// <summary>
    /// An initialization file, named by its full path.
    /// </summary>
    internal class IniFile
    {
        private readonly string _fileName;

        public IniFile(string fileName)
        {
            _fileName = fileName;
        }
    }
}
