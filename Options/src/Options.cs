/*
 * Defines the build's fixed feature switches as static read-only properties that describe product
 * family and capability. Each property is a get-only auto-property with no setter, and the class
 * is neither partial nor given a static constructor. So a value comes only from its initializer,
 * and one without an initializer reads as false, or 0 for the int. Thirteen properties are
 * initialised to true. HasMeterColourBreakPoints is the only value derived from another. Nothing
 * here takes input or keeps mutable state, so there is no required order of reads.
 */
namespace Options
{
    /// <summary>
    /// Static, so it cannot be instantiated and every flag is shared by the whole process; no value
    /// here can change at run time.
    /// </summary>
    public static class Options
    {
        /// <summary>
        /// Core, concert-hall in-a-box, and radio products.
        /// </summary>
        public static bool IsBroadcastFamily { get; }

        /// <summary>
        /// Duality, Horizon, and S300 products.
        /// </summary>
        public static bool IsLiveFamily { get; }

        /// <summary>
        /// No initializer, so this and each other family flag without one reads false.
        /// </summary>
        public static bool IsDanteControllerFamily { get; }

        public static bool IsNetworkIoUpdaterFamily { get; }

        public static bool IsXlDeskFirmwareUpdaterFamily { get; }

        public static bool IsExercisesFamily { get; }

        public static bool IsGroupSnoopFamily { get; }

        public static bool IsDanteDotNetTestFamily { get; }

        public static bool IsDanteUpdateTestFamily { get; }

        /// <summary>
        /// Of the eleven family flags, from IsBroadcastFamily to IsOracleFamily, this is the only
        /// one set true. The class itself does not stop more than one being true.
        /// </summary>
        public static bool IsControlRoomCoreFamily { get; } = true;

        public static bool IsOracleFamily { get; }

        public static bool AlwaysShowKeyboardOnMainScreen { get; }

        public static bool UsesMouseVanishOnIdle { get; }

        public static bool UsesLiveDsp { get; }

        public static bool UsesBroadcastDsp { get; }

        /// <summary>
        /// This and the path-type flags that follow, through HasTonePaths, have no initializer and
        /// all read false.
        /// </summary>
        public static bool HasDeactivatablePathDsp { get; }

        public static bool HasDryPaths { get; }

        public static bool HasMixMinusPaths { get; }

        public static bool HasTrackBusPaths { get; }

        public static bool HasTalkbackPaths { get; }

        public static bool HasIdentPaths { get; }

        public static bool HasReturnPaths { get; }

        public static bool HasTonePaths { get; }

        public static bool HasTalkbackInject { get; }

        public static bool HasPathAutoMix { get; }

        public static bool HasMuteSafe { get; }

        public static bool HasNestedVcas { get; }

        public static bool HasSoloBussesAndChans { get; }

        public static bool HasAflPflBusPaths { get; }

        public static bool HasPathInsertMeters { get; }

        public static bool HasTimecodeFrameRateComparer { get; }

        public static bool CollatesAndSortsPathFlowDspWrites { get; }

        public static bool HasChannelPathInputReorder { get; }

        public static bool HasFormatAwareInputTrim { get; }

        public static bool HasFaderGroupingServoModeOption { get; }

        public static bool HasGroupLockoutOption { get; }

        public static bool HasVcaGroupAutoNullOption { get; }

        public static bool HasAdditiveFaderGroupModeOption { get; }

        public static bool HasMatrices { get; }

        public static bool HasScreenQuery { get; }

        public static bool HasFunctionPanelGroupEncoderPressLabels { get; }

        public static bool HasBackstopPfl { get; }

        /// <summary>
        /// This and the redundancy, backup and lock-status flags through SupportsMadiLockStatus all
        /// read false.
        /// </summary>
        public static bool SupportsRedundantDsp { get; }

        public static bool SupportsBackupAudioServer { get; }

        public static bool SupportsOfflineDspModeOnEmbedded { get; }

        public static bool ConnectsToDspFromPc { get; }

        public static bool SupportsRedundantNetworksForDsp { get; }

        public static bool SupportsRedundantBlacklight { get; }

        public static bool SupportsRedundantMadi { get; }

        public static bool SupportsBlacklightLockStatus { get; }

        public static bool SupportsMadiLockStatus { get; }

        public static bool HasMonitorSection { get; }

        public static bool HasStudioMonitors { get; }

        public static bool HasSoloInPlace { get; }

        public static bool SoloInPlaceFlashes { get; }

        public static bool HasSoloPriority { get; }

        public static bool IsMeterBallisticAttackRateInstant { get; }

        public static bool MuteLocksProcessingOrder { get; }

