using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// GenericFunction for use with FormatIdValues
	/// </summary>
	public abstract class FormatIdGenericFunction : GenericFunction
	{
		/// <summary>
		/// GenericFunction for use with FormatIdValues
		/// </summary>
		/// <param name="initValue">
		/// The starting value for the function
		/// </param>
		protected FormatIdGenericFunction(FormatIdValueEventArgs initValue)
			: base(initValue, false)
		{
			// Asserted here because the typed getter below casts CurrentValue and assumes one was
			// supplied.
			PriroraAssert.Assert(initValue != null);
		}

		/// <summary>
		/// Current format id
		/// </summary>
		public FormatIdValueEventArgs CurrentFormatId
		{
			// A hard cast: it throws if the value is ever not a FormatIdValueEventArgs.
			get { return (FormatIdValueEventArgs)CurrentValue; }
		}
	}
}
