/*
 * Lets a bare LedStatus become an LED value through LedValueEventArgs.Create.
 */
namespace PRIRORA.NetworkTypes
{
	public static class LedStatusHelper
	{
		public static LedValueEventArgs ToLedValueEventArgs(this LedStatus ledStatus) => LedValueEventArgs.Create(ledStatus);
	}
}
