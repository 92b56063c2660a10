/*
 * Collects rows of named values and turns them into comma-separated text. A row is added empty
 * through AddRow, or filled by reflection from each object's public properties. Each field name
 * goes into one ordered header list the first time any row sets it. Export writes a separator hint
 * line, the header, and then one line per row in header order; ExportToFile and ExportToBytes both
 * start from Export's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp.Csv
{
    public class CsvExport : IDisposable
    {
        private const string Separator = ",";
        /// <summary>
        /// The header is kept in first-seen order across all rows, so a later row can add a column
        /// that earlier rows leave blank.
        /// </summary>
        private readonly List<string> m_fields = new List<string>();
        private readonly List<Dictionary<string, object>> m_rows = new List<Dictionary<string, object>>();

        private Dictionary<string, object> CurrentRow
        {
            get
            {
                // This is the most recently added row, so a field can only be set after AddRow has
                // run at least once.
                return m_rows[m_rows.Count - 1];
            }
        }

        private void SetNamedFieldInCurrentRow(string field, object value)
        {
            // The Contains check keeps each field name in the header only once, however many rows
            // set it.
            if (!m_fields.Contains(field))
                m_fields.Add(field);
            CurrentRow[field] = value;
        }

        public CsvExport AddRow()
        {
            m_rows.Add(new Dictionary<string, object>());
            return this;
        }

        public CsvExport AddRows<T>(IEnumerable<T> objects)
        {
            PriroraAssert.Assert(objects != null, "CsvExport.AddRows: objects cannot be null!");

            foreach (var element in objects)
            {
                AddRow();
                // Properties are read from each element's runtime type, so an element of a derived
                // type adds its extra properties as additional columns.
                foreach (var objectContent in element.GetType().GetProperties())
                {
                    SetNamedFieldInCurrentRow(objectContent.Name, objectContent.GetValue(element, null));
                }
            }

            return this;
        }

        public string Export()
        {
            // The "sep=" line names the separator in the text itself; the second line is the
            // header in first-seen field order.
            var result = new StringBuilder()
                .Append("sep=").AppendLine(Separator)
                .AppendLine(string.Join(Separator, m_fields.ToArray()));

            // Rows write a blank cell for each missing field, so every cell stays under its header.
            foreach (var fields in m_rows.Select(row => m_fields.Select(field => row.ContainsKey(field) ? row.TryGetValueOrDefault(field).MakeValueCsvFriendly() : string.Empty).ToArray()))
            {
                result.AppendLine(string.Join(Separator, fields));
            }

            return result.ToString();
        }

        public void ExportToFile(string path)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(path), "CsvExport.ExportFile: path must not be null or empty");
            // The path is trimmed and gets the ".csv" suffix if it lacks one before the text is
            // written.
            System.IO.File.WriteAllText(path.PrepareCsvFilePath(), Export());
        }

        public byte[] ExportToBytes()
        {
            var data = Encoding.UTF8.GetBytes(Export());
            // Places the UTF-8 byte-order mark in front of the encoded text.
            var dataWithPreamble = Encoding.UTF8.GetPreamble().Concat(data).ToArray();

            PriroraAssert.Assert(dataWithPreamble != null, "CsvExport.ExportToBytes: result should not be null!");
            return dataWithPreamble;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Rows and fields are cleared only on the disposing path, so a later Export gives just
            // the separator line and an empty header.
            if (!disposing) return;

            m_rows.Clear();
            m_fields.Clear();
        }
    }
}
