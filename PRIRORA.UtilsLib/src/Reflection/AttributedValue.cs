/*
 * An immutable pair of an attribute and the property value read alongside it.
 */
using System;

namespace PRIRORA.UtilsLib.Reflection
{
	public class AttributedValue<TAttribute, TValue> where TAttribute : Attribute
	{
		public AttributedValue(TAttribute attribute, TValue value)
		{
			Attribute = attribute;
			Value = value;
		}

		public TAttribute Attribute { get; }
		public TValue Value { get; }
	}
}
