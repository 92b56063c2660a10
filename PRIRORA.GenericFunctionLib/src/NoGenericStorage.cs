/*
 * Storage that ignores the function it is given and discards every value assignment event.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
	public class NoGenericStorage : GenericStorage
	{
		public NoGenericStorage(GenericFunction genericFunction)
		{
		}
		public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
		{
		}
	}
}
