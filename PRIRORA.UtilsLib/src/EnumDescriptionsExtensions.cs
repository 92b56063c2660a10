using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PRIRORA.UtilsLib
{
	public static class EnumDescriptionsExtensions
	{
		/// <summary>
		/// Every [Description] text of the member, or its name where it has none.
		/// </summary>
		public static IReadOnlyList<string> ToDescriptions(this Enum value)
		{
			var descriptions = value.GetType().GetField(value.ToString())?
				.GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().Select(attribute => attribute.Description).ToArray();
			return descriptions != null && descriptions.Length > 0 ? descriptions : new[] { value.ToString() };
		}
	}
}
