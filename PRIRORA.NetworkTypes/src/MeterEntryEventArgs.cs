using System;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Names the meter slot an event is about.
	/// </summary>
	public class MeterEntryEventArgs : EventArgs
	{
		public MeterEntryEventArgs(MeterEntry meterEntry)
		{
			MeterEntry = meterEntry;
		}

		public MeterEntry MeterEntry { get; }
	}
}
