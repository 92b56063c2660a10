/*
 * Holds nine long timing values, named for the send, batch, input, display and return steps, and
 * two int batch sizes as a plain data record. DataContract and DataMember mark all eleven
 * properties for contract-based serialization.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	public class AssignerProfile
	{
		[DataMember]
		public long SendTime { get; set; }

		[DataMember]
		public long AddToBatchTime { get; set; }

		[DataMember]
		public long SendBatchTxTime { get; set; }

		[DataMember]
		public long SendBatchRxTime { get; set; }

		[DataMember]
		public long InputTime { get; set; }

		[DataMember]
		public long SendToDisplaysTime { get; set; }

		[DataMember]
		public long AddToReturnBatchTime { get; set; }

		[DataMember]
		public long ReturnBatchTxTime { get; set; }

		[DataMember]
		public long ReturnBatchRxTime { get; set; }

		[DataMember]
		public int ReturnBatchSize { get; set; }

		[DataMember]
		public int SendBatchSize { get; set; }
	}
}
