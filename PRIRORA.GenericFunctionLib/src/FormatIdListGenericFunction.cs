using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// GenericFunction for use with FormatIdListValues
	/// </summary>
	public abstract class FormatIdListGenericFunction : GenericFunction
	{
		/// <summary>
		/// GenericFunction for use with FormatIdListValues
		/// </summary>
		/// <param name="initValue">
		/// The starting value for the function
		/// </param>
		protected FormatIdListGenericFunction(FormatIdListValueEventArgs initValue)
			: base(initValue, false)
		{
			// Asserted here because CurrentFormatIdList casts CurrentValue and assumes one was
			// supplied.
			PriroraAssert.Assert(initValue != null);
		}

		/// <summary>
		/// Current format id list
		/// </summary>
		public FormatIdListValueEventArgs CurrentFormatIdList => (FormatIdListValueEventArgs)CurrentValue;
	}
}
