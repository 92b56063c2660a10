/*
 * Maps switch characters to members of an enum type. BuildArguments turns each pair into a
 * SwitchArgument, and GetPresentEnumEntries reports which of those entries the user supplied. Both
 * methods name an argument by the enum member's lowercase name, so the arguments built and the
 * later lookups agree. The dictionary given to the constructor is kept as the single source for
 * both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    public class EnumSwitchArgumentsHelper<TEnum>
    {
        /// <summary>
        /// A static constructor runs once for each closed TEnum, so a non-enum type argument fails
        /// its assertion on first use.
        /// </summary>
        static EnumSwitchArgumentsHelper()
        {
            PriroraAssert.Assert(typeof(TEnum).IsEnum, "EnumSwitchArgumentsHelper: this only works with Enums.");
        }

        private static string EnumEntryToCommandName(TEnum enumEntry)
        {
            return enumEntry.ToString().ToLowerInvariant();
        }

        public EnumSwitchArgumentsHelper(Dictionary<char, TEnum> enumEntriesBySwitchArgumentChar)
        {
            PriroraAssert.Assert(enumEntriesBySwitchArgumentChar != null,
                             "EnumSwitchArgumentsHelper: enumEntriesBySwitchArgumentChar must not be null!");
            // Keys are already unique as dictionary keys. This check makes sure no enum entry is
            // mapped from two chars, since that would produce two arguments with the same name.
            PriroraAssert.Assert(enumEntriesBySwitchArgumentChar.Values.Distinct().Count() ==
                             enumEntriesBySwitchArgumentChar.Values.Count,
                             "EnumSwitchArgumentsHelper: enumEntriesBySwitchArgumentChar must not contain duplicated chars.");

            m_enumEntriesBySwitchArgumentChar = enumEntriesBySwitchArgumentChar;
        }

        public TEnum[] GetPresentEnumEntries(UserArgumentValues args)
        {
            PriroraAssert.Assert(args != null,
                             "EnumSwitchArgumentsHelper.GetPresentEnumEntries: args must not be null!");

            // The result follows dictionary enumeration order. For example, {'v': Verbose, 'q':
            // Quiet} with only "verbose" present gives [Verbose].
            return m_enumEntriesBySwitchArgumentChar.Values
                                                    .Where(
                                                        enumEntry =>
                                                            args.ArgumentIsPresent(
                                                                EnumEntryToCommandName(enumEntry)))
                                                    .ToArray();
        }

        public IEnumerable<SwitchArgument> BuildArguments(Func<TEnum, string> generateHelpString)
        {
            PriroraAssert.Assert(generateHelpString != null,
                             "EnumSwitchArgumentsHelper.BuildArguments: generateHelpString must not be null!");

            // Evaluated lazily, so each enumeration creates new SwitchArgument objects and calls
            // generateHelpString again.
            return m_enumEntriesBySwitchArgumentChar.Select(
                pair =>
                new SwitchArgument(pair.Key, EnumEntryToCommandName(pair.Value),
                                   generateHelpString(pair.Value)));
        }

        private readonly Dictionary<char, TEnum> m_enumEntriesBySwitchArgumentChar;
    }
}
