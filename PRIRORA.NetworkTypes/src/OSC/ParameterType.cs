/*
 * Classifies parameters by value kind, with Description attributes supplying display labels.
 */
namespace PRIRORA.NetworkTypes.OSC
{
	public enum ParameterType
	{
    /// <summary>
    /// None is zero, so an unassigned field of this type defaults to it.
    /// </summary>
    [System.ComponentModel.Description("None")]
    None = 0,
    /// <summary>
    /// Real's description reads Fader, so the displayed label differs from the member name.
    /// </summary>
    [System.ComponentModel.Description("Fader")]
    Real = 1,
    [System.ComponentModel.Description("Toggle Switch")]
    ToggleSwitch = 2,
    [System.ComponentModel.Description("Integer")]
    IntegerParameter = 3,
    [System.ComponentModel.Description("Text")]
    StringParameter = 4,
    [System.ComponentModel.Description("Push Switch")]
    PushSwitch = 5,
    /// <summary>
    /// The two bounded straight-through kinds carry explicit values 6 and 7.
    /// </summary>
    [System.ComponentModel.Description("Bounded integer straight through parameter")]
    BoundedIntegerStraightThroughParameter = 6,
    [System.ComponentModel.Description("Bounded real straight through parameter")]
    BoundedRealStraightThroughParameter = 7,
	}
}
