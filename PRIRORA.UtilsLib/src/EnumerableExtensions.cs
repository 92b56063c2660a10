using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
	public static class EnumerableExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
			{
				action(item);
			}
		}

		public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> sequences)
		{
			return sequences.Where(sequence => sequence != null).SelectMany(sequence => sequence);
		}

		public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> items) where T : class
		{
			return items.Where(item => item != null);
		}

		public static bool IsIn<T>(this T value, params T[] candidates)
		{
			return candidates.Contains(value);
		}

		/// <summary>
		/// The items' text, comma separated (with a space after each comma unless withSpaces is
		/// false); "null" for a null collection.
		/// </summary>
		public static string AsString(this IEnumerable items, bool withSpaces = true)
		{
			if (items == null)
			{
				return "null";
			}

			return string.Join(withSpaces ? ", " : ",", items.Cast<object>().Select(item => item?.ToString() ?? "null"));
		}

		/// <summary>
		/// The items' text in braces: "{a, b}".
		/// </summary>
		public static string ToAllString<T>(this IEnumerable<T> items)
		{
			return "{" + AsString(items) + "}";
		}

		public static TValue TryGetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			return dictionary.TryGetValue(key, out var value) ? value : default;
		}
	}
}
