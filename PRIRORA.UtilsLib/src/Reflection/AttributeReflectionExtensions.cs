/*
 * Reads a property's value together with its first attribute of a given type, using one shared
 * cache for the attribute lookup.
 */
using System;
using System.Linq;
using System.Reflection;

namespace PRIRORA.UtilsLib.Reflection
{
	public static class AttributeReflectionExtensions
	{
		private static readonly AttributedPropertyCache s_attributedPropertyCache = new AttributedPropertyCache();

		public static AttributedValue<TPropertyAttribute, TValue> GetPropertyValue<TPropertyAttribute, TValue>(this object toInterrogate, PropertyInfo propertyInfo)
			where TPropertyAttribute : Attribute
		{
			var match = s_attributedPropertyCache.GetCustomAttributes<TPropertyAttribute>(propertyInfo).FirstOrDefault();
			// A property without the attribute gives null instead of an AttributedValue.
			if (match == null)
				return null;
			var propertyValue = propertyInfo.GetValue(toInterrogate, null);
			// A value that is not a TValue, including null, becomes default(TValue).
			return new AttributedValue<TPropertyAttribute, TValue>(match, propertyValue is TValue value ? value : default(TValue));
		}
	}
}
