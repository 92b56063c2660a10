using PRIRORA.NetworkTypes;
namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    ///     Represents the maximum metered product output that can be metered.
    /// </summary>
    public class MeteringProfile
    {
        private readonly MeterDomain m_domainId;
        private readonly int m_maxLegs;
        private readonly int m_maxSlots;
        private readonly short m_maxTypes;

        #region Constructor

        /// <param name="domainId">
        ///     The MeterDomain that defines the scope of a dsp meter
        /// </param>
        /// <param name="maxTypes">
        ///     The maximum number of meter types.
        /// </param>
        /// <param name="maxSlots">
        ///     The maximum number of meter slots.
        /// </param>
        /// <param name="maxLegs">
        ///     The maximum number of meter legs.
        /// </param>
        public MeteringProfile(MeterDomain domainId, short maxTypes, int maxSlots, int maxLegs)
        {
            m_domainId = domainId;
            m_maxTypes = maxTypes;
            m_maxSlots = maxSlots;
            m_maxLegs = maxLegs;
            // Linear is the default until a caller sets SignalFormat, and that choice decides
            // which slot class GetSlotFactory builds.
            SignalFormat = SignalFormat.Linear;
        }

        #endregion

        #region Public Properties 

        /// <summary>
        ///     Gets the scope of the dsp meter
        /// </summary>
        public MeterDomain DomainId
        {
            get { return m_domainId; }
        }

        /// <summary>
        ///     Gets the maximum number of meter types.
        /// </summary>
        public short MaxTypes
        {
            get { return m_maxTypes; }
        }

        /// <summary>
        ///     Gets the maximum number of meter slots.
        /// </summary>
        public int MaxSlots
        {
            get { return m_maxSlots; }
        }

        /// <summary>
        ///     Gets the maximum number of meter legs.
        /// </summary>
        public int MaxLegs
        {
            get { return m_maxLegs; }
        }

        /// <summary>
        ///     Gets or sets the signal format used on the DSP to report meter value.
        /// </summary>
        /// <value>The signal format.</value>
        public SignalFormat SignalFormat { get; set; }

        /// <summary>
        ///     Gets or sets a value determining whether overload state is latched.
        /// </summary>
        /// <value><c>true</c> if overload state is latched; otherwise, <c>false</c>.</value>
        public bool LatchOverloads { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Returns <c> true</c> if the specified meterEntry (or equivalent specification) is acceptable to the managed
        ///     metering functionality in this instance.
        /// </summary>
        /// <param name = "meterEntry"> The meter entry to check for clashes or out of range entries with.</param>
        /// <returns><c>true</c> if type, slot and leg specification are ok, otherwise <c>false</c>.</returns>
        public bool MeterSpecificationIsInRange(MeterEntry meterEntry)
        {
            // All three limits are exclusive upper bounds, so a profile with maxSlots 8 accepts
            // slot numbers 0 to 7. Only the upper side is checked; nothing here tests for negative
            // values.
            return (meterEntry.MeterType < m_maxTypes) && (meterEntry.MeterNum < m_maxSlots) &&
                   (meterEntry.MeterLeg < m_maxLegs);
        }

        /// <summary>
        ///     Returns <c> true</c> if the specified type, slot and leg identifiers are acceptable to the managed
        ///     metering functionality in this instance
        /// </summary>
        /// <param name = "type"> The meter type.</param>
        /// <param name = "slot"> The meter slot.</param>
        /// <param name = "leg"> The meter leg.</param>
        /// <returns><c>true</c> if type, slot and leg specification are ok, otherwise <c>false</c>.</returns>
        public bool MeterSpecificationIsInRange(short type, int slot, int leg)
        {
            // Same exclusive bounds as the MeterEntry overload. A maxTypes, maxSlots or maxLegs of
            // zero rejects every specification.
            return (type < m_maxTypes) && (slot < m_maxSlots) && (leg < m_maxLegs);
        }

        /// <summary>
        /// Returns a factory rather than one slot so the cache can build as many slots as it needs
        /// with the class that matches the format the DSP reports.
        /// </summary>
        internal System.Func<MeterSlot> GetSlotFactory()
        {
            // The format is read when this is called, so SignalFormat has to be set before the
            // factory is taken. A later change does not affect a factory that has already been
            // returned.
            switch (SignalFormat)
            {
                case SignalFormat.Linear:
                    return () => new LinearValueMeterSlot();
                case SignalFormat.Logarithmic:
                    return () => new LogValueMeterSlot();
                // NumberOfLitSegments and any unlisted format both get the base MeterSlot, which
                // stores the value as it arrives.
                case SignalFormat.NumberOfLitSegments:
                default:
                    return () => new MeterSlot();
            }
        }

        #endregion
    }
}
