using JetBrains.Annotations;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A generic assigner function whose only state is NoFn - eg an unlabelled blank key
    /// </summary>
    public class NoGenericAssignerFunction : GenericAssignerFunction
    {
        public NoGenericAssignerFunction([NotNull] FunctionId functionId, GenericFunction genFunc)
            : base(functionId, DisplayAs.NoChange, new[] { "NoFn" }, genFunc
#if UNITY
            , DisplayUnits.NoUnits
#endif
            )
        {
            SetInputValidity(InputValidity.NoFn, true);
            SetOutputValidity(OutputValidity.NoFn, true);
        }


        public NoGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, GenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), genFunc)
        {
        }


        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = true;

            return currentUngroupedValue;
        }
    }
}
