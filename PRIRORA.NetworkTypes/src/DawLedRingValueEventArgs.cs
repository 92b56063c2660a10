using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The pattern a DAW sets on a V-Pot's LED ring: the ring position in the low four bits and
	/// the display mode above them; 0 is all off. Off is a shared instance. Position 1 to 11 is
	/// one of the ring's eleven LEDs; the mode (bits 4 and 5) shows it as a dot, a bar from the
	/// centre (boost/cut), a bar from the left (wrap) or a spread from the centre (position 1 the
	/// centre alone); bit 6 is the LED below the ring.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class DawLedRingValueEventArgs : ValueEventArgs
	{
		public static DawLedRingValueEventArgs Off { get; } = new DawLedRingValueEventArgs(0, true);

		private readonly bool m_shared;

		public DawLedRingValueEventArgs()
		{
		}

		public DawLedRingValueEventArgs(int ledRingValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			LedRingValue = ledRingValue;
		}

		private DawLedRingValueEventArgs(int ledRingValue, bool shared)
		{
			LedRingValue = ledRingValue;
			m_shared = shared;
		}

		[DataMember]
		[ProtoMember(1)]
		public int LedRingValue { get; private set; }

		public override bool CanBeConsideredImmutable => m_shared;

		public const int NumRingLeds = 11;

		public bool CentreLedState => (LedRingValue & 0x40) != 0;

		public IReadOnlyList<bool> GetIndividualLedStates()
		{
			var states = new bool[NumRingLeds];
			var lit = (LedRingValue & 0x0F) - 1;
			const int centre = NumRingLeds / 2;
			for (var i = 0; lit >= 0 && lit < NumRingLeds && i < NumRingLeds; i++)
			{
				switch ((LedRingValue >> 4) & 0x03)
				{
					case 0: states[i] = i == lit; break;
					case 1: states[i] = i >= Math.Min(lit, centre) && i <= Math.Max(lit, centre); break;
					case 2: states[i] = i <= lit; break;
					default: states[i] = Math.Abs(i - centre) <= lit; break;
				}
			}
			return states;
		}

		public override string ToString() => base.ToString() + " LedRingValue:" + LedRingValue;
	}
}
