using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A value passed between controls and functions: input from a control, display to a control.
	/// The base class itself carries no value ("no value").
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class ValueEventArgs : AssignerArgs
	{
		public ValueEventArgs()
		{
		}

		protected ValueEventArgs(short surfaceId)
		{
			SurfaceId = surfaceId;
		}

		/// <summary>
		/// True where the instance is never changed after it is made, so it may be shared instead
		/// of cloned.
		/// </summary>
		public virtual bool CanBeConsideredImmutable => false;
	}
}
