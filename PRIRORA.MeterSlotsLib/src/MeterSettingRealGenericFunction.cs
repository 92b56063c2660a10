using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
namespace PRIRORA.MeterSlotsLib {
    /// <summary>
    /// A quick means to create a generic real function for use with metering controls.
    /// </summary>
    public class MeterSettingRealGenericFunction : RealGenericFunction
    {
        /// <summary>
        ///     Initializes a new instance of <see cref= "MeterSettingRealGenericFunction " />.
        /// </summary>
        /// <param name="name"> The name.</param>
        /// <param name="regular"> The regular.</param>
        /// <param name="regularity"> The regularity.</param>
        /// <param name="index"> The index.</param>
        /// <param name="legends"> The legends.</param>
        /// <param name="initVal"> The init val.</param>
        /// <param name="min"> The min.</param>
        /// <param name="max"> The max.</param>
        public MeterSettingRealGenericFunction(string name, int regular, AssignerRegularity regularity, int index,
                                               string[] legends,
                                               double initVal, double min, double max, double minScaledVal = double.NaN, double maxScaledVal = double.NaN)
            : this(new FunctionId(name, regularity, regular, index), legends,
                   initVal, min, max, minScaledVal, maxScaledVal)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="MeterSettingRealGenericFunction"/>.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        /// <param name="legends">The legends.</param>
        /// <param name="initVal">The init val.</param>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        public MeterSettingRealGenericFunction(FunctionId functionId, string[] legends,
                                               double initVal, double min, double max, double minScaledVal = double.NaN, double maxScaledVal = double.NaN)
            : base(new RealValueEventArgs(initVal), min, max, minScaledVal, maxScaledVal, false /* all traits the same */)
        {
            // Only a knob assigner, console storage and no grouping are attached, so the setting
            // can be assigned to a control and stored with the console state but never grouped.
            SetFunctions(
                new KnobGenericAssignerFunction(functionId, NetworkTypes.Constants.DisplayValueConstants.Default,
                                                legends,this, false),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this)
                );
        }

        /// <summary>
        /// This setting has no hardware behind it; listeners read the value through the function
        /// viewer control instead.
        /// </summary>
        protected override void UpdateHardware() {
            // ignore updates from assigner.
        }
    }
}
