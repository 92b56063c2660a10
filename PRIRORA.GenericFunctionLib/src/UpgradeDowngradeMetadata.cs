namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A note of what an upgrade or downgrade of a snapshot changed, for the user.
    /// </summary>
    public class UpgradeDowngradeMetadata
    {
        public UpgradeDowngradeMetadata(string mementoName, string description)
        {
            MementoName = mementoName;
            Description = description;
        }

        public string MementoName { get; }

        public string Description { get; }
    }
}
