using System;
using System.ComponentModel;
using System.Reflection;

namespace PRIRORA.UtilsLib
{
	public static class EnumExtensions
	{
		/// <summary>
		/// The member's [Description] text, or its name where it has none.
		/// </summary>
		public static string ToDescription(this Enum value)
		{
			string name = value.ToString();
			FieldInfo field = value.GetType().GetField(name);
			return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
		}
	}
}
