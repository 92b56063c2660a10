using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A generic assigner function for use with enums with support for CustomEntryNamesEnumPrepareEventArgs
    /// </summary>
    /// <typeparam name="TEnum"></typeparam>
    public class CustomEntryNamesEnumGenericAssignerFunction<TEnum>
        : EnumGenericAssignerFunction<TEnum> where TEnum : struct
    {
        private Dictionary<TEnum, string> m_customEntryNames;

        /// <summary>
        /// Constructs an CustomEntryNamesEnumGenericAssignerFunction
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="legends"></param>
        /// <param name="genFunc"></param>
        /// <param name="displayAs"></param>
        /// <param name="customEntryNames"></param>
        public CustomEntryNamesEnumGenericAssignerFunction(FunctionId functionId,
            string[] legends,
            EnumGenericFunction<TEnum> genFunc,
            DisplayAs displayAs = DisplayAs.Colour,
            Dictionary<TEnum, string> customEntryNames = null)
            : base(functionId, legends, genFunc, displayAs)
        {
            // Null is allowed; entries without a custom name then fall back to the enum's
            // ToString.
            m_customEntryNames = customEntryNames;
        }

        /// <summary>
        /// Constructs an CustomEntryNamesEnumGenericAssignerFunction
        /// </summary>
        /// <param name="name"></param>
        /// <param name="regularity"></param>
        /// <param name="regular"></param>
        /// <param name="index"></param>
        /// <param name="legends"></param>
        /// <param name="genFunc"></param>
        /// <param name="displayAs"></param>
        /// <param name="customEntryNames"></param>
        public CustomEntryNamesEnumGenericAssignerFunction(string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            EnumGenericFunction<TEnum> genFunc,
            DisplayAs displayAs = DisplayAs.Colour,
            Dictionary<TEnum, string> customEntryNames = null)
        :this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs, customEntryNames)
    {
    }

    /// <summary>
    /// Sets the custom entry names map
    /// </summary>
    /// <param name="customEntryNames"></param>
    public void SetCustomEntryNames(Dictionary<TEnum, string> customEntryNames)
        {
            m_customEntryNames = customEntryNames;
            // The surfaces are re-prepared so the new names reach them.
            PrepareAgain();
        }

        /// <summary>
        /// Returns the custom name of the given enum entry
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetCustomEnumEntryName(TEnum value)
        {
            string customName;
            if (m_customEntryNames != null && m_customEntryNames.TryGetValue(value, out customName))
            {
                return customName;
            }
            // Also used when the map exists but has no entry for this value.
            return value.ToString();
        }

        /// <summary>
        /// A CustomEntryNamesEnumPrepareEventArgs is created in the base prepare data overridegs
        /// </summary>
        protected override void CollatePrepareData()
        {
            // Created here instead of leaving it to the base, so the base later fills in this
            // subtype. The names are set again on every collation.
            if (PrepareData == null)
            {
                PrepareData = new CustomEntryNamesEnumPrepareEventArgs<TEnum>();
            }
            (PrepareData as CustomEntryNamesEnumPrepareEventArgs<TEnum>).SetCustomEntryNames(m_customEntryNames);
            base.CollatePrepareData();
        }
    }
}
