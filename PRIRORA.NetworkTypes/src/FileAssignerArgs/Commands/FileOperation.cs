namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
	/// <summary>
	/// What a file-operation request asks of a storage: load or save a file, save in the background
	/// if anything changed, restore the last background save, or clear to defaults.
	/// </summary>
	public enum FileOperation
	{
		Load = 0,
		Save = 1,
		Autosave = 2,
		Restore = 3,
		Clear = 4,
	}
}
