/*
 * Carries a sequence of HidKeyCommand entries, copied into a new list on construction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A sequence of key combinations, typed in order.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class KeyCommandValueEventArgs : ValueEventArgs
	{
		public KeyCommandValueEventArgs()
		{
		}

		public KeyCommandValueEventArgs(IEnumerable<HidKeyCommand> hidKeyCommands, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// Only the list is copied; the HidKeyCommand objects are shared with the caller. A
			// null sequence throws ArgumentNullException.
			HidKeyCommandArrayValue = new List<HidKeyCommand>(hidKeyCommands);
		}

		[DataMember]
		[ProtoMember(1)]
		public List<HidKeyCommand> HidKeyCommandArrayValue { get; private set; } = new List<HidKeyCommand>();

		/// <summary>
		/// Each entry prints through HidKeyCommand.ToString, as its modifiers, key and delay.
		/// </summary>
		public override string ToString() => base.ToString() + " HidKeyCommands:[" + string.Join(", ", HidKeyCommandArrayValue) + "]";
	}
}
