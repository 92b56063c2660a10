using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// An int function with a list of legends that passes each input index to a callback and can display a chosen list entry.
    /// </summary>
    public class CallbackListIndexIntAssignerFunction : IntAssignerFunction
    {
        /// <summary>
        /// -1 is outside any list index, so the initial display selects no entry.
        /// </summary>
        public const int NoSelectedEntry = -1;
        /// <summary>
        /// Shared by all instances as their initial value; since it is stored without cloning, it
        /// must not be changed.
        /// </summary>
        private static readonly IntValueEventArgs s_initVal = new IntValueEventArgs(NoSelectedEntry);
        private readonly System.Action<int> UpdateConfigValue;

        public CallbackListIndexIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, System.Action<int> callback,
                                        int minValue, int maxValue)
            : base(name, regularity, regular, index, DisplayAs.EncoderToggle, s_initVal, minValue, maxValue,
                    InputValidity.Valid, OutputValidity.Valid)
        {
            AddLegends(legends);
            UpdateConfigValue = callback;
        }

        protected override void IntInput(IntValueEventArgs e)
        {
            // Every input value goes straight to the callback; this class stores no state of its
            // own.
            UpdateConfigValue(e.IntValue);
        }

        public void DisplayListEntry(int listEntry)
        {
            // Passes through SendToDisplays, so it becomes the last displayed value and newly
            // assigned controls show it too.
            SendToDisplays(new IntValueEventArgs(listEntry));
        }
    }
}
