/*
 * Holds a property name and its value, and builds a one-line display form of the value:
 * collections go through the AsString extension, other objects through ToString, and only the
 * first line is kept. A null value displays as null.
 */
using System.Collections;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Reflection
{
    /// <summary>
    /// Store the value and the name of a property
    /// </summary>
    public sealed class PropertyNameValuePair
    {
        public string Name { get; set; }

        public object Value { get; set; }

        internal object ValueForDisplay
        {
            get
            {
                object value = Value;
                if (value == null)
                {
                    return null;
                }

                string valueAsDisplayString = ConvertToString(value);
                return TakeFirstLineOfString(valueAsDisplayString);
            }
        }

        private static string ConvertToString(object value)
        {
            var valueAsCollection = value as ICollection;
            return valueAsCollection != null ? valueAsCollection.AsString() : value.ToString();
        }

        private static object TakeFirstLineOfString(string str)
        {
            string[] lines = str.Split('\n');
            // For example, "a\r\nb" splits into "a\r" and "b". The '\r' is then trimmed, giving
            // "a...". Text with no '\n' is returned unchanged.
            return lines.Length > 1 ? new string(lines[0].TakeWhile(c => c != '\n' && c != '\r').ToArray()) + "..." : str;
        }
    }
}
