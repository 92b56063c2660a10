using System;
using System.Linq;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Globalization;
using static PRIRORA.MeterSlotsLib.MeterValuesCache;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// The cache of meter values visable to the UI side of the user interface.
    /// One of these is created for each console by the Meter Manager.
    /// Each MeterTabView that subscribes to the Meter Manager's console's MeterSlotsUpdateMessages
    /// are visible to a MeterValuesCache object that contains the same set of values as that MeterValuesCache.
    /// </summary>
    public class MeterValuesCache : IStoresMeterValues
    {
        /// <summary>
        /// This is an immutable snapshot of one slot, copied out so that readers do not hold the
        /// live MeterSlot.
        /// </summary>
        public struct MeterSlotContents
        {
            public double Level { get; } // Smoothed level
            public double Peak { get; } // The raw peak
            public bool IsOverload { get; }
            public bool IsOverloadInfHold { get; }

            public MeterSlotContents(double level, double peak, bool isOverload, bool isOverloadInfHold)
            {
                Level = level;
                Peak = peak;
                IsOverload = isOverload;
                IsOverloadInfHold = isOverloadInfHold;
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterValuesCache");
        private readonly MeteringProfile m_meteringProfile;
        /// <summary>
        /// This is indexed as [meterType, slot]. Every cell is filled at construction, so lookups
        /// that pass the range check never see null.
        /// </summary>
        private readonly MeterSlot[,] m_meterValues;

        private const Int32 LegNumber = 0; // For all meter types.
        private readonly double[] m_peakHoldDurations; // in seconds, indexed by MeterType (0-maxTypes)
        private readonly double[] m_overloadDurations; // in seconds, indexed by MeterType (0-maxTypes)

        /// <summary>
        /// Gets fired when a latched overload is activated.
        /// </summary>
        public event EventHandler<MeterEntryEventArgs> LatchedOverloadActivated;

        /// <summary>
        /// Initializes a new instance of <see cref="MeterValuesCache"/>.
        /// Creates the internal data representation that mirrors a single meter's current internal assignment.
        /// </summary>
        public MeterValuesCache(MeteringProfile meteringProfile)
        {
            m_meteringProfile = meteringProfile;
            var factory = meteringProfile.GetSlotFactory();
            m_meterValues = new MeterSlot[meteringProfile.MaxTypes, meteringProfile.MaxSlots];
            m_peakHoldDurations = new double[meteringProfile.MaxTypes];
            m_overloadDurations = new double[meteringProfile.MaxTypes];

            for (short i = 0; i < meteringProfile.MaxTypes; i++)
            {
                for (int j = 0; j < meteringProfile.MaxSlots; j++)
                {
                    m_meterValues[i, j] = factory();
                }
            }

            // The handlers are run once by hand after subscribing, so the duration tables are
            // filled before the first update instead of staying at zero until a setting changes.
            MeterSettings.Instance.PeakHoldDurationChanged += MeterSettingsPeakHoldDurationChanged;
            MeterSettings.Instance.OverloadDurationChanged += MeterSettingsOverloadDurationChanged;
            MeterSettingsPeakHoldDurationChanged(this, EventArgs.Empty);
            MeterSettingsOverloadDurationChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the metering profile being used.
        /// </summary>
        public MeteringProfile MeteringProfile => m_meteringProfile;

        /// <summary>
        /// Gets the signal format from the current metering profile.
        /// </summary>
        public SignalFormat SignalFormat => MeteringProfile.SignalFormat;

        /// <summary>
        /// Gets the domain from the current metering profile.
        /// </summary>
        public MeterDomain Domain => MeteringProfile.DomainId;

        /// <summary>
        /// Each entry is overwritten in place, one at a time. A concurrent UpdateMeter may read an
        /// old or a new duration for a type, but never an out-of-range index.
        /// </summary>
        private void MeterSettingsPeakHoldDurationChanged(object sender, EventArgs e)
        {
            // No need to lock, it can be modified on another thread while we are calculating slots
            for (short i = 0; i < m_meteringProfile.MaxTypes; i++)
            {
                m_peakHoldDurations[i] = MeterSettings.Instance.GetPeakHoldDurationForDomainAndType(m_meteringProfile.DomainId, i);
            }
        }

        private void MeterSettingsOverloadDurationChanged(object sender, EventArgs e)
        {
            // No need to lock, it can be modified on another thread while we are calculating slots
            for (short i = 0; i < m_meteringProfile.MaxTypes; i++)
            {
                m_overloadDurations[i] = MeterSettings.Instance.GetOverloadDurationForDomainAndType(m_meteringProfile.DomainId, i);
            }
        }

        /// <summary>
        /// Force all Meters back to the default state.  Called on Clear.  By default, meters are not being monitored unless the yare in view.
        /// </summary>
        public void Reset()
        {
            for (short i = 0; i < m_meteringProfile.MaxTypes; i++)
            {
                for (int j = 0; j < m_meteringProfile.MaxSlots; j++)
                {
                    m_meterValues[i, j].ResetSlot();
                }
            }
        }

        /// <summary>
        /// Resets the slots in the given range for a meter type.
        /// </summary>
        public void Reset(short meterType, Int32 firstSlot = 0, Int32? lastSlot = null)
        {
            // When lastSlot is omitted, the reset runs through the last slot of the type. The
            // range is inclusive at both ends.
            lastSlot = lastSlot ?? m_meteringProfile.MaxSlots - 1;

            //  Fully range check the arguments
            if (meterType >= 0 && meterType < m_meteringProfile.MaxTypes && firstSlot >= 0 &&
                firstSlot < m_meteringProfile.MaxSlots && lastSlot >= 0 && lastSlot < m_meteringProfile.MaxSlots)
            {
                for (Int32 i = firstSlot; i <= lastSlot; i++)
                {
                    m_meterValues[meterType, i].ResetSlot();
                }
            }
            else
            {
                string outOfRange;
                if (meterType < 0 || meterType >= m_meteringProfile.MaxTypes)
                {
                    outOfRange = string.Format("Reset received invalid meterType {0}", meterType);
                }
                else
                {
                    outOfRange = string.Format("Reset received invalid slot range {0}..{1}", firstSlot, lastSlot);
                }

                s_trace.TraceEvent(TraceEventType.Error, outOfRange);
            }
        }

        /// <summary>
        /// Clears the peak values.
        /// </summary>
        public void ResetPeakHold(MeterEntry meterEntry)
        {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry))
            {
                m_meterValues[meterEntry.MeterType, meterEntry.MeterNum].ResetPeakHoldValue();
            }
        }

        /// <summary>
        /// Returns the raw value for a slot.
        /// </summary>
        public double GetRawMeterValue(MeterEntry meterEntry)
        {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry))
            {
                return m_meterValues[meterEntry.MeterType, meterEntry.MeterNum].SlotVal;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "GetRawMeterValue({0}): meter specification is out of range.", meterEntry);
            // Out-of-range requests read as silence instead of throwing.
            return 0.0;
        }

        /// <summary>
        /// Returns the raw and peak value for a slot.
        /// </summary>
        public double[] GetRawAndPeakMeterValue(MeterEntry meterEntry)
        {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry))
            {
                var slot = m_meterValues[meterEntry.MeterType, meterEntry.MeterNum];
                return new double[] { slot.SlotVal, slot.PeakHoldVal };
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "GetRawAndPeakMeterValue({0}): meter specification is out of range.", meterEntry);
            // An out-of-range request returns a zeroed two-element array, so callers can always
            // index 0 and 1.
            return new double[2];
        }

        /// <summary>
        /// Returns the raw value, peak value and overload state for a slot.
        /// </summary>
        public MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry)
        {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry))
            {
                var slot = m_meterValues[meterEntry.MeterType, meterEntry.MeterNum];
                // This cache never reports an infinite-hold overload, so that flag is always false
                // here.
                return new MeterSlotContents(slot.SlotVal, slot.PeakHoldVal, slot.Overload, false);
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "GetRawAndPeakMeterValue({0}): meter specification is out of range.", meterEntry);
            return null;
        }

        /// <summary>
        /// Returns a flag indicating if a slot was in overload or not.
        /// </summary>
        public bool GetMeterOverload(MeterEntry meterEntry)
        {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry))
            {
                return m_meterValues[meterEntry.MeterType, meterEntry.MeterNum].Overload;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "GetMeterOverload({0}): meter specification is out of range.", meterEntry);
            return false;
        }

        bool IStoresMeterValues.GetMeterOverloadInfiniteHold(MeterEntry meterEntry) => false;
        void IStoresMeterValues.GetMeterOverloads(MeterEntry meterEntry, out bool overload, out bool overloadInfiniteHold)
        {
            overload           = GetMeterOverload(meterEntry);
            overloadInfiniteHold = false;
        }

        /// <summary>
        /// Resets a latched meter overload.
        /// </summary>
        public bool ResetLatchedOverload(short meterType, int slot)
        {
            if (!m_meteringProfile.MeterSpecificationIsInRange(meterType, slot, LegNumber))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ResetLatchedOverload({0}, {1}): slot specification is out of range.", meterType, slot);
                return false;
            }

            // Without latching, overloads clear themselves on each update, so there is nothing to
            // reset manually.
            if (!m_meteringProfile.LatchOverloads)
            {
                return false; // No harm, don't need to do anything.
            }

            m_meterValues[meterType, slot].Overload = false;
            return true;
        }

        /// <summary>
        /// Sets the raw level, and optionally the peak and overload flags by name for a particular meter slot.
        /// </summary>
        public void UpdateMeter(short meterType, int slot, double signalValue, double? peak, bool? overload)
        {
            // No harm in repeating the parameter exception checks in Base, plus this prevents callers from
            // modifying the meter slot before the parameters have been validated in the base call.
            if (m_meteringProfile.MeterSpecificationIsInRange(meterType, slot, LegNumber))
            {
                MeterSlot meterSlot = m_meterValues[meterType, slot];

                // The order of operations here matters. We capture manual values in a different set of
                // member variables than the actual values used for slot display. That way we don't have
                // to worry about a race conflict between a UpdateMeter "peak" created from PropertiesCache and
                // a "peak" value created by the UpdateSlotVal, and not miss it. We get the best of both worlds, because
                // we will always have both the displayed peak hold calculating and we will have the values
                // show up in ToArrays the same as .NETPeakKey does.
                // Without this, the most important peak value is not updated for BMS type Meters (such as 1-2 bus meter)
                //
                // Calls to ToArrays always return the manual value if present, and recalculate to maintain the meter slot state.
                if (peak != null)
                {
                    meterSlot.ManuallyUpdatedFields |= ManuallyUpdatedFields.PeakHoldVal;
                }

                if (overload != null)
                {
                    meterSlot.ManuallyUpdatedFields |= ManuallyUpdatedFields.Overload;
                }

                meterSlot.UpdateSlotVal(signalValue, m_peakHoldDurations[meterType], m_overloadDurations[meterType]);

                if (peak != null)
                {
                    meterSlot.PeakHoldVal = (double)peak;
                }

                if (overload != null)
                {
                    SetOverload(meterSlot, meterType, slot, (bool)overload);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateFullMeter({0}, {1}, {2}, {3}): slot specification is out of range", meterType, slot, signalValue, overload);
            }
        }

        /// <summary>
        /// When latching is on, this only ever sets the flag. Clearing is left to
        /// ResetLatchedOverload. The event fires only on a false-to-true transition, so repeated
        /// overloads do not raise repeated notifications.
        /// </summary>
        private void SetOverload(
            MeterSlot meterSlot,
            short meterType,
            int meterSlotNumber,
            bool overload)
        {
            if (!m_meteringProfile.LatchOverloads)
            {
                meterSlot.Overload = overload;
            }
            else if (overload && !meterSlot.Overload)
            {
                meterSlot.Overload = true;
                LatchedOverloadActivated?.Invoke(
                    this,
                    new MeterEntryEventArgs(new MeterEntry(Domain, meterType, meterSlotNumber)));
            }
        }

        /// <summary>
        /// Diagnostics.
        /// </summary>
        /// <param name="preamble">The indention level</param>
        public void Show(string preamble)
        {
            // The null check prevents GetInvocationList from being called when there are no
            // subscribers.
            Console.WriteLine(
                preamble
                + "LatchedOverloadActivated: "
                + (LatchedOverloadActivated == null
                    ? "zero"
                    : LatchedOverloadActivated.GetInvocationList().Length.ToString(
                        CultureInfo.InvariantCulture))
                + " subscribers.");
            Console.WriteLine(string.Format("{0}Metering Profile: {1}", preamble, m_meteringProfile));
        }
    }
}
