/*
 * The connection state of each adapter, as a list in order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The connection state of each adapter, in order.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class AdaptersConnectionStatusListValueEventArgs : ValueEventArgs
	{
		public AdaptersConnectionStatusListValueEventArgs()
		{
		}

		public AdaptersConnectionStatusListValueEventArgs(IEnumerable<AdapterConnectionStatusLedValueEventArgs> values, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// Copies the given values into a new list, so later changes to the source do not show
			// here; a null sequence throws ArgumentNullException.
			ConnectionStatusList = new List<AdapterConnectionStatusLedValueEventArgs>(values);
		}

		/// <summary>
		/// With the parameterless constructor, the list starts out empty rather than null.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public List<AdapterConnectionStatusLedValueEventArgs> ConnectionStatusList { get; private set; } = new List<AdapterConnectionStatusLedValueEventArgs>();

		public override string ToString() => base.ToString() + " ConnectionStatusList:[" + string.Join(", ", ConnectionStatusList) + "]";
	}
}
