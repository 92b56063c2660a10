using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// One key combination to type through a tile's USB keyboard: the modifiers, the key and a
	/// pause before it.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class HidKeyCommand
	{
		public HidKeyCommand()
		{
		}

		public HidKeyCommand(HidKeyboardModifierKeys modifiers, HidKeyboardKeyCode hidKeyCode, int msDelayBefore = 0)
		{
			Modifiers = modifiers;
			HidKeyCode = hidKeyCode;
			MsDelayBefore = msDelayBefore;
		}

		[DataMember]
		[ProtoMember(1)]
		public HidKeyboardModifierKeys Modifiers { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public HidKeyboardKeyCode HidKeyCode { get; private set; }

		[DataMember]
		[ProtoMember(3)]
		public int MsDelayBefore { get; private set; }

		public override string ToString() => $"{Modifiers} + {HidKeyCode} after {MsDelayBefore}ms";
	}
}
