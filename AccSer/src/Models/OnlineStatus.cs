/*
 * Fixes the numeric values zero to two for the three online modes.
 */
namespace AccSer.Models
{
    public enum OnlineStatus
    {
        AccAndOnline = 0,
        AccOnly = 1,
        OnlineOnly = 2,
    }
}
