namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Whether a tile is lit normally, dimmed after a time without input, or dark.
    /// </summary>
    public enum HibernationState
    {
        Active = 0,
        Hibernate = 1,
        Off = 2
    }
}
