/*
 * Base prepare data that a function sends to its controls. Validity, display style, units and base
 * colour go over the wire as fields 1 to 5. Legends and TouchedBy carry no member attributes, so
 * they are not serialized, and ToString gathers all of it for diagnostics.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How a function asks its controls to show it: validity, display style, units, legends,
	/// colour and which surfaces are touching it.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class PrepareEventArgs : AssignerArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public InputValidity InputValid { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public OutputValidity OutputValid { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public DisplayAs DisplayAs { get; set; }

		[DataMember]
		[ProtoMember(4)]
		public DisplayUnits DisplayUnits { get; set; }

		/// <summary>
		/// Not serialized. Null means no legends and prints as an empty list.
		/// </summary>
		public IReadOnlyList<string> Legends { get; set; }

		[DataMember]
		[ProtoMember(5)]
		public LedColourType BaseColour { get; set; }

		/// <summary>
		/// Holds surface ids as shorts and is not serialized. Null prints as "nobody".
		/// </summary>
		public HashSet<short> TouchedBy { get; set; }

		public static string TouchedByDiagString(HashSet<short> touchedBy)
		{
			// Each short is cast to SurfaceId, so 0 prints as Surface(Internal) and 3 as
			// Surface(3). An empty set gives an empty string.
			return touchedBy == null ? "nobody" : string.Join(", ", touchedBy.Select(surface => ((SurfaceId)surface).ToString()));
		}

		public override string ToString()
		{
			return $"{base.ToString()} InputValid:{InputValid} OutputValid:{OutputValid} DisplayAs:{DisplayAs} DisplayUnits:{DisplayUnits} BaseColour:{BaseColour}"
				+ $" Legends:[{(Legends == null ? string.Empty : string.Join(", ", Legends))}] TouchedBy:[{TouchedByDiagString(TouchedBy)}]";
		}
	}
}
