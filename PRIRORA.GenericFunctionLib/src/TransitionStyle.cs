namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// How a recalled value reaches its new value: at once, or faded by percentage over the
    /// crossfade.
    /// </summary>
    public enum TransitionStyle
    {
        Snap,
        PercentageFade
    }
}
