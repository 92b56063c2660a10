namespace PRIRORA.EvratixDisplay.DisplayControls
{
    using NetworkTypes;

    /// <summary>
    /// Abstract base class that has information common for all displays
    /// </summary>
    public abstract class UpdateInfoForQuanoVia
    {
        /// <summary>
        /// Test mode active flag
        /// </summary>
        public bool? m_isTestModeActive;

        /// <summary>
        /// Test border colour
        /// </summary>
        public LedColourType? m_testBorderColour;

        /// <summary>
        /// Defines if the screen saver is activated
        /// </summary>
        public bool? m_screenSaverActive;

        /// <summary>
        /// Initializes the object
        /// </summary>
        public virtual void Init()
        {
            // These are the defaults for the fields common to every display; derived Init
            // overrides call this first.
            m_isTestModeActive = false;
            m_testBorderColour = LedColourType.Off;
            m_screenSaverActive = false;
        }

        /// <summary>
        /// Resets all the values to null
        /// </summary>
        public virtual void ResetToNulls()
        {
            // Every common field becomes null, the same state as a newly constructed derived
            // object's base fields.
            m_isTestModeActive = null;
            m_testBorderColour = null;
            m_screenSaverActive = null;
        }

        /// <summary>
        /// Deep copies the specified data
        /// </summary>
        /// <param name="info">The source information</param>
        public virtual void DeepCopy(UpdateInfoForQuanoVia info)
        {
            // The info parameter is dereferenced without a check, so passing null throws
            // NullReferenceException.
            m_isTestModeActive = info.m_isTestModeActive;
            m_testBorderColour = info.m_testBorderColour;
            m_screenSaverActive = info.m_screenSaverActive;
        }

        /// <summary>
        /// Performs a deep copy of the source array into the destination array.
        /// </summary>
        /// <typeparam name="T">The type of array</typeparam>
        /// <param name="sourceArray">The source array.</param>
        /// <param name="destArray">The destination array.</param>
        protected void DeepCopyArray<T>(T[] sourceArray, ref T[] destArray)
        {
            // A null source propagates as a null destination instead of an empty array.
            if (sourceArray == null)
            {
                destArray = null;
                return;
            }

            int length = sourceArray.Length;

            // A new array is only allocated when there is no destination or its length differs from
            // the source. An existing one of equal length keeps its identity and is overwritten.
            if (destArray == null || destArray.Length != length)
            {
                destArray = new T[length];
            }

            // For example, a two-byte source copied into an existing two-byte destination replaces
            // both bytes without allocating.
            System.Array.Copy(sourceArray, destArray, length);
        }
    }
}
