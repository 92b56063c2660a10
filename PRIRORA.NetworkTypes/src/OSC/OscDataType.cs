/*
 * Names the OSC argument kinds: float, integer, string, or none.
 */
namespace PRIRORA.NetworkTypes.OSC
{
    public enum OscDataType
    {
        None = 0,
        FloatData = 1,
        IntegerData = 2,
        StringData = 3,
    }
}
