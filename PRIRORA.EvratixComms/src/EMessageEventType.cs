namespace PRIRORA.EvratixComms
{
    /// <summary>
    /// What a message to a remote client tells of: a property's value has changed.
    /// </summary>
    public enum EMessageEventType
    {
        ValueChanged,
    }
}
