/*
 * Turns a log record into delimited text and parses that text back into records. ToString(false)
 * writes name/value pairs joined by the class's separator characters and ends with an entry
 * separator, so records written one after another can be split apart by ParseList, which passes
 * each record to Parse. Both directions use the property list that the static constructor reads
 * once by reflection. ToString() gives a tab-separated "name=value" form for display.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace GalvoMex.Diagnostics.Tracing
{
    internal class MMFLogEntry
    {
        /// <summary>
        /// Each separator is one character, and Split treats it as a single-character delimiter.
        /// </summary>
        private const string TRACEENTRY_SEPARATOR = "ᔸ";
        private const string PROPERTY_NAME_VALUE_SEPARATOR = "ጸ";
        private const string PROPERTY_SEPARATOR = "ᐸ";

        // private static variable to reduce runtime reflection calls. 
        static List<PropertyInfo> _properties = null;

        public string Timestamp { get; set; }
        public string Severity { get; set; }
        public string Message { get; set; }
        public string Category { get; set; }
        public string CallerType { get; set; }
        public string CallerMethod { get; set; }
        public string ProcessName { get; set; }
        public string Version { get; set; }
        public string ProcessID { get; set; }
        public string ThreadID { get; set; }
        public string MachineName { get; set; }
        public string UserName { get; set; }


        /// <summary>
        /// RemoveEmptyEntries drops the empty piece left after the final entry separator, so a
        /// string with no records gives an empty list.
        /// </summary>
        public static List<MMFLogEntry> ParseList(string entries)
        {
            //split the entries into substrings
            string[] splitEntries = entries.Split(TRACEENTRY_SEPARATOR.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            List<MMFLogEntry> entryList = new List<MMFLogEntry>(splitEntries.Length);
            foreach (string entry in splitEntries)
            {
                MMFLogEntry parsedEntry = MMFLogEntry.Parse(entry);
                entryList.Add(parsedEntry);
            }
            return entryList;
        }

        /// <summary>
        /// Properties not found in the text keep their null default.
        /// </summary>
        public static MMFLogEntry Parse(string entrystring)
        {
            string[] propertyList = entrystring.Split(PROPERTY_SEPARATOR.ToCharArray());
            MMFLogEntry logEntry = new MMFLogEntry();

            for (var i = 0; i < propertyList.Length; i++)
            {
                // A value that contains the name/value separator splits into more than two parts
                // and is skipped.
                string[] property = propertyList[i].Split(PROPERTY_NAME_VALUE_SEPARATOR.ToCharArray());
                // The trailing property separator written by ToString(false) leaves an empty last
                // piece, which has one part and is skipped. For example, "Severity", separator,
                // "Error", separator gives two pieces: the first sets Severity to "Error" and the
                // second is ignored.
                if (property.Length == 2)
                {
                    // The match on the name is exact and case-sensitive, and unknown names are
                    // ignored.
                    PropertyInfo propInfo = _properties.Find(delegate (PropertyInfo match) { return match.Name == property[0]; });
                    if (propInfo != null)
                    {
                        propInfo.SetValue(logEntry, property[1], null);
                    }
                }

            }

            return logEntry;
        }

        /// <summary>
        /// The static constructor runs before Parse or ToString first use _properties, so it is
        /// filled by then.
        /// </summary>
        static MMFLogEntry()
        {

            //_properties-only once

            _properties = new List<PropertyInfo>(typeof(MMFLogEntry).GetProperties());

        }

        private static List<KeyValuePair<string, string>> GetPropertyNameValuePairs(MMFLogEntry entry)
        {
            //Use the static propertyInfo array to reduce runtime reflection overhead

            List<KeyValuePair<string, string>> entryList = new List<KeyValuePair<string, string>>(_properties.Count);
            foreach (PropertyInfo prop in _properties)
            {
                object obj = prop.GetValue(entry, null);
                // A null property is written as an empty string, so after a round trip it comes
                // back as "" rather than null.
                string propValue = obj != null ? obj.ToString() : string.Empty;
                entryList.Add(new KeyValuePair<string, string>(prop.Name, propValue));
            }
            return entryList;
        }

        public string ToString(bool forView)
        {
            //use the static propertyInfo array

            string nameValueSep = forView ? "=" : PROPERTY_NAME_VALUE_SEPARATOR;
            string propSep = forView ? "\t" : PROPERTY_SEPARATOR;
            // The display form has no entry separator, so its output cannot be split by ParseList.
            string traceEntrySep = forView ? "" : TRACEENTRY_SEPARATOR;

            List<KeyValuePair<string, string>> entryList = GetPropertyNameValuePairs(this);

            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<string, string> pair in entryList)
            {
                sb.Append(pair.Key);
                sb.Append(nameValueSep);
                sb.Append(pair.Value);
                sb.Append(propSep);
            }
            sb.Append(traceEntrySep);
            return sb.ToString();
        }

        public override string ToString()
        {
            return ToString(true);
        }
    }
}
