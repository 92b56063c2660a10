namespace PRIRORA.NetworkTypes.Routing
{
    public static class RoutingSnapshotHelper
    {
        /// <summary>
        /// Switch to load the routing without routing to the internal audio engine inputs from the Dante
        /// input cards. This is so that if you load routes from show to show, the routes get patched to
        /// the new Dante input cards but that they don't go into the internal engine without being 
        /// explicitly routed.
        /// </summary>
        public const string LoadWithoutDanteRoutesArg = "WithoutDanteRoutes";

        /// <summary>
        /// Kept beside LoadWithoutDanteRoutesArg as another routing load argument string; its text
        /// must match on both ends.
        /// </summary>
        public const string LoadWithOwnershipOverride = "WithOwnershipOverride";
    }
}
