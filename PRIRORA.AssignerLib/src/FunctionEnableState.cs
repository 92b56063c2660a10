namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Whether a function is enabled; a disabled one reports its input (or output) invalid.
    /// </summary>
    public enum FunctionEnableState
    {
        Enabled,
        Disabled,
        DisabledOutput,
    }
}
