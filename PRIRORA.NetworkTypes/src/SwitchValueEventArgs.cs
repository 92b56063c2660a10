/*
 * Carries one switch state or edge from a surface. The five static instances come from the private
 * constructor and are the only ones that report CanBeConsideredImmutable as true, so they may be
 * passed around without cloning. Instances from the public constructors report false.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A switch event. Press, Release, On, Off and NotSet are shared instances, which callers may
	/// compare by reference.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class SwitchValueEventArgs : ValueEventArgs
	{
		public static SwitchValueEventArgs Press { get; } = new SwitchValueEventArgs(SwitchEventType.Press, true);
		public static SwitchValueEventArgs Release { get; } = new SwitchValueEventArgs(SwitchEventType.Release, true);
		public static SwitchValueEventArgs On { get; } = new SwitchValueEventArgs(SwitchEventType.On, true);
		public static SwitchValueEventArgs Off { get; } = new SwitchValueEventArgs(SwitchEventType.Off, true);
		public static SwitchValueEventArgs NotSet { get; } = new SwitchValueEventArgs(SwitchEventType.NotSet, true);

		private readonly bool m_shared;

		public SwitchValueEventArgs()
		{
		}

		public SwitchValueEventArgs(SwitchEventType switchValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			SwitchValue = switchValue;
		}

		/// <summary>
		/// Passes no surface id to a base constructor, so the shared instances keep SurfaceId as
		/// the parameterless base leaves it.
		/// </summary>
		private SwitchValueEventArgs(SwitchEventType switchValue, bool shared)
		{
			SwitchValue = switchValue;
			m_shared = shared;
		}

		/// <summary>
		/// The private setter lets the serializers fill it while other code can't change it.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public SwitchEventType SwitchValue { get; private set; }

		public override bool CanBeConsideredImmutable => m_shared;

		public override string ToString() => base.ToString() + " SwitchValue:" + SwitchValue;
	}
}
