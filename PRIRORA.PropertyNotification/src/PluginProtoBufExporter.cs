/*
 * Builds a protobuf schema file for the plugin message types. The exporter class lists every type
 * as a numbered protobuf member, and GetProto asks protobuf-net for the proto2 text of that class.
 * Before that text is saved, a custom replacer rewrites enum default values into their prefixed
 * names. The constructor hands the output path, an empty extra-string list and the replacer to the
 * ProtoBufExporter base.
 */
using System;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.CyrefenProperties;

namespace PRIRORA.PropertyNotification
{
    /// <summary>
    /// The ProtoContract attribute lets protobuf-net's Serializer.GetProto describe this class.
    /// Each ProtoMember property then becomes a field of the generated message, and the type it
    /// names is pulled into the schema.
    /// </summary>
    [ProtoContract]
    internal class PluginProtoBufExporter : ProtoBufExporter
    {
        /// <summary>
        /// Rewrites the default options of the enum fields in the generated proto text. Names of
        /// protobuf enum values share the scope around their enum, so a bare default such as Off
        /// would clash between LedColourType and LedStatus. The prefixed form avoids that. Every
        /// call is an exact, case-sensitive String.Replace of a whole field line. Text that is not
        /// found is left as it is, so a change in spacing, field name or tag number makes a rewrite
        /// silently stop applying.
        /// </summary>
        private static string ProtoEnumNameAttributeStringReplacer(string inputString)
        {
            // The NotSet lines are rewritten in case the generator emits NotSet as the default.
            // The Off and Press lines below cover the defaults this program's enums actually
            // produce.
            inputString =
                inputString.Replace("LedColourType BaseColour = 4 [default = NotSet];",
                    "LedColourType BaseColour = 4[default = LedColourType_NotSet];");
            inputString =
                inputString.Replace("SwitchEventType m_switchValue = 1 [default = NotSet];",
                    "SwitchEventType m_switchValue = 1 [default = SwitchEventType_NotSet];");
            inputString = inputString.Replace("LedStatus m_ledStatus = 1 [default = NotSet];",
                "LedStatus m_ledStatus = 1 [default = LedStatus_NotSet];");
            // This program's LedColourType, SwitchEventType and LedStatus default to their zero
            // members Off and Press, whose names carry the prefix too.
            inputString = inputString.Replace("LedColourType BaseColour = 4 [default = Off];",
                "LedColourType BaseColour = 4 [default = LedColourType_Off];");
            // Worked example: "SwitchEventType m_switchValue = 1 [default = Press];" becomes
            // "SwitchEventType m_switchValue = 1 [default = SwitchEventType_Press];". Every
            // occurrence in the text is replaced, so one call covers all messages that declare
            // this exact field.
            inputString = inputString.Replace("SwitchEventType m_switchValue = 1 [default = Press];",
                "SwitchEventType m_switchValue = 1 [default = SwitchEventType_Press];");
            inputString = inputString.Replace("LedStatus m_ledStatus = 1 [default = Off];",
                "LedStatus m_ledStatus = 1 [default = LedStatus_Off];");
            
            // From here on the tag numbers in the search strings (31 to 53) must equal the
            // ProtoMember numbers of the matching properties below. Renumbering one property would
            // leave its default unrewritten.
            inputString = inputString.Replace(
                "Plugin4kBCompRatio Plugin4kBCompRatio = 31 [default = Ratio_Out];",
                "Plugin4kBCompRatio Plugin4kBCompRatio = 31 [default = Plugin4kBCompRatio_Ratio_Out];");
            inputString = inputString.Replace(
                "Plugin4kBCompRelease Plugin4kBCompRelease = 32 [default = Release_Ds];",
                "Plugin4kBCompRelease Plugin4kBCompRelease = 32 [default = Plugin4kBCompRelease_Release_Ds];");
            inputString = inputString.Replace(
                "Plugin4kBGateRelease Plugin4kBGateRelease = 33 [default = Release_0_1];",
                "Plugin4kBGateRelease Plugin4kBGateRelease = 33 [default = Plugin4kBGateRelease_Release_0_1];");
            inputString = inputString.Replace(
                "MeterPluginAnalogueMetersMode MeterPluginAnalogueMetersMode = 37 [default = VU];",
                "MeterPluginAnalogueMetersMode MeterPluginAnalogueMetersMode = 37 [default = MeterPluginAnalogueMetersMode_VU];");
            inputString = inputString.Replace(
                "MeterPluginAnalogueMetersVUOffset MeterPluginAnalogueMetersVUOffset = 38 [default = Minus4];",
                "MeterPluginAnalogueMetersVUOffset MeterPluginAnalogueMetersVUOffset = 38 [default = MeterPluginAnalogueMetersVUOffset_Minus4];");
            // The three PeakHold lines differ only in enum name and tag (39, 41, 44). Each one
            // therefore needs its own exact search string to get its own prefix.
            inputString = inputString.Replace(
                "MeterPluginAnalogueMetersPeakHold MeterPluginAnalogueMetersPeakHold = 39 [default = PeakHold_Off];",
                "MeterPluginAnalogueMetersPeakHold MeterPluginAnalogueMetersPeakHold = 39 [default = MeterPluginAnalogueMetersPeakHold_PeakHold_Off];");
            inputString = inputString.Replace(
                "MeterPluginAnalogueMetersDualFormat MeterPluginAnalogueMetersDualFormat = 40 [default = LR];",
                "MeterPluginAnalogueMetersDualFormat MeterPluginAnalogueMetersDualFormat = 40 [default = MeterPluginAnalogueMetersDualFormat_LR];");
            inputString = inputString.Replace(
                "MeterPluginDigitalMetersPeakHold MeterPluginDigitalMetersPeakHold = 41 [default = PeakHold_Off];",
                "MeterPluginDigitalMetersPeakHold MeterPluginDigitalMetersPeakHold = 41 [default = MeterPluginDigitalMetersPeakHold_PeakHold_Off];");
            inputString = inputString.Replace(
                "MeterPluginDigitalMetersType MeterPluginDigitalMetersType = 42 [default = DbNonLinear];",
                "MeterPluginDigitalMetersType MeterPluginDigitalMetersType = 42 [default = MeterPluginDigitalMetersType_DbNonLinear];");
            inputString = inputString.Replace(
                "MeterPluginLissajousFadeTime MeterPluginLissajousFadeTime = 43 [default = FadeTime_0s];",
                "MeterPluginLissajousFadeTime MeterPluginLissajousFadeTime = 43 [default = MeterPluginLissajousFadeTime_FadeTime_0s];");
            inputString = inputString.Replace(
                "MeterPluginRtaPeakHold MeterPluginRtaPeakHold = 44 [default = PeakHold_Off];",
                "MeterPluginRtaPeakHold MeterPluginRtaPeakHold = 44 [default = MeterPluginRtaPeakHold_PeakHold_Off];");
            inputString = inputString.Replace(
                "MeterPluginRtaSource MeterPluginRtaSource = 45 [default = LplusR];",
                "MeterPluginRtaSource MeterPluginRtaSource = 45 [default = MeterPluginRtaSource_LplusR];");
            inputString = inputString.Replace(
                "MeterPluginRtaWeighting MeterPluginRtaWeighting = 46 [default = None];",
                "MeterPluginRtaWeighting MeterPluginRtaWeighting = 46 [default = MeterPluginRtaWeighting_None];");
            inputString = inputString.Replace(
                "MeterPluginRtaAveraging MeterPluginRtaAveraging = 47 [default = RealTime];",
                "MeterPluginRtaAveraging MeterPluginRtaAveraging = 47 [default = MeterPluginRtaAveraging_RealTime];");
            inputString = inputString.Replace(
                "MeterPluginRtaScaleTop MeterPluginRtaScaleTop = 48 [default = ScaleTop_0dB];",
                "MeterPluginRtaScaleTop MeterPluginRtaScaleTop = 48 [default = MeterPluginRtaScaleTop_ScaleTop_0dB];");
            inputString = inputString.Replace(
                "MeterPluginRtaScaleBottom MeterPluginRtaScaleBottom = 49 [default = Minus10dB];",
                "MeterPluginRtaScaleBottom MeterPluginRtaScaleBottom = 49 [default = MeterPluginRtaScaleBottom_Minus10dB];");
            inputString = inputString.Replace(
                "MeterPluginRtaSelectedBand MeterPluginRtaSelectedBand = 50 [default = NoSelectedBand];",
                "MeterPluginRtaSelectedBand MeterPluginRtaSelectedBand = 50 [default = MeterPluginRtaSelectedBand_NoSelectedBand];");
            inputString = inputString.Replace(
                "MeterPlugin360View MeterPlugin360View = 51 [default = Overview];",
                "MeterPlugin360View MeterPlugin360View = 51 [default = MeterPlugin360View_Overview];");
            inputString = inputString.Replace(
                "Plugin4kEEqColour Plugin4kEEqColour = 52 [default = Brown];",
                "Plugin4kEEqColour Plugin4kEEqColour = 52 [default = Plugin4kEEqColour_Brown];");
            // This mapping does not follow the EnumName_Value pattern of the others. The
            // replacement text is written out in full, so it must be edited by hand if the enum's
            // value names change.
            inputString = inputString.Replace(
                "ChanStripsWidthMode ChanStripsWidthMode = 53 [default = Full];",
                "ChanStripsWidthMode ChanStripsWidthMode = 53 [default = ChanStrips_WidthFull];");
            // All rewrites have been applied in order on the same string, and the result is passed
            // back to the exporter.
            return inputString;

        }

