// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System.Collections.Generic;
using System.Linq;

namespace SELVEREN.Common.Csv
{
    /// <summary>
    /// The contents of a CSV file: a header row and the data rows, each a list of fields.
    /// </summary>
    public class CsvPayload
    {
        private readonly List<List<string>> _rows = new List<List<string>>();

        /// <summary>
        /// Creates a payload with the given header row.
        /// </summary>
        /// <param name="headers">The column names.</param>
        public CsvPayload(IEnumerable<string> headers)
        {
            Headers = headers.ToList();
        }

        /// <summary>
        /// Gets the column names.
        /// </summary>
        internal IReadOnlyList<string> Headers { get; }

        /// <summary>
        /// Gets the data rows, in the order they were added.
        /// </summary>
        internal IReadOnlyList<List<string>> Rows => _rows;

        /// <summary>
        /// Adds a data row; a null field is written empty.
        /// </summary>
        /// <param name="row">The fields of the row.</param>
        public void AddData(IEnumerable<string> row)
        {
            _rows.Add(row.ToList());
        }
    }
}
