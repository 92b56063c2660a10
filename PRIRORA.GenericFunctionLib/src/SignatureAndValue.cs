/*
 * Immutable pair of a function signature and the value a migration produced for it.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
	public class SignatureAndValue
	{
		public SignatureAndValue(string sig, ValueEventArgs val)
		{
			Signature = sig;
			Value = val;
		}

		public string Signature { get; }
		public ValueEventArgs Value { get; }
	}
}
