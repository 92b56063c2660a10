/*
 * Holds an immutable mouse report: signed X and Y movement and wheel steps, each in -128..127,
 * plus one byte of button states.
 */
namespace PRIRORA.NorsaRo
{
    public class PriroraDeviceMouseState
    {
        public sbyte dX { get; }
        public sbyte dY { get; }
        public byte ButtonStates { get; }
        public sbyte Wheel { get; }

        public PriroraDeviceMouseState(sbyte dX, sbyte dY, byte buttonStates, sbyte scroll)
        {
            this.dX = dX;
            this.dY = dY;
            ButtonStates = buttonStates;
            // The constructor's scroll parameter is stored as Wheel.
            Wheel = scroll;
        }

        public override string ToString()
        {
            return $"MouseState: dx {dX}, dy {dY}, wheel {Wheel}, buttons {ButtonStates}";
        }
    }
}
