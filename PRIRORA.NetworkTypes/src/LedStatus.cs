/*
 * LED states on the wire as numbers 0 to 10. The four aliases add names but no new numbers.
 */
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The state of an LED. LedOff and OFF are Off; LedOn and ON are On.
	/// </summary>
	public enum LedStatus
	{
		/// <summary>
		/// Off is 0, so a LedValueEventArgs made with the parameterless constructor starts as Off.
		/// </summary>
		[ProtoEnum(Name = "LedStatus_Off")] Off = 0,
		[ProtoEnum(Name = "LedStatus_On")] On = 1,
		[ProtoEnum(Name = "LedStatus_Flash")] Flash = 2,
		[ProtoEnum(Name = "LedStatus_FlashFast")] FlashFast = 3,
		[ProtoEnum(Name = "LedStatus_Pulse")] Pulse = 4,
		[ProtoEnum(Name = "LedStatus_PulseFast")] PulseFast = 5,
		[ProtoEnum(Name = "LedStatus_Dim")] Dim = 6,
		[ProtoEnum(Name = "LedStatus_DimOn")] DimOn = 7,
		[ProtoEnum(Name = "LedStatus_LampFlash")] LampFlash = 8,
		[ProtoEnum(Name = "LedStatus_Flashing")] Flashing = 9,
		[ProtoEnum(Name = "LedStatus_NoChange")] NoChange = 10,
		/// <summary>
		/// Aliases share their main member's number. ToString on such a value may print either
		/// name, so compare values, not strings.
		/// </summary>
		[ProtoEnum(Name = "LedStatus_LedOff")] LedOff = Off,
		[ProtoEnum(Name = "LedStatus_OFF")] OFF = Off,
		[ProtoEnum(Name = "LedStatus_LedOn")] LedOn = On,
		[ProtoEnum(Name = "LedStatus_ON")] ON = On,
	}
}
