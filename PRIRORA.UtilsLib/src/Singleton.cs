using System;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// One process-wide instance of T, created on first use (non-public constructors allowed).
	/// Used as Singleton&lt;T&gt;.Instance, or as the base of T so that T.Instance is the one T.
	/// </summary>
	public class Singleton<T> where T : class
	{
		private static readonly Lazy<T> s_instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

		protected Singleton()
		{
		}

		public static T Instance => s_instance.Value;
	}
}
