namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Which layers show a DAW's strips, and through which DAW protocol's layouts. The DAW layer
	/// (LayerA) and the HUI send pages are HUI layouts; no layer option is an MCU one.
	/// </summary>
	public static class LayerOptionEx
	{
		public static bool IsHuiBased(this LayerOption layerOption)
		{
			return layerOption == LayerOption.LayerA || layerOption == LayerOption.HuiSendChSel || layerOption == LayerOption.HuiSendGroup;
		}

		public static bool IsMcuBased(this LayerOption layerOption)
		{
			return false;
		}

		/// <summary>
		/// A layer whose strips follow a DAW: a HUI or MCU layout, or the HUI channel mode.
		/// </summary>
		public static bool IsDawBased(this LayerOption layerOption)
		{
			return layerOption.IsHuiBased() || layerOption.IsMcuBased() || layerOption == LayerOption.HuiChannelMode;
		}
	}
}
