/*
 * Renders a sequence of elements as a fixed-width text table. Each ColumnDefinition becomes a
 * column whose width fits its longest value or its header. The output is an uppercased header
 * line, a dash bar, one line per element and a closing bar. The second constructor keeps a
 * standard column set and a verbose set, and the public Tabulate picks one of them by its verbose
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp.OutputFormatting
{
    public class Tabulator<T> : IDisposable
    {
        public Tabulator(params ColumnDefinition<T>[] columnDefinitions)
        {
            PriroraAssert.Assert(columnDefinitions != null, "Tabulator: columnDefinitions must not be null!");
            PriroraAssert.Assert(PriroraAssert.ForAll(columnDefinitions, columnDefinition => columnDefinition != null), "Tabulator: columnDefinitions must not contain null!");

            m_columnDefinitions = columnDefinitions.ToList();
        }

        public Tabulator(ColumnDefinition<T>[] standardColumnDefinitions, ColumnDefinition<T>[] additionalColumnDefinitions)
        {
            PriroraAssert.Assert(standardColumnDefinitions != null, "Tabulator: standardColumnDefinitions must not be null!");
            PriroraAssert.Assert(PriroraAssert.ForAll(standardColumnDefinitions, columnDefinition => columnDefinition != null), "Tabulator: standardColumnDefinitions must not contain null!");
            PriroraAssert.Assert(additionalColumnDefinitions != null, "Tabulator: additionalColumnDefinitions must not be null!");
            PriroraAssert.Assert(PriroraAssert.ForAll(additionalColumnDefinitions, columnDefinition => columnDefinition != null), "Tabulator: additionalColumnDefinitions must not contain null!");

            m_columnDefinitions = standardColumnDefinitions.ToList();
            // The standard list and the additional array are combined through Flatten into the
            // verbose list; the single-array constructor leaves this list null.
            m_verboseColumnDefinitions = new IEnumerable<ColumnDefinition<T>>[] { m_columnDefinitions, additionalColumnDefinitions }.Flatten().ToList();
        }

        private static string Tabulate(T[] elements, IEnumerable<ColumnDefinition<T>> columnDefinitions)
        {
            PriroraAssert.Assert(elements != null, "Tabulator.Tabulate: elements must not be null!");
            PriroraAssert.Assert(columnDefinitions != null, "Tabulator.Tabulate: columnDefinitions must not be null!");

            // Each column's values are worked out once here, with one selector call per element,
            // and a null value becomes an empty string.
            var table = columnDefinitions.Select(columnDefinition =>
            {
                var valueStrings = elements.Select(element => columnDefinition.ValueSelector(element)).Select(value => value == null ? string.Empty : value.ToString()).ToArray();
                return new { header = columnDefinition.Header, valueStrings };
            }).Select(column =>
            {
                // The width is the longest cell or header length plus one, which leaves at least
                // one space before the '|'. For header "id" with values "7" and "123", the width
                // is 4, giving "ID  |" and "123 |".
                var columnWidth = Math.Max(column.valueStrings.Select(s => s.Length).OrderByDescending(length => length).FirstOrDefault(), column.header.Length) + 1;
                Func<string, string> format = s => s.PadRight(columnWidth) + "|";
                // The width also counts the trailing '|', so the bar matches the full line length;
                // columns of width 4 and 6 make lines and bars of 12 characters.
                return new { header = format(column.header.ToUpperInvariant()), valueStrings = column.valueStrings.Select(format).ToArray(), width = columnWidth + 1 };

            }).ToArray();

            var result = new StringBuilder();
            var tableWidth = table.Select(column => column.width).Aggregate(0, (sum, width) => sum + width);
            var barString = new string('-', tableWidth);

            foreach (var s in table.Select(column => column.header))
            {
                result.Append(s);
            }

            result.AppendLine();
            result.AppendLine(barString);

            // Each output line is rebuilt by element index i across the per-column value arrays,
            // which hold one entry per element.
            foreach (var values in elements.Select((element, i) => table.Select(column => column.valueStrings[i])))
            {
                foreach (var value in values)
                {
                    result.Append(value);
                }

                result.AppendLine();
            }

            result.AppendLine(barString);

            var resultString = result.ToString();
            PriroraAssert.Assert(resultString != null, "Tabulator.Tabulate: result should not be null!");
            return resultString;
        }

        public string Tabulate(IEnumerable<T> elements, bool verbose = false)
        {
            PriroraAssert.Assert(elements != null, "Tabulator.Tabulate: elements must not be null!");
            // The sequence is turned into an array once, so every column's selector runs over the
            // same elements.
            return Tabulate(elements.ToArray(), GetColumnDefinitions(verbose));
        }

        private IEnumerable<ColumnDefinition<T>> GetColumnDefinitions(bool verbose)
        {
            // The copy is taken under the lock, so tabulation works on its own array and not on
            // the stored list.
            lock (m_lock)
            {
                // When there is no verbose set, verbose output falls back to the standard columns.
                return (verbose ? m_verboseColumnDefinitions ?? m_columnDefinitions : m_columnDefinitions).ToArray();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;

            // After these lists are cleared, Tabulate produces a table with no columns.
            m_columnDefinitions.Clear();
            m_verboseColumnDefinitions?.Clear();
        }

        private readonly object m_lock = new object();
        private readonly List<ColumnDefinition<T>> m_columnDefinitions;
        private readonly List<ColumnDefinition<T>> m_verboseColumnDefinitions;
    }
}
