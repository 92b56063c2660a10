/*
 * Abstract base for stereo meter functions that only receive from the DAW. The constructor
 * registers extra meter-state messages as receive-only and works out two meter slot indices from
 * the function's regular, taking the per-leg formatting from the subclass. CollatePrepareData
 * publishes both slots as vertical stereo meter entries with ballistics marked as already applied.
 * The default display value is the no-value args.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public abstract class MeterDawAssignerFunction : DawAssignerFunction
    {
        private const bool SendsToDaw = false;
        private const bool ReceivesFromDaw = true;
        private const short DefaultDawMeterType = 0;
        /// <summary>
        /// The list is static and shared by all meter functions, and each instance registers every
        /// message in it.
        /// </summary>
        private static readonly List<DawControlMessage> s_additionalMessagesToHandle = new List<DawControlMessage>
        {
            DawControlMessage.StereoMeterClipState,
            DawControlMessage.MeterLostState,
            DawControlMessage.MeterOverloadState,
            DawControlMessage.MeterSynchronisedToTransportState,
            DawControlMessage.StereoMeterRenderMode
        };

        protected MeterDawAssignerFunction(FunctionId functionId, string[] legends)
            : base(functionId, legends, DisplayAs.RingVu, DawControlMessage.StereoMeterSetColourScale, SendsToDaw, ReceivesFromDaw)
        {
            s_additionalMessagesToHandle.ForEach(msg => { AddAdditionalMessageHandler(msg, sendable:false, receivable:true); });
            // The abstract formatting method is called here, before the subclass constructor body
            // runs, so overrides must not rely on fields that the subclass constructor sets.
            CalculateMeterSlotsIndices(out m_leftMeterSlotInfo, out m_rightMeterSlotInfo);
        }



        /// <summary>
        /// Pairs a meter slot index with the formatting used for that leg of the stereo pair.
        /// </summary>
        protected struct MeterSlotInfo
        {
            public MeterSlotInfo(int slotIndex, MeterSourceFormattingInfo formattingInfo)
            {
                SlotIndex = slotIndex;
                FormattingInfo = formattingInfo;
            }

            public int SlotIndex { get; }
            public MeterSourceFormattingInfo FormattingInfo { get; }
        }

        protected abstract MeterSourceFormattingInfo GetLegMeterSourceFormattingInfo(int legIndex);

        protected MeterSlotInfo LeftMeterSlotInfo => m_leftMeterSlotInfo;

        protected MeterSlotInfo RightMeterSlotInfo => m_rightMeterSlotInfo;

        protected override ValueEventArgs GetDefaultValue()
        {
            return AssignerFunction.NoValueEventArgs;
        }


        private void CalculateMeterSlotsIndices(out MeterSlotInfo leftMeterSlotInfo, out MeterSlotInfo rightMeterSlotInfo)
        {
            // Need to calculate left/right index on VSL - Regular is 1-based, so we subtract one
            int convertedRegular = (Regular - 1) * 2;
            // Each regular owns two adjacent slots. Example: regular 3 gives (3-1)*2 = 4, so left
            // is slot 4 and right is slot 5, and regular 1 gives slots 0 and 1.
            int leftIndex = convertedRegular + 0;
            int rightIndex = convertedRegular + 1;

            leftMeterSlotInfo = new MeterSlotInfo(leftIndex, GetLegMeterSourceFormattingInfo(0));
            rightMeterSlotInfo = new MeterSlotInfo(rightIndex, GetLegMeterSourceFormattingInfo(1));
        }

        protected override void CollatePrepareData()
        {
            MeterPrepareEventArgs typedData = PrepareData as MeterPrepareEventArgs;
            if (typedData == null)
            {
                typedData = new MeterPrepareEventArgs();
                PrepareData = typedData;
            }
            typedData.BallisticsAlreadyApplied = true;

            // The list is cleared first so that repeated prepares do not build up duplicate source
            // entries.
            typedData.SourceInfoList.Clear();
            MeterSlotInfo[] meterSlotInfoArray =
            {
                m_leftMeterSlotInfo,
                m_rightMeterSlotInfo
            };
            foreach (var meterSlotInfo in meterSlotInfoArray)
            {
                // Left is added before right, so the source list order matches the legs.
                typedData.SourceInfoList.Add(new MeterPrepareEventArgs.SourceInfo(new MeterEntry(MeterDomain.MeterStereoVertical, MeterDawAssignerFunction.DefaultDawMeterType, meterSlotInfo.SlotIndex), meterSlotInfo.FormattingInfo));
            }
            typedData.MeterOverloadDisplayMode = MeterOverloadDisplayMode.SustainedResetOnPress;
            base.CollatePrepareData();
        }

        private readonly MeterSlotInfo m_leftMeterSlotInfo;
        private readonly MeterSlotInfo m_rightMeterSlotInfo;
    }
}
