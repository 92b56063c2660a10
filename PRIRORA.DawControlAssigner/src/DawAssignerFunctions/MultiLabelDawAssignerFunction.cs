/*
 * A label made of several equal-width segments, one per DAW message, written side by side into a
 * single label. The first message is the base class's main message, at offset 0. Each later
 * message gets offset i times the segment width and is registered as an extra receive-only
 * handler. For example, three messages of width 6 give a label of 18 characters with offsets 0, 6
 * and 12.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class MultiLabelDawAssignerFunction : LabelDawAssignerFunction
    {
        private readonly Dictionary<DawControlMessage, int> m_labelWriteIndices = new Dictionary<DawControlMessage, int>();

        public MultiLabelDawAssignerFunction
        (
            FunctionId functionId,
            string[] legends,
            IReadOnlyList<DawControlMessage> dawControlMessages,
            int individualLabelLength,
            DisplayAs displayAs = DisplayAs.Text
        ) : base(functionId, legends, dawControlMessages[0], individualLabelLength * dawControlMessages.Count, displayAs)
        {
            // Dictionary.Add throws on a repeated message. An empty message list already fails at
            // dawControlMessages[0] in the base call.
            m_labelWriteIndices.Add(dawControlMessages[0], 0);
            for (int i = 1; i < dawControlMessages.Count; i++)
            {
                var message = dawControlMessages[i];
                m_labelWriteIndices.Add(message, i * individualLabelLength);
                AddAdditionalMessageHandler(dawControlMessages[i], s_sendsToDaw, s_receivesFromDaw);
            }
        }

        protected override int GetStringWriteIndexForMessage(DawControlMessage dawControlMessage)
        {
            // An unknown message is logged and asserted. If execution continues, result holds 0
            // from TryGetValue, so the text is written at the start of the label.
            if (!m_labelWriteIndices.TryGetValue(dawControlMessage, out var result))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "GetStringWriteIndexForMessage has no index for {0} in function {1}", dawControlMessage, Id);
                PriroraAssert.Assert(false);
            }

            return result;
        }
    }
}
