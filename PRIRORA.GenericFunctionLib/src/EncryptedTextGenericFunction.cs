using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Cryptography;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// Generic function which stores encrypted text in memory
	/// </summary>
	public abstract class EncryptedTextGenericFunction : GenericFunction
	{
		// Must be a static member to avoid recursion with logging
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(EncryptedTextGenericFunction), SourceLevels.Information);
		/// <summary>
		/// Constructs EncryptedTextGenericFunction
		/// </summary>
		/// <param name="initValue">
		/// The starting value for the function
		/// </param>
		/// <param name="password">
		/// The password used to encrypt/decrypt
		/// </param>
		/// <param name="protectionScope">
		/// The <see cref="ProtectionScope"/> to use with DPAPI
		/// </param>
		protected EncryptedTextGenericFunction(TextValueEventArgs initValue, string password = null, ProtectionScope protectionScope = ProtectionScope.CurrentUser)
			: base(new TextValueEventArgs(Cryptography.CryptographyProvider.Encrypt(initValue.TxtValue, password, protectionScope))){
			// Kept so that every later SetValue and CurrentTextValue read uses the same password
			// and scope as the constructor's encryption.
			Password = password;
			ProtectionScope = protectionScope;
		}

		/// <summary>
		/// Sets the value, encrypting it
		/// </summary>
		public override void SetValue(ValueEventArgs desiredDisplayVal, bool dontIgnoreOnRecallThread = false, FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
		{
			// Any other value type is refused and only traced, leaving the current value
			// unchanged.
			if (desiredDisplayVal is TextValueEventArgs)
			{
				try
				{
					// Only ciphertext reaches the base class, so CurrentValue never holds plain
					// text.
					base.SetValue(new TextValueEventArgs(Cryptography.CryptographyProvider.Encrypt((desiredDisplayVal as TextValueEventArgs).TxtValue, Password, ProtectionScope)), dontIgnoreOnRecallThread, valueOrigin);
				}
				catch(System.Security.Cryptography.CryptographicException e)
				{
					// Encountered issue when encrypting. Reset value.
					base.SetValue(new TextValueEventArgs(null), dontIgnoreOnRecallThread, valueOrigin);
					// The null stored above marks the failure; CurrentTextValue treats a null
					// TxtValue as a failed encryption.
					s_trace.TraceEvent(TraceEventType.Error, "Failed to set value with {0}. Resetting value.", e);
				}
			}
			else
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "Value to set must be a TextValueEventArgs");
			}
		}

		/// <summary>
		/// The current unencrypted text value of the current value
		/// </summary>
		public new TextValueEventArgs CurrentTextValue
		{
			get
			{
				try
				{
					// Any failure in this block, including one from Decrypt, is caught below and
					// gives a null text value rather than an exception.
					if (CurrentValue is TextValueEventArgs)
					{
						if ((CurrentValue as TextValueEventArgs).TxtValue == null)
						{
							// A null stored value only comes from a failed encryption in SetValue,
							// so it is reported instead of decrypted.
							throw new InvalidOperationException("A previous encryption operation failed.");
						}
						return new TextValueEventArgs(Cryptography.CryptographyProvider.Decrypt((CurrentValue as TextValueEventArgs).TxtValue, Password, ProtectionScope));
					}
					throw new InvalidOperationException("CurrentValue is not a TextValueEventArgs");
				}
				catch(Exception e)
				{
					s_trace.TraceEvent(TraceEventType.Error, "Failed to get CurrentTextValue with {0}", e);
					// Callers must expect a null TxtValue both after a failed encryption and after
					// a failed decryption.
					return new TextValueEventArgs(null);
				}
			}
		}

		private string Password { get; }

		private ProtectionScope ProtectionScope { get; }
	}
}
