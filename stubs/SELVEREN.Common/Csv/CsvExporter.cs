// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SELVEREN.Common.Csv
{
    /// <summary>
    /// Writes a CSV payload to a text writer: the header row, then the data rows. Every field is
    /// quoted, with quotes inside it doubled; a null field is written empty.
    /// </summary>
    public class CsvExporter
    {
        private const char Separator = ',';

        private readonly TextWriter _writer;

        /// <summary>
        /// Creates an exporter writing to the given writer. The writer is not closed.
        /// </summary>
        /// <param name="writer">Where the CSV text goes.</param>
        public CsvExporter(TextWriter writer)
        {
            _writer = writer;
        }

        /// <summary>
        /// Raised after each data row is written, with the rows written and the row count.
        /// </summary>
        public event EventHandler<ProgressEventArgs> ProgressChanged;

        /// <summary>
        /// Writes the header row and then each data row.
        /// </summary>
        /// <param name="payload">The CSV contents.</param>
        public void ExportCsvPayload(CsvPayload payload)
        {
            WriteRow(payload.Headers);

            var total = payload.Rows.Count;
            for (var i = 0; i < total; i++)
            {
                WriteRow(payload.Rows[i]);
                ProgressChanged?.Invoke(this, new ProgressEventArgs(i + 1, total));
            }
        }

        private void WriteRow(IEnumerable<string> fields)
        {
            _writer.WriteLine(string.Join(Separator.ToString(), fields.Select(Quote)));
        }

        private static string Quote(string field)
        {
            return field == null ? string.Empty : "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }
}
