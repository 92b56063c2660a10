/*
 * Decrypts a text input to become the assigner's value, while any output request only ever returns
 * the fixed "<encrypted>" placeholder. AssignerAction takes the linked raw text and decrypts it
 * with a password built from this function's identity. CollatePrepareData puts that same password
 * into the prepare data, so GetPassword is the one shared source of the key. ConvertToOutput
 * ignores the current value entirely.
 */
namespace PRIRORA.GenericFunctionLib
{
    using System;
    using System.Globalization;
    using NetworkTypes;
    using Severity;
    using TalbeVik.Cryptography;

    public class EncryptedTextGenericAssignerFunction : GenericAssignerFunction
    {
        #region Fields 
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EncryptedTextGenericAssignerFunction");
        /// <summary>
        /// ConvertToOutput returns this single shared instance for every value, so the decrypted
        /// text never goes out through output conversion.
        /// </summary>
        private static readonly TextValueEventArgs s_encryptedStringTvea = new TextValueEventArgs("<encrypted>");
        #endregion Fields 

        #region Constructors 
        public EncryptedTextGenericAssignerFunction(FunctionId functionId, string[] legends, EncryptedTextGenericFunction genFunc)
            :
                base(functionId, DisplayAs.Encrypted, legends, genFunc, DisplayUnits.Text)
        {
        }

        /// <summary>
        /// Builds the FunctionId from its four parts, which are also the inputs GetPassword hashes.
        /// </summary>
        public EncryptedTextGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, EncryptedTextGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }
        #endregion Constructors 

        #region Methods 
        /// <summary>
        /// A raw input that is not text is logged with its actual type and then rejected with
        /// ArgumentOutOfRangeException; ignoreAction is always false.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            ValueEventArgs newValue;
            TextValueEventArgs tvea = linkedRawInputVal as TextValueEventArgs;
            if (tvea == null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not a TextValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                throw new ArgumentOutOfRangeException("linkedRawInputVal", "not a TextValueEventArgs");
            }

            // The password and the CurrentUser scope have to match those used when the text was
            // encrypted; a function with a different Name, Regularity, Regular or Index produces a
            // different password.
            newValue = new TextValueEventArgs(Cryptography.CryptographyProvider.Decrypt(tvea.TxtValue, GetPassword(), ProtectionScope.CurrentUser));
            return newValue;
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            return s_encryptedStringTvea;
        }

        protected override void CollatePrepareData()
        {
            EncryptedTextPrepareEventArgs etpea;

            if (PrepareData == null)
            {
                // Prepare data is created on the first call and reused afterwards; only the
                // password is set again on each call, before the base collation runs.
                PrepareData = etpea = new EncryptedTextPrepareEventArgs();
            }
            else
            {
                etpea = PrepareData as EncryptedTextPrepareEventArgs;
            }

            etpea.Password = GetPassword();

            base.CollatePrepareData();
        }

        private string GetPassword()
        {
            // Invariant-culture formatting keeps the digit string the same under any thread
            // culture, so the derived password does not shift with locale settings.
            return FunctionId.GetHashCodeU64(Name, Regularity, Regular, Index).ToString(CultureInfo.InvariantCulture);
        }
        #endregion Methods 
    }
}