        /// <summary>
        /// The schema file is named AssignerArgsTypes.proto and sits in the log file directory. The
        /// path is computed once, when the type is first used.
        /// </summary>
        private static string s_filename = System.IO.Path.Combine(TalbeVik.SystemFilePaths.BaseLogFileDir, "AssignerArgsTypes.proto");

        /// <summary>
        /// The replacer is wrapped in the base class's StringReplacer delegate so the exporter can
        /// apply it to the generated text. It is static so it already exists when the base
        /// constructor receives it.
        /// </summary>
        private static readonly ProtoBufExporter.StringReplacer[] s_customStringReplacers =
            new[] { new StringReplacer(ProtoEnumNameAttributeStringReplacer) };

        /// <summary>
        /// An empty array is passed as the base class's string list, so only the custom replacer is
        /// supplied.
        /// </summary>
        internal PluginProtoBufExporter() : base(s_filename, new string[0], s_customStringReplacers)
        {
        }
        
        /// <summary>
        /// These properties have no setters and are never assigned here. They exist so that each
        /// listed type and its field number appear in the generated schema.
        /// </summary>
        [ProtoMember(1)]
        public PluginPrepareEventArgs PluginPrepareEventArgs { get; }
        
        [ProtoMember(2)]
        public PluginSwitchValueEventArgs PluginSwitchValueEventArgs { get; }
        
