using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A key press as the remote view model sends it: JUCE modifier keys, the Mac and PC scan codes
	/// (-1 where the platform has none) and a delay before the press.
	/// </summary>
	[ProtoContract]
	public class KeyCommand
	{
		public KeyCommand()
		{
		}

		public KeyCommand(int modifiers, int macScanCode, int pcScanCode, int msDelayBefore)
		{
			Modifiers = modifiers;
			MacScanCode = macScanCode;
			PcScanCode = pcScanCode;
			MsDelayBefore = msDelayBefore;
		}

		[ProtoMember(1)]
		public int Modifiers { get; private set; }

		[ProtoMember(2)]
		public int MacScanCode { get; private set; }

		[ProtoMember(3)]
		public int PcScanCode { get; private set; }

		[ProtoMember(4)]
		public int MsDelayBefore { get; private set; }
	}
}
