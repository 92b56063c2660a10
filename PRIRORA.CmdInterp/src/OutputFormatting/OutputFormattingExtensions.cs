/*
 * Short display forms for booleans in table output: "X" for a check mark, Y or N, and "?" for a
 * nullable that has no value.
 */
namespace PRIRORA.CmdInterp.OutputFormatting
{
    public static class OutputFormattingExtensions
    {
        public static string ToCheckMarkString(this bool b)
        {
            return b ? "X" : string.Empty;
        }

        public static string ToYNString(this bool b)
        {
            return b ? "Y" : "N";
        }

        public static string ToYNString(this bool? b)
        {
            return b.HasValue ? (b.Value ? "Y" : "N") : "?";
        }
    }
}
