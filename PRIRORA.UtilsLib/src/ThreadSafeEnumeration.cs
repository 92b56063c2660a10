/*
 * Wraps a sequence so that enumerating it holds a read lock on a lock supplied by the caller, from
 * the moment the enumerator is created until it is disposed. AsLockedReader returns a lazy wrapper
 * that takes the lock anew on each GetEnumerator, while GetLockedReader takes it at once. Writers
 * using the same lock wait until every such enumerator is disposed, so callers must dispose them,
 * as foreach does.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace PRIRORA.UtilsLib
{
	public static class ThreadSafeEnumeration
	{
		public static IEnumerable<T> AsLockedReader<T>(this IEnumerable<T> theEnumerable, ReaderWriterLockSlim rwLock)
		{
			PriroraAssert.Assert(theEnumerable != null);
			PriroraAssert.Assert(rwLock != null);

			return new ReaderEnumerable<T>(theEnumerable, rwLock);
		}

		public static IEnumerator<T> GetLockedReader<T>(this IEnumerable<T> theEnumerable, ReaderWriterLockSlim rwLock)
		{
			PriroraAssert.Assert(theEnumerable != null);
			PriroraAssert.Assert(rwLock != null);

			return new ReaderEnumerator<T>(theEnumerable, rwLock);
		}

		private class ReaderEnumerator<T> : IEnumerator<T>
		{
			public ReaderEnumerator(IEnumerable<T> theEnumerable, ReaderWriterLockSlim rwLock)
			{
				PriroraAssert.Assert(theEnumerable != null);
				PriroraAssert.Assert(rwLock != null);

				m_lock = rwLock;
				// The lock is entered before the wrapped enumerator is created, so the sequence
				// cannot change while it is being set up. Entering a lock this thread already
				// holds throws unless the lock allows recursion.
				m_lock.EnterReadLock();
				m_wrappedEnumerator = theEnumerable.GetEnumerator();
			}

			public void Dispose()
			{
				// The wrapped enumerator is disposed first and the read lock is released last.
				// This has to run on the thread that entered the lock, because read locks belong
				// to a thread.
				m_wrappedEnumerator.Dispose();
				m_lock.ExitReadLock();
			}

			public bool MoveNext()
			{
				return m_wrappedEnumerator.MoveNext();
			}

			public void Reset()
			{
				m_wrappedEnumerator.Reset();
			}

			public T Current => m_wrappedEnumerator.Current;

			object IEnumerator.Current => Current;

			readonly ReaderWriterLockSlim    m_lock;
			readonly IEnumerator<T>          m_wrappedEnumerator;
		}

		private class ReaderEnumerable<T> : IEnumerable<T>
		{
			public ReaderEnumerable(IEnumerable<T> wrappedEnumerable, ReaderWriterLockSlim rwLock)
			{
				PriroraAssert.Assert(wrappedEnumerable != null);
				PriroraAssert.Assert(rwLock != null);

				m_wrappedEnumerable = wrappedEnumerable;
				m_lock              = rwLock;
			}

			public IEnumerator<T> GetEnumerator()
			{
				// Each enumeration gets its own enumerator and therefore takes its own read lock.
				return m_wrappedEnumerable.GetLockedReader(m_lock);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			readonly ReaderWriterLockSlim    m_lock;
			readonly IEnumerable<T>          m_wrappedEnumerable;
		}
	}
}
