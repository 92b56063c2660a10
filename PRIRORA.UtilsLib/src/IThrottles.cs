namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Decides, call by call, whether an action should be suppressed.
	/// </summary>
	public interface IThrottles
	{
		bool ShouldThrottle();

		void ResetState();
	}
}