        [ProtoMember(3)]
        public CyrefenPropertyConnectionAnnouncementData CyrefenPropertyConnectionAnnouncementData { get; }
        
        /// <summary>
        /// Tags 4 to 8 list closed generic CyrefenProperty types. Each type argument shown here
        /// gets its own message in the schema.
        /// </summary>
        [ProtoMember(4)]
        public CyrefenProperty<int> CyrefenPropertyInt { get; }
        
        [ProtoMember(5)]
        public CyrefenProperty<string> CyrefenPropertyString { get; }
        
        [ProtoMember(6)]
        public CyrefenProperty<bool> CyrefenPropertyBool { get; }
        
        [ProtoMember(7)]
        public CyrefenProperty<float> CyrefenPropertyFloat { get; }
        
        [ProtoMember(8)]
        public CyrefenProperty<double> CyrefenPropertyDouble { get; }
        
        [ProtoMember(9)]
        public PluginAssignerFunctionRequest PluginAssignerFunctionRequest { get; }

        [ProtoMember(10)]
        public PluginLedValueEventArgs PluginLedValueEventArgs { get; }

        [ProtoMember(11)]
        public PluginRealPrepareEventArgs PluginRealPrepareEventArgs { get; }

        [ProtoMember(12)]
        public PluginRealValueEventArgs PluginRealValueEventArgs { get; }

        [ProtoMember(13)]
        public PluginConfigMessage PluginConfigMessage { get; }

        [ProtoMember(14)]
        public PluginBusCompAttack PluginBusCompAttack { get; }

        [ProtoMember(15)]
        public PluginIntValueEventArgs PluginIntValueEventArgs { get; }

        [ProtoMember(16)]
        public PluginTextValueEventArgs PluginTextValueEventArgs { get; }

        [ProtoMember(17)]
        public PluginMeterDataMessage PluginMeterDataMessage { get; }

        [ProtoMember(18)]
        public ServerConfigMessage ServerConfigMessage { get; }

        [ProtoMember(19)]
        public PluginMeterDataReference PluginMeterDataReference { get; }

        [ProtoMember(20)]
        public PluginBusCompRelease PluginBusCompRelease { get; }
        
        [ProtoMember(21)]
        public PluginBusCompRatio PluginBusCompRatio { get; }
        
        [ProtoMember(22)]
        public BusCompMeterType BusCompMeterType { get; }
        
        [ProtoMember(23)]
        public ChannelStripMeterType ChannelStripMeterType { get; }
        
        [ProtoMember(24)]
        public ChannelStripRoutingType ChannelStripRoutingType { get; }
        
