namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The units a value is shown in. NoUnits is None.
	/// </summary>
	public enum DisplayUnits
	{
		None = 0,
		Unknown = 1,
		Text = 2,
		Value = 3,
		Percentage = 4,
		Differential = 5,
		Default = 6,
		Invalid = 7,
		Binary = 8,
		ScaleAtEachDevice = 9,
		Generic = 10,
		NoUnits = None,
	}
}
