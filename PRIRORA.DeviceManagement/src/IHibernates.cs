namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// A device the manager puts into and out of hibernation.
    /// </summary>
    public interface IHibernates
    {
        void SetHibernation(HibernationState hibernationState);
    }
}
