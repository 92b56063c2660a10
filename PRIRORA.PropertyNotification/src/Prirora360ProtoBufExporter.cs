/*
 * Describes, as a protobuf-net contract, the property message types exported when "360" is chosen,
 * and turns them into proto2 schema text. GetProto asks protobuf-net for the schema of this class,
 * which brings in the type of every member listed below. The base ProtoBufExporter then strips the
 * syntax line and runs the replacers in s_customStringReplacers over the text. The one replacer
 * here rewrites the default clause of each single-value enum property so it uses the enum's
 * ProtoEnum name rather than the C# member name. The properties are never assigned; only their
 * types and member numbers shape the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ProtoBuf;
using PRIRORA.CmdInterp;
using PRIRORA.CyrefenProperties;
using PRIRORA.UtilsLib;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;

namespace PRIRORA.PropertyNotification
{
    /// <summary>
    /// This is an implementation of the ProtoBufExporter for the 360 product...
    /// </summary>
    [ProtoContract()]
    class Prirora360ProtoBufExporter : ProtoBufExporter
    {
        /// <summary>
        /// Resolved once, when the type is first used; the file goes in the base log directory and
        /// is overwritten by each GenerateProtoFile call.
        /// </summary>
        private static string s_filename = System.IO.Path.Combine(SystemFilePaths.BaseLogFileDir, "PropertyTypes.proto");
        /// <summary>
        /// Written by the base class on its own line just after the syntax line, so every generated
        /// message falls in this package.
        /// </summary>
        private const string CyrefenPackageDeclaration = "package PRIRORA.CyrefenProperties;";

        /// <summary>
        /// Applied in array order by GenerateProtoString, each one receiving the previous one's
        /// output; the method group converts to the base class's StringReplacer delegate.
        /// </summary>
        private static readonly StringReplacer[] s_customStringReplacers =
        {
            ReplaceCyrefenPropertyDefaultEnumTypes
        };

        /// <summary>
        /// The base constructor asserts that both arrays are non-null, so a product with no package
        /// lines or replacers passes empty arrays.
        /// </summary>
        public Prirora360ProtoBufExporter() : base(s_filename, new[] { CyrefenPackageDeclaration }, s_customStringReplacers)
        {
        }

        protected override string GetProto()
        {
            // Proto2 is needed twice over: the base class removes exactly its own proto2 syntax
            // line from this text before writing it at the top of the file, and proto2 is the
            // syntax whose optional fields carry the [default = ...] clauses the replacer edits.
            return Serializer.GetProto<Prirora360ProtoBufExporter>(ProtoBuf.Meta.ProtoSyntax.Proto2);
        }

        /// <summary>
        /// Each ProtoMember number becomes a field number in the generated message, and the C++
        /// parsers built from this schema decode by those numbers, so changing an existing number
        /// changes what those parsers expect.
        /// </summary>
        [ProtoMember(1)]
        public CyrefenProperty<bool> CyrefenPropertyBoolean { get; }
        [ProtoMember(2)]
        public CyrefenProperty<int> CyrefenPropertyInt { get; }
        [ProtoMember(3)]
        public CyrefenProperty<float> CyrefenPropertyFloat { get; }
        [ProtoMember(4)]
        public CyrefenProperty<double> CyrefenPropertyDouble { get; }
        [ProtoMember(5)]
        public CyrefenProperty<string> CyrefenPropertyString { get; }
        /// <summary>
        /// Included as a plain type rather than wrapped in CyrefenProperty, so it appears in the schema
        /// as itself.
        /// </summary>
        [ProtoMember(6)]
        public ChannelStripMeterType ChannelStripMeterDataTypes { get; }
        [ProtoMember(7)]
        public CyrefenProperty<InputValidity> CyrefenPropertyInputValidity { get; }
        [ProtoMember(8)]
        public CyrefenProperty<OutputValidity> CyrefenPropertyOutputValidity { get; }
        [ProtoMember(9)]
        public CyrefenProperty<DisplayAs> CyrefenPropertyDisplayAs { get; }
        [ProtoMember(10)]
        public CyrefenProperty<UpdaterState> CyrefenPropertyUpdaterState { get; }
        [ProtoMember(11)]
        public CyrefenProperty<LedStatus> CyrefenPropertyLedStatus { get; }
        [ProtoMember(12)]
        public CyrefenProperty<TileType> CyrefenPropertyTileType { get; }
        /// <summary>
        /// Enum-array members put their element enum into the schema too, but defaults are
        /// rewritten only for enums that are the argument of a CyrefenProperty&lt;T&gt; member;
        /// every enum array in this class has a single-value partner of the same type.
        /// </summary>
        [ProtoMember(13)]
        public CyrefenPropertyEnumArray<DawType> CyrefenPropertyEnumArrayDawType { get; }
        [ProtoMember(14)]
        public CyrefenProperty<DawType> CyrefenPropertyDawType { get; }
        [ProtoMember(15)]
        public CyrefenPropertyEnumArray<ConfiguredDawInstance> CyrefenPropertyEnumArrayConfiguredDawInstance { get; }
        [ProtoMember(16)]
        public CyrefenProperty<ConfiguredDawInstance> CyrefenPropertyConfiguredDawInstance { get; }
        [ProtoMember(17)]
        public CyrefenProperty<LayerOption> CyrefenPropertyLayerOption { get; }
        [ProtoMember(18)]
        public CyrefenPropertyEnumArray<SoftKeyFunctionType> CyrefenPropertyEnumArraySoftKeyFunctionType { get; }
        [ProtoMember(19)]
        public CyrefenProperty<SoftKeyFunctionType> CyrefenPropertySoftKeyFunctionType { get; }
        [ProtoMember(20)]
        public CyrefenPropertyEnumArray<LayeringTarget> CyrefenPropertyEnumArrayLayeringTarget { get; }
        [ProtoMember(21)]
        public CyrefenProperty<LayeringTarget> CyrefenPropertyLayeringTarget { get; }
        [ProtoMember(22)]
        public CyrefenPropertyEnumArray<LayerOption> CyrefenPropertyEnumArrayLayerOption { get; }
        [ProtoMember(23)]
        public CyrefenPropertyEnumArray<UserKeyAssignment> CyrefenPropertyEnumArrayUserKeyAssignment { get; }
        [ProtoMember(24)]
        public CyrefenProperty<UserKeyAssignment> CyrefenPropertyUserKeyAssignment { get; }
        [ProtoMember(25)]
        public CyrefenPropertyEnumArray<SampleRate> CyrefenPropertyEnumArraySampleRate { get; }
        [ProtoMember(26)]
        public CyrefenProperty<SampleRate> CyrefenPropertySampleRate { get; }
        [ProtoMember(27)]
        public CyrefenPropertyEnumArray<SyncSource> CyrefenPropertyEnumArraySyncSource { get; }
        [ProtoMember(28)]
        public CyrefenProperty<SyncSource> CyrefenPropertySyncSource { get; }
        [ProtoMember(29)]
        public CyrefenPropertyEnumArray<LoopbackSource> CyrefenPropertyEnumArrayLoopbackSource { get; }
        [ProtoMember(30)]
        public CyrefenProperty<LoopbackSource> CyrefenPropertyLoopbackSource { get; }
        [ProtoMember(31)]
        public CyrefenProperty<AssignerRegularity> CyrefenPropertyAssignerRegularity { get; }
        [ProtoMember(32)]
        public CyrefenProperty<BusCompMeterType> CyrefenPropertyBusCompMeterType { get; }
        [ProtoMember(33)]
        public CyrefenPropertyEnumArray<HeadphoneGainMode> CyrefenPropertyEnumArrayHeadphoneGainMode { get; }
        [ProtoMember(34)]
        public CyrefenProperty<HeadphoneGainMode> CyrefenPropertyHeadphoneGainMode { get; }
        [ProtoMember(35)]
        public CyrefenProperty<GuiMeterGroup> CyrefenPropertyGuiMeterGroup { get; }
        /// <summary>
        /// Members 36 to 42 are not CyrefenProperty&lt;T&gt;, so the default rewrite never looks at
        /// them; they only add their own types to the schema.
        /// </summary>
        [ProtoMember(36)]
        public CyrefenPropertyIntArray CyrefenPropertyIntArray { get; }
        [ProtoMember(37)]
        public CyrefenPropertyStringArray CyrefenPropertyStringArray { get; }
        [ProtoMember(38)]
        public CyrefenKeyCommandArray CyrefenKeyCommandArray { get; }
        [ProtoMember(39)]
        public CyrefenPropertyClientCapabilities CyrefenPropertyClientCapabilities { get; }
        [ProtoMember(40)]
        public CyrefenPropertyConnectionAnnouncementData CyrefenPropertyConnectionAnnouncementData { get; }
        [ProtoMember(41)]
        public MeterValuesBatchData MeterValuesBatchData { get; }
        [ProtoMember(42)]
        public UdpMeterDataRequest UdpMeterDataRequest { get; }
        /// <summary>
        /// Number 43 has no array counterpart; the meter plugin settings at 44 to 58 are repeated
        /// as enum arrays at 59 to 73 in the same order.
        /// </summary>
        [ProtoMember(43)]
        public CyrefenProperty<MeterPluginDataType> CyrefenPropertyMeterPluginDataType { get; }
         [ProtoMember(44)]
        public CyrefenProperty<MeterPluginAnalogueMetersMode> CyrefenPropertyMeterPluginAnalogueMetersMode { get; }
        [ProtoMember(45)]
        public CyrefenProperty<MeterPluginAnalogueMetersVUOffset> CyrefenPropertyMeterPluginAnalogueMetersVUOffset { get; }
        [ProtoMember(46)]
        public CyrefenProperty<MeterPluginAnalogueMetersPeakHold> CyrefenPropertyMeterPluginAnalogueMetersPeakHold { get; }
        [ProtoMember(47)]
        public CyrefenProperty<MeterPluginAnalogueMetersDualFormat> CyrefenPropertyMeterPluginAnalogueMetersDualFormat { get; }
        [ProtoMember(48)]
        public CyrefenProperty<MeterPluginDigitalMetersPeakHold> CyrefenPropertyMeterPluginDigitalMetersPeakHold { get; }
        [ProtoMember(49)]
        public CyrefenProperty<MeterPluginDigitalMetersType> CyrefenPropertyMeterPluginDigitalMetersType { get; }
        [ProtoMember(50)]
        public CyrefenProperty<MeterPluginLissajousFadeTime> CyrefenPropertyMeterPluginLissajousFadeTime { get; }
        [ProtoMember(51)]
        public CyrefenProperty<MeterPluginRtaPeakHold> CyrefenPropertyMeterPluginRtaPeakHold { get; }
        [ProtoMember(52)]
        public CyrefenProperty<MeterPluginRtaSource> CyrefenPropertyMeterPluginRtaSource { get; }
        [ProtoMember(53)]
        public CyrefenProperty<MeterPluginRtaWeighting> CyrefenPropertyMeterPluginRtaWeighting { get; }
        [ProtoMember(54)]
        public CyrefenProperty<MeterPluginRtaAveraging> CyrefenPropertyMeterPluginRtaAveraging { get; }
        [ProtoMember(55)]
        public CyrefenProperty<MeterPluginRtaScaleTop> CyrefenPropertyMeterPluginRtaScaleTop { get; }
        [ProtoMember(56)]
        public CyrefenProperty<MeterPluginRtaScaleBottom> CyrefenPropertyMeterPluginRtaScaleBottom { get; }
        [ProtoMember(57)]
        public CyrefenProperty<MeterPluginRtaSelectedBand> CyrefenPropertyMeterPluginRtaSelectedBand { get; }
        [ProtoMember(58)]
        public CyrefenProperty<MeterPlugin360View> CyrefenPropertyMeterPlugin360View { get; }
        [ProtoMember(59)]
        public CyrefenPropertyEnumArray<MeterPluginAnalogueMetersMode> CyrefenPropertyEnumArrayMeterPluginAnalogueMetersMode { get; }
        [ProtoMember(60)]
        public CyrefenPropertyEnumArray<MeterPluginAnalogueMetersVUOffset> CyrefenPropertyEnumArrayMeterPluginAnalogueMetersVUOffset { get; }
        [ProtoMember(61)]
        public CyrefenPropertyEnumArray<MeterPluginAnalogueMetersPeakHold> CyrefenPropertyEnumArrayMeterPluginAnalogueMetersPeakHold { get; }
        [ProtoMember(62)]
        public CyrefenPropertyEnumArray<MeterPluginAnalogueMetersDualFormat> CyrefenPropertyEnumArrayMeterPluginAnalogueMetersDualFormat { get; }
        [ProtoMember(63)]
        public CyrefenPropertyEnumArray<MeterPluginDigitalMetersPeakHold> CyrefenPropertyEnumArrayMeterPluginDigitalMetersPeakHold { get; }
        [ProtoMember(64)]
        public CyrefenPropertyEnumArray<MeterPluginDigitalMetersType> CyrefenPropertyEnumArrayMeterPluginDigitalMetersType { get; }
        [ProtoMember(65)]
        public CyrefenPropertyEnumArray<MeterPluginLissajousFadeTime> CyrefenPropertyEnumArrayMeterPluginLissajousFadeTime { get; }
        [ProtoMember(66)]
        public CyrefenPropertyEnumArray<MeterPluginRtaPeakHold> CyrefenPropertyEnumArrayMeterPluginRtaPeakHold { get; }
        [ProtoMember(67)]
        public CyrefenPropertyEnumArray<MeterPluginRtaSource> CyrefenPropertyEnumArrayMeterPluginRtaSource { get; }
        [ProtoMember(68)]
        public CyrefenPropertyEnumArray<MeterPluginRtaWeighting> CyrefenPropertyEnumArrayMeterPluginRtaWeighting { get; }
        [ProtoMember(69)]
        public CyrefenPropertyEnumArray<MeterPluginRtaAveraging> CyrefenPropertyEnumArrayMeterPluginRtaAveraging { get; }
        [ProtoMember(70)]
        public CyrefenPropertyEnumArray<MeterPluginRtaScaleTop> CyrefenPropertyEnumArrayMeterPluginRtaScaleTop { get; }
        [ProtoMember(71)]
        public CyrefenPropertyEnumArray<MeterPluginRtaScaleBottom> CyrefenPropertyEnumArrayMeterPluginRtaScaleBottom { get; }
        [ProtoMember(72)]
        public CyrefenPropertyEnumArray<MeterPluginRtaSelectedBand> CyrefenPropertyEnumArrayMeterPluginRtaSelectedBand { get; }
        [ProtoMember(73)]
        public CyrefenPropertyEnumArray<MeterPlugin360View> CyrefenPropertyEnumArrayMeterPlugin360View { get; }
        [ProtoMember(74)]
        public CyrefenPropertyEnumArray<TileObjectDisplayMode> CyrefenPropertyEnumArrayTileObjectDisplayMode { get; }
        [ProtoMember(75)]
        public CyrefenProperty<TileObjectDisplayMode> CyrefenPropertyTileObjectDisplayMode { get; }
        [ProtoMember(76)]
        public CyrefenPropertyEnumArray<LedColourType> CyrefenPropertyEnumArrayLedColourType { get; }
        [ProtoMember(77)]
        public CyrefenProperty<LedColourType> CyrefenPropertyLedColourType { get; }
        [ProtoMember(78)]
        public CyrefenPropertyEnumArray<Plugin4kEEqColour> CyrefenPropertyEnumArrayPlugin4kEEqColour { get; }
        [ProtoMember(79)]
        public CyrefenProperty<Plugin4kEEqColour> CyrefenPropertyPlugin4kEEqColour { get; }
        [ProtoMember(80)]
        public CyrefenProperty<GlobalBrightnessType> CyrefenPropertyGlobalBrightnessType { get; }
        [ProtoMember(81)]
        public CyrefenPropertyEnumArray<GlobalBrightnessType> CyrefenPropertyEnumArrayGlobalBrightnessType { get; }
        [ProtoMember(82)]
        public CyrefenProperty<FaderSelDawChanRange> CyrefenPropertyFaderSelDawChanRange { get; }
        [ProtoMember(83)]
        public CyrefenPropertyEnumArray<FaderSelDawChanRange> CyrefenPropertyEnumArrayFaderSelDawChanRange { get; }
        [ProtoMember(84)]
        public CyrefenProperty<ChanStripsWidthMode> CyrefenPropertyChanStripsWidthMode { get; }
        [ProtoMember(85)]
        public CyrefenPropertyEnumArray<ChanStripsWidthMode> CyrefenPropertyEnumArrayChanStripsWidthMode { get; }

        /// <summary>
        /// Rewrites the schema text so the default clause of each CyrefenProperty&lt;T&gt; enum
        /// field names the enum's first value by its ProtoEnum name. For example, if enum E's first
        /// member A carries [ProtoEnum(Name = "E_A")], the text "optional E m_value = 1 [default =
        /// A];" becomes "optional E m_value = 1 [default = E_A];". Enums whose first member has no
        /// ProtoEnum attribute, and text that does not match exactly, are left as they are.
        /// </summary>
        private static string ReplaceCyrefenPropertyDefaultEnumTypes(string inputString)
        {
            // The public properties of this class, which are the ProtoMember members above.
            PropertyInfo[] properties = typeof(Prirora360ProtoBufExporter).GetProperties();

            HashSet<Type> cyrefenPropertyEnumGenericTypes = GetCyrefenPropertyEnumGenericTypes(properties);

            // Each enum is handled once, as a single Replace over the whole text.
            foreach (Type enumType in cyrefenPropertyEnumGenericTypes)
            {
                // GetEnumValues orders members by value (unsigned magnitude), so index 0 is the
                // lowest-valued member, the one whose default clause this method looks for; an
                // enum with no members would throw IndexOutOfRangeException here.
                object firstEnum = enumType.GetEnumValues().GetValue(0);
                string enumValueName = firstEnum.ToString();
                // The ProtoEnum attribute sits on the enum's field, so it is found by looking up
                // the field named after the value.
                var protoEnumAttribute = (ProtoEnumAttribute[])firstEnum.GetType()
                    .GetField(enumValueName)
                    .GetCustomAttributes(typeof(ProtoEnumAttribute), false);
                if (protoEnumAttribute.Length > 0)
                {
                    string replacementEnumValueName = protoEnumAttribute.First().Name;
                    // Must match the generated text character for character, including spacing and
                    // the m_value field at number 1; otherwise Replace finds nothing and the text
                    // passes through unchanged.
                    string stringToFind = "optional " + enumType.Name + " m_value = 1 [default = " + enumValueName + "];";
                    string replacementValue = "optional " + enumType.Name + " m_value = 1 [default = " + replacementEnumValueName + "];";
                    // Replace changes every occurrence, so each message holding this same field
                    // line is rewritten.
                    inputString = inputString.Replace(stringToFind, replacementValue);
                }
            }

            return inputString;
        }

        /// <summary>
        /// Collects only the enum arguments of CyrefenProperty&lt;T&gt;, so
        /// CyrefenPropertyEnumArray&lt;T&gt; defaults are never rewritten. The HashSet stops an enum
        /// that appears more than once from being processed twice.
        /// </summary>
        private static HashSet<Type> GetCyrefenPropertyEnumGenericTypes(PropertyInfo[] propertyInfoCollection)
        {
            var results = new HashSet<Type>();
            foreach (var property in propertyInfoCollection)
            {
                Type propertyType = property.PropertyType;
                // Matching on the generic name and the direct base type ignores subclasses and
                // types that derive from BaseCyrefenProperty indirectly.
                if (propertyType.BaseType == typeof(BaseCyrefenProperty) && propertyType.Name == "CyrefenProperty`1")
                {
                    // CyrefenProperty`1 has exactly one type argument, so First() is that
                    // argument.
                    var genericType = propertyType.GetGenericArguments().First();
                    if (genericType.IsEnum)
                    {
                        results.Add(genericType);
                    }
                }
            }
            // An empty set, when no such property exists, makes the replacer return its input
            // unchanged.
            return results;
        }
    }
}
