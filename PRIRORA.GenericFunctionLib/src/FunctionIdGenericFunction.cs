using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// GenericFunction for use with FunctionIdValues
	/// </summary>
	public abstract class FunctionIdGenericFunction : GenericFunction
	{
			/// <summary>
		/// FunctionId value that represents 'no function selected'.
		/// </summary>
		public static readonly FunctionIdValueEventArgs NoFunctionValue = new FunctionIdValueEventArgs(CommonFunctionIds.NoFunctionId);
		/// <summary>
		/// GenericFunction for use with FunctionIdValues
		/// </summary>
		/// <param name="initValue">
		/// The starting value for the function
		/// </param>
		protected FunctionIdGenericFunction(FunctionIdValueEventArgs initValue)
			: base(initValue, false) { }

		/// <summary>
		/// Current FunctionId value
		/// </summary>
		public FunctionId CurrentFunctionIdValue
		{
			// Uses "as", so a value of another type surfaces as a NullReferenceException, not an
			// InvalidCastException.
			get { return (CurrentValue as FunctionIdValueEventArgs).FunctionId; }
		}
	}
}
