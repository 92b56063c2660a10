namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The test mode of the control tiles. The test mode switches name the modes they select:
	/// None is Off, TestModeInteractive is Button (each press toggles its LED), TestModeRepeating is
	/// Soak and TestModeWhackAMole is ButtonSequential. Touch and AllOn test touch-sensitive
	/// encoders and faders.
	/// </summary>
	public enum TileTestModeType
	{
		Off = 0,
		Button = 1,
		Soak = 2,
		ButtonSequential = 3,
		Touch = 4,
		AllOn = 5,
		None = Off,
		TestModeInteractive = Button,
		TestModeRepeating = Soak,
		TestModeWhackAMole = ButtonSequential,
	}
}