        public static bool HasKvmCard { get; }

        public static bool Has020SoundCard { get; }

        public static bool Has120SoundCard { get; }

        public static bool HasD124Cards { get; }

        public static bool HasDanteBrooklynOnSoundCard { get; }

        public static bool CanConfigureDanteHcClockingOverBlacklight { get; }

        /// <summary>
        /// Explicitly true, unlike its neighbouring sync and hardware-card flags, which default to
        /// false.
        /// </summary>
        public static bool SupportsSurfaceHibernation { get; } = true;

        public static bool HasOcpSyncSource { get; }

        public static bool CanLockToMadiOverBlacklight { get; }

        public static bool SupportsInteropMode { get; }

        public static bool HasToneGeneratorResetButton { get; }

        public static bool HasProductionAutomation { get; }

        public static bool HasAfvControl { get; }

        public static bool HasAutomationProtectFilter { get; }

        public static bool PathEqUsesLowSampleRateBiquadCoeffCalculator { get; }

        public static bool HasRoutingSpillAcrossDisparateArrangement { get; }

        public static bool HasFunctionQuickLinks { get; }

        /// <summary>
        /// No initializer, so the count is 0; HasMeterColourBreakPoints depends on it.
        /// </summary>
        public static int NumberOfMeterColourBreakPoints { get; }

        /// <summary>
        /// Computed on every read rather than stored. With the count at 0, 0 &gt; 0 gives false; a
        /// count of 3 would give true, and a negative count would also give false.
        /// </summary>
        public static bool HasMeterColourBreakPoints => NumberOfMeterColourBreakPoints > 0;

        public static bool HasLoudnessMeters { get; }

        public static bool HasChannelNameOptionSetting { get; }

        public static bool HasLabellingSystemIntegration { get; }

        public static bool SupportsMovablePathProcessing { get; }

        public static bool HasLegacyRehearseModeNames { get; }

        public static bool CanUseAlternativeInputChannelPathNumbering { get; }

        public static bool HasOfflineIoIndication { get; }

        public static bool AssignerControlViewModelsHaveSurfaceIds { get; }

        /// <summary>
        /// Reads false, as do HasNestedVcas and HasVcaControl.
        /// </summary>
        public static bool VcasAlwaysEnabled { get; }

        public static bool HasLiveOutputBlockDefaultFeedPoints { get; }

        public static bool CanRouteUnequalSourceAndDestination { get; }

        public static bool HasPathLayerLock { get; }

        public static bool CanUnmakeAllRoutesToSubjects { get; }

        public static bool CanUnmakeRoutesWhenSubjectHasMultipleComponents { get; }

        public static bool CanUnmakeAllRoutesToSelectedResults { get; }

        public static bool AllowsRoutesWithMismatchedAudioSampleRates { get; }

        public static bool HasGroupingModeAwareRouting { get; }

        public static bool HasTransmissionModes { get; }

        public static bool HasPathLive { get; }

        public static bool SupportsDspPsuStatusMessages { get; }

        public static bool HasSampleRateAgnosticProcessingCapabilities { get; }

        public static bool HasDawControl { get; }

        public static bool HasSystemSampleRate { get; }

        /// <summary>
        /// Explicitly false, which gives the same value as leaving out the initializer.
        /// </summary>
        public static bool HasGroupDebugging { get; } = false;

        /// <summary>
        /// Top, side and wide speaker support all read false.
        /// </summary>
        public static bool SupportsTopSpeakers { get; }

        public static bool SupportsSideSpeakers { get; }

        public static bool SupportsWideSpeakers { get; }

        public static bool HasLightStrip { get; }

        public static bool IgnoreQueryResultFlagsAllChildrenAreOnline { get; }

        public static bool HasSeparateChannelViews { get; }

        public static bool HasSeparateSetupMenu { get; }

        public static bool UsesIpMidi { get; }

        public static bool SupportsTcm { get; }

        public static bool SupportsIoNetSnapshotFiles { get; }

        public static bool SupportsMidiFromMadiConnectors { get; }

        public static bool SupportsDynamicAutomation { get; }

        public static bool HasSignalSwitchers { get; }

        public static bool HasFftOverlay { get; }

        public static bool SupportsThetaPan { get; }

        /// <summary>
        /// Both protect-filter showfile flags read false, so neither the always mode nor the
        /// optional mode is on; HasAutomationProtectFilter is false as well.
        /// </summary>
        public static bool AlwaysStoresProtectFilterSettingInShowfile { get; }

        public static bool OptionallyStoresProtectFilterSettingInShowfile { get; }

        public static bool HasMsDecode { get; }

        public static bool HasTalkbackGroups { get; }

