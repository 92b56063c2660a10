/*
 * Tests whether a type can be pinned by trying to pin an uninitialized instance, judging arrays by
 * their element type. The generic form caches the answer per type.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace PRIRORA.UtilsLib.NativeInterop
{
	public static class BlitableUtils
	{
		public static bool IsBlittable<T>()
		{
			return IsBlittableCache<T>.Value;
		}

		public static bool IsBlittable(Type type)
		{
			if (type.IsArray)
			{
				var elementType = type.GetElementType();
				return elementType.IsValueType && IsBlittable(elementType);
			}

			try
			{
				// The object's constructor is not run, so only the type's layout decides whether
				// pinning succeeds.
				var obj = FormatterServices.GetUninitializedObject(type);
				var gch = GCHandle.Alloc(obj, GCHandleType.Pinned);
				gch.Free();
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static class IsBlittableCache<T>
		{
			/// <summary>
			/// Computed once per closed T, when the nested class is first used.
			/// </summary>
			public static readonly bool Value = IsBlittable(typeof(T));
		}
	}
}
