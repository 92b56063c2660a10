using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib {
    public partial class EnumToSwitch<TEnum> {
        /// <summary>
        /// A switch for one enum value: a press selects it, the LED is on while the enum function
        /// has it, and a forced off selects switchOffValue (when given).
        /// </summary>
        public EnumToSwitch(FunctionId enumFunctionId, FunctionId switchFunctionId,
            IReadOnlyList<string> switchFunctionLegends, TEnum enumValue,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(enumFunctionId, switchFunctionId, switchFunctionLegends,
                MapToGeneralCaseSingleEntryList(enumValue), MapToGeneralCaseSingleEntryLedArgsDictionary(enumValue),
                switchFunctionBaseColour, enumValue, switchOffValue, allowSwitchOnOff, displayOnly) {
        }
    }
}
