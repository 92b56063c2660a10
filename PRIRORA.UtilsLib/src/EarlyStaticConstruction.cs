using System;
using System.Linq;
using System.Reflection;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Derived classes must have a public parameterless constructor, because ConstructThem invokes
	/// it by reflection.
	/// </summary>
	public class EarlyStaticConstruction
	{
		/// <summary>
		/// This will construct every <see cref="EarlyStaticConstruction"/> derived class in the assembly that calls it.
		/// </summary>
		public static void ConstructThem()
		{
			try
			{
				foreach (Type t in Assembly.GetCallingAssembly().GetTypes())
				{
					if (typeof(EarlyStaticConstruction).IsAssignableFrom(t))
					{
						// Creating the instance is what triggers each derived type's static
						// constructor. A type without a public parameterless constructor gets null
						// here, and invoking it throws.
						t.GetConstructor(Type.EmptyTypes).Invoke(null);
					}
				}
			}
			catch (ReflectionTypeLoadException e)
			{
				// The loader exceptions are joined into one message, so the causes of a failed
				// type load survive the rethrow.
				throw new InvalidOperationException(
					e.LoaderExceptions.Aggregate("RTLE exceptions: ",
						(result, next) => result += " " + next));
			}
		}
	}
}
