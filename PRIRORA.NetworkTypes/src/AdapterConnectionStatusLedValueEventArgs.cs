/*
 * The connection state of one named adapter, carried as an LED state.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The connection state of one named adapter, as an LED state.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class AdapterConnectionStatusLedValueEventArgs : LedValueEventArgs
	{
		/// <summary>
		/// Parameterless constructor for the serializers; it leaves AdapterName null.
		/// </summary>
		public AdapterConnectionStatusLedValueEventArgs()
		{
		}

		public AdapterConnectionStatusLedValueEventArgs(string adapterName, LedStatus ledStatus, LedColourType mainColour = default, LedColourType altColour = default)
			: base(ledStatus, mainColour, altColour)
		{
			AdapterName = adapterName;
		}

		/// <summary>
		/// Member 1 within this subclass's own contract.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public string AdapterName { get; private set; }

		public override string ToString() => base.ToString() + " AdapterName:" + AdapterName;
	}
}
