/*
 * Test doubles for the generic function library. Probe stands in for a control: it is assigned by
 * id through Assigner.TheAssigner and keeps the latest display and prepare events it receives. The
 * Test*Function classes build real, enum, text and overridable-bool functions. Each one has a
 * Special-regularity id made from its name, a matching assigner function, and a storage and
 * grouping. Their UpdateHardware overrides touch no hardware, and the real one counts its calls.
 * Tests construct a function and then Probes on its GenericAssignerFunction.Id, then send through
 * a Probe and read Shown, Prepared or the function's Value.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Tests
{
    /// <summary>
    /// A control assigned to a function, keeping what the function last showed and prepared.
    /// </summary>
    internal sealed class Probe : AutoEventAssignerControl
    {
        /// <summary>
        /// The handlers are attached before AssignById, so any display or prepare event raised
        /// while assigning is already recorded.
        /// </summary>
        public Probe(FunctionId functionId)
            : base("Probe")
        {
            DisplayChanged += (sender, e) => Shown = e;
            PrepareChanged += (sender, e) => Prepared = e;
            Assigner.TheAssigner.AssignById(this, functionId);
        }

        /// <summary>
        /// Null until the first display event arrives.
        /// </summary>
        public ValueEventArgs Shown { get; private set; }

        public PrepareEventArgs Prepared { get; private set; }

        /// <summary>
        /// Real and Led cast Shown, so they throw if no event has come yet or the last one was of
        /// another kind.
        /// </summary>
        public double Real => ((RealValueEventArgs)Shown).RealValue;

        public LedStatus Led => ((LedValueEventArgs)Shown).LedStatus;
    }

    internal sealed class TestRealFunction : RealGenericFunction
    {
        /// <summary>
        /// The name serves as both the id and the only legend. Storage and grouping come from the
        /// library factories by class, and autoSection is passed only to the storage.
        /// </summary>
        public TestRealFunction(string name, double initValue, double min, double max,
            GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.NoStorage,
            GenericFunctionGroupingClass groupingClass = GenericFunctionGroupingClass.NoGrouping, AutoSection autoSection = AutoSection.Fader)
            : base(new RealValueEventArgs(initValue), min, max)
        {
            var functionId = new FunctionId(name, AssignerRegularity.Special, 0, 0);
            SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.Real, new[] { name }, this),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, functionId.Regularity, snapshotStorageAutoSection: autoSection),
                GenericFunctionResources.MakeGenericGrouping(groupingClass, this));
        }

        /// <summary>
        /// Takes factories instead of classes, for storage or grouping objects the class enums
        /// cannot express, such as a grouping with a lockout. Each factory receives the function
        /// being built.
        /// </summary>
        public TestRealFunction(string name, double initValue, double min, double max, System.Func<TestRealFunction, GenericStorage> storage,
            System.Func<TestRealFunction, GenericGrouping> grouping)
            : base(new RealValueEventArgs(initValue), min, max)
        {
            SetFunctions(new KnobGenericAssignerFunction(new FunctionId(name, AssignerRegularity.Special, 0, 0), DisplayAs.Real, new[] { name }, this), storage(this), grouping(this));
        }

        /// <summary>
        /// The grouped value; the grouping tests compare it with CurrentUngroupedValue.
        /// </summary>
        public double Value => CurrentRealValue.RealValue;

        /// <summary>
        /// Incremented by every UpdateHardware call and by nothing else.
        /// </summary>
        public int HardwareUpdates { get; private set; }

        protected override void UpdateHardware() => HardwareUpdates++;
    }

    internal sealed class TestEnumFunction : EnumGenericFunction<ScaleType>
    {
        /// <summary>
        /// Starts at Linear. validEntries comes back to controls as ValidEnumEntries in the prepare
        /// event.
        /// </summary>
        public TestEnumFunction(string name, IReadOnlyList<ScaleType> validEntries)
            : base(EnumValueEventArgs<ScaleType>.GetEnumValueEventArgs(ScaleType.Linear), validEntries)
        {
            SetFunctions(new EnumGenericAssignerFunction<ScaleType>(new FunctionId(name, AssignerRegularity.Special, 0, 0), new[] { name }, this),
                new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }

    internal sealed class TestTextFunction : TextGenericFunction
    {
        /// <summary>
        /// Starts with the text init, which the tests expect back after an empty text is sent.
        /// </summary>
        public TestTextFunction(string name)
            : base(new TextValueEventArgs("init"), true)
        {
            SetFunctions(new TextGenericAssignerFunction(new FunctionId(name, AssignerRegularity.Special, 0, 0), new[] { name }, this),
                new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }

    internal sealed class TestOverridableBool : OverridableBoolGenericFunction
    {
        /// <summary>
        /// Starts False; in the tests, BoolGenericFunctionOverrider and BoolGenericFunctionForcer
        /// change it.
        /// </summary>
        public TestOverridableBool(string name)
            : base(BoolValueEventArgs.False)
        {
            SetFunctions(new SwitchGenericAssignerFunction(new FunctionId(name, AssignerRegularity.Special, 0, 0), new[] { name }, this),
                new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }
}
