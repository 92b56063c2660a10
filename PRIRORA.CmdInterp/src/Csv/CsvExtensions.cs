/*
 * Turns values and file paths into CSV form and connects the "filepath" switch to CSV export.
 * TryExportToCsvFile reads that switch from the parsed user arguments, normalizes the path, and
 * passes the results to CsvExport. CsvExport's Export then calls MakeValueCsvFriendly for each
 * cell, so the quoting and length limits in that method apply to every exported value.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp.Csv
{
    public static class CsvExtensions
    {
        public const string FileExtension = ".csv";
        public const string FilePathArgumentName = "filepath";
        
        /// <summary>
        /// The switch is declared with the short letter 'f' and the long name "filepath", which is
        /// the name TryExportToCsvFile looks up.
        /// </summary>
        public static readonly Argument FilePathArgument = new SwitchValueArgument('f', FilePathArgumentName, "Path of CSV file to export to.");
        
        public static string PrepareCsvFilePath(this string filePath)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(filePath), "CsvExtensions.PrepareCsvFilePath: filePath should not be null or empty.");

            filePath = filePath.Trim();
            // The check is ordinal and case-sensitive, so "out.CSV" does not match and becomes
            // "out.CSV.csv".
            var result = filePath.EndsWith(FileExtension, StringComparison.Ordinal) ? filePath : filePath + FileExtension;
            PriroraAssert.Assert(!string.IsNullOrEmpty(result), "CsvExtensions.PrepareCsvFilePath: result should not be null or empty.");
            return result;
        }

        public static string MakeValueCsvFriendly(this object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Database values that implement INullable and hold null print as blank cells, the
            // same as a plain null.
            var nullable = value as INullable;
            if (nullable != null && nullable.IsNull)
            {
                return string.Empty;
            }

            if (value is DateTime)
            {
                var dateTim = (DateTime)value;

                // A DateTime whose time of day is exactly zero prints with the date pattern only;
                // any other time also prints hours, minutes and seconds.
                if (Math.Abs(dateTim.TimeOfDay.TotalSeconds) < double.Epsilon)
                {
                    return dateTim.ToString("yyyy-MM-dd", CultureInfo.CurrentCulture);
                }

                return dateTim.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
            }

            var str = value.ToString();

            // A value that holds a comma, double quote or line break is wrapped in double quotes
            // and its inner quotes are doubled, so a"b,c becomes "a""b,c".
            if (str.Contains(",") || str.Contains("\"") || str.Contains("\n") || str.Contains("\r"))
            {
                str = "\"" + str.Replace("\"", "\"\"") + "\"";
            }

            // A long value is cut to 30000 characters; if it ended with a quote, one quote is
            // added after the cut, which gives 30001 characters.
            if (str.Length > 30000)
            {
                if (str.EndsWith("\"", StringComparison.Ordinal))
                {
                    str = str.Substring(0, 30000) + "\"";
                }
                else
                {
                    str = str.Substring(0, 30000);
                }
            }

            var result = str.Length <= 32767 ? str : str.Substring(0, 32767);
            PriroraAssert.Assert(result != null, "CsvExtensions.MakeValueCsvFriendly: result should not be null!");
            return result;
        }

        public static bool TryExportToCsvFile<T>(this IEnumerable<T> results, UserArgumentValues args) where T : class
        {
            string argValue;
            // Returns false without exporting when the switch was not given; GetValueForArgument
            // throws instead if the arguments did not parse.
            if (!args.GetValueForArgument(FilePathArgumentName, out argValue))
            {
                return false;
            }

            var filePath = PrepareCsvFilePath(argValue);
            Console.WriteLine("Exporting results to {0}...", filePath);
            // Disposing the exporter when the using block ends clears the collected rows after the
            // file has been written.
            using (var csv = new CsvExport())
            {
                csv.AddRows(results).ExportToFile(filePath);
            }

            return true;
        }
    }
}
