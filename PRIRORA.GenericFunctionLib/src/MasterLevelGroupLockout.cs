namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A master level above which slaves stop following their master.
    /// </summary>
    public class MasterLevelGroupLockout
    {
        public MasterLevelGroupLockout(double lockoutLevel)
        {
            LockoutLevel = lockoutLevel;
        }

        public double LockoutLevel { get; set; }

        public bool MasterLevelBlocksSlaveMoves(double masterLevel) => masterLevel > LockoutLevel;
    }
}
