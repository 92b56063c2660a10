/*
 * Screen intensity setter, with the minimum and maximum intensity values it accepts.
 */
namespace PRIRORA.DeviceManagement.IO.Screen
{
    public interface ITileSetsScreenIntensity
    {
        ushort MinScreenIntensity { get; }
        ushort MaxScreenIntensity { get; }
        void SetScreenIntensity(ushort intensity);
    }
}
