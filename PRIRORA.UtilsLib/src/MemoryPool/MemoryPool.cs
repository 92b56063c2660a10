/*
 * Recycles instances of T through a locked stack: Get pops a freed item or builds a new one when
 * the stack is empty, and Free resets an item before pushing it back.
 */
using System.Collections.Generic;

namespace PRIRORA.UtilsLib.MemoryPool
{
	public class MemoryPool<T> where T : IMemoryPoolable, new()
	{
		private readonly bool m_checkForDuplicatesOnDebugBuilds;
		private readonly Stack<T> m_items = new Stack<T>();
		private readonly object m_sync = new object();

		public MemoryPool(bool checkForDuplicatesOnDebugBuilds = true)
		{
			m_checkForDuplicatesOnDebugBuilds = checkForDuplicatesOnDebugBuilds;
		}

		public T Get()
		{
			lock (m_sync)
			{
				if (m_items.Count == 0)
					return new T();

				return m_items.Pop();
			}
		}

		public void Free(T item)
		{
			// Reset runs outside the lock, and the item is cleared before any other thread can pop
			// it.
			item.Reset();

			lock (m_sync)
			{
				m_items.Push(item);
			}
		}
	}
}
