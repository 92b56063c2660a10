using System;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// One process-wide instance of T, created on first use (non-public constructors allowed).
	/// </summary>
	public static class Singleton<T> where T : class
	{
		private static readonly Lazy<T> s_instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

		public static T Instance => s_instance.Value;
	}
}
