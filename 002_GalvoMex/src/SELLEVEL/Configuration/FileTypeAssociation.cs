using System.Collections.Generic;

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
                // Returns a copy, so callers cannot add or remove verbs through this list.
                return new List<Verb>(_verbs.Values);
            }
        }
        private Dictionary<string, Verb> _verbs;

        public bool VerbExists(string verb) {
            Verb v = new Verb();
            return _verbs.TryGetValue(verb.ToLower(), out v);
        }

        /// <summary>
        /// Returns an empty string when the verb is not registered, because a failed TryGetValue
        /// sets v to null. The lookup lower-cases the verb, so keys must be stored lower-case.
        /// </summary>
        public string GetCommand(string verb) {
            Verb v = new Verb();
            _verbs.TryGetValue(verb.ToLower(), out v);
            return v != null ? v.Command : "";
        }
    }
}
