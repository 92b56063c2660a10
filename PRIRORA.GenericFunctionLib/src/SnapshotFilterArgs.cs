/*
 * Carries a regularity and a regular number. AddToCrossfadeCollection uses them in place of the
 * function's own pair.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class SnapshotFilterArgs
    {
        private AssignerRegularity m_regularity;
        public AssignerRegularity Regularity => m_regularity;
        private int m_regular;
        public int Regular => m_regular;

        public SnapshotFilterArgs(AssignerRegularity regularity, int regular)
        {
            m_regularity = regularity;
            m_regular = regular;
        }

    }
}
