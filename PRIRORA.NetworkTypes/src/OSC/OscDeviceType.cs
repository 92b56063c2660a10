/*
 * Lists the OSC device kinds, with None as the zero default.
 */
namespace PRIRORA.NetworkTypes.OSC
{
    public enum OscDeviceType
    {
        None = 0,
        Sigma = 1,
        Lisa = 2,
        Generic = 3,
        DbSoundscape = 4,
        Spacemap = 5,
    }
}
