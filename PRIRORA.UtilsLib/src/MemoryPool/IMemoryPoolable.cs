namespace PRIRORA.UtilsLib.MemoryPool
{
	/// <summary>
	/// An item a MemoryPool can hand out again: Reset returns it to its freshly created state.
	/// </summary>
	public interface IMemoryPoolable
	{
		void Reset();
	}
}
