/*
 * Base class for two-leg meter functions that only receive from the DAW. Each function's Regular
 * selects two adjacent DAW meter slots, left then right. Each slot is paired with formatting info,
 * either the info supplied or the Left and Right defaults. The constructor also registers
 * receive-only handlers for the six DSP disable-meter messages. CollatePrepareData turns the two
 * slots into meter prepare data, with ballistics marked as already applied and held overload
 * display.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public abstract class MeterDawAssignerFunction : DawAssignerFunction
    {
        /// <summary>
        /// Pairs a DAW meter slot index with the formatting info used for that leg.
        /// </summary>
        protected struct MeterSlotInfo
        {
            public int SlotIndex { get; }
            public MeterSourceFormattingInfo FormattingInfo { get; }

            public MeterSlotInfo(int slotIndex, MeterSourceFormattingInfo formattingInfo)
            {
                SlotIndex = slotIndex;
                FormattingInfo = formattingInfo;
            }
        }

        private const bool SendsToDaw = false;
        private const bool ReceivesFromDaw = true;
        /// <summary>
        /// Shared by all instances; each constructor registers every message in this list as an
        /// additional receive-only handler.
        /// </summary>
        private static readonly List<DawControlMessage> s_additionalMessagesToHandle = new List<DawControlMessage>()
        {
            DawControlMessage.Dsp1DisableMeters,
            DawControlMessage.Dsp2DisableMeters,
            DawControlMessage.Dsp3DisableMeters,
            DawControlMessage.Dsp4DisableMeters,
            DawControlMessage.Dsp5DisableMeters,
            DawControlMessage.Dsp6DisableMeters,
        };

        private static readonly MeterSourceFormattingInfo s_defaultLeftLegMeterSourceFormattingInfo = new MeterSourceFormattingInfo("Left", FormatComponentType.DbValue, -1);
        private static readonly MeterSourceFormattingInfo s_defaultRightLegMeterSourceFormattingInfo = new MeterSourceFormattingInfo("Right", FormatComponentType.DbValue, 1, 0);

        /// <summary>
        /// Meter type written into every MeterEntry that this class builds.
        /// </summary>
        private const short DefaultDawMeterType = 0;

        /// <summary>
        /// Fixed in the constructor from Regular; CollatePrepareData reads both.
        /// </summary>
        private readonly MeterSlotInfo m_leftMeterSlotInfo;
        private readonly MeterSlotInfo m_rightMeterSlotInfo;

        protected MeterSlotInfo LeftMeterSlotInfo => m_leftMeterSlotInfo;
        protected MeterSlotInfo RightMeterSlotInfo => m_rightMeterSlotInfo;

        protected MeterDawAssignerFunction
        (
            FunctionId functionId,
            string[] legends,
            MeterSourceFormattingInfo? leftMeterSourceFormattingInfo = null,
            MeterSourceFormattingInfo? rightMeterSourceFormattingInfo = null
        )
            : base(functionId, legends, DisplayAs.AssignerPeakMeterInput, DawControlMessage.Meter, SendsToDaw, ReceivesFromDaw)
        {
            s_additionalMessagesToHandle.ForEach(msg => AddAdditionalMessageHandler(msg, sendsToDaw: false, receivesFromDaw: true));

            // A null argument falls back to the shared default for that leg.
            CalculateMeterSlotsIndices(leftMeterSourceFormattingInfo ?? s_defaultLeftLegMeterSourceFormattingInfo, rightMeterSourceFormattingInfo ?? s_defaultRightLegMeterSourceFormattingInfo,
                out m_leftMeterSlotInfo, out m_rightMeterSlotInfo);
        }

        /// <summary>
        /// The default is NoValueEventArgs rather than any level.
        /// </summary>
        protected override ValueEventArgs GetDefaultValue()
        {
            return NoValueEventArgs;
        }

        private void CalculateMeterSlotsIndices(MeterSourceFormattingInfo leftMeterSourceFormattingInfo, MeterSourceFormattingInfo rightMeterSourceFormattingInfo,
            out MeterSlotInfo leftMeterSlotInfo, out MeterSlotInfo rightMeterSlotInfo)
        {
            // Each Regular takes two slots, offset by one. For example, Regular 1 gives slots 0
            // and 1, and Regular 3 gives slots 4 and 5.
            var leftMeterSlot = ((Regular - 1) * 2);
            var rightMeterSlot = leftMeterSlot + 1;

            leftMeterSlotInfo = new MeterSlotInfo(leftMeterSlot, leftMeterSourceFormattingInfo);
            rightMeterSlotInfo = new MeterSlotInfo(rightMeterSlot, rightMeterSourceFormattingInfo);
        }

        protected override void CollatePrepareData()
        {
            // Meter prepare data that already exists is reused; any other type is replaced by a
            // new instance.
            if (PrepareData is MeterPrepareEventArgs prepareData == false)
            {
                prepareData = new MeterPrepareEventArgs();
                PrepareData = prepareData;
            }

            prepareData.BallisticsAlreadyApplied = true;
            // The list is cleared first, so repeated calls replace the two entries instead of
            // adding more.
            prepareData.SourceInfoList.Clear();

            foreach (var meterSlotInfo in new[]
            {
                m_leftMeterSlotInfo,
                m_rightMeterSlotInfo
            })
            {
                // Each entry uses the Daw domain, the default meter type, the slot's index and 0
                // as its last argument, together with the slot's formatting info.
                prepareData.SourceInfoList.Add(
                    new MeterPrepareEventArgs.SourceInfo(
                        new MeterEntry(
                            MeterDomain.Daw,
                            DefaultDawMeterType,
                            meterSlotInfo.SlotIndex,
                            0),
                        meterSlotInfo.FormattingInfo));
            }

            prepareData.MeterOverloadDisplayMode = MeterOverloadDisplayMode.Held;

            base.CollatePrepareData();
        }
    }
}
