/*
 * Gives byte values to several UF1 mid zone settings in one enum: zone modes, a solo option, and
 * bar, analog and RTA meter types, with each group counting from zero.
 */
namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// UF1 Mid Zone modes
    /// <remarks>Underlying byte type required by evratix code</remarks>
    /// </summary>
    public enum NcUf1MidZoneMode : byte
    {
        /// <summary>
        /// Names with equal values are the same enum value, so a comparison cannot tell the groups
        /// apart, and ToString may return any name that shares the value.
        /// </summary>
        Blank = 0,
        ModeSelect = 1,
        MidMenuNormal = 2,
        MidMenuChannelExpand = 3,
        Encoders = 4,
        SoloClearHidden = 1,
        BARMTR_ZONE_OFF = 0,
        BARMTR_PPM_LIN_MONO = 1,
        BARMTR_PPM_LINX2_MONO = 2,
        BARMTR_PPM_LIN_STEREO = 3,
        BARMTR_PPM_LINX2_STEREO = 4,
        BARMTR_PPM_NONLIN_MONO = 5,
        BARMTR_PPM_NONLINX2_MONO = 6,
        BARMTR_PPM_NONLIN_STEREO = 7,
        BARMTR_PPM_NONLINX2_ST = 8,
        BARMTR_K12_MONO = 9,
        BARMTR_K12_STEREO = 10,
        BARMTR_K14_MONO = 11,
        BARMTR_K14_STEREO = 12,
        BARMTR_K20_MONO = 13,
        BARMTR_K20_STEREO = 14,
        BARMTR_VU_MONO = 15,
        BARMTR_VU_STEREO = 16,
        BARMTR_AES_PPM_TYPEI_MONO = 17,
        BARMTR_AES_PPM_TYPEI_STEREO = 18,
        ANALOG_ZONE_OFF = 0,
        ANALOG_MTR_VU_MONO = 1,
        ANALOG_MTR_VU_STEREO = 2,
        ANALOG_MTR_PPM_MONO = 3,
        ANALOG_MTR_PPM_STEREO = 4,
        RTA_ZONE_OFF = 0,
        /// <summary>
        /// This member has no initializer, so it takes the previous value plus one: RTA_ZONE_OFF is
        /// 0, so this is 1.
        /// </summary>
        RTA_MTR_RT31
    }
}