        public static bool IsATestHarness { get; }

        public static bool HasInputTone { get; }

        public static bool HasBusSendGainGrouping { get; }

        public static bool HasBackfeedBusControl { get; }

        public static bool SupportsOscControl { get; }

        public static bool HasStudioIntegrationNic { get; }

        public static bool HasPathEvents { get; }

        /// <summary>
        /// Used to record many of the parameters on the various DSPs in the system with a finer granularity (for example, fader gains measured to 3 decimal places compared to 1 decimal place).
        /// This is useful for Duality and Horizon systems which may be targeted at whole-of-production installations that benefit from finer grained, more accurate, data recorded in a showfile or snapshot sequence.
        /// It is also useful for Lynx (or similar) DAWs that accept more accurate values for those parameters and can benefit from finer tuning.
        /// Because of the new finer granularity the displayed gain/other features need to be adjusted accordingly to avoid changing the resolution of those parameters.
        /// </summary>
        public static bool HasHighResolutionFaders { get; } = true;

        /// <summary>
        /// No initializer, so false.
        /// </summary>
        public static bool HasVcaControl { get; }

        /// <summary>
        /// Switched on along with SupportsPrirora12Tile and SupportsTileScreenSaver, which make up the
        /// display features enabled for this edition.
        /// </summary>
        public static bool SupportsQuanoVia { get; } = true;

        /// <summary>
        /// Reads false, as does HasShowfileStorage further down.
        /// </summary>
        public static bool HasQuickLoadShowfiles { get; }

        public static bool SupportsMeterBridge { get; }

        /// <summary>
        /// For True, the Show file names and locations are stored inside an appropriate XLC Surface folder inside My Documents.
        /// For False, they are single per system.
        /// </summary>
        public static bool ApplicationDataStoredPerUser { get; } = true;

        /// <summary>
        /// Reads true at the same time as HasHighResolutionFaders; the class keeps the two as
        /// separate switches and does not tie one to the other.
        /// </summary>
        public static bool SingleDecimalPlaceGainDisplay { get; } = true;

        /// <summary>
        /// True, one of a run of text-display switches set on here, along with
        /// ConstantUnitsFrequencyDisplay and SingleValueTextPanDisplay.
        /// </summary>
        public static bool PluginMatchingTextValueDisplay { get; } = true;

        public static bool ConstantUnitsFrequencyDisplay { get; } = true;

        public static bool HasOptionalFxLoop { get; }

        public static bool HasAutomationRecallProtectMode { get; }

        public static bool UsesRawTouchInput { get; }

        /// <summary>
        /// True, matching SupportsQuanoVia and SupportsPrirora12Tile, so all three display features
        /// named in the SupportsQuanoVia comment are on.
        /// </summary>
        public static bool SupportsTileScreenSaver { get; } = true;

        public static bool HasPlusPackModels { get; }

        public static bool HasAllowedDevicesListFeature { get; }

        public static bool SupportsBlacklightPortModes { get; }

        /// <summary>
        /// Initialised true, the third of the display trio.
        /// </summary>
        public static bool SupportsPrirora12Tile { get; } = true;

        public static bool SupportsSnmpOnDesktop { get; }

        public static bool SnmpShowsAllDanteDevices { get; }

        /// <summary>
        /// True; the pan readout is presented as a single text value in this configuration.
        /// </summary>
        public static bool SingleValueTextPanDisplay { get; } = true;

        public static bool HasDawChanDawPluginControl { get; }

        public static bool SupportsFaderSensitivityCalibration { get; }

        /// <summary>
        /// Of the three meter-source flags, DisplaysDspMeters, DisplaysDawMeters and
        /// DisplaysAnalogueRackMeters, only the DAW one is true.
        /// </summary>
        public static bool DisplaysDspMeters { get; }

        /// <summary>
        /// The only meter-source flag set true.
        /// </summary>
        public static bool DisplaysDawMeters { get; } = true;

        public static bool DisplaysAnalogueRackMeters { get; }

        /// <summary>
        /// No initializer, so false.
        /// </summary>
        public static bool HasDistributedControlSurface { get; }

        /// <summary>
        /// Requirement to have a file manager or contain show files.
        /// </summary>
        public static bool HasShowfileStorage { get; }

        /// <summary>
        /// True while HasShowfileStorage is false; the class treats the two storage flags as
        /// independent values.
        /// </summary>
        public static bool HasMementoStorage { get; } = true;

        /// <summary>
        /// No initializer, so false, although ApplicationDataStoredPerUser is true; the per-user
        /// and per-model storage choices are separate switches.
        /// </summary>
        public static bool UserTemplateShowfilesStoredPerModel { get; }
    }
}
