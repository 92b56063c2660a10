namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// NC Graphics low zone modes
    /// </summary>
    public enum NcUf8GraphicsLowZoneMode : int
    {
        /// <summary>
        /// Off mode
        /// </summary>
        Off = 0,

        /// <summary>
        /// Pin point bar mode
        /// </summary>
        PinpointBar = 1,

        /// <summary>
        /// Solid bar mode
        /// </summary>
        SolidBar = 2,

        /// <summary>
        /// Bar and text mode
        /// </summary>
        BarText = 3,

        /// <summary>
        /// Segmented bit bar mode
        /// </summary>
        SegmentedBarBitfield = 4,

        /// <summary>
        /// Solid bar bit field
        /// </summary>
        SolidBarBitfield = 5,

        /// <summary>
        /// Text mode
        /// </summary>
        Text = 6,

        /// <summary>
        /// Auto status mode
        /// </summary>
        AutoStatus = 7,

        /// <summary>
        /// Solid bar centre mode
        /// </summary>
        SolidBarCentre = 8,

        /// <summary>
        /// Solid bar spread mode
        /// </summary>
        SolidBarSpread = 9,

        /// <summary>
        /// Meter plugin centred text mode
        /// </summary>
        MeterPluginCentredText = 10,

        /// <summary>
        /// Meter plugin parameter string and value string mode
        /// </summary>
        MeterPluginParamAndValueText = 11,

        /// <summary>
        /// Single centred text string mode
        /// </summary>
        SingleCentredTextString = 12
    }
}
