/*
 * Parses one line of user input into named argument values and offers typed lookups over them. The
 * line is split into positional tokens before the first switch, and '-'-separated switches from
 * that point on. Each Argument definition then takes its value from those two lists into a shared
 * name-to-value dictionary. Valid is set only when every definition extracts successfully, and
 * every typed getter throws when it is not set. Tokens and switches still left in the lists
 * afterwards are reported on the console as ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.UtilsLib;
namespace PRIRORA.CmdInterp
{
    public class UserArgumentValues
    {
        /// <summary>
        /// The input is parsed right away, so Valid and the stored values are fixed once the
        /// constructor returns.
        /// </summary>
        public UserArgumentValues(string userInput, params Argument[] argumentDefs)
        {
            PriroraAssert.Assert(argumentDefs != null && PriroraAssert.ForAll(argumentDefs, def => def != null), "UserArgumentValues: argumentDefs should not be or contain null!");
            m_argDefs = argumentDefs;

            ParseUserInput(userInput);
        }

        public UserArgumentValues(params Argument[] argumentDefs)
        {
            PriroraAssert.Assert(argumentDefs != null && PriroraAssert.ForAll(argumentDefs, def => def != null), "UserArgumentValues: argumentDefs should not be or contain null!");
            m_argDefs = argumentDefs;

            // Reads the rest of the current line from the Interp singleton: at end of line the
            // input is empty, otherwise the remaining text is trimmed before parsing.
            ParseUserInput(Singleton<Interp>.Instance.EndOfLine() ? "" : Singleton<Interp>.Instance.RestOfLine().Trim());
        }

        public bool Valid { get; private set; }
        /// <summary>
        /// Counts the names stored by the argument definitions, not the raw tokens the user typed.
        /// </summary>
        public int SuppliedCount => m_userInput.Count;

        public bool ArgumentIsPresent(string argName)
        {
            PriroraAssert.Assert(argName != null && !PriroraAssert.ForAll(argName, char.IsWhiteSpace), "UserArgumentValues.ArgumentIsPresent: argName should not be null or contain white space.");
            // Unlike GetValueForArgument, this check does not look at Valid and does not throw.
            return m_userInput.ContainsKey(argName);
        }

        public bool GetValueForArgument(string argName, out string argValue)
        {
            PriroraAssert.Assert(argName != null && !PriroraAssert.ForAll(argName, c => char.IsWhiteSpace(c)), "UserArgumentValues:GetValueForArgument: argName should not be or contain null!");

            // Every typed getter goes through this method, so all of them throw on a failed parse
            // instead of reporting the argument as absent.
            if (!Valid)
            {
                throw new InterpArgumentException("User argument values are invalid");
            }

            // When the name was not supplied, this returns false and argValue is null.
            return m_userInput.TryGetValue(argName, out argValue);
        }

        /// <summary>
        /// Each typed getter returns false with a zero or default value when the argument is
        /// absent. It throws InterpArgumentException, wrapping the original parse exception, when
        /// the text cannot be converted, so callers handle a single exception type.
        /// </summary>
        public bool GetEnumValueForArgument<TEnum>(string argName, out TEnum enumVal)
        {
            PriroraAssert.Assert(typeof(TEnum).IsEnum, "UserArgumentValues.GetEnumValueForArgument<TEnum>: This only works with Enums.");
            PriroraAssert.Assert(argName != null && !PriroraAssert.ForAll(argName, c => char.IsWhiteSpace(c)), "UserArgumentValues.GetEnumValueForArgument<TEnum>: argName must not be null or contain white space.");

            string argValue;
            var argumentPresent = GetValueForArgument(argName, out argValue);

            if (!argumentPresent)
            {
                enumVal = default(TEnum);
                return false;
            }

            try
            {
                // Case is ignored, so "red" matches a member named Red; Enum.Parse also accepts
                // numeric text and comma-separated member names.
                enumVal = (TEnum)Enum.Parse(typeof(TEnum), argValue, true);
                return true;
            }

            catch (ArgumentException ae)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is not a valid {typeof(TEnum)}", ae);
            }
            catch (OverflowException oe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is out of range", oe);
            }
        }

        public bool GetDoubleValueForArgument(string argName, out double doubleVal)
        {
            PriroraAssert.Assert(argName != null && !PriroraAssert.ForAll(argName, c => char.IsWhiteSpace(c)), "UerArgumentValues.GetDoubleValueForArgument: argName must not be null or contain white space.");

            string argValue;
            var argumentPresent = GetValueForArgument(argName, out argValue);

            if (!argumentPresent)
            {
                doubleVal = 0.0;
                return false;
            }

            try
            {
                // Parsing uses the current culture, so the decimal separator depends on machine
                // settings: under a culture with a comma separator, "1,5" gives 1.5.
                doubleVal = Convert.ToDouble(argValue, CultureInfo.CurrentCulture);
                return true;
            }

            catch (FormatException fe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is not a valid double", fe);
            }
            catch (OverflowException oe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is out of range", oe);
            }
        }

        public bool GetInt32ValueForArgument(string argName, out int integerVal)
        {
            PriroraAssert.Assert(argName != null && !PriroraAssert.ForAll(argName, c => char.IsWhiteSpace(c)), "UserArgumentValues.GetInt32ValueForArgument: argName must not be null or contain white space.");
            string argValue;
            var argumentPresent = GetValueForArgument(argName, out argValue);

            if (!argumentPresent)
            {
                integerVal = 0;
                return false;
            }

            try
            {
                // Convert with a format provider accepts decimal digits with an optional sign
                // only, so "0x10" raises FormatException and is reported as not a valid integer.
                integerVal = Convert.ToInt32(argValue, CultureInfo.CurrentCulture);
                return true;
            }

            catch (FormatException fe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is not a valid 32bit integer", fe);
            }
            catch (OverflowException oe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is out of range of 32bit integer", oe);
            }
        }

        public bool GetUInt32ValueForArgument(string argName, out uint integerVal)
        {
            PriroraAssert.Assert(argName != null && !PriroraAssert.ForAll(argName, char.IsWhiteSpace), "UserArgumentValues.GetUInt32ValueForArgument: argName must not be null or contain white space.");
            string argValue;
            var argumentPresent = GetValueForArgument(argName, out argValue);

            if (!argumentPresent)
            {
                integerVal = 0;
                return false;
            }

            try
            {
                // A negative value such as "-1" raises OverflowException here and is reported as
                // out of range, not as badly formatted.
                integerVal = Convert.ToUInt32(argValue, CultureInfo.CurrentCulture);
                return true;
            }

            catch (FormatException fe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is not a valid 32bit unsigned integer", fe);
            }
            catch (OverflowException oe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is out of range of 32bit unsigned integer", oe);
            }
        }

        public bool GetUshortValueForArgument(string argName, out ushort ushortVal)
        {
            PriroraAssert.Assert(argName != null && !PriroraAssert.ForAll(argName, char.IsWhiteSpace), "UserArgumentValues.GetUshortValueForArgument: argName must not be null or contain white space.");
            string argValue;
            var argumentPresent = GetValueForArgument(argName, out argValue);

            if (!argumentPresent)
            {
                ushortVal = 0;
                return false;
            }

            try
            {
                // Values above 65535 or below zero are reported as out of range.
                ushortVal = Convert.ToUInt16(argValue, CultureInfo.CurrentCulture);
                return true;
            }

            catch (FormatException fe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is not a valid 16bit unsigned short", fe);
            }
            catch (OverflowException oe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is out of range of 16bit unsigned short", oe);
            }
        }

        public bool GetDecimalByteValueForArgument(string argName, out byte byteVal)
        {
            PriroraAssert.Assert(argName != null && !PriroraAssert.ForAll(argName, c => char.IsWhiteSpace(c)), "UserArgumentValues.GetDecimalByteValueForArgument: argName must not be null or contain white space.");
            string argValue;
            var argumentPresent = GetValueForArgument(argName, out argValue);

            if (!argumentPresent)
            {
                byteVal = 0;
                return false;
            }

            try
            {
                // The text is read as a decimal number, so "255" gives 255 and "256" is out of
                // range.
                byteVal = Convert.ToByte(argValue, CultureInfo.CurrentCulture);
                return true;
            }

            catch (FormatException fe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is not a valid 8bit unsigned integer", fe);
            }
            catch (OverflowException oe)
            {
                throw new InterpArgumentException($"Value recovered for '{argName}' is out of range of 8bit unsigned integer", oe);
            }
        }

        public bool GetBoolValueForArgument(string argName, out bool boolVal)
        {
            PriroraAssert.Assert(argName != null && !PriroraAssert.ForAll(argName, c => char.IsWhiteSpace(c)), "UserArgumentValues.GetBoolValueForArgument: argName must not be null or contain white space.");
            string argValue;
            var argumentPresent = GetValueForArgument(argName, out argValue);

            if (!argumentPresent)
            {
                boolVal = false;
                return false;
            }

            // Only the exact spellings T, t, true and F, f, false are accepted, compared
            // ordinally; "True" or "yes" reach the exception below.
            if (string.Equals(argValue, "T", StringComparison.Ordinal)
                || string.Equals(argValue, "t", StringComparison.Ordinal)
                || string.Equals(argValue, "true", StringComparison.Ordinal))
            {
                boolVal = true;
                return true;
            }

            else if (string.Equals(argValue, "F", StringComparison.Ordinal)
                     || string.Equals(argValue, "f", StringComparison.Ordinal)
                     || string.Equals(argValue, "false", StringComparison.Ordinal))
            {
                boolVal = false;
                return true;
            }

            else
            {
                throw new InterpArgumentException("Expected a Boolean value: t, f, true, false, that sort of thing");
            }
        }

        /// <summary>
        /// Splits text at argSeparator while keeping quoted runs together. A single or double quote
        /// opens a run that only the same quote character closes. The closing quote emits the run
        /// untrimmed, so "" gives an empty token. Unquoted tokens are trimmed, and empty ones are
        /// skipped. With ' ', the text a "b c" d gives a, b c, d; with '-', the text -f out.csv -v
        /// gives "f out.csv" and "v".
        /// </summary>
        internal static IEnumerable<string> SplitInputArgumentValues(string str, char argSeparator)
        {
            var builder = new System.Text.StringBuilder();
            bool inQuotes = false;
            char quoteEncapsulator = '\0';

            for (var i = 0; i < str.Length; ++i)
            {
                if (str[i] == '"' || str[i] == '\'')
                {
                    // deal with ""
                    if (!inQuotes || quoteEncapsulator == str[i])
                    {
                        if (inQuotes)
                        {
                            // Text gathered before an opening quote stays in the builder and joins
                            // the run, so ab"c d" gives one token, abc d.
                            yield return builder.ToString();
                            builder.Clear();
                            inQuotes = false;
                            continue;
                        }

                        inQuotes = true;
                        quoteEncapsulator = str[i];
                        continue;
                    }
                }

                if (str[i] == argSeparator)
                {
                    if (inQuotes)
                    {
                        builder.Append(str[i]);
                        continue;
                    }

                    if (builder.Length > 0)
                    {
                        yield return builder.ToString().Trim();
                        builder.Clear();
                    }
                    continue;
                }

                builder.Append(str[i]);
            }

            if (builder.Length > 0)
            {
                yield return builder.ToString().Trim();
            }
        }

        /// <summary>
        /// Fills m_userInput through the argument definitions and sets Valid only when all of them
        /// succeed.
        /// </summary>
        private void ParseUserInput(string userInput)
        {
            var arguments = new List<string>();
            var switches = new List<string>();

            // Switches start at a leading '-' or at the first " -" outside quotes; a '-' inside a
            // word such as "a-b" does not start them.
            var switchesStart = FindSwitchesStart(userInput);            // if the line starts with a switch, 'arguments' is empty

            if (switchesStart == -1) // this line contains only arguments (no switches)
            {
                // Without switches, the whole line is split on spaces into positional tokens.
                arguments = SplitInputArgumentValues(userInput, ' ').ToList();
            }
            else
            {
                // For x y -f out -v, the switches start at index 3, so this part is "-f out -v",
                // which splits into "f out" and "v", while "x y" gives the tokens x and y.
                var switchesStr = userInput.Substring(switchesStart).Trim();
                switches = SplitInputArgumentValues(switchesStr, '-').ToList();
                if (switchesStart != 0)
                {
                    var argumentsStr = userInput.Substring(0, switchesStart).Trim();
                    arguments = SplitInputArgumentValues(argumentsStr, ' ').ToList();
                }
            }

            // All stops at the first definition that fails, so later definitions are not extracted
            // and Valid stays false.
            var argsExtractable = m_argDefs.All(arg => arg.ExtractArgumentValue(arguments, switches, m_userInput));
            if (!argsExtractable)
            {
                return; // Error message would have been produced during extraction
            }

            // Whatever the definitions leave in the two lists is reported as ignored without
            // making the input invalid.
            arguments.ForEach(arg => Console.WriteLine(@"Ignoring token ""{0}""", arg));
            switches.ForEach(arg => Console.WriteLine(@"Ignoring switch(es) ""{0}""", arg));

            Valid = true;
        }

        /// <summary>
        /// Returns the index of the space before the first '-' that is outside quotes and starts
        /// the text or follows a space, 0 when the text itself starts with '-', or -1 when there is
        /// none. Quote tracking matches the splitter, so a quote of the other kind inside a run is
        /// ignored. For a-b -c, the dash at 1 is skipped and 3 is returned.
        /// </summary>
        private static int FindSwitchesStart(string userInput)
        {
            var inQuotes = false;
            var quoteEncapsulator = '\0';
            for (var i = 0; i < userInput.Length; ++i)
            {
                var c = userInput[i];
                if (c == '"' || c == '\'')
                {
                    if (!inQuotes)
                    {
                        inQuotes = true;
                        quoteEncapsulator = c;
                    }
                    else if (quoteEncapsulator == c)
                    {
                        inQuotes = false;
                    }
                }
                else if (!inQuotes && c == '-' && (i == 0 || userInput[i - 1] == ' '))
                {
                    // Returning the index of the space keeps it out of the positional part; both
                    // substrings are trimmed afterwards.
                    return i == 0 ? 0 : i - 1;
                }
            }

            return -1;
        }

        private readonly Argument[] m_argDefs;
        /// <summary>
        /// The name-to-value map that the Argument definitions fill during ParseUserInput and that
        /// every lookup reads.
        /// </summary>
        private readonly Dictionary<string, string> m_userInput = new Dictionary<string, string>();
    }
}
