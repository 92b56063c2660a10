using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// An LED state with a string for displays that show text beside (or instead of) the LED.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class CustomStringLedValueEventArgs : LedValueEventArgs
	{
		public CustomStringLedValueEventArgs()
		{
		}

		public CustomStringLedValueEventArgs(LedStatus ledStatus, string displayString, LedColourType mainColour = default, LedColourType altColour = default)
			: base(ledStatus, mainColour, altColour)
		{
			DisplayString = displayString;
		}

		[DataMember]
		[ProtoMember(1)]
		public string DisplayString { get; private set; }

		public override string ToString() => base.ToString() + " DisplayString:" + DisplayString;
	}
}
