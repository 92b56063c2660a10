/*
 * Reuses XmlSerializer instances by caching them under a key built from the type handles of the
 * root type and any extra types, behind a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PRIRORA.UtilsLib
{
	static class XmlSerializerManager
	{
		public static XmlSerializer GetXmlSerializer(Type type, Type[] extraTypes = null)
		{
			var key = GetKey(type, extraTypes);

			lock (s_xmlSerializers)
			{
				if (!s_xmlSerializers.ContainsKey(key))
					s_xmlSerializers.Add(key, extraTypes == null || extraTypes.Length == 0 ? new XmlSerializer(type) : new XmlSerializer(type, extraTypes));
				return s_xmlSerializers[key];
			}
		}

		private static long GetKey(Type type, Type[] extraTypes = null)
		{
			var key = type.TypeHandle.Value.ToInt64() * 397;

			if (extraTypes != null && extraTypes.Length > 0)
				key ^= extraTypes.Select(et => et.TypeHandle.Value.ToInt64()).OrderBy(t => t).Aggregate((et, et2) => et ^= et2);

			return key;
		}

		private static readonly Dictionary<long, XmlSerializer> s_xmlSerializers = new Dictionary<long, XmlSerializer>();
	}
}