        [ProtoMember(25)]
        public PluginIntPrepareEventArgs PluginIntPrepareEventArgs { get; }
        
        [ProtoMember(26)]
        public PluginAutomationActionEventArgs PluginAutomationActionEventArgs { get;}
        
        [ProtoMember(27)]
        public PluginMeterConfigurationValueEventArgs PluginMeterConfigurationValueEventArgs { get;}
        
        [ProtoMember(28)]
        public PluginScrollPrepareEventArgs PluginScrollPrepareEventArgs { get; }
        
        [ProtoMember(29)]
        public PluginScrollValueEventArgs PluginScrollValueEventArgs { get; }
        
        [ProtoMember(30)]
        public PluginGestureValueEventArgs PluginGestureValueEventArgs { get; }
        
        /// <summary>
        /// Tags 31 to 33 and 37 to 53 are enum types whose defaults the replacer rewrites. Their
        /// numbers are repeated inside those search strings.
        /// </summary>
        [ProtoMember(31)]
        public Plugin4kBCompRatio Plugin4kBCompRatio { get; }
        
        [ProtoMember(32)]
        public Plugin4kBCompRelease Plugin4kBCompRelease { get; }
        
        [ProtoMember(33)]
        public Plugin4kBGateRelease Plugin4kBGateRelease { get; }
        
        [ProtoMember(34)]
        public MeterPluginDataType MeterPluginDataType { get; }
        
        [ProtoMember(35)]
        public PluginEQCurveDataValueEventArgs PluginCurveDataValueEventArgs { get; }
        
        [ProtoMember(36)]
        public PluginEQCurveDataPrepareEventArgs PluginCurveDataPrepareEventArgs { get; }
        
        [ProtoMember(37)]
        public MeterPluginAnalogueMetersMode MeterPluginAnalogueMetersMode { get; }
        
        [ProtoMember(38)]
        public MeterPluginAnalogueMetersVUOffset MeterPluginAnalogueMetersVUOffset { get; }
        
        [ProtoMember(39)]
        public MeterPluginAnalogueMetersPeakHold MeterPluginAnalogueMetersPeakHold { get; }
        
        [ProtoMember(40)]
        public MeterPluginAnalogueMetersDualFormat MeterPluginAnalogueMetersDualFormat { get; }
        
        [ProtoMember(41)]
        public MeterPluginDigitalMetersPeakHold MeterPluginDigitalMetersPeakHold { get; }
        
        [ProtoMember(42)]
        public MeterPluginDigitalMetersType MeterPluginDigitalMetersType { get; }
        
        [ProtoMember(43)]
        public MeterPluginLissajousFadeTime MeterPluginLissajousFadeTime { get; }

        [ProtoMember(44)]
        public MeterPluginRtaPeakHold MeterPluginRtaPeakHold { get; }
        
        [ProtoMember(45)]
        public MeterPluginRtaSource MeterPluginRtaSource { get; }
        
        [ProtoMember(46)]
        public MeterPluginRtaWeighting MeterPluginRtaWeighting { get; }
        
        [ProtoMember(47)]
        public MeterPluginRtaAveraging MeterPluginRtaAveraging { get; }
        
        [ProtoMember(48)]
        public MeterPluginRtaScaleTop MeterPluginRtaScaleTop { get; }
        
        [ProtoMember(49)]
        public MeterPluginRtaScaleBottom MeterPluginRtaScaleBottom { get; }
        
        [ProtoMember(50)]
        public MeterPluginRtaSelectedBand MeterPluginRtaSelectedBand { get; }
        
        [ProtoMember(51)]
        public MeterPlugin360View MeterPlugin360View { get; }
        
        [ProtoMember(52)]
        public Plugin4kEEqColour Plugin4kEEqColour { get; }
        
        /// <summary>
        /// Tag 53 is the highest one used. A new member would take the next free number and, if its
        /// enum has a default, would need a matching line in the replacer.
        /// </summary>
        [ProtoMember(53)]
        public ChanStripsWidthMode ChanStripsWidthMode { get; }

        /// <summary>
        /// Produces the raw schema text from the ProtoContract members above. The custom replacer
        /// is then applied to this output.
        /// </summary>
        protected override string GetProto()
        {
            // Proto2 syntax is requested because [default = ...] field options exist only in
            // proto2. The replacer's search strings match that form.
            return Serializer.GetProto<PluginProtoBufExporter>(ProtoBuf.Meta.ProtoSyntax.Proto2);
        }
    }
}
