/*
 * Builds one label out of several equal-width fields, each filled by its own DAW message. The
 * total buffer length is the field width times the number of messages, and message i writes at
 * offset i times the width. For example, three messages with width 4 give a 12-character label
 * with offsets 0, 4 and 8.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class MultiLabelDawAssignerFunction : LabelDawAssignerFunction
    {
        private readonly Dictionary<DawControlMessage, int> m_labelWriteIndices = new Dictionary<DawControlMessage, int>();

        /// <summary>
        /// The list must hold at least one message, because its first entry is the base's main
        /// message.
        /// </summary>
        public MultiLabelDawAssignerFunction(FunctionId functionId, string[] legends, IReadOnlyList<DawControlMessage> dawControlMessages, int individualLabelLength, DisplayAs displayAs = DisplayAs.Label)
            : base(functionId, legends, dawControlMessages[0], individualLabelLength * dawControlMessages.Count, displayAs)
        {
            // The first message is already handled by the base constructor, so it only needs its
            // offset recorded here.
            m_labelWriteIndices.Add(dawControlMessages[0], 0);
            for (int i = 1; i < dawControlMessages.Count; i++)
            {
                DawControlMessage dawControlMessage = dawControlMessages[i];
                // Dictionary.Add throws if the same message appears twice in the list.
                m_labelWriteIndices.Add(dawControlMessage, i * individualLabelLength);
                AddAdditionalMessageHandler(dawControlMessages[i], LabelDawAssignerFunction.s_sendsToDaw, LabelDawAssignerFunction.s_receivesFromDaw);
            }
        }

        protected override int GetStringWriteIndexForMessage(DawControlMessage dawControlMessage)
        {
            bool success = m_labelWriteIndices.TryGetValue(dawControlMessage, out var labelIndex);
            // An unknown message is traced and asserted against. If execution continues,
            // labelIndex stays 0 and the text is written at the start.
            if (!success)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetStringWriteIndexForMessage has no index for {0} in function {1}", dawControlMessage, Id);
                PriroraAssert.Assert(false);
            }

            return labelIndex;
        }
    }
}
