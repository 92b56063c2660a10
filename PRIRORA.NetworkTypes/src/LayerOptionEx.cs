namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Which DAW protocol a surface layer shows: the Hui layers HUI's, the DAW layers (layer A and
	/// the channel strip) MCU's.
	/// </summary>
	public static class LayerOptionEx
	{
		public static bool IsHuiBased(this LayerOption layerOption)
		{
			return layerOption == LayerOption.HuiChannelMode || layerOption == LayerOption.HuiSendChSel || layerOption == LayerOption.HuiSendGroup;
		}

		public static bool IsMcuBased(this LayerOption layerOption)
		{
			return layerOption == LayerOption.LayerA || layerOption == LayerOption.Chanstrip;
		}

		/// <summary>
		/// A layer whose strips follow a DAW, through HUI or MCU.
		/// </summary>
		public static bool IsDawBased(this LayerOption layerOption)
		{
			return layerOption.IsHuiBased() || layerOption.IsMcuBased();
		}
	}
}
