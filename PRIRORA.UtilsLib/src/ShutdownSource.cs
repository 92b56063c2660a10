namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// What made the application shut down.
	/// </summary>
	public enum ShutdownSource
	{
		/// <summary>
		/// The application ended itself (its command loop finished).
		/// </summary>
		NormalAppExit,

		/// <summary>
		/// The operating system session is ending.
		/// </summary>
		OnSessionEnding,
	}
}
