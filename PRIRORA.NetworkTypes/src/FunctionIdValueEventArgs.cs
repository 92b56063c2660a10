/*
 * Carries one FunctionId with the surface id handed to the base.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A function, by its id.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class FunctionIdValueEventArgs : ValueEventArgs
	{
		public FunctionIdValueEventArgs()
		{
		}

		public FunctionIdValueEventArgs(FunctionId functionId, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// The id is kept as given: it is not passed through FunctionId.Intern, so equal ids
			// may be separate objects.
			FunctionId = functionId;
		}

		[DataMember]
		[ProtoMember(1)]
		public FunctionId FunctionId { get; private set; }

		public override string ToString() => base.ToString() + " FunctionId:" + FunctionId;
	}
}
