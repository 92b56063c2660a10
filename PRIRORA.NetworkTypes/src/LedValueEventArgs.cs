using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The state of an LED with its main and alternative colours (default: the function's base
	/// colour). On, Off and Flash are shared instances.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class LedValueEventArgs : ValueEventArgs
	{
		public static LedValueEventArgs Off { get; } = new LedValueEventArgs(LedStatus.Off, default, default, true);
		public static LedValueEventArgs On { get; } = new LedValueEventArgs(LedStatus.On, default, default, true);
		public static LedValueEventArgs Flash { get; } = new LedValueEventArgs(LedStatus.Flash, default, default, true);

		private readonly bool m_shared;

		public LedValueEventArgs()
		{
		}

		protected LedValueEventArgs(LedStatus ledStatus, LedColourType mainColour, LedColourType altColour)
		{
			LedStatus = ledStatus;
			MainColour = mainColour;
			AltColour = altColour;
		}

		private LedValueEventArgs(LedStatus ledStatus, LedColourType mainColour, LedColourType altColour, bool shared)
		{
			LedStatus = ledStatus;
			MainColour = mainColour;
			AltColour = altColour;
			m_shared = shared;
		}

		[DataMember]
		[ProtoMember(1)]
		public LedStatus LedStatus { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public LedColourType MainColour { get; private set; }

		[DataMember]
		[ProtoMember(3)]
		public LedColourType AltColour { get; private set; }

		public override bool CanBeConsideredImmutable => m_shared;

		/// <summary>
		/// The shared instance for a plain On, Off or Flash; a new one otherwise.
		/// </summary>
		public static LedValueEventArgs Create(LedStatus ledStatus, LedColourType mainColour = default, LedColourType altColour = default)
		{
			if (mainColour == default && altColour == default)
			{
				switch (ledStatus)
				{
					case LedStatus.Off:
						return Off;
					case LedStatus.On:
						return On;
					case LedStatus.Flash:
						return Flash;
				}
			}

			return new LedValueEventArgs(ledStatus, mainColour, altColour, false);
		}

		public override string ToString() => $"{base.ToString()} LedStatus:{LedStatus} MainColour:{MainColour} AltColour:{AltColour}";
	}
}
