using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.EvratixDisplay
{
    public static class NcUc1GraphicsRoutingOrderHelpers
    {
        /// <summary>
        /// A channel strip's routing type is the tile's routing order number, with the external
        /// sidechain flag (NcUc1ExtendedRoutingOrder.EXT_SIDECHAIN) in its top bit.
        /// </summary>
        public static NcUc1GraphicsRoutingOrder ToNcUc1GraphicsRoutingOrder(this ChannelStripRoutingType routingType, out bool externalSidechain)
        {
            int value = (int)routingType;
            externalSidechain = (value & (int)NcUc1ExtendedRoutingOrder.EXT_SIDECHAIN) != 0;
            return (NcUc1GraphicsRoutingOrder)(value & ~(int)NcUc1ExtendedRoutingOrder.EXT_SIDECHAIN);
        }
    }
}
