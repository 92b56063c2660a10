namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The display processing order enum
    /// </summary>
    public enum NcUc1GraphicsRoutingOrder : int
    {
        /// <summary>
        /// No processing
        /// </summary>
        None = 0,

        /// <summary>
        /// Filters, Eq, dynamics order
        /// </summary>
        Filters_Eq_Dynamics = 1,

        /// <summary>
        /// Eq, filters, dynamics order
        /// </summary>
        Eq_Filters_Dynamics = 2,

        /// <summary>
        /// dynamics, eq, filters order
        /// </summary>
        Dynamics_Eq_Filters = 3,

        /// <summary>
        /// filters, dynamics, eq order
        /// </summary>
        Filters_Dynamics_Eq = 4,

        /// <summary>
        /// side chain filters, dynamics, eq order
        /// </summary>
        FiltersSideChain_Dynamics_Eq = 5,

        /// <summary>
        /// Filters, side chain eq, dynamics order
        /// </summary>
        Filters_EqSideChain_Dynamics = 6,

        /// <summary>
        /// Eq, side chain filters, dynamics order
        /// </summary>
        Eq_FiltersSideChain_Dynamics = 7,

        /// <summary>
        /// Side chains eq, side chain filters, dynamics order
        /// </summary>
        EqSideChain_FiltersSideChain_Dynamics = 8,

        /// <summary>
        /// Filters, dynamics, side chain eq order
        /// </summary>
        Filters_Dynamics_EqSideChain = 9,

        /// <summary>
        /// Dynamics, filters, side chain eq order
        /// </summary>
        Dynamics_Filters_EqSideChain = 10
    }
}
