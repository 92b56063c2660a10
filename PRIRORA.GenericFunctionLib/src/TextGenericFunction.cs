/*
 * A base for text-valued functions that can map a null or empty text request back to the initial
 * value.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class TextGenericFunction : GenericFunction
    {
        private readonly bool m_emptyStringResetsToInitName;

        protected TextGenericFunction(TextValueEventArgs initValue, bool emptyStringResetsToInitName = false) 
            : base(initValue, false)
        {
            m_emptyStringResetsToInitName = emptyStringResetsToInitName;
        }

        /// <summary>
        /// Casts CurrentValue directly, so it assumes the value is always TextValueEventArgs.
        /// </summary>
        public TextValueEventArgs CurrentTextValue => (TextValueEventArgs)CurrentValue;

        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            // With the flag set, a request whose TxtValue is null or empty is replaced by
            // InitValue; with the flag clear, or for args that are not text, the request passes
            // through unchanged.
            return m_emptyStringResetsToInitName && requestedVal is TextValueEventArgs textValue && string.IsNullOrEmpty(textValue.TxtValue)
                ? InitValue
                : requestedVal;
        }
    }
}
