namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Screen Saver modes
    /// </summary>
    /// <remarks>Underlying type must be byte to avoid issues with temporary variable storage</remarks>
    public enum QuanoViaScreenSaverMode : byte
    {
        /// <summary>
        /// Shows a random mixture of screen savers
        /// <para>The mixture will change every 30 seconds</para>
        /// </summary>
        ShowMixture = 0,

        /// <summary>
        /// Bouncing Prirora Logo
        /// </summary>
        BouncingPriroraLogo = 1,

        /// <summary>
        /// Ball with trail bouncing around the screen
        /// </summary>
        BouncingBallTrail = 2,

        /// <summary>
        /// Three rectangles writing to the screen
        /// </summary>
        Rectangles = 3,

        /// <summary>
        /// Bouncing ball trail in straight lines with momentum
        /// </summary>
        StraightBallTrail = 4,

        /// <summary>
        /// Three balls bouncing into each other
        /// <remarks>These balls are small rotating bitmaps that each have two colours
        /// and have opacity</remarks>
        /// </summary>
        ThreeBalls = 5,

        /// <summary>
        /// Black screen
        /// </summary>
        BlackScreen = 255
    }
}
