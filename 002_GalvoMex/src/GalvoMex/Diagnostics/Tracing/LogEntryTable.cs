/*
 * Builds a DataTable with one string column for each public property of MMFLogEntry.
 */
using System.Data;
using System.Reflection;

namespace GalvoMex.Diagnostics.Tracing
{
	internal class LogEntryTable : DataTable
	{
		/// <summary>
		/// CreateStructure and AddRow share the same cached property list, so row keys always match
		/// the column names.
		/// </summary>
		private static PropertyInfo[] _properties = typeof(MMFLogEntry).GetProperties();

		#region constructors
		public LogEntryTable()
		{
			CreateStructure(this);
		}

		private static void CreateStructure(LogEntryTable dt)
		{
			dt.TableName = ey.acf(60618);
			var properties = _properties;
			for (var i = 0; i < properties.Length; i++)
			{
				var info = properties[i];
				dt.Columns.Add(CreateCol(info.Name));
			}
		}
		#endregion constructors

		#region factory methods

		private static DataColumn CreateCol(string name)
		{
			DataColumn col = new DataColumn(name);
			col.DataType = typeof(string);
			return col;
		}

		/// <summary>
		/// Each property value is stored as its ToString() text. Null values are replaced by a
		/// fixed string from ey.acf, so no cell is left DBNull.
		/// </summary>
		public void AddRow(MMFLogEntry entry)
		{
			DataRow row = NewRow();

			foreach (PropertyInfo info in _properties)
			{
				object value = info.GetValue(entry, null);

				bool isNull = value is null;

				if (!isNull)
				{
					row[info.Name] = value.ToString();
				}
				else
				{
					row[info.Name] = ey.acf(60622);
				}
			}
			Rows.Add(row);
		}
		#endregion factory methods

	}
}
