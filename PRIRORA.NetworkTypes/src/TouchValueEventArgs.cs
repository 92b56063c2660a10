/*
 * Carries a touch or release of a touch-sensitive control. Its public value constructor has no
 * default surface id.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A touch-sensitive control touched or released, from a surface.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class TouchValueEventArgs : ValueEventArgs
	{
		/// <summary>
		/// Shared instances on the default internal surface. This class doesn't override
		/// CanBeConsideredImmutable, so they report false like any other instance.
		/// </summary>
		public static TouchValueEventArgs TouchOn { get; } = new TouchValueEventArgs(TouchEventType.Touch, PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId);
		public static TouchValueEventArgs TouchOff { get; } = new TouchValueEventArgs(TouchEventType.Release, PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId);

		public TouchValueEventArgs()
		{
		}

		public TouchValueEventArgs(TouchEventType touchValue, short surfaceId)
			: base(surfaceId)
		{
			TouchValue = touchValue;
		}

		[DataMember]
		[ProtoMember(1)]
		public TouchEventType TouchValue { get; private set; }

		public override string ToString() => base.ToString() + " TouchValue:" + TouchValue;
	}
}
