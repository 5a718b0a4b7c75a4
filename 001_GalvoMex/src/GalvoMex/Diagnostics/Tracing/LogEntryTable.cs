/*
 * Builds a DataTable of MMFLogEntry rows in which every column holds text: AddRow reads each
 * public property by reflection and stores its string form, writing an empty string for null.
 */
using System.Data;
using System.Reflection;

namespace GalvoMex.Diagnostics.Tracing
{
    internal partial class LogEntryTable : DataTable
    {
        public LogEntryTable()
        {
            CreateStructure(this);
        }

        private static DataColumn CreateCol(string name)
        {
            var col = new DataColumn(name);
            col.DataType = typeof(string);
            return col;
        }

        public void AddRow(MMFLogEntry entry)
        {
            DataRow row = NewRow();
            foreach (PropertyInfo p in _properties)
            {
                object val = p.GetValue(entry, null);
                if (val == null)
                    row[p.Name] = string.Empty;
                else
                    row[p.Name] = val.ToString();
            }
            Rows.Add(row);
        }

        /// <summary>
        /// Read once for the type; AddRow needs a column named after each of these properties,
        /// otherwise row[p.Name] throws.
        /// </summary>
        private static PropertyInfo[] _properties = typeof(MMFLogEntry).GetProperties();
    }
}
