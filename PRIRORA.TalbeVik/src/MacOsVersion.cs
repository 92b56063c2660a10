namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Enumeration of MacOS version names used to remote examine
    /// the version of the host machine. As version names rev,
    /// we will need to add Version names which occur later in alphabetical
    /// order to keep the greater than/less than semantics of version
    /// checking used to manage ssh cryto alg selections.
    /// </summary>
    public enum MacOsVersion
    {
        /// <summary>
        /// Used to flag value as not set.
        /// </summary>
        Unset = 0,

        /// <summary>
        /// Used to flag value as unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Version 10.13.x.
        /// </summary>
        HighSierra,

        /// <summary>
        /// Version 10.14.x.
        /// </summary>
        Mojave,

        /// <summary>
        /// Version 10.15.x.
        /// </summary>
        Catalina,

        /// <summary>
        /// Version 11.x.
        /// </summary>
        BigSur,

        /// <summary>
        /// Version 12.x.
        /// </summary>
        Monterey,

        /// <summary>
        /// Version 13.x.
        /// </summary>
        Ventura,
    }
}
