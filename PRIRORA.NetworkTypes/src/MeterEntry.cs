using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// One meter slot: its domain, meter type, slot number and leg. Two entries naming the same
	/// slot are equal.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class MeterEntry : IEquatable<MeterEntry>
	{
		public MeterEntry()
		{
		}

		public MeterEntry(MeterDomain domainId, short meterType, int meterNum, int meterLeg = 0)
		{
			DomainId = domainId;
			MeterType = meterType;
			MeterNum = meterNum;
			MeterLeg = meterLeg;
		}

		/// <summary>
		/// A slot of the Dsp domain.
		/// </summary>
		public MeterEntry(short meterType, int meterNum, int meterLeg)
			: this(MeterDomain.Dsp, meterType, meterNum, meterLeg)
		{
		}

		[DataMember]
		[ProtoMember(1)]
		public MeterDomain DomainId { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public short MeterType { get; private set; }

		[DataMember]
		[ProtoMember(3)]
		public int MeterNum { get; private set; }

		[DataMember]
		[ProtoMember(4)]
		public int MeterLeg { get; private set; }

		public bool IsDawMeter() => DomainId == MeterDomain.Daw;

		public bool Equals(MeterEntry other) => other != null && other.DomainId == DomainId && other.MeterType == MeterType && other.MeterNum == MeterNum && other.MeterLeg == MeterLeg;

		public override bool Equals(object obj) => Equals(obj as MeterEntry);

		public override int GetHashCode() => HashCode.Combine(DomainId, MeterType, MeterNum, MeterLeg);

		public override string ToString() => $"Domain:{DomainId} Type:{MeterType} Slot:{MeterNum} Leg:{MeterLeg}";
	}
}
