/*
 * Extends ControlId with the location of the control. The location is protobuf field 1 of this
 * type and is added after the base's text in ToString.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A ControlId with the location the control is at.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class NetworkControlId : ControlId
	{
		public NetworkControlId()
		{
		}

		public NetworkControlId(string name, AssignerRegularity regularity, int regular, int index, AssignerControlLocation location)
			: base(name, regularity, regular, index)
		{
			Location = location;
		}

		/// <summary>
		/// The private setter means only the constructor or the serializer fills this.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public AssignerControlLocation Location { get; private set; }

		public override string ToString() => base.ToString() + " Location:" + Location;
	}
}
