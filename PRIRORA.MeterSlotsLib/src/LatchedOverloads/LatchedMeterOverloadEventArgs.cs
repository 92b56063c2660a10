using System;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads
{
	/// <summary>
	/// EventArgs specialization that handles latched meter overload events and carries a trigger that
	/// identifies the meter which experience the overload.
	/// </summary>
	public class LatchedMeterOverloadEventArgs :
		EventArgs
	{
		/// <summary>
		/// Initializes a new instance of <see cref="LatchedMeterOverloadEventArgs"/>.
		/// </summary>
		/// <param name="overload">An <see cref="ILatchedMeterOverload"/> that identifies the meter that experienced an overload</param>
		public LatchedMeterOverloadEventArgs(ILatchedMeterOverload overload)
		{
			Overload = overload;
		}

		/// <summary>
		/// Gets the <see cref="ILatchedMeterOverload"/> that identifies the meter that experienced an overload.
		/// </summary>
		public ILatchedMeterOverload Overload { get; }
	}
}
