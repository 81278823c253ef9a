/*
 * Stand-in for the outside CSV/DataTable tools library CSV_DataTable_tools, which is not
 * available here. It holds only the members the converters call: reading a comma-separated file
 * into a DataTable, looking a value up by key, and writing a DataTable back as comma-separated
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Atsumic_tools
{
    public static class CSV_DataTable_tools
    {
        /// <summary>
        /// Reads a comma-separated file. With header, the first line names the columns; without,
        /// every line is a data row and the widest line sets the column count. Blank lines are
        /// skipped.
        /// </summary>
        public static DataTable csv_to_datatable(string file_path, bool header = true)
        {
            var lines = File.ReadAllLines(file_path).Where(line => line.Trim() != "").Select(line => line.Split(',')).ToList();
            var table = new DataTable();
            if (header)
            {
                foreach (var name in lines[0])
                {
                    table.Columns.Add(name.Trim());
                }
                lines.RemoveAt(0);
            }
            while (table.Columns.Count < lines.Select(fields => fields.Length).DefaultIfEmpty(0).Max())
            {
                table.Columns.Add();
            }
            foreach (var fields in lines)
            {
                table.Rows.Add(fields.Select(field => (object)field.Trim()).ToArray());
            }
            return table;
        }

        /// <summary>
        /// Returns the text of value_column in the first row whose key_column equals key, or null
        /// when no row matches.
        /// </summary>
        public static string DataTable_Vlookup(DataTable table, string key_column, string value_column, string key)
        {
            var row = table.AsEnumerable().FirstOrDefault(r => r[key_column].ToString() == key);
            return row == null ? null : row[value_column].ToString();
        }

        /// <summary>
        /// Writes one line per row with the fields joined by commas, optionally after a header line
        /// of column names and with every field in double quotes.
        /// </summary>
        public static void ConvertDataTableToCsv(DataTable table, string file_path, bool write_header = false, bool quote_fields = false)
        {
            Func<object, string> field = value => quote_fields ? "\"" + value.ToString().Replace("\"", "\"\"") + "\"" : value.ToString();
            IEnumerable<string> lines = table.AsEnumerable().Select(r => string.Join(",", r.ItemArray.Select(field)));
            if (write_header)
            {
                lines = new[] { string.Join(",", table.Columns.Cast<DataColumn>().Select(c => field(c.ColumnName))) }.Concat(lines);
            }
            File.WriteAllLines(file_path, lines);
        }
    }
}
