namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Something a crossfade fires: called with the crossfade's progress, 0 to 1.
    /// </summary>
    public interface ISnapshottable
    {
        void FirePercentage(double percentage);
    }
}
