/*
 * Caches reflection lookups behind two reader-writer locks: the public properties of each type,
 * and, per property, the attributes found for each attribute type. Each lookup takes an
 * upgradeable read lock, checks its dictionary, and enters the write lock only to add a missing
 * entry, so repeated calls skip reflection. Dispose releases both locks, so the cache should not
 * be used after disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace PRIRORA.UtilsLib.Reflection
{
	public class AttributedPropertyCache : IDisposable
	{
		public IEnumerable<PropertyInfo> GetPropertyInfo(Type type)
		{
			// Only one thread at a time can hold the upgradeable lock, so the check and the add
			// cannot interleave with another lookup.
			m_typePropertyInfoCacheLock.EnterUpgradeableReadLock();
			try
			{
				if (!m_typePropertyInfoCache.TryGetValue(type, out var propertyInfos))
				{
					m_typePropertyInfoCacheLock.EnterWriteLock();
					try
					{
						// GetProperties returns the public properties only, and that array is
						// cached.
						m_typePropertyInfoCache[type] = propertyInfos = type.GetProperties();
					}
					finally
					{
						m_typePropertyInfoCacheLock.ExitWriteLock();
					}
				}
				return propertyInfos;
			}
			finally
			{
				m_typePropertyInfoCacheLock.ExitUpgradeableReadLock();
			}
		}

		public IEnumerable<TAttribute> GetCustomAttributes<TAttribute>(PropertyInfo propertyInfo) where TAttribute : Attribute
		{
			var attributeType = typeof(TAttribute);

			m_propertyInfoCustomAttributesCacheLock.EnterUpgradeableReadLock();
			try
			{
				// The first lookup for a property creates its inner dictionary keyed by attribute
				// type.
				if (!m_propertyInfoCustomAttributesCache.TryGetValue(propertyInfo, out var attributes))
				{
					m_propertyInfoCustomAttributesCacheLock.EnterWriteLock();
					try
					{
						var customAttributes = GetCustomAttributesByReflection<TAttribute>(propertyInfo);
						m_propertyInfoCustomAttributesCache[propertyInfo] = new Dictionary<Type, Array>{{attributeType, customAttributes}};
						// Returns from inside the write lock, and the finally blocks release the
						// write lock first and then the upgradeable lock.
						return customAttributes;
					}
					finally
					{
						m_propertyInfoCustomAttributesCacheLock.ExitWriteLock();
					}
				}
				// A property seen before but asked about a new attribute type gets a new entry in
				// its existing inner dictionary.
				if (!attributes.TryGetValue(attributeType, out var customAttributeResult))
				{
					customAttributeResult = GetCustomAttributesByReflection<TAttribute>(propertyInfo);
					m_propertyInfoCustomAttributesCacheLock.EnterWriteLock();
					try
					{
						attributes[attributeType] = customAttributeResult;
					}
					finally
					{
						m_propertyInfoCustomAttributesCacheLock.ExitWriteLock();
					}
				}
				// Entries are stored as TAttribute[] under typeof(TAttribute), so this cast
				// matches the stored array.
				return customAttributeResult as TAttribute[];
			}
			finally
			{
				m_propertyInfoCustomAttributesCacheLock.ExitUpgradeableReadLock();
			}
		}

		private static TAttribute[] GetCustomAttributesByReflection<TAttribute>(PropertyInfo propertyInfo) where TAttribute : Attribute
		{
			// Filters by TAttribute and casts, giving an empty array when the property has none.
			return propertyInfo.GetCustomAttributes(typeof(TAttribute), false).Cast<TAttribute>().ToArray();
		}

		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			// A call without managed cleanup does nothing and leaves the locks alone.
			if (!canDisposeManagedResources)
				return;

			m_typePropertyInfoCacheLock.Dispose();
			m_propertyInfoCustomAttributesCacheLock.Dispose();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private readonly ReaderWriterLockSlim m_typePropertyInfoCacheLock = new ReaderWriterLockSlim();
		private readonly Dictionary<Type, PropertyInfo[]> m_typePropertyInfoCache = new Dictionary<Type, PropertyInfo[]>();
		private readonly ReaderWriterLockSlim m_propertyInfoCustomAttributesCacheLock = new ReaderWriterLockSlim();
		private readonly Dictionary<PropertyInfo, Dictionary<Type, Array>> m_propertyInfoCustomAttributesCache = new Dictionary<PropertyInfo, Dictionary<Type, Array>>();
	}
}
