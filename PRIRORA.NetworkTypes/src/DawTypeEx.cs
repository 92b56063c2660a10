namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Which control protocol a DAW type speaks: HUI or MCU. MIDI CC and None are neither.
	/// </summary>
	public static class DawTypeEx
	{
		public static bool IsHuiProtocolBased(this DawType dawType)
		{
			return dawType == DawType.ProTools || dawType == DawType.DigitalPerformer;
		}

		public static bool IsMcuProtocolBased(this DawType dawType)
		{
			return System.Enum.IsDefined(dawType) && dawType != DawType.None && dawType != DawType.MidiCc && !IsHuiProtocolBased(dawType);
		}
	}
}
