/*
 * Tags a routing endpoint as source or destination, with None as zero.
 */
namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    public enum IoStyle
    {
        None,
        Source,
        Destination
    }
}
