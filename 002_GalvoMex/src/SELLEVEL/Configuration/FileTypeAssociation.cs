/*
 * Loads a file type's shell association from HKEY_CLASSES_ROOT into a FileAssociation, holding its
 * default icon path and its shell verbs keyed by lower-cased name, so verb lookups ignore case.
 */
using System.Collections.Generic;
using GalvoMex;
using Microsoft.Win32;

namespace SELLEVEL.Configuration
{

    public class Verb
    {
        public string Name { get { return _name; } }
        public string Command { get { return _command; } }

        private string _name = "";
        private string _command = "";

        internal Verb() { }

        internal Verb(string name, string command)
        {
            _name = name;
            _command = command;
        }
    }

    public class FileAssociation
    {
        public string IconPath { get; private set; }
        public List<Verb> Verbs
        {
            get
            {
                // Returns a new list on each call, so adding or removing items does not change the
                // stored verbs.
                return new List<Verb>(_verbs.Values);
            }
        }
        private Dictionary<string, Verb> _verbs;

        /// <summary>
        /// Reads the file type's class from HKCR, its DefaultIcon and the commands of its shell
        /// verbs.
        /// </summary>
        public FileAssociation(string fileType)
        {
            _verbs = new Dictionary<string, Verb>();
            string progId = RegistryOperations.GetString(RegistryHive.ClassesRoot, fileType, "", "");
            // With no default value under the file type key, the file type name itself is used as
            // the class key.
            if (string.IsNullOrEmpty(progId))
                progId = fileType;
            IconPath = RegistryOperations.GetString(RegistryHive.ClassesRoot, progId + @"\DefaultIcon", "", "");
            foreach (string verb in RegistryOperations.GetSubKeyNames(RegistryHive.ClassesRoot, progId + @"\shell"))
                _verbs[verb.ToLower()] = new Verb(verb, RegistryOperations.GetString(RegistryHive.ClassesRoot, progId + @"\shell\" + verb + @"\command", "", ""));
        }

        public bool VerbExists(string verb) {
            Verb v = new Verb();
            // The name is lower-cased to match how the constructor stored the keys.
            return _verbs.TryGetValue(verb.ToLower(), out v);
        }

        public string GetCommand(string verb) {
            Verb v = new Verb();
            // When the verb is absent, TryGetValue leaves v null, so the method returns an empty
            // string.
            _verbs.TryGetValue(verb.ToLower(), out v);
            return v != null ? v.Command : "";
        }
    }
}
