/*
 * Declares the enumerations the program shares across its parts, and nothing else: there are no
 * methods, no shared state and no required call order. Every member has an explicit number, so
 * each meaning is tied to its integer, and a stored or encoded value keeps its meaning only while
 * that number stays the same. Some enums carry protobuf-net ProtoEnum names, which name members in
 * a generated schema, while protobuf encoding still carries the integer. Others carry
 * System.ComponentModel Description text for display. Several enums give one value a second name.
 */
using ProtoBuf;
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Each mode is one fixed integer from 0 to 2; default(AppNetworkMode) is Local, so a field
	/// that is never assigned reads as Local.
	/// </summary>
	public enum AppNetworkMode
	{
		Local = 0,
		Remote = 1,
		StandAlone = 2,
	}

	/// <summary>
	/// The numbers here differ from AssignerFunctionLocation even where the names match: FrontPanel
	/// is 3 here and 5 there. Converting between the two by casting the integer would pick the
	/// wrong member, so any mapping has to go by name or by an explicit table.
	/// </summary>
	public enum AssignerControlLocation
	{
		/// <summary>
		/// Zero is the default of the type, so an unassigned location reads as Unknown, not as
		/// Here.
		/// </summary>
		Unknown = 0,
		Here = 1,
		AudioServer = 2,
		FrontPanel = 3,
		OverviewScreen = 4,
		ControlSurface = 5,
		ChannelView1 = 6,
		ChannelView2 = 7,
		SetupMenu = 8,
		AutomationMenu = 9,
		EffectsMenu = 10,
		/// <summary>
		/// ControlSurface (5) is a separate member from the numbered surfaces ControlSurface0 to
		/// ControlSurface6, which take 11 to 17, so value minus 11 gives the surface index:
		/// ControlSurface3 is 14, and 14 − 11 = 3.
		/// </summary>
		ControlSurface0 = 11,
		ControlSurface1 = 12,
		ControlSurface2 = 13,
		ControlSurface3 = 14,
		ControlSurface4 = 15,
		ControlSurface5 = 16,
		ControlSurface6 = 17,
		FindMeterBridge = 18,
		CentreMeterBridgeScreen = 19,
		/// <summary>
		/// The twelve numbered screens are contiguous, so screen n has the value 19 + n:
		/// MeterBridgeScreen5 is 24. CentreMeterBridgeScreen (19) and FindMeterBridge (18) sit just
		/// before them and are not part of that run.
		/// </summary>
		MeterBridgeScreen1 = 20,
		MeterBridgeScreen2 = 21,
		MeterBridgeScreen3 = 22,
		MeterBridgeScreen4 = 23,
		MeterBridgeScreen5 = 24,
		MeterBridgeScreen6 = 25,
		MeterBridgeScreen7 = 26,
		MeterBridgeScreen8 = 27,
		MeterBridgeScreen9 = 28,
		MeterBridgeScreen10 = 29,
		MeterBridgeScreen11 = 30,
		MeterBridgeScreen12 = 31,
		ConnectionManager = 32,
		Control1 = 33,
	}

	/// <summary>
	/// This list shares many names with AssignerControlLocation but numbers them differently and
	/// adds server, screen and routing locations that have no counterpart there. Its numbered
	/// screens run from 27 to 38, so screen n is 26 + n, against 19 + n in the other enum.
	/// </summary>
	public enum AssignerFunctionLocation
	{
		Unknown = 0,
		Here = 1,
		AudioServer = 2,
		PreviewServer = 3,
		CurrentServer = 4,
		FrontPanel = 5,
		ControlSurface = 6,
		OverviewScreen = 7,
		SmallScreen = 8,
		MeterBridge = 9,
		TabletBridge = 10,
		DscopeManager = 11,
		ChannelView1 = 12,
		ChannelView2 = 13,
		SetupMenu = 14,
		EffectsMenu = 15,
		AutomationMenu = 16,
		UseFunctionAtControlLocation = 17,
		ControlSurface0 = 18,
		ControlSurface1 = 19,
		ControlSurface2 = 20,
		ControlSurface3 = 21,
		ControlSurface4 = 22,
		ControlSurface5 = 23,
		ControlSurface6 = 24,
		FindMeterBridge = 25,
		CentreMeterBridgeScreen = 26,
		MeterBridgeScreen1 = 27,
		MeterBridgeScreen2 = 28,
		MeterBridgeScreen3 = 29,
		MeterBridgeScreen4 = 30,
		MeterBridgeScreen5 = 31,
		MeterBridgeScreen6 = 32,
		MeterBridgeScreen7 = 33,
		MeterBridgeScreen8 = 34,
		MeterBridgeScreen9 = 35,
		MeterBridgeScreen10 = 36,
		MeterBridgeScreen11 = 37,
		MeterBridgeScreen12 = 38,
		ConnectionManager = 39,
		/// <summary>
		/// Local reuses the value 1, so Local and Here are equal and Enum.ToString may return
		/// either name for 1. Enum.GetValues lists the value twice.
		/// </summary>
		Local = Here,
		/// <summary>
		/// Client needs its explicit 40. Without it, the member after Local would take Local's
		/// value plus one, which is 2, the same value as AudioServer.
		/// </summary>
		Client = 40,
		Device = 41,
		LocationMaster = 42,
		AudioRoutingSCC = 43,
		AudioRoutingBackup = 44,
	}

	/// <summary>
	/// Every member from 0 to 154 is numbered in sequence with no gaps. Each ProtoEnum name repeats
	/// the enum name as a prefix. Protobuf enum value names share one scope per package, so the
	/// prefix keeps these names from clashing with same-named members of other enums, such as None
	/// or Layer.
	/// </summary>
	public enum AssignerRegularity
	{
		/// <summary>
		/// NotSet is 0, so a new instance, or an encoded field that carries no value, reads as
		/// NotSet.
		/// </summary>
		[ProtoEnum(Name = "AssignerRegularity_NotSet")] NotSet = 0,
		[ProtoEnum(Name = "AssignerRegularity_PerStrip")] PerStrip = 1,
		[ProtoEnum(Name = "AssignerRegularity_PerBay")] PerBay = 2,
		[ProtoEnum(Name = "AssignerRegularity_PerSurface")] PerSurface = 3,
		[ProtoEnum(Name = "AssignerRegularity_PerProxy")] PerProxy = 4,
		[ProtoEnum(Name = "AssignerRegularity_PerConsole")] PerConsole = 5,
		[ProtoEnum(Name = "AssignerRegularity_PerChan")] PerChan = 6,
		[ProtoEnum(Name = "AssignerRegularity_PerDspChan")] PerDspChan = 7,
		[ProtoEnum(Name = "AssignerRegularity_PerAux")] PerAux = 8,
		[ProtoEnum(Name = "AssignerRegularity_PerDspAux")] PerDspAux = 9,
		[ProtoEnum(Name = "AssignerRegularity_PerStem")] PerStem = 10,
		[ProtoEnum(Name = "AssignerRegularity_PerDspStem")] PerDspStem = 11,
		[ProtoEnum(Name = "AssignerRegularity_PerMaster")] PerMaster = 12,
		[ProtoEnum(Name = "AssignerRegularity_PerDspMaster")] PerDspMaster = 13,
		[ProtoEnum(Name = "AssignerRegularity_PerDryChan")] PerDryChan = 14,
		[ProtoEnum(Name = "AssignerRegularity_PerDspDryChan")] PerDspDryChan = 15,
		[ProtoEnum(Name = "AssignerRegularity_PerDryAux")] PerDryAux = 16,
		[ProtoEnum(Name = "AssignerRegularity_PerDspDryAux")] PerDspDryAux = 17,
		[ProtoEnum(Name = "AssignerRegularity_PerDryStem")] PerDryStem = 18,
		[ProtoEnum(Name = "AssignerRegularity_PerDspDryStem")] PerDspDryStem = 19,
		[ProtoEnum(Name = "AssignerRegularity_PerDryMaster")] PerDryMaster = 20,
		[ProtoEnum(Name = "AssignerRegularity_PerDspDryMaster")] PerDspDryMaster = 21,
		[ProtoEnum(Name = "AssignerRegularity_PerAutomatic")] PerAutomatic = 22,
		[ProtoEnum(Name = "AssignerRegularity_PerAssigner")] PerAssigner = 23,
		[ProtoEnum(Name = "AssignerRegularity_PerRackObject")] PerRackObject = 24,
		[ProtoEnum(Name = "AssignerRegularity_PerDspRackObject")] PerDspRackObject = 25,
		[ProtoEnum(Name = "AssignerRegularity_PerRack")] PerRack = 26,
		[ProtoEnum(Name = "AssignerRegularity_PerRackSlot")] PerRackSlot = 27,
		[ProtoEnum(Name = "AssignerRegularity_PerSlaveRackMeter")] PerSlaveRackMeter = 28,
		[ProtoEnum(Name = "AssignerRegularity_PerMuteGroup")] PerMuteGroup = 29,
		[ProtoEnum(Name = "AssignerRegularity_PerVca")] PerVca = 30,
		[ProtoEnum(Name = "AssignerRegularity_PerTalkbackChan")] PerTalkbackChan = 31,
		[ProtoEnum(Name = "AssignerRegularity_PerDspTalkbackChan")] PerDspTalkbackChan = 32,
		[ProtoEnum(Name = "AssignerRegularity_PerLayer")] PerLayer = 33,
		[ProtoEnum(Name = "AssignerRegularity_PerBank")] PerBank = 34,
		[ProtoEnum(Name = "AssignerRegularity_PerSoloBus")] PerSoloBus = 35,
		[ProtoEnum(Name = "AssignerRegularity_PerSoloChan")] PerSoloChan = 36,
		[ProtoEnum(Name = "AssignerRegularity_PerDspSoloChan")] PerDspSoloChan = 37,
		[ProtoEnum(Name = "AssignerRegularity_PerMatrixChan")] PerMatrixChan = 38,
		[ProtoEnum(Name = "AssignerRegularity_PerDspMatrixChan")] PerDspMatrixChan = 39,
		[ProtoEnum(Name = "AssignerRegularity_PerMatrix")] PerMatrix = 40,
		[ProtoEnum(Name = "AssignerRegularity_PerMadiCard")] PerMadiCard = 41,
		[ProtoEnum(Name = "AssignerRegularity_PerBlacklightCard")] PerBlacklightCard = 42,
		[ProtoEnum(Name = "AssignerRegularity_PerEffectsLoop")] PerEffectsLoop = 43,
		[ProtoEnum(Name = "AssignerRegularity_PerInternalIO")] PerInternalIO = 44,
		[ProtoEnum(Name = "AssignerRegularity_PerRehearsalSlot")] PerRehearsalSlot = 45,
		[ProtoEnum(Name = "AssignerRegularity_PerAutomationCue")] PerAutomationCue = 46,
		[ProtoEnum(Name = "AssignerRegularity_PerRemoteIODevice")] PerRemoteIODevice = 47,
		[ProtoEnum(Name = "AssignerRegularity_PerNetworkIOCard")] PerNetworkIOCard = 48,
		[ProtoEnum(Name = "AssignerRegularity_PerTrackBus")] PerTrackBus = 49,
		[ProtoEnum(Name = "AssignerRegularity_PerDspTrackBus")] PerDspTrackBus = 50,
		[ProtoEnum(Name = "AssignerRegularity_PerMixMinus")] PerMixMinus = 51,
		[ProtoEnum(Name = "AssignerRegularity_PerDspMixMinus")] PerDspMixMinus = 52,
		[ProtoEnum(Name = "AssignerRegularity_PerAutoMixGroup")] PerAutoMixGroup = 53,
		[ProtoEnum(Name = "AssignerRegularity_PerAflBus")] PerAflBus = 54,
		[ProtoEnum(Name = "AssignerRegularity_PerDspAflBus")] PerDspAflBus = 55,
		[ProtoEnum(Name = "AssignerRegularity_PerPflBus")] PerPflBus = 56,
		[ProtoEnum(Name = "AssignerRegularity_PerDspPflBus")] PerDspPflBus = 57,
		[ProtoEnum(Name = "AssignerRegularity_PerToneBus")] PerToneBus = 58,
		[ProtoEnum(Name = "AssignerRegularity_PerDspToneBus")] PerDspToneBus = 59,
		[ProtoEnum(Name = "AssignerRegularity_PerIdentBus")] PerIdentBus = 60,
		[ProtoEnum(Name = "AssignerRegularity_PerDspIdentBus")] PerDspIdentBus = 61,
		[ProtoEnum(Name = "AssignerRegularity_PerStudioMonitor")] PerStudioMonitor = 62,
		[ProtoEnum(Name = "AssignerRegularity_PerMonitorSection")] PerMonitorSection = 63,
		[ProtoEnum(Name = "AssignerRegularity_PerEvent")] PerEvent = 64,
		[ProtoEnum(Name = "AssignerRegularity_PerScreen")] PerScreen = 65,
		[ProtoEnum(Name = "AssignerRegularity_PerKvmCard")] PerKvmCard = 66,
		[ProtoEnum(Name = "AssignerRegularity_PerMeterBridgeSlot")] PerMeterBridgeSlot = 67,
		[ProtoEnum(Name = "AssignerRegularity_PerControllerChan")] PerControllerChan = 68,
		[ProtoEnum(Name = "AssignerRegularity_PerControllerMaster")] PerControllerMaster = 69,
		[ProtoEnum(Name = "AssignerRegularity_PerLocalAutomatedSurface")] PerLocalAutomatedSurface = 70,
		[ProtoEnum(Name = "AssignerRegularity_PerRemoteAutomatedSurface")] PerRemoteAutomatedSurface = 71,
		[ProtoEnum(Name = "AssignerRegularity_PerTacoBank")] PerTacoBank = 72,
		[ProtoEnum(Name = "AssignerRegularity_PerControlledDaw")] PerControlledDaw = 73,
		[ProtoEnum(Name = "AssignerRegularity_PerDawControlMidiPort")] PerDawControlMidiPort = 74,
		[ProtoEnum(Name = "AssignerRegularity_PerDawChan")] PerDawChan = 75,
		[ProtoEnum(Name = "AssignerRegularity_PerMeterBridgeScreen")] PerMeterBridgeScreen = 76,
		[ProtoEnum(Name = "AssignerRegularity_PerChannelView")] PerChannelView = 77,
		[ProtoEnum(Name = "AssignerRegularity_PerIpMidiPort")] PerIpMidiPort = 78,
		[ProtoEnum(Name = "AssignerRegularity_PerSignalSwitcher")] PerSignalSwitcher = 79,
		[ProtoEnum(Name = "AssignerRegularity_PerTalkbackGroup")] PerTalkbackGroup = 80,
		[ProtoEnum(Name = "AssignerRegularity_PerOscDevice")] PerOscDevice = 81,
		/// <summary>
		/// The member stays in place with value 82, so stored or encoded data holding 82 still maps
		/// to a name. Giving 82 to a new member would make such data read as that new meaning.
		/// </summary>
		[System.Obsolete("Not in use anymore")]
		[ProtoEnum(Name = "AssignerRegularity_PerEvratixPlugin")] PerEvratixPlugin = 82,
		[ProtoEnum(Name = "AssignerRegularity_PerOscControlPath")] PerOscControlPath = 83,
		[ProtoEnum(Name = "AssignerRegularity_PerDawLayer")] PerDawLayer = 84,
		[ProtoEnum(Name = "AssignerRegularity_PerNucleusXTile")] PerNucleusXTile = 85,
		[ProtoEnum(Name = "AssignerRegularity_PerSoftKey")] PerSoftKey = 86,
		[ProtoEnum(Name = "AssignerRegularity_PerSoftKeyBank")] PerSoftKeyBank = 87,
		[ProtoEnum(Name = "AssignerRegularity_PerPluginControllerTile")] PerPluginControllerTile = 88,
		[ProtoEnum(Name = "AssignerRegularity_PerNativeChannelStripPlugin")] PerNativeChannelStripPlugin = 89,
		[ProtoEnum(Name = "AssignerRegularity_PerNativeBusCompPlugin")] PerNativeBusCompPlugin = 90,
		[ProtoEnum(Name = "AssignerRegularity_PerPluginMixerChannelStripSlot")] PerPluginMixerChannelStripSlot = 91,
		[ProtoEnum(Name = "AssignerRegularity_PerPluginMixerBusCompSlot")] PerPluginMixerBusCompSlot = 92,
		[ProtoEnum(Name = "AssignerRegularity_PerPluginMixerBusCompThumbnailSlot")] PerPluginMixerBusCompThumbnailSlot = 93,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora12Unit")] PerPrirora12Unit = 94,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora12AnalogueInput")] PerPrirora12AnalogueInput = 95,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora12DigitalInput")] PerPrirora12DigitalInput = 96,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora12PlaybackReturn")] PerPrirora12PlaybackReturn = 97,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora12TalkbackChan")] PerPrirora12TalkbackChan = 98,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora12MonitorOut")] PerPrirora12MonitorOut = 99,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora12LineOut")] PerPrirora12LineOut = 100,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora12HeadphoneOut")] PerPrirora12HeadphoneOut = 101,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora12AflBus")] PerPrirora12AflBus = 102,
		[ProtoEnum(Name = "AssignerRegularity_PerUf1Tile")] PerUf1Tile = 103,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora4kBChannelStripPlugin")] PerPrirora4kBChannelStripPlugin = 104,
		[ProtoEnum(Name = "AssignerRegularity_PerPriroraMeterPlugin")] PerPriroraMeterPlugin = 105,
		[ProtoEnum(Name = "AssignerRegularity_PerPluginMixerMeterPluginSlot")] PerPluginMixerMeterPluginSlot = 106,
		[ProtoEnum(Name = "AssignerRegularity_PerUf1Layer")] PerUf1Layer = 107,
		[ProtoEnum(Name = "AssignerRegularity_PerUf8Layer")] PerUf8Layer = 108,
		[ProtoEnum(Name = "AssignerRegularity_PerUf1Strip")] PerUf1Strip = 109,
		[ProtoEnum(Name = "AssignerRegularity_PerUf8Strip")] PerUf8Strip = 110,
		[ProtoEnum(Name = "AssignerRegularity_PerProcessingChan")] PerProcessingChan = 111,
		[ProtoEnum(Name = "AssignerRegularity_PerProcessingRack")] PerProcessingRack = 112,
		[ProtoEnum(Name = "AssignerRegularity_PerPrirora4kEChannelStripPlugin")] PerPrirora4kEChannelStripPlugin = 113,
		[ProtoEnum(Name = "AssignerRegularity_PerProcessingAux")] PerProcessingAux = 114,
		[ProtoEnum(Name = "AssignerRegularity_PerProcessingTrackBus")] PerProcessingTrackBus = 115,
		[ProtoEnum(Name = "AssignerRegularity_PerReturn")] PerReturn = 116,
		[ProtoEnum(Name = "AssignerRegularity_PerProcessingReturn")] PerProcessingReturn = 117,
		/// <summary>
		/// From All onward the values still continue the single sequence, so code that treats every
		/// value above some number as a Per… category would also take in these members.
		/// </summary>
		[ProtoEnum(Name = "AssignerRegularity_All")] All = 118,
		[ProtoEnum(Name = "AssignerRegularity_Back")] Back = 119,
		[ProtoEnum(Name = "AssignerRegularity_Continuous")] Continuous = 120,
		[ProtoEnum(Name = "AssignerRegularity_Control")] Control = 121,
		[ProtoEnum(Name = "AssignerRegularity_DAW_PidsLightons")] DAW_PidsLightons = 122,
		[ProtoEnum(Name = "AssignerRegularity_DAW_SwitchEventsLeds")] DAW_SwitchEventsLeds = 123,
		[ProtoEnum(Name = "AssignerRegularity_Daw")] Daw = 124,
		[ProtoEnum(Name = "AssignerRegularity_DawPortChan")] DawPortChan = 125,
		[ProtoEnum(Name = "AssignerRegularity_DawPortNumber")] DawPortNumber = 126,
		[ProtoEnum(Name = "AssignerRegularity_DawPort_Outs")] DawPort_Outs = 127,
		[ProtoEnum(Name = "AssignerRegularity_DawPort_Strips")] DawPort_Strips = 128,
		[ProtoEnum(Name = "AssignerRegularity_DurationMeter")] DurationMeter = 129,
		[ProtoEnum(Name = "AssignerRegularity_EveryFrameSometimes")] EveryFrameSometimes = 130,
		[ProtoEnum(Name = "AssignerRegularity_Global")] Global = 131,
		[ProtoEnum(Name = "AssignerRegularity_HuiEncoderLedExtraColour")] HuiEncoderLedExtraColour = 132,
		[ProtoEnum(Name = "AssignerRegularity_Interpreted")] Interpreted = 133,
		[ProtoEnum(Name = "AssignerRegularity_KnobBoard")] KnobBoard = 134,
		[ProtoEnum(Name = "AssignerRegularity_Layer")] Layer = 135,
		[ProtoEnum(Name = "AssignerRegularity_LowLatency")] LowLatency = 136,
		[ProtoEnum(Name = "AssignerRegularity_Nucleus")] Nucleus = 137,
		[ProtoEnum(Name = "AssignerRegularity_NucleusX")] NucleusX = 138,
		[ProtoEnum(Name = "AssignerRegularity_OnChange")] OnChange = 139,
		[ProtoEnum(Name = "AssignerRegularity_Permanent")] Permanent = 140,
		[ProtoEnum(Name = "AssignerRegularity_Private")] Private = 141,
		[ProtoEnum(Name = "AssignerRegularity_RealEvent")] RealEvent = 142,
		[ProtoEnum(Name = "AssignerRegularity_Regular3")] Regular3 = 143,
		[ProtoEnum(Name = "AssignerRegularity_Singular")] Singular = 144,
		[ProtoEnum(Name = "AssignerRegularity_Sometimes")] Sometimes = 145,
		[ProtoEnum(Name = "AssignerRegularity_Special")] Special = 146,
		[ProtoEnum(Name = "AssignerRegularity_StripNucleus")] StripNucleus = 147,
		[ProtoEnum(Name = "AssignerRegularity_StripWidgetBase")] StripWidgetBase = 148,
		[ProtoEnum(Name = "AssignerRegularity_SystemLevel")] SystemLevel = 149,
		[ProtoEnum(Name = "AssignerRegularity_SystemWide")] SystemWide = 150,
		[ProtoEnum(Name = "AssignerRegularity_Tile")] Tile = 151,
		[ProtoEnum(Name = "AssignerRegularity_UdpMidi")] UdpMidi = 152,
		[ProtoEnum(Name = "AssignerRegularity_UltraPro")] UltraPro = 153,
		/// <summary>
		/// A new member must take 155 or higher. Reusing any lower number changes what
		/// already-encoded values mean.
		/// </summary>
		[ProtoEnum(Name = "AssignerRegularity_VirtualMidiPort")] VirtualMidiPort = 154,
	}

	/// <summary>
	/// The members keep their numbers 0 to 4 so that an old integer still maps to a name when it is
	/// read back, even though nothing new should write them.
	/// </summary>
	[System.Obsolete("This is no longer used but might exist in old showfiles.")]
	public enum AssignerTxStatus
	{
		Unknown = 0,
		Batched = 1,
		FailedToBatch = 2,
		BatchTxOk = 3,
		BatchTxFailed = 4,
	}

	/// <summary>
	/// The value equals the pack number: Pack3 is 3. None at 0 is the default for an unset field.
	/// </summary>
	public enum AudioProcessingPack
	{
		[Description("None")]
		None = 0,
		[Description("P1")]
		Pack1 = 1,
		[Description("P2")]
		Pack2 = 2,
		[Description("P3")]
		Pack3 = 3,
		[Description("P4")]
		Pack4 = 4,
		[Description("P5")]
		Pack5 = 5
	}

	/// <summary>
	/// Invalid at 0 is what an unassigned block reads as. Each Description repeats its member name,
	/// so display text and name stay in step.
	/// </summary>
	public enum AutoBlock
	{
		[Description("Invalid")]
		Invalid = 0,
		[Description("Input")]
		Input = 1,
		[Description("EQ")]
		EQ = 2,
		[Description("Dynamics")]
		Dynamics = 3,
		[Description("Delay")]
		Delay = 4,
		[Description("Fader")]
		Fader = 5,
		[Description("Aux")]
		Aux = 6,
		[Description("Bus")]
		Bus = 7,
		[Description("Pan")]
		Pan = 8
	}

	/// <summary>
	/// Invalid is the zero default. Several Description strings insert spaces that the member names
	/// lack, such as "Mix End" for MixEnd, so code that parses display text back needs the
	/// attribute, not the name.
	/// </summary>
	public enum AutomationMode
	{
		[Description("Invalid")]
		Invalid = 0,
		[Description("Mix End")]
		MixEnd = 1,
		[Description("Snap")]
		Snap = 2,
		[Description("Rollback")]
		Rollback = 3,
		[Description("Mix Fill")]
		MixFill = 4,
		[Description("Section Fill")]
		SectionFill = 5,
		[Description("Safe")]
		Safe = 6
	}

	/// <summary>
	/// Simple is 0, so an unset recall mode reads as Simple.
	/// </summary>
	public enum AutomationSceneRecallMode
	{
		Simple = 0,
		RolledUp = 1,
	}

	/// <summary>
	/// The last two shapes differ only in direction, as their names run SwLR against SwRL. The
	/// Descriptions repeat the names exactly.
	/// </summary>
	public enum AutoPanLfoShape
	{
		[Description("Sin")]
		Sin = 0,
		[Description("Tri")]
		Tri = 1,
		[Description("SwLR")]
		SwLR = 2,
		[Description("SwRL")]
		SwRL = 3
	}

	/// <summary>
	/// Values 1 to 61 run without gaps, and NotSet at 0 is the default.
	/// </summary>
	public enum AutoSection
	{
		NotSet = 0,
		Test = 1,
		Format = 2,
		InputRoute = 3,
		Input = 4,
		Labels = 5,
		Delay = 6,
		Filter = 7,
		AllPassFilter = 8,
		EQ = 9,
		Compressor = 10,
		Gate = 11,
		Inserts = 12,
		Sends = 13,
		AuxSends = 14,
		Fader = 15,
		Mute = 16,
		Panning = 17,
		VcaGrouping = 18,
		BusRouting = 19,
		Output = 20,
		OutputRouting = 21,
		Layers = 22,
		FxParams = 23,
		GpioSettings = 24,
		Metering = 25,
		ProcessingOrder = 26,
		MuteGroup = 27,
		BusSettings = 28,
		Solo = 29,
		Matrix = 30,
		FxType = 31,
		DisplaySettings = 32,
		DspMasterBusRouting = 33,
		DspStemBusRouting = 34,
		DspAuxBusRouting = 35,
		DryMasterBusRouting = 36,
		DryStemBusRouting = 37,
		DryAuxBusRouting = 38,
		PathMute = 39,
		Dynamics1 = 40,
		Dynamics2 = 41,
		TrackBusRouting = 42,
		MixMinusBusRouting = 43,
		AutoMix = 44,
		Afv = 45,
		Fader2 = 46,
		FaderRemote = 47,
		PathLive = 48,
		DawControl = 49,
		DynamicAutomation = 50,
		SignalSwitcher = 51,
		Talkback = 52,
		BackfeedControl = 53,
		FftOverlay = 54,
		Osc = 55,
		PathEvents = 56,
		FxParamsShowfileSceneOnly = 57,
		UserKeyAssignments = 58,
		Monitor = 59,
		AudioConfiguration = 60,
		/// <summary>
		/// Ignore is the highest numbered member, so a new section placed after it must take 62 or
		/// more.
		/// </summary>
		Ignore = 61,
		/// <summary>
		/// Unknown equals NotSet (0), so a test against either name matches the same values, and
		/// ToString of 0 may give either name.
		/// </summary>
		Unknown = NotSet,
	}

	/// <summary>
	/// SimplePercussive is 0 and so is the default signal type.
	/// </summary>
	public enum AutoBpmSignalType
	{
		SimplePercussive = 0,
		Complex = 1,
	}

	/// <summary>
	/// The underlying type is byte, so each colour fits in a single byte and a value above 255
	/// cannot be stored. Casting an int such as 256 to this type keeps only the low byte and gives
	/// Off.
	/// </summary>
	public enum BacklightColour : byte
	{
		Off = 0,
		White = 1,
		Red = 2,
		Green = 3,
		Blue = 4,
		Cyan = 5,
		Magenta = 6,
		Yellow = 7,
		Orange = 8,
		Purple = 9,
		LightGreen = 10,
		Pink = 11,
		LightBlue = 12,
		Black = 13,
		DirtyWhite = 14,
		DodgerBlue = 15,
		AppleGreen = 16,
		DarkSeaGreen = 17,
		GreenishYellow = 18,
	}

	/// <summary>
	/// How a bar shows a value. Pinpoint is SingleDot.
	/// </summary>
	public enum BarValueDisplayMode
	{
		Off = 0,
		SingleDot = 1,
		BarFromCentre = 2,
		BarFromLeft = 3,
		BarFromRight = 4,
		SpreadFromCentre = 5,
		InvertibleSpreadFromCentre = 6,
		Bitfield = 7,
		Value = 8,
		/// <summary>
		/// Because both names share 1, Enum.ToString(SingleDot) may come back as "Pinpoint", and
		/// Enum.Parse accepts either name.
		/// </summary>
		Pinpoint = SingleDot
	}

	/// <summary>
	/// The value is a position in the list and not the speaker count: ThreeDimRegular6 is 4, and
	/// its Description gives the count of 6.
	/// </summary>
	public enum AmbisonicsBinauralVirtualSpeakerArray
	{
		[Description("Horizontal 4")]
		TwoDimRegular4 = 0,
		[Description("Horizontal 8")]
		TwoDimRegular8 = 1,
		[Description("Horizontal 12")]
		TwoDimRegular12 = 2,
		[Description("Horizontal 24")]
		TwoDimRegular24 = 3,
		[Description("3D 6 (Octahedron)")]
		ThreeDimRegular6 = 4,
		[Description("3D 8 (Cube)")]
		ThreeDimRegular8 = 5,
		[Description("3D 12 (Icosahedron)")]
		ThreeDimRegular12 = 6
	}

	/// <summary>
	/// The FurseMalham member here has the Description "FuMa", the same text as
	/// AmbisonicsNormalisation.FurseMalham. Display text alone therefore does not say which enum a
	/// value came from.
	/// </summary>
	public enum AmbisonicsComponentOrdering
	{
		[Description("FuMa")]
		FurseMalham = 0,
		[Description("ACN")]
		AmbisonicChannelNumber = 1
	}

	/// <summary>
	/// DualBand is 0 and is therefore the default decoder mode.
	/// </summary>
	public enum AmbisonicsDecoderMode
	{
		[Description("Dual-Band")]
		DualBand = 0,
		[Description("In-Phase")]
		InPhase = 1
	}

	/// <summary>
	/// The value is a list position from 0 to 7. The speaker layout is only in the Description:
	/// Standard514 is 4 and shows as "5.1.4".
	/// </summary>
	public enum AmbisonicsDecoderMultiSpeakerFormat
	{
		[Description("4.0")]
		Standard40 = 0,
		[Description("4.0.4")]
		Standard404 = 1,
		[Description("5.1")]
		Standard51 = 2,
		[Description("5.1.2")]
		Standard512 = 3,
		[Description("5.1.4")]
		Standard514 = 4,
		[Description("7.1")]
		Standard71 = 5,
		[Description("7.1.2")]
		Standard712 = 6,
		[Description("7.1.4")]
		Standard714 = 7
	}

	/// <summary>
	/// MultiSpeaker is the zero default.
	/// </summary>
	public enum AmbisonicsDecoderOutputTarget
	{
		[Description("Multi-Speaker")]
		MultiSpeaker = 0,
		[Description("Binaural")]
		Binaural = 1,
		[Description("Crosstalk Cancelled")]
		CrosstalkCancelled = 2
	}

	public enum AmbisonicsDecoderSpeakerPairWidth
	{
		[Description("Normal")]
		Normal = 0,
		[Description("Narrow")]
		Narrow = 1,
		[Description("Wide")]
		Wide = 2
	}

	public enum AmbisonicsMultiSpeakerDecoderType
	{
		[Description("Emigrator")]
		Emigrator = 0,
		[Description("Decopro")]
		Decopro = 1,
		[Description("Wigware")]
		Wigware = 2
	}

	public enum AmbisonicsNormalisation
	{
		[Description("FuMa")]
		FurseMalham = 0,
		[Description("N3D")]
		Normalised3D = 1,
		[Description("SN3D")]
		SemiNormalised3D = 2
	}

	/// <summary>
	/// The value is one less than the order: Second is 1 and shows as "2nd", so the order number is
	/// (int)value + 1.
	/// </summary>
	public enum AmbisonicsOrder
	{
		[Description("1st")]
		First = 0,
		[Description("2nd")]
		Second = 1
	}

	/// <summary>
	/// The frequency can be derived from the value as 400 + 100 × value Hz: Centre600Hz is 2, and
	/// 400 + 200 = 600. This holds for all four members.
	/// </summary>
	public enum AmbisonicsRegularArrayShelfFreq
	{
		[Description("400Hz")]
		Centre400Hz = 0,
		[Description("500Hz")]
		Centre500Hz = 1,
		[Description("600Hz")]
		Centre600Hz = 2,
		[Description("700Hz")]
		Centre700Hz = 3
	}

	/// <summary>
	/// Two members map to the Description prefix "A" and two to "B", but the value itself does not
	/// separate the A and B groups other than by position: 0 and 1 against 2 and 3.
	/// </summary>
	public enum AmbisonicsTranscoderInputFormat
	{
		[Description("Sennheiser AMBEO")]
		AFormatSennAmbeo = 0,
		[Description("A - Type 2")]
		AFormatSfieldSps200 = 1,
		[Description("B - FuMa")]
		BFormatFuMa = 2,
		[Description("B - AmbiX")]
		BFormatAmbiX = 3
	}

	/// <summary>
	/// Mic is 0, so an unset input reads as Mic.
	/// </summary>
	public enum AnalogueInputMode
	{
		[Description("Mic")]
		Mic = 0,
		[Description("Line")]
		Line = 1
	}

	/// <summary>
	/// The value is the filter order minus two: Four is 2, and 2 + 2 = 4. Casting to int gives the
	/// list position, not the order.
	/// </summary>
	public enum BassManagementFilterOrder
	{
		Two = 0,
		Three = 1,
		Four = 2
	}

	/// <summary>
	/// The value is a list position, not a ratio: Six is 5 and shows as "6:1". Blitz at 9 has no
	/// numeric ratio in its text, so any arithmetic on ratios must map members explicitly.
	/// </summary>
	public enum BlitzerNominalRatio
	{
		[Description("1:1")]
		One = 0,
		[Description("1.5:1")]
		OneFive = 1,
		[Description("2:1")]
		Two = 2,
		[Description("3:1")]
		Three = 3,
		[Description("4:1")]
		Four = 4,
		[Description("6:1")]
		Six = 5,
		[Description("8:1")]
		Eight = 6,
		[Description("10:1")]
		Ten = 7,
		[Description("20:1")]
		Twenty = 8,
		[Description("BLITZ!")]
		Blitz = 9
	}

	/// <summary>
	/// LeftPane is 0, the default pane.
	/// </summary>
	public enum BrowserPaneType
	{
		LeftPane = 0,
		RightPane = 1
	}

	/// <summary>
	/// The value is an index into six attack times in rising order: TenMs is 4. No formula in the
	/// enum turns the index into milliseconds.
	/// </summary>
	public enum BusCompAttack
	{
		PointOneMs = 0,
		PointThreeMs = 1,
		OneMs = 2,
		ThreeMs = 3,
		TenMs = 4,
		ThirtyMs = 5
	}

	/// <summary>
	/// Twenty is 2, so the stored value is neither the ratio nor proportional to it.
	/// </summary>
	public enum BusCompRatio
	{
		Two = 0,
		Four = 1,
		Twenty = 2
	}

	/// <summary>
	/// The first four are times in rising order. Auto at 4 is not a time and follows them.
	/// </summary>
	public enum BusCompRelease
	{
		PointOneSec = 0,
		PointThreeSec = 1,
		PointSixSec = 2,
		OnePointTwoSec = 3,
		Auto = 4
	}

	/// <summary>
	/// The Description "----" is the display text for NoFeedPoint at 0, which is also the default.
	/// </summary>
	public enum BusFeedPoint
	{
		[Description("----")]
		NoFeedPoint = 0,
		[Description("Default")]
		UseDestDefault = 1,
		[Description("Post Trim")]
		PostTrim = 2,
		[Description("Post Ins A")]
		PostInsertA = 3,
		[Description("Post Ins B")]
		PostInsertB = 4,
		[Description("Pre Fader")]
		PreFader = 5,
		[Description("Post Fader")]
		PostFader = 6,
		[Description("Post All")]
		PostAll = 7,
		/// <summary>
		/// PreEQ (8) and PreDelay (9) come after PostAll (7) in number, so a range test such as
		/// value between PostTrim and PostAll leaves them out even though they are real feed
		/// points.
		/// </summary>
		[Description("Pre EQ")]
		PreEQ = 8,
		[Description("Pre Delay")]
		PreDelay = 9,
	}


	/// <summary>
	/// Unknown at 0 is the default, so a feed whose position has not been worked out reads as
	/// neither before nor after the fader.
	/// </summary>
	public enum BusFeedRelativeToFader
	{
		Unknown = 0,
		BeforeFader = 1,
		AfterFader = 2
	}

	/// <summary>
	/// Each Description is the menu text for an option, and some differ from the name, such as "I/O
	/// Physical Device" for IoPhysicalDevice.
	/// </summary>
	public enum ChannelNameOption
	{
		[Description("Path Number")]
		PathNumber = 0,
		[Description("User Label")]
		UserLabel = 1,
		[Description("I/O Physical Device")]
		IoPhysicalDevice = 2,
		[Description("I/O Logical Device")]
		IoLogicalDevice = 3,
		[Description("Inherited Label")]
		InheritedLabel = 4,
	}

	/// <summary>
	/// Unknown at 0 is the default, so only 1 and 2 name a real source.
	/// </summary>
	public enum ChannelSource
	{
		Unknown = 0,
		A = 1,
		B = 2,
	}

	/// <summary>
	/// The voice count follows from the value as 2 × value + 2: Eight is 3, and 2 × 3 + 2 = 8. This
	/// holds for all four members.
	/// </summary>
	public enum ChorusVoices
	{
		Two = 0,
		Four = 1,
		Six = 2,
		Eight = 3,
	}

	public enum ClientConnectionCommand
	{
		None = 0,
		Disconnect = 1,
		Accept = 2
	}

	/// <summary>
	/// UnSet at 0 is the default status. The numbers give no ordering of states that code could
	/// compare with less-than.
	/// </summary>
	public enum ClientConnectionStatus
	{
		UnSet = 0,
		JoinedAwaitingPassword = 1,
		AwaitingAuthorisation = 2,
		ConnectedOk = 3,
		Faulted = 4,
		Disconnected = 5
	}

	/// <summary>
	/// The Description text differs from the member name for Surface, which shows as "Surface
	/// Config".
	/// </summary>
	public enum ClientDataType
	{
		[Description("I/O Database")]
		IoDatabase = 0,
		[Description("Tempest Engine")]
		TempestEngine = 1,
		[Description("Surface Config")]
		Surface = 2
	}

	public enum ClientState
	{
		NotReady = 0,
		Ready = 1
	}

	public enum ClockLevel
	{
		Main = 0,
		Fallback = 1
	}

	/// <summary>
	/// Idle is 0, so a new or unset mode reads as not busy.
	/// </summary>
	public enum CommandMode
	{
		Idle = 0,
		BusyLoadingOrClearing = 1,
		BusySaving = 2,
		BusyShuttingDown = 3
	}

	/// <summary>
	/// Unknown at 0 is the default command. The UserRemoteSave and UserRemoteLoad members have no
	/// Description attribute, unlike all the others, so any lookup of that attribute finds none for
	/// values 10 and 11.
	/// </summary>
	public enum CommandType
	{
		[Description("Unknown")]
		Unknown = 0,
		[Description("Save")]
		UserSave = 1,
		[Description("Load")]
		UserLoad = 2,
		[Description("Clear")]
		Clear = 3,
		[Description("Background Save")]
		BackgroundSave = 4,
		[Description("App Restore")]
		ClientRestore = 5,
		[Description("Copy Data")]
		ClientCopy = 6,
		[Description("Check for Unsaved Data")]
		CheckUnsaved = 7,
		[Description("Showfile Shutdown")]
		SafeShutdown = 8,
		[Description("Wait for Console Configuration")]
		WaitForConsoleConfig = 9,
		UserRemoteSave = 10,
		UserRemoteLoad = 11
	}

	/// <summary>
	/// TestHarness and OscEndPoint have no Description, unlike the other members. Code that reads
	/// the attribute gets nothing for values 9 and 10.
	/// </summary>
	public enum ComponentType
	{
		[Description("Unknown")]
		UnSet = 0,
		[Description("Front Panel")]
		FrontPanel = 1,
		[Description("Overview")]
		OverviewScreen = 2,
		[Description("Audio Server")]
		AudioServer = 3,
		[Description("Preview Audio Server")]
		AudioServerPreview = 4,
		[Description("Meters Display")]
		MetersDisplay = 5,
		[Description("Control Surface")]
		ControlSurface = 6,
		[Description("Small Screen")]
		SmallScreen = 7,
		[Description("Meter Data Manager")]
		MeterDataManager = 8,
		TestHarness = 9,
		OscEndPoint = 10,
		/// <summary>
		/// MeterBridge shows as "Meter Bridge Screen 1", but the screen numbers do not follow one
		/// run. Screens 2 to 5 are 13 to 16 and screens 6 to 12 are 28 to 34, so MeterBridgeScreen6
		/// is 28, not 11 + 5.
		/// </summary>
		[Description("Meter Bridge Screen 1")]
		MeterBridge = 11,
		[Description("Tablet Bridge")]
		TabletBridge = 12,
		[Description("Meter Bridge Screen 2")]
		MeterBridgeScreen2 = 13,
		[Description("Meter Bridge Screen 3")]
		MeterBridgeScreen3 = 14,
		[Description("Meter Bridge Screen 4")]
		MeterBridgeScreen4 = 15,
		[Description("Meter Bridge Screen 5")]
		MeterBridgeScreen5 = 16,
		[Description("Meter Bridge Controller")]
		MeterBridgeController = 17,
		[Description("Tiny Screen")]
		TinyScreen = 18,
		[Description("Automation Menu")]
		AutomationMenu = 19,
		[Description("Effects Menu")]
		EffectsMenu = 20,
		[Description("Channel View 1")]
		ChannelView1 = 21,
		[Description("Channel View 2")]
		ChannelView2 = 22,
		[Description("Setup Menu")]
		SetupMenu = 23,
		[Description("Dscope Manager")]
		DscopeManager = 24,
		[Description("App Manager")]
		AppManager = 25,
		[Description("Centre Meter Bridge")]
		CentreMeterBridge = 26,
		[Description("Connection Manager")]
		ConnectionManager = 27,
		[Description("Meter Bridge Screen 6")]
		MeterBridgeScreen6 = 28,
		[Description("Meter Bridge Screen 7")]
		MeterBridgeScreen7 = 29,
		[Description("Meter Bridge Screen 8")]
		MeterBridgeScreen8 = 30,
		[Description("Meter Bridge Screen 9")]
		MeterBridgeScreen9 = 31,
		[Description("Meter Bridge Screen 10")]
		MeterBridgeScreen10 = 32,
		[Description("Meter Bridge Screen 11")]
		MeterBridgeScreen11 = 33,
		[Description("Meter Bridge Screen 12")]
		MeterBridgeScreen12 = 34,
		/// <summary>
		/// ControlSurface0 to ControlSurface6 take 35 to 41, so the surface index is value − 35.
		/// ControlSurface at 6 is a separate member.
		/// </summary>
		[Description("Control Surface 0")]
		ControlSurface0 = 35,
		[Description("Control Surface 1")]
		ControlSurface1 = 36,
		[Description("Control Surface 2")]
		ControlSurface2 = 37,
		[Description("Control Surface 3")]
		ControlSurface3 = 38,
		[Description("Control Surface 4")]
		ControlSurface4 = 39,
		[Description("Control Surface 5")]
		ControlSurface5 = 40,
		[Description("Control Surface 6")]
		ControlSurface6 = 41
	}

	/// <summary>
	/// The value equals the DAW number: Daw2 is 2. None at 0 has a ProtoEnum name but no
	/// Description.
	/// </summary>
	public enum ConfiguredDawInstance
	{
		[ProtoEnum(Name = "ConfiguredDawInstance_None")] None = 0,
		[Description("DAW 1")]
		[ProtoEnum(Name = "ConfiguredDawInstance_Daw1")] Daw1 = 1,
		[Description("DAW 2")]
		[ProtoEnum(Name = "ConfiguredDawInstance_Daw2")] Daw2 = 2,
		[Description("DAW 3")]
		[ProtoEnum(Name = "ConfiguredDawInstance_Daw3")] Daw3 = 3
	}

	public enum ConnectivityMode
	{
		MainSurface = 0,
		RemoteSurface = 1,
		Internal = 2
	}

	public enum CueLockMode
	{
		Individual = 0,
		AllLocked = 1,
		AllUnlocked = 2
	}

	public enum CueManagerMode
	{
		Concert = 0,
		Theatre = 1,
		Hybrid = 2
	}

	public enum CueOutputActionFirePoint
	{
		Unknown = 0,
		AfterSceneRecall = 1,
		BeforeSceneRecall = 2,
		SceneEnd = 3
	}

	/// <summary>
	/// A DAW channel's automation mode. Off is None.
	/// </summary>
	public enum DawAutoMode
	{
		/// <summary>
		/// None at 0 is the default for an unset mode.
		/// </summary>
		None = 0,
		Read = 1,
		Write = 2,
		Trim = 3,
		Latch = 4,
		Manual = 5,
		Safe = 6,
		Off = None
	}

	/// <summary>
	/// Blank (0) and Off (1) are distinct values. An unset status reads as Blank, never as Off.
	/// </summary>
	public enum DawAutoStatus
	{
		Blank = 0,
		Off = 1,
		Read = 2,
		Write = 3,
		Latch = 4,
		Touch = 5,
		TrimRead = 6,
		TrimWrite = 7,
		TrimLatch = 8,
		TrimTouch = 9,
		Ustored = 10
	}

	/// <summary>
	/// Members 0 to 15 are the primary values. Each Description repeats for its alias, so display
	/// text is the same whichever name Enum.ToString returns for a shared value.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public enum DawType
	{
		[ProtoEnum(Name = "DawType_None")]
		[Description("None")] None = 0,
		[ProtoEnum(Name = "DawType_Hui")]
		[Description("Pro Tools")] Hui = 1,
		[ProtoEnum(Name = "DawType_McuLogicPro")]
		[Description("Logic Pro")] McuLogicPro = 2,
		[ProtoEnum(Name = "DawType_McuCubase")]
		[Description("Cubase/Nuendo")] McuCubase = 3,
		[ProtoEnum(Name = "DawType_McuAbletonLive")]
		[Description("Ableton Live")] McuAbletonLive = 4,
		[ProtoEnum(Name = "DawType_McuStudioOne")]
		[Description("Studio One")] McuStudioOne = 5,
		[ProtoEnum(Name = "DawType_McuLuna")]
		[Description("LUNA")] McuLuna = 6,
		[ProtoEnum(Name = "DawType_McuPyramix")]
		[Description("Pyramix")] McuPyramix = 7,
		[ProtoEnum(Name = "DawType_McuMixbus")]
		[Description("Mixbus")] McuMixbus = 8,
		[ProtoEnum(Name = "DawType_McuReaper")]
		[Description("REAPER")] McuReaper = 9,
		[ProtoEnum(Name = "DawType_MidiCc")]
		[Description("MIDI CC")] MidiCc = 10,
		[ProtoEnum(Name = "DawType_DigitalPerformer")]
		[Description("Digital Performer")] DigitalPerformer = 11,
		/// <summary>
		/// Nuendo has its own value 12 and the Description "Nuendo", apart from McuCubase (3),
		/// which shows as "Cubase/Nuendo".
		/// </summary>
		[ProtoEnum(Name = "DawType_Nuendo")]
		[Description("Nuendo")] Nuendo = 12,
		[ProtoEnum(Name = "DawType_ProTools2020")]
		[Description("Pro Tools (MCU)")] ProTools2020 = 13,
		[ProtoEnum(Name = "DawType_WorldPremierPyramix")]
		[Description("Pyramix (WorldPremier)")] WorldPremierPyramix = 14,
		[ProtoEnum(Name = "DawType_WorldPremierPyramix2020")]
		[Description("Pyramix 2020 (WorldPremier)")] WorldPremierPyramix2020 = 15,
		/// <summary>
		/// Synonyms, one value per DAW: the names the DAW control code uses for the members above.
		/// </summary>
		[ProtoEnum(Name = "DawType_Unknown")]
		[Description("None")] Unknown = None,
		/// <summary>
		/// Each alias has its own ProtoEnum name, so a generated schema lists separate names for
		/// the same number: DawType_ProTools and DawType_Hui are both 1.
		/// </summary>
		[ProtoEnum(Name = "DawType_ProTools")]
		[Description("Pro Tools")] ProTools = Hui,
		[ProtoEnum(Name = "DawType_LogicPro")]
		[Description("Logic Pro")] LogicPro = McuLogicPro,
		[ProtoEnum(Name = "DawType_Cubase")]
		[Description("Cubase/Nuendo")] Cubase = McuCubase,
		/// <summary>
		/// Cubase and CubaseMcu both equal McuCubase (3), so three names share that value and a
		/// switch may use only one of them as a case label.
		/// </summary>
		[ProtoEnum(Name = "DawType_CubaseMcu")]
		[Description("Cubase/Nuendo")] CubaseMcu = McuCubase,
		[ProtoEnum(Name = "DawType_Ableton")]
		[Description("Ableton Live")] Ableton = McuAbletonLive,
		[ProtoEnum(Name = "DawType_StudioOne")]
		[Description("Studio One")] StudioOne = McuStudioOne,
		[ProtoEnum(Name = "DawType_Luna")]
		[Description("LUNA")] Luna = McuLuna,
		[ProtoEnum(Name = "DawType_Pyramix")]
		[Description("Pyramix")] Pyramix = McuPyramix,
		[ProtoEnum(Name = "DawType_Mixbus")]
		[Description("Mixbus")] Mixbus = McuMixbus,
		[ProtoEnum(Name = "DawType_Reaper")]
		[Description("REAPER")] Reaper = McuReaper,
		[ProtoEnum(Name = "DawType_MidiCcApp")]
		[Description("MIDI CC")] MidiCcApp = MidiCc,
	}

	/// <summary>
	/// BroadBand is 0 and is the default mode.
	/// </summary>
	public enum DeEsserCompressionMode
	{
		BroadBand = 0,
		BandSplit = 1
	}

	public enum DeEsserFilterType
	{
		BandPass = 0,
		HighPass = 1
	}

	/// <summary>
	/// DeNoiserAttack and DeNoiserRelease use the same numbers for Slow and Fast, but they are
	/// separate types, so one cannot be assigned to the other without a cast.
	/// </summary>
	public enum DeNoiserAttack
	{
		Slow = 0,
		Fast = 1
	}

	public enum DeNoiserRange
	{
		Full = 0,
		Low = 1,
		LowMid = 2,
		Mid = 3,
		MidHigh = 4,
		High = 5
	}

	public enum DeNoiserRelease
	{
		Slow = 0,
		Fast = 1
	}

	/// <summary>
	/// The value chooses the unit, and DelayInSamples at 0 is the default. DelayInDistance and
	/// DelayInSmallDistance are separate units with values 3 and 4.
	/// </summary>
	public enum DelayMode
	{
		DelayInSamples = 0,
		DelayInSeconds = 1,
		DelayInMilliseconds = 2,
		DelayInDistance = 3,
		DelayInSmallDistance = 4,
		DelayInFrames = 5,
	}

	/// <summary>
	/// NoDigitalAudioProtocol at 0 is the default, so only 1 and 2 name a real protocol.
	/// </summary>
	public enum DigitalAudioProtocol
	{
		NoDigitalAudioProtocol = 0,
		Adat = 1,
		Spdif = 2
	}
}
